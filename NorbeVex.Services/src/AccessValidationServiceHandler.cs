using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.Configuration;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;

namespace NorbeVex.Services
{
    /// <summary>
    /// Service event handler
    /// </summary>
    public class AccessValidationServiceHandler : IServiceEventHandlers
    {
        /// <summary>
        /// Register for events
        /// </summary>
        /// <param name="service">The base service object.</param>
        /// <returns>true if configuration is successful, otherwise false</returns>
        public bool RegisterForEvents(BaseService service)
        {
            // Fetched, Creating and Fetching are wired here; the update and delete events of the
            // service get no handler from this class.
            service.Fetched += service_Fetched;
            service.Creating += service_Creating;
            service.Fetching += service_Fetching;
            // The result is false even after all three handlers are attached, so a caller cannot
            // use it to tell whether registration happened.
            return false;
        }

        /// <summary>
        /// Services the fetching.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NorbeVex.Model.FetchEventArgs"/> instance containing the event data.</param>
        private void service_Fetching(object sender, FetchEventArgs e)
        {

        }

        /// <summary>
        /// Services the creating.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NorbeVex.Model.CreateEventArgs"/> instance containing the event data.</param>
        private void service_Creating(object sender, CreateEventArgs e)
        {

        }

        /// <summary>
        /// Services the fetched.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NorbeVex.Model.FetchEventArgs"/> instance containing the event data.</param>
        void service_Fetched(object sender, FetchEventArgs e)
        {
            // Runs after the fetch has completed, so it sees the fetched data rather than the
            // request.
            CheckAccessibility(e);
        }

        /// <summary>
        /// Checks the accessibility.
        /// </summary>
        /// <param name="e">The <see cref="NorbeVex.Model.FetchEventArgs"/> instance containing the event data.</param>
        private static void CheckAccessibility(FetchEventArgs e)
        {
        }

    }
}

using NorbeVex.EventScheduler.Model;
using System.Collections.Generic;

namespace NorbeVex.EventScheduler.DAL
{
    /// <summary>
    /// Event template DAL
    /// </summary>
    public interface IEventTemplateDAL
    {
        /// <summary>
        /// Adds the event template.
        /// </summary>
        /// <param name="eventTemplate">The event template.</param>
        string AddEventTemplate(EventTemplate eventTemplate);

        /// <summary>
        /// Updates the event template.
        /// </summary>
        /// <param name="eventTemplate">The event template.</param>
        void UpdateEventTemplate(EventTemplate eventTemplate);

        /// <summary>
        /// Deletes the event template.
        /// </summary>
        /// <param name="eventTempleId">Event template id</param>
        void DeleteEventTemplate(string eventTempleId);

        /// <summary>
        /// Deletes the event template.
        /// </summary>
        /// <param name="eventId">Event id</param>
        /// <param name="tenantId">Tenant id</param>
        void DeleteEventTemplate(string eventId, string tenantId);

        /// <summary>
        /// Gets the event template.
        /// </summary>
        /// <param name="eventTemplateId">The event template id.</param>
        /// <returns>
        /// Event template object
        /// </returns>
        EventTemplate GetEventTemplateDetailsByEventTemplateId(string eventTemplateId);

        /// <summary>
        /// Gets the event template details.
        /// </summary>
        /// <param name="eventTemplateSearchCondition">The event template search condition.</param>
        /// <returns>Event Templates</returns>
        Dictionary<string, EventTemplate> GetEventTemplateDetails(EventTemplateSearchcondition eventTemplateSearchCondition);

        /// <summary>
        /// Maps the event template.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="templateId">The template id.</param>
        /// <param name="tenantId">The tenant id.</param>
        void MapEventTemplate(string eventId, string templateId, string tenantId);

        /// <summary>
        /// Gets the event template.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event template</returns>
        EventTemplate GetEventTemplate(string eventId, string tenantId);
    }
}

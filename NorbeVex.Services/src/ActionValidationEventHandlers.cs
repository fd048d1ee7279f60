using NorbeVex.Library;
using NorbeVex.Model;

namespace NorbeVex.Services
{
    /// <summary>
    /// Class for the Action Validation pre and post event handler
    /// </summary>
    public class ActionValidationEventHandlers : IServiceEventHandlers
    {
        /// <summary>
        ///  Name of the action validation pre rule processor;
        /// </summary>
        private const string PreProcessorName = "EntityValidateRulePreProcessor";

        /// <summary>
        ///  Name of the action validation post rule processor;
        /// </summary>
        private const string PostProcessorName = "EntityValidateRulePostProcessor";

        /// <summary>
        /// Registers for the events triggered in the service
        /// </summary>
        /// <param name="service"></param>
        /// <returns> true once the handlers are registered</returns>
        public bool RegisterForEvents(NorbeVex.Services.BaseService service)
        {
            // Each call adds another subscription, so registering the same instance twice on one
            // service runs every processor twice per event. The result is always true.
            service.Creating += Service_Creating;
            service.Created += Service_Created;
            service.Updating += Service_Updating;
            service.Updated += Service_Updated;
            service.Deleting += Service_Deleting;
            service.Deleted += Service_Deleted;
            return true;
        }

        /// <summary>
        /// Gets the preprocessor provider
        /// </summary>
        /// <returns> the preprocessor provider</returns>
        private static IPreProcessorProvider GetPreProcessor()
        {
            // The provider is looked up by this name on every event rather than held in a field. A
            // null result means no processor is configured, and the event then passes without
            // validation.
            return ProcessorProviderFactory.GetPreProcessorProvider(ActionValidationEventHandlers.PreProcessorName);
        }

        /// <summary>
        /// Gets the postprocessor provider
        /// </summary>
        /// <returns> the postprocessor provider</returns>
        private static IPostProcessorProvider GetPostProcessor()
        {
            return ProcessorProviderFactory.GetPostProcessorProvider(ActionValidationEventHandlers.PostProcessorName);
        }

        /// <summary>
        /// delete completed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Service_Deleted(object sender, DeleteEventArgs e)
        {
            // Post processors run from the completed events (Created, Updated, Deleted). Pre
            // processors run from the in-progress ones.
            IPostProcessorProvider postProcessor = GetPostProcessor();
            if (postProcessor == null)
                return;

            // The tenant comes from the ambient UserIdentity, not from the event arguments.
            postProcessor.PostProcessorDelete(e.CurrentContextModel.Identifier,
                e.CurrentContextModel, e.EntityIdentifier, UserIdentity.TenantID);
        }

        /// <summary>
        /// delete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Service_Deleting(object sender, DeleteEventArgs e)
        {
            // A missing pre processor is not an error: the delete goes ahead without rule checks.
            IPreProcessorProvider preProcessor = GetPreProcessor();
            if (preProcessor == null)
                return;

            preProcessor.PreProcessorDelete(e.CurrentContextModel.Identifier,
                e.CurrentContextModel, e.EntityIdentifier, UserIdentity.TenantID);
        }

        /// <summary>
        /// Update completed. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Service_Updated(object sender, UpdateEventArgs e)
        {
            IPostProcessorProvider postProcessor = GetPostProcessor();
            if (postProcessor == null)
                return;

            postProcessor.PostProcessorUpdate(e.CurrentContextModel.Identifier,
                e.CurrentContextModel, e.EntityIdentifier, UserIdentity.TenantID);
        }

        /// <summary>
        /// update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Service_Updating(object sender, UpdateEventArgs e)
        {
            IPreProcessorProvider preProcessor = GetPreProcessor();
            if (preProcessor == null)
                return;

            preProcessor.PreProcessorUpdate(e.CurrentContextModel.Identifier,
                e.CurrentContextModel, e.EntityIdentifier, UserIdentity.TenantID);
        }

        /// <summary>
        /// create.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Service_Creating(object sender, CreateEventArgs e)
        {
            IPreProcessorProvider preProcessor = GetPreProcessor();
            if (preProcessor == null)
                return;

            // Unlike the other five calls, the insert pre processor takes no model identifier,
            // only the model itself.
            preProcessor.PreProcessorInsert(e.CurrentContextModel,
                e.EntityIdentifier, UserIdentity.TenantID);
        }

        /// <summary>
        /// create completed. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Service_Created(object sender, CreateEventArgs e)
        {
            IPostProcessorProvider postProcessor = GetPostProcessor();
            if (postProcessor == null)
                return;

            postProcessor.PostProcessorInsert(e.CurrentContextModel.Identifier,
                e.CurrentContextModel, e.EntityIdentifier, UserIdentity.TenantID);
        }
    }
}

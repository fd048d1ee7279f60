/*
 * Runs entity rules when a data-access object is about to create or update a record. Once
 * subscribed to a DAL's Creating and Updating events, each handler runs a pre-processor rule and
 * then a validation rule on the request's entity, using the virtual-rule methods when the entity
 * is a VirtualEntity. Failed validation adds the service's messages to the event's
 * ValidationErrors, which EntityDAL.Create and Update check after raising these events, throwing a
 * BusinessRuleException if any exist.
 */
using NorbeVex.Model.VirtualEntityManagement;
using NorbeVex.Rules.Execution;

namespace NorbeVex.DAL
{
    internal class EntityRuleEventHandler : IDataEventHandler
    {
        #region IDataEventHandler Members

        public void SubscribeForEvents(BaseDAL dal)
        {
            // A null DAL is ignored rather than raising an error.
            if (dal == null)
                return;

            dal.Creating += new System.EventHandler<DataCreatingArgs>(dal_Creating);
            dal.Updating += new System.EventHandler<DataUpdatingArgs>(dal_Updating);
        }

        void dal_Updating(object sender, DataUpdatingArgs e)
        {
            // Requests with no entity or an empty entity identifier skip all rules, leaving
            // ValidationErrors unchanged so the update goes ahead.
            if (e.DataUpdateRequest == null || e.DataUpdateRequest.Entity == null || string.IsNullOrEmpty(e.DataUpdateRequest.Entity.EntityIdentifier))
                return;

            // A new service is made for each event, so its ErrorMessage holds only this entity's
            // failures.
            EntityRuleExecutionService service = new EntityRuleExecutionService();
            if (e.DataUpdateRequest.Entity is VirtualEntity)
                service.ExecuteVirtualPreProcessorRule(e.DataUpdateRequest.Entity);
            else
                service.ExecutePreProcessorRule(e.DataUpdateRequest.Entity);

            bool checkValidation = true;
            if (e.DataUpdateRequest.Entity is VirtualEntity)
                checkValidation = service.ExecuteVirtualValidationRule(e.DataUpdateRequest.Entity);
            else
                checkValidation = service.ExecuteValidationRule(e.DataUpdateRequest.Entity);

            // Messages are appended, so errors added by other handlers are kept.
            if (!checkValidation)
                 e.ValidationErrors.AddRange(service.ErrorMessage);
        }

        /// <summary>
        /// Same steps as dal_Updating, applied to create requests.
        /// </summary>
        void dal_Creating(object sender, DataCreatingArgs e)
        {
            if (e.DataCreateRequest == null || e.DataCreateRequest.Entity == null || string.IsNullOrEmpty(e.DataCreateRequest.Entity.EntityIdentifier))
                return;

            EntityRuleExecutionService service = new EntityRuleExecutionService();
            if (e.DataCreateRequest.Entity is VirtualEntity)
                service.ExecuteVirtualPreProcessorRule(e.DataCreateRequest.Entity);
            else
                service.ExecutePreProcessorRule(e.DataCreateRequest.Entity);

            bool checkValidation = true;
            if (e.DataCreateRequest.Entity is VirtualEntity)
                checkValidation = service.ExecuteVirtualValidationRule(e.DataCreateRequest.Entity);
            else
                checkValidation = service.ExecuteValidationRule(e.DataCreateRequest.Entity);

            if (!checkValidation)
                e.ValidationErrors.AddRange(service.ErrorMessage);
        }
        #endregion
    }
}

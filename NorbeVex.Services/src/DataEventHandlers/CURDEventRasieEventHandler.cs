namespace NorbeVex.Services.DataEventHandlers
{
    #region Using Directives

    using System;
    using System.Data.Common;
    using System.Linq;

    using NorbeVex.DAL;
    using NorbeVex.EventScheduler.EventPublishingEngine;
    using NorbeVex.EventScheduler.Model;
    using NorbeVex.EventScheduler.ServiceContracts;
    using NorbeVex.Library;
    using NorbeVex.Model;

    #endregion

    /// <summary>
    /// Handle CURD Events, occured from NorbeVex Platform
    /// </summary>
    public class CURDEventRasieEventHandler : IDataEventHandler
    {
        /// <summary>
        /// Subscribes for events.
        /// </summary>
        /// <param name="dal">The dal.</param>
        public void SubscribeForEvents(BaseDAL dal)
        {
            if (dal == null)
                return;

            // Each call adds the handlers again, so subscribing the same DAL twice raises every
            // event twice.
            dal.Created += dal_Created;
            dal.Updated += dal_Updated;
            dal.Deleted += dal_Deleted;
        }

        /// <summary>
        /// Handles the Created event of the dal control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NorbeVex.DAL.DataCreateArgs"/> instance containing the event data.</param>
        private void dal_Created(object sender, DataCreateArgs e)
        {
            // Requests without an entity raise nothing, because the event name and payload both
            // come from the entity.
            if (e == null || e.DataCreateRequest == null || e.DataCreateRequest.Entity == null)
                return;

            BaseEntity entity = e.DataCreateRequest.Entity;

            // The event name is the entity identifier plus a suffix, for example "Order_Created".
            // It must match a name registered in the event metadata.
            RaiseEvent(entity.EntityIdentifier + "_Created", entity);
        }

        /// <summary>
        /// Handles the Updated event of the dal control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NorbeVex.DAL.DataUpdateArgs"/> instance containing the event data.</param>
        private void dal_Updated(object sender, DataUpdateArgs e)
        {
            if (e == null || e.DataUpdateRequest == null || e.DataUpdateRequest.Entity == null)
                return;

            BaseEntity entity = e.DataUpdateRequest.Entity;

            RaiseEvent(entity.EntityIdentifier + "_Updated", entity);
        }
    
        /// <summary>
        /// Handles the Deleted event of the dal control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NorbeVex.DAL.DataDeleteArgs"/> instance containing the event data.</param>
        private void dal_Deleted(object sender, DataDeleteArgs e)
        {
            if (e == null || e.DataDeleteRequest == null || e.DataDeleteRequest.Entity == null)
                return;

            BaseEntity entity = e.DataDeleteRequest.Entity;

            RaiseEvent(entity.EntityIdentifier + "_Deleted", entity);
        }

        /// <summary>
        /// Raises the event.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="entity">The entity.</param>
        private static void RaiseEvent(string eventName, BaseEntity entity)
        {
            string tenantId = UserIdentity.TenantID;
            string userId = UserIdentity.UserId;
            // Events are raised only inside an identified user context. Calls with no tenant or
            // user id are skipped without error.
            if (string.IsNullOrEmpty(tenantId) || string.IsNullOrEmpty(userId))
                return;

            IEventMetadataService eventMetadataService = ServiceLocator.Resolve<IEventMetadataService>();

            EventMetadata eventMetadata = eventMetadataService.GetEventMetadataByName(eventName, tenantId);

            // Registration is opt-in per tenant. An entity with no metadata registered under this
            // name for the current tenant raises nothing.
            if (eventMetadata == null)
                return;

            var registerArgs = ServiceLocator.Resolve<IEventRegister>();
            var eventArgs = new Event
            {
                EventId = eventMetadata.EventId,
                TenantId = tenantId,
                UserId = userId,
                CreatedBy = userId,
                CreatedOn = DateTime.Now,
                SubjectType = entity.EntityIdentifier,
                SubjectXmlValue = entity.SerializeToXml()
            };

            registerArgs.RegisterEvent(eventArgs);
        }
    }
}

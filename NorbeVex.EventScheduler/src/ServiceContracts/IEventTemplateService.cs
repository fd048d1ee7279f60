using NorbeVex.EventScheduler.Model;
using System.Collections.Generic;
using System.ServiceModel;

namespace NorbeVex.EventScheduler.ServiceContracts
{
    /// <summary>
    /// Contract for Event Template Operations
    /// </summary>
    [ServiceContract]
    public interface IEventTemplateService
    {
        /// <summary>
        /// Gets event template by event template id
        /// </summary>
        /// <param name="eventTemplateId">Event template Id</param>
        /// <returns>EventTemplate</returns>
        [OperationContract]
        EventTemplate GetEventTemplateByEventTemplateId(string eventTemplateId);

        /// <summary>
        /// Adds event template
        /// </summary>
        /// <param name="eventTemplate">eventTemplate</param>
        /// <returns>Event Template Id</returns>
        [OperationContract]
        string AddEventTemplate(EventTemplate eventTemplate);

        /// <summary>
        /// Updates event template
        /// </summary>
        /// <param name="eventTemplate">eventTemplate</param>
        [OperationContract]
        void UpdateEventTemplate(EventTemplate eventTemplate);

        /// <summary>
        /// Deletes event template
        /// </summary>
        /// <param name="eventTemplateId">Event template Id</param>
        [OperationContract]
        void DeleteEventTemplate(string eventTemplateId);

        /// <summary>
        /// Gets event template details
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="eventId">Event Id</param>
        /// <param name="templateId">Template id</param>
        /// <returns>EventTemplates</returns>
        [OperationContract]
        Dictionary<string, EventTemplate> GetEventTemplateDetails(string tenantId, string eventId, string templateId);

        /// <summary>
        /// Maps event template 
        /// </summary>
        /// <param name="eventId">Event Id</param>
        /// <param name="templateId">Template id</param>
        /// <param name="tenantId">Tenant Id</param>
        [OperationContract]
        void MapEventTemplate(string eventId, string templateId, string tenantId);

        /// <summary>
        /// Gets the event templates
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Returns the event template id of the templates stored in database</returns>
        [OperationContract]
        string GetEventTemplate(string eventId, string tenantId);

        /// <summary>
        /// Gets the event template content.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <returns>Returns the event template for a event, tenant and locale</returns>
        [OperationContract]
        string GetEventTemplateContent(string eventId, string tenantId, string localeId);
    }
}

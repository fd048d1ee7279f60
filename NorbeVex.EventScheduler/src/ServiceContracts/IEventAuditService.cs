using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.Model;
using System.Threading.Tasks;

namespace NorbeVex.EventScheduler.ServiceContracts
{
    /// <summary>
    /// Event audit service interface
    /// </summary>
    [ServiceContract]
    public interface IEventAuditService
    {
        /// <summary>
        /// Gets the event audit by id.
        /// </summary>
        /// <param name="id">Event audit id</param>
        /// <returns>Event</returns>
        [OperationContract]
        Event GetEventAuditById(string id);

        /// <summary>
        /// Gets the event audit by id.
        /// </summary>
        /// <param name="id">Event audit id</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event</returns>
        [OperationContract(Name = "GetEventAuditByIdAndTenantId")]
        Event GetEventAuditById(string id, string tenantId);

        /// <summary>
        /// Creates the event audit.
        /// </summary>
        /// <param name="eventLog">Event log entity</param>
        /// <returns>Generated event audit Id</returns>
        [OperationContract]
        string CreateEventAudit(Event eventLog);

        /// <summary>
        /// Creates the event audit asynchronously.
        /// </summary>
        /// <param name="eventLog">Event log entity</param>
        /// <returns>task</returns>
        [OperationContract]
        Task<string> CreateEventAuditAsync(Event eventLog);

        /// <summary>
        /// Updates the activity event log.
        /// </summary>
        /// <param name="eventLog">The event log.</param>
        [OperationContract]
        void UpdateActivityEventLog(Event eventLog);

        /// <summary>
        /// Gets the event audits.
        /// </summary>
        /// <param name="eventId">Event id</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event log dictionary</returns>
        [OperationContract]
        Dictionary<string, Event> GetEventAudits(string eventId, string tenantId);

        /// <summary>
        /// Gets the event audits by user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>Event log dictionary</returns>
        [OperationContract]
        Dictionary<string, Event> GetEventAuditsByUserId(string userId);

        /// <summary>
        /// Updates the event audit status.
        /// </summary>
        /// <param name="eventAuditId">The event audit id.</param>
        /// <param name="eventAuditStatus">The event audit status.</param>
        [OperationContract]
        void UpdateEventAuditStatus(string eventAuditId, string eventAuditStatus);

        /// <summary>
        /// Gets the event audits.
        /// </summary>
        /// <param name="eventAuditSearchCondition">The event audit search condition.</param>
        /// <returns>Event audit search result</returns>
        [OperationContract]
        EventAuditSearchResult GetEventAuditDetails(EventAuditSearchCondition eventAuditSearchCondition);

        /// <summary>
        /// Search the event audit details asynchronously.
        /// </summary>
        /// <param name="eventAuditSearchCondition">Search condition</param>
        /// <returns>Search result</returns>
        [OperationContract]
        Task<EventAuditSearchResult> GetEventAuditDetailsAsync(EventAuditSearchCondition eventAuditSearchCondition);

        /// <summary>
        /// Searches the event audit details.
        /// </summary>
        /// <param name="eventAuditSearchCondition">Search condition</param>
        /// <returns>Event log dictionary</returns>
        [OperationContract]
        [System.Obsolete("Use GetEventAuditDetails method instead")]
        Dictionary<string, Event> SearchEventAuditDetails(EventAuditSearchCondition eventAuditSearchCondition);

        /// <summary>
        /// Gets the activity event log by event id.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <returns>The activity event log</returns>
        [OperationContract]
        Dictionary<string, Event> GetActivityEventLogByEventId(string eventId);
    }
}

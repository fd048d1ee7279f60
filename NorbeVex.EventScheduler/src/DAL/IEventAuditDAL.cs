using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.Model;
using System.Threading.Tasks;

namespace NorbeVex.EventScheduler.DAL
{
    /// <summary>
    /// Event scheduler DAL
    /// </summary>
    public interface IEventAuditDAL
    {
        /// <summary>
        /// Creates the activity event log.
        /// </summary>
        /// <param name="activityEventLog">The activity event log.</param>
        /// <returns>generated Id</returns>
        string CreateActivityEventLog(Event activityEventLog);

        /// <summary>
        /// Creates the activity event log asynchronously.
        /// </summary>
        /// <param name="eventAudit">Event audit object.</param>
        /// <returns>task</returns>
        Task<string> CreateActivityEventLogAsync(Event eventAudit);

        /// <summary>
        /// Updates the activity log.
        /// </summary>
        /// <param name="activityEventLog">The activity event log.</param>
        void UpdateActivityLog(Event activityEventLog);

        /// <summary>
        /// Searches the activity event details.
        /// </summary>
        /// <param name="searchCondition">Search condition</param>
        /// <returns>Result</returns>
        EventAuditSearchResult SearchActivityEventDetails(EventAuditSearchCondition searchCondition);

        /// <summary>
        /// Search event audit based on the input asynchronously.
        /// </summary>
        /// <param name="searchCondition">Search condition</param>
        /// <returns>Search result</returns>
        Task<EventAuditSearchResult> SearchActivityEventDetailsAsync(EventAuditSearchCondition searchCondition);

        /// <summary>
        /// Updates the event audit status.
        /// </summary>
        /// <param name="eventAuditId">The event audit id.</param>
        /// <param name="eventStatus">The event status.</param>
        void UpdateEventAuditStatus(string eventAuditId, string eventStatus);

        /// <summary>
        /// Updates the activity event log status.
        /// </summary>
        /// <param name="eventSchedulerList">The event scheduler list.</param>
        void UpdateActivityEventLogStatus(System.Collections.Generic.IList<Event> eventSchedulerList);
    }
}

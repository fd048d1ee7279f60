namespace NorbeVex.EventScheduler.Model
{
    /// <summary>
    /// Event scheduler sorting string constants
    /// </summary>
    public static class EventSortStringConstants
    {
        /// <summary>
        /// Event audit created on
        /// </summary>
        public const string EventAuditCreatedOn = "EventAudit_CreatedOn";

        /// <summary>
        /// Event audit event name
        /// </summary>
        public const string EventName = "Event_Name";

        /// <summary>
        /// Event audit event status
        /// </summary>
        public const string EventAuditEventStatus = "EventAudit_EventStatus";
    }
}

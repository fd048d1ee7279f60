namespace NorbeVex.Notification.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// A page of notification audits and, when asked for, the count of all that match.
    /// </summary>
    public class NotificationAuditSearchResult
    {
        public List<NotificationAudit> Result { get; set; }

        public int TotalCount { get; set; }
    }
}

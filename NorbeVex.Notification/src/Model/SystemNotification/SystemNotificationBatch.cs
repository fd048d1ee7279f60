/*
 * System notifications queued together under one NotificationBatch and audit, with the text and
 * map the batch holds.
 */
namespace NorbeVex.Notification.Model.SystemNotification
{
    /// <summary>
    /// System notifications queued together.
    /// </summary>
    public class SystemNotificationBatch
    {
        /// <summary>
        /// Each item keeps its own Content and MapId beside the batch's.
        /// </summary>
        public SystemNotificationDetails[] SystemNotifications { get; set; }

        public NotificationBatch NotificationBatch { get; set; }

        public string AuditId { get; set; }

        public string Content { get; set; }

        public string MapId { get; set; }

        public string CreatedBy { get; set; }

        public string UpdatedBy { get; set; }
    }
}

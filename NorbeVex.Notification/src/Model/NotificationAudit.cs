namespace NorbeVex.Notification.Model
{
    using System;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;

    /// <summary>
    /// The record of one send: what was sent, where to, for which notification and tenant, and its status.
    /// </summary>
    public class NotificationAudit
    {
        public string Id { get; set; }

        public string NotificationId { get; set; }

        public NotificationDetails NotificationDetails { get; set; }

        public string TenantId { get; set; }

        public NotificationContentType NotificationContentType { get; set; }

        public NotificationDestinationType NotificationDestinationType { get; set; }

        public INotificationContent NotificationContent { get; set; }

        public INotificationDestination NotificationDestination { get; set; }

        public NotificationStatus NotificationStatus { get; set; }

        public int BatchCount { get; set; }

        public NotificationBatch BatchDetails { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>A new audit is active; the searches read active audits only.</summary>
        public bool Status { get; set; } = true;
    }
}

namespace NorbeVex.Notification.Model.SystemNotification
{
    using System;

    /// <summary>
    /// One stored system notification: its text, the map it is for and its status.
    /// </summary>
    public class SystemNotificationDetails
    {
        public string Id { get; set; }

        public string BatchId { get; set; }

        public NotificationBatch BatchDetails { get; set; }

        public string Content { get; set; }

        public string MapId { get; set; }

        public SystemNotificationStatus SystemNotificationStatus { get; set; }

        public string StatusMessage { get; set; }

        public string TrackId { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }
    }
}

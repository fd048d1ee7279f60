namespace NorbeVex.Notification.Model
{
    using System;

    /// <summary>
    /// A batch of notifications: its kinds, priority, whether its files are combined, and how far its dispatch got.
    /// </summary>
    public class NotificationBatch
    {
        public string BatchId { get; set; }

        public NotificationContentType ContentType { get; set; }

        public NotificationDestinationType DestinationType { get; set; }

        public Priority Priority { get; set; }

        public bool Combine { get; set; }

        public string Comments { get; set; }

        public DispatchStatus DispatchStatus { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>A new batch is active.</summary>
        public bool Status { get; set; } = true;
    }
}

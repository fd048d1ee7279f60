namespace NorbeVex.Notification.Model.Dispatch
{
    using System;

    /// <summary>
    /// Members every notification destination shares; each destination class names its own type.
    /// </summary>
    [Serializable]
    public abstract class NotificationDestinationBase : INotificationDestination
    {
        public string NotificationDestinationId { get; set; }

        public abstract NotificationDestinationType NotificationDestinationType { get; }

        public string NotificationAuditId { get; set; }

        public string TrackId { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>A new destination is active.</summary>
        public bool? Status { get; set; } = true;
    }
}

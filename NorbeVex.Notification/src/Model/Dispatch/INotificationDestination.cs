namespace NorbeVex.Notification.Model.Dispatch
{
    using System;

    /// <summary>
    /// Base Interface for Notification Destination
    /// </summary>
    public interface INotificationDestination
    {
        /// <summary>
        /// Gets or sets the notification destination id.
        /// </summary>
        /// <value>The notification destination id.</value>
        string NotificationDestinationId { get; set; }

        /// <summary>
        /// Gets the type of the notification destination.
        /// </summary>
        /// <value>The type of the notification destination.</value>
        NotificationDestinationType NotificationDestinationType { get; }

        /// <summary>
        /// Gets or sets the notification audit id.
        /// </summary>
        /// <value>The notification audit id.</value>
        string NotificationAuditId { get; set; }

        /// <summary>
        /// Gets or sets the track id.
        /// </summary>
        /// <remarks>This is used by the sender service to identify the dispatch. For eg, in case of smtp mail, it can be SmtpResponse.</remarks>
        /// <value>The track id.</value>
        string TrackId { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        /// <value>The created on.</value>
        DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        /// <value>The created by.</value>
        string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        /// <value>The updated on.</value>
        Nullable<DateTime> UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        /// <value>The updated by.</value>
        string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        Nullable<bool> Status { get; set; }
    }
}

namespace NorbeVex.Notification.Model.Dispatch
{
    using System.Collections.Generic;

    /// <summary>
    /// This interface defines the properties of IBatchNotificationDestination.
    /// </summary>
    public interface IBatchNotificationDestination : INotificationDestination
    {
        /// <summary>
        /// Gets or sets the notification destination info.
        /// </summary>
        /// <value>The notification destination.</value>
        List<INotificationDestination> NotificationDestinations { get; set; }

        /// <summary>
        /// Gets or sets the notification batch.
        /// </summary>
        /// <value>The notification batch.</value>
        NotificationBatch NotificationBatchDetails { get; set; }

        /// <summary>
        /// Gets or sets the notification destination.
        /// </summary>
        /// <value>The notification destination.</value>
        INotificationDestination CommonNotificationDestination { get; set; }
    }
}

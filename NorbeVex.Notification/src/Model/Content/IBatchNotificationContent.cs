namespace NorbeVex.Notification.Model.Content
{
    using System.Collections.Generic;

    /// <summary>
    /// This interface defines the properties of batch notification content.
    /// </summary>
    public interface IBatchNotificationContent : INotificationContent
    {
        /// <summary>
        /// Gets or sets the notification content.
        /// </summary>
        /// <value>The notification content.</value>
        List<INotificationContent> NotificationContent { get; set; }

        /// <summary>
        /// Gets or sets the common notification content.
        /// </summary>
        /// <value>The common notification content.</value>
        INotificationContent CommonNotificationContent { get; set; }
    }
}

/*
 * Chooses a dispatch manager from a notification's destination type and returns a new instance on
 * every call.
 */
namespace NorbeVex.Notification.NotificationManager.Dispatch
{
    using NorbeVex.Notification.Model;

    /// <summary>
    /// NotificationDispatchFactory class provide services to get notification dispatch managers based on destination type.
    /// </summary>
    public static class NotificationDispatchFactory
    {
        /// <summary>
        /// Gets the dispatch manager.
        /// </summary>
        /// <param name="notificationContentType">Notification content type.</param>
        /// <param name="notificationDestinationType">Notification destination type.</param>
        /// <returns>Returns notification dispatch manager.</returns>
        public static INotificationDispatchManager GetDispatchManager(NotificationContentType notificationContentType, NotificationDestinationType notificationDestinationType)
        {
            // Only the destination type drives the choice; the content type parameter is not used
            // in the selection.
            switch (notificationDestinationType)
            {
                case NotificationDestinationType.Email:
                    return new EmailDispatchManager();

                case NotificationDestinationType.BatchEmail:
                    return new BatchEmailDispatchManager();

                // Ftp and Sftp share FileDispatchManager, so the difference between them has to be
                // handled there or further down, not here.
                case NotificationDestinationType.Ftp:
                case NotificationDestinationType.Sftp:
                    return new FileDispatchManager();

                // BatchFtp and BatchSftp likewise share BatchFtpDispatchManager.
                case NotificationDestinationType.BatchFtp:
                case NotificationDestinationType.BatchSftp:
                    return new BatchFtpDispatchManager();

                case NotificationDestinationType.SystemNotification:
                    return new SystemNotificationDispatchManager();

                case NotificationDestinationType.BatchSystemNotification:
                    return new BatchSystemNotificationDispatchManager();

                // Fax and every unlisted type return null. NotificationDispatchManager passes the
                // result to Guard.Null before using it.
                case NotificationDestinationType.Fax:
                    return null;

                default:
                    return null;
            }
        }
    }
}

/*
 * Maps a NotificationContentType to a content manager, creating a new instance on every call, so
 * callers never share manager state.
 */
namespace NorbeVex.Notification.NotificationManager.Content
{
    using NorbeVex.Notification.Model;

    /// <summary>
    /// NotificationContentManagerFactory class provide services to get notification content managers based on content type.
    /// </summary>
    public static class NotificationContentManagerFactory
    {
        /// <summary>
        /// Gets the content manager.
        /// </summary>
        /// <param name="contentType">Content type.</param>
        /// <returns>Returns notification content manager.</returns>
        public static INotificationContentManager GetContentManager(NotificationContentType contentType)
        {
            // Text, BatchText, File, BatchFile, SystemNotification and BatchSystemNotification
            // each get a dedicated manager. Report and every value not listed get null, so no
            // content processing is available for them.
            switch (contentType)
            {
                case NotificationContentType.Text:
                    return new TextMessageContentManager();

                case NotificationContentType.BatchText:
                    return new BatchTextContentManager();
                
                case NotificationContentType.File:
                    return new FileContentManager();
                case NotificationContentType.BatchFile:
                    return new BatchFileContentManager();
                
                case NotificationContentType.SystemNotification:
                    return new SystemNotificationContentManager();
                
                case NotificationContentType.BatchSystemNotification:
                    return new BatchSystemNotificationContentManager();
                
                case NotificationContentType.Report:
                    // Report is listed on its own but returns the same null as the default case.
                    return null;
                
                default:
                    return null;
            }
        }
    }
}

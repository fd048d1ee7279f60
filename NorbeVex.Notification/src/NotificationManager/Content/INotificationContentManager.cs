/*
 * Declares two content operations that take a notification content object, one with a notification
 * id, a tenant id and a template, the other with a tenant id.
 */
namespace NorbeVex.Notification.NotificationManager.Content
{
    using NorbeVex.Notification.Model;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;
    using NorbeVex.Notification.Model.Email;
    using NorbeVex.Notification.Model.Ftp;

    /// <summary>
    /// The Interface for NotificationContentRequestManager.
    /// </summary>
    public interface INotificationContentManager
    {
        /// <summary>
        /// Returns void, so whatever it builds is written into the passed content or stored
        /// elsewhere.
        /// </summary>
        void InitializeContentFromTemplate(string notificationId, string tenantId, INotificationTemplate notificationTemplate, INotificationContent content);

        void ProcessContent(INotificationContent content, string tenantId);
    }
}

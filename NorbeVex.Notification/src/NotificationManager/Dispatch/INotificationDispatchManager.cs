/*
 * Declares one dispatch operation that takes content, a destination and an audit id and reports
 * its outcome only as a boolean.
 */
namespace NorbeVex.Notification.NotificationManager.Dispatch
{
    using NorbeVex.Notification.Model;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Email;
    using NorbeVex.Notification.Model.Dispatch;

    /// <summary>
    /// The Interface for NotificationDispatchManager.
    /// </summary>
    public interface INotificationDispatchManager
    {
        bool DispatchNotification(INotificationContent notificationContent, INotificationDestination notificationDestination, string auditId);
    }
}

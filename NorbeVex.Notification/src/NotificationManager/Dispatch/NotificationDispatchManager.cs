namespace NorbeVex.Notification.NotificationManager.Dispatch
{
    using NorbeVex.Library;
    using NorbeVex.Notification.Model.Content;
    using NorbeVex.Notification.Model.Dispatch;

    /// <summary>
    /// NotificationDispatchManager class provides services to dispatch notification details.
    /// </summary>
    public static class NotificationDispatchManager
    {
        /// <summary>
        /// Dispatches the notification.
        /// </summary>
        /// <param name="notificationContent">Notification content.</param>
        /// <param name="notificationDestination">Notification destination.</param>
        /// <param name="auditId">Audit id.</param>
        /// <returns>Returns true if success.</returns>
        public static bool DispatchNotification(INotificationContent notificationContent, INotificationDestination notificationDestination, string auditId)
        {
            // Both arguments are dereferenced before any check, so a null argument throws
            // NullReferenceException here.
            INotificationDispatchManager notificationDispatchManager = NotificationDispatchFactory.GetDispatchManager(notificationContent.ContentType, notificationDestination.NotificationDestinationType);
            // A destination type without a handler, such as Fax, fails here with the Guard
            // exception instead of dispatching.
            Guard.Null("notificationDispatchManager", notificationDispatchManager);
            return notificationDispatchManager.DispatchNotification(notificationContent, notificationDestination, auditId);
        }
    }
}

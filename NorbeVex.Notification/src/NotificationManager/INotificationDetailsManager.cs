namespace NorbeVex.Notification.NotificationManager
{
    using NorbeVex.Notification.Model;

    /// <summary>
    /// This interface is used to manage the notification details which contains email,ftp and system notification details
    /// </summary>
    public interface INotificationDetailsManager
    {
        /// <summary>
        /// The overloads narrow the lookup by tenant and then by locale. The one-argument form
        /// takes no tenant, so the notification id alone must be enough to identify the record.
        /// </summary>
        NotificationDetails GetNotificationDetails(string notificationId);
        NotificationDetails GetNotificationDetails(string notificationId, string tenantId);
        NotificationDetails GetNotificationDetails(string notificationId, string tenantId, string localeId);
        /// <summary>
        /// Takes a notification id and returns an id read from the notification master, so callers
        /// can resolve an id before loading details.
        /// </summary>
        string GetNotificationIdFromNotificationMaster(string notificationId);
        string GetNotificationIdFromNotificationMaster(string notificationId, string tenantId);
        /// <summary>
        /// Resolves a notification name to its id. The tenant overload is needed where names repeat
        /// across tenants.
        /// </summary>
        string GetNotificationIdByNotificationName(string notificationName);
        string GetNotificationIdByNotificationName(string notificationName, string tenantId);
    }
}

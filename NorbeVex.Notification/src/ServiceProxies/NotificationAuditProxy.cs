using NorbeVex.Library;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.ServiceContracts;
using System;

namespace NorbeVex.Notification.ServiceProxies
{
    /// <summary>
    /// The proxy class to do the audit and reporting operation
    /// </summary>
    public static class NotificationAuditProxy
    {
        /// <summary>
        /// Log pre notification. Pre notification must be logged before attempting to do any operation based on notification.
        /// </summary>
        /// <param name="notificationAudit">Notification audit details.</param>
        /// <returns>Notification audit id</returns>
        public static string LogPreNotification(NotificationAudit notificationAudit)
        {
            // The implementation is resolved on every call, so a registration change takes effect
            // for the next call.
            Type type = typeof(INotificationAuditService);
            // The cast throws if the registered implementation does not implement the contract.
            INotificationAuditService service = (INotificationAuditService)ServiceLocator.GetServiceImplementation(type);
            // Keep the returned audit id for the matching LogPostNotification call.
            return service.LogPreNotification(notificationAudit);
        }

        /// <summary>
        /// Log post notification. 
        /// </summary>
        /// <param name="notificationAuditId">Notification audit id.</param>
        /// <param name="notificationContent">Notification content user for the notification.</param>
        /// <param name="notificationDestination">Notification destination details given when the notification is sent.</param>
        /// <param name="notificationStatus">Status of notification. </param>
        public static void LogPostNotification(string notificationAuditId, INotificationContent notificationContent, INotificationDestination notificationDestination, NotificationStatus notificationStatus)
        {
            Type type = typeof(INotificationAuditService);
            INotificationAuditService service = (INotificationAuditService)ServiceLocator.GetServiceImplementation(type);
            // Pass the id returned by LogPreNotification for the same notification.
            service.LogPostNotification(notificationAuditId, notificationContent, notificationDestination, notificationStatus);
        }

        /// <summary>
        /// Search notification audits based on the given search condition
        /// </summary>
        /// <param name="notificationAuditSearchCondition">Notification audit search condition</param>
        public static NotificationAuditSearchResult SearchNotificationAuditDetails(NotificationAuditSearchCondition notificationAuditSearchCondition)
        {
            Type type = typeof(INotificationAuditService);
            INotificationAuditService service = (INotificationAuditService)ServiceLocator.GetServiceImplementation(type);
            // Results come back unchanged from the resolved service.
            return service.SearchNotificationAuditDetails(notificationAuditSearchCondition);
        }
    }
}

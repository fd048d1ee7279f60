using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.ServiceContracts;
using NorbeVex.Notification.NotificationManager;

namespace NorbeVex.Notification.Services
{
    /// <summary>
    /// Service for notification audit and reporting
    /// </summary>
    class NotificationAuditService : INotificationAuditService
    {
        #region INotificationAudit Members

        /// <summary>
        /// Log pre notification. Pre notification must be logged before attempting to do any operation based on notification.
        /// </summary>
        /// <param name="notificationAudit">Notification audit details.</param>
        /// <returns></returns>
        public string LogPreNotification(NotificationAudit notificationAudit)
        {
            // Returns the audit id that must be passed to LogPostNotification for the same
            // notification.
            return NotificationAuditManager.LogPreNotification(notificationAudit);
        }

        /// <summary>
        /// Log post notification. 
        /// </summary>
        /// <param name="notificationAuditId">Notification audit id.</param>
        /// <param name="notificationContent">Notification content user for the notification.</param>
        /// <param name="notificationDestination">Notification destination details given when the notification is sent.</param>
        /// <param name="notificationStatus">Status of notification. </param>
        public void LogPostNotification(string notificationAuditId, INotificationContent notificationContent, INotificationDestination notificationDestination, NotificationStatus notificationStatus)
        {
            // Completes the audit record opened by LogPreNotification; the id must come from that
            // earlier call.
            NotificationAuditManager.LogPostNotification(notificationAuditId, notificationContent, notificationDestination, notificationStatus);
        }

        /// <summary>
        /// Search notification audits based on given search condition.
        /// </summary>
        /// <param name="notificationAuditSearchCondition"></param>
        /// <returns></returns>
        public NotificationAuditSearchResult SearchNotificationAuditDetails(NotificationAuditSearchCondition notificationAuditSearchCondition)
        {
            // Filtering and paging follow whatever the search condition holds; this service adds
            // no rules of its own.
            return NotificationAuditManager.SearchNotificationAuditDetails(notificationAuditSearchCondition);
        }
        #endregion

    }
}

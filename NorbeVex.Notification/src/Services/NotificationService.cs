using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.ServiceContracts;
using System.Collections.Generic;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.NotificationManager;

namespace NorbeVex.Notification.Services
{
    /// <summary>
    /// Notification Service implementation
    /// </summary>
    public class NotificationService : INotificationService
    {
        #region INotificationService Members

        /// <summary>
        /// It sends notification based on the given notification id and notification destination details with given content.
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="notificationContent">Notification Content. contains content informatio that needs to sent out</param>
        /// <param name="notificationDestination">Destination information for the notification</param>
        public void SendNotification(string notificationId, string tenantId, INotificationContent notificationContent, INotificationDestination notificationDestination)
        {
            // Sends the given content as is; the Process methods are the ones that merge
            // placeholders.
            NotificationManagerDetails.SendNotification(notificationId, tenantId, notificationContent, notificationDestination);
        }

        /// <summary>
        /// It processes the given notification by merging the given placeholders with the notification message. It performs update if the message is variable otherwise processes the message as such and seands:
        /// 1. If the given notification is email, then the email is sent out to the specified recipient.
        /// 2. If the given notification is ftp, then the email is sent out to the specified recipient.
        /// 3. If the given notification is system notification, then the email is sent out to the specified users.
        /// Make sure the notification details must be configured before invoking this method.
        /// This method has default support for the specified values - $[tenant], $[user].
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="placeholders">List of workflow activity modules</param>
        /// <param name="notificationDestination">Destination information for the notification</param>
        /// <returns></returns>
        public void ProcessAndSendNotification(string notificationId, string tenantId, NotificationPlaceholder placeholders, INotificationDestination notificationDestination)
        {
            // The locale-free overload leaves locale choice to the manager.
            NotificationManagerDetails.ProcessAndSendNotification(notificationId, tenantId, placeholders, notificationDestination);
        }

        /// <summary>
        /// It processes the given notification by merging the given placeholders with the notification message. It performs update if the message is variable otherwise processes the message as such and seands:
        /// 1. If the given notification is email, then the email is sent out to the specified recipient.
        /// 2. If the given notification is ftp, then the email is sent out to the specified recipient.
        /// 3. If the given notification is system notification, then the email is sent out to the specified users.
        /// Make sure the notification details must be configured before invoking this method.
        /// This method has default support for the specified values - $[tenant], $[user].
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="localeId">Locale Id</param>
        /// <param name="placeholders">List of workflow activity modules</param>
        /// <param name="notificationDestination">Destination information for the notification</param>
        /// <returns></returns>
        public void ProcessAndSendNotification(string notificationId, string tenantId, string localeId, NotificationPlaceholder placeholders, INotificationDestination notificationDestination)
        {
            // The locale id selects which localized template is merged.
            NotificationManagerDetails.ProcessAndSendNotification(notificationId, tenantId, localeId, placeholders, notificationDestination);
        }

        /// <summary>
        /// It processes the given notification by merging the given placeholders with the notification message. It performs update if the message is variable otherwise processes the message as such and seands:
        /// 1. If the given notification is email, then the email is sent out to the specified recipient.
        /// 2. If the given notification is ftp, then the email is sent out to the specified recipient.
        /// 3. If the given notification is system notification, then the email is sent out to the specified users.
        /// Make sure the notification details must be configured before invoking this method.
        /// This method has default support for the specified values - $[tenant], $[user].
        /// </summary>
        /// <param name="notificationId"></param>
        /// <param name="tenantId"></param>
        /// <param name="placeholders"></param>
        /// <param name="notificationDestination"></param>
        public void ProcessAndSendBatchNotification(string notificationId, string tenantId, List<NotificationPlaceholder> placeholders, IBatchNotificationDestination notificationDestination)
        {
            // One placeholder set per batch entry, sent to a batch destination.
            NotificationManagerDetails.ProcessAndSendBatchNotification(notificationId, tenantId, placeholders, notificationDestination);
        }

        /// <summary>
        /// It processes the given notification by merging the given placeholders with the notification message. It performs update if the message is variable otherwise processes the message as such and seands:
        /// 1. If the given notification is email, then the email is sent out to the specified recipient.
        /// 2. If the given notification is ftp, then the email is sent out to the specified recipient.
        /// 3. If the given notification is system notification, then the email is sent out to the specified users.
        /// Make sure the notification details must be configured before invoking this method.
        /// This method has default support for the specified values - $[tenant], $[user].
        /// </summary>
        /// <param name="notificationId"></param>
        /// <param name="tenantId"></param>
        /// <param name="localeId"></param>
        /// <param name="placeholders">List of workflow activity modules</param>
        /// <param name="notificationDestination">Destination details for the notification</param>
        public void ProcessAndSendBatchNotification(string notificationId, string tenantId, string localeId, List<NotificationPlaceholder> placeholders, IBatchNotificationDestination notificationDestination)
        {
            // Batch variant that also selects a locale for the template.
            NotificationManagerDetails.ProcessAndSendBatchNotification(notificationId, tenantId, localeId, placeholders, notificationDestination);
        }

        /// <summary>
        /// It processes the given notification by merging the given placeholders with the notification message. It performs update if the message is variable otherwise processes the message as such and seands:
        /// 1. If the given notification is email, then the email is sent out to the specified recipient.
        /// 2. If the given notification is ftp, then the email is sent out to the specified recipient.
        /// 3. If the given notification is system notification, then the email is sent out to the specified users.
        /// Make sure the notification details must be configured before invoking this method.
        /// This method has default support for the specified values - $[tenant], $[user].
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="notificationContent">Notification content. This content contains the merge feilds that need to</param>
        /// <param name="notificationDestination">Destination information for the notification</param>
        public void ProcessAndSendNotification(string notificationId, string tenantId, INotificationContent notificationContent, INotificationDestination notificationDestination)
        {
            // Merge values come from the content object instead of a placeholder set.
            NotificationManagerDetails.ProcessAndSendNotification(notificationId, tenantId, notificationContent, notificationDestination);
        }

        /// <summary>
        /// It processes the given notification by merging the given placeholders with the notification message. It performs update if the message is variable otherwise processes the message as such and seands:
        /// 1. If the given notification is email, then the email is sent out to the specified recipient.
        /// 2. If the given notification is ftp, then the email is sent out to the specified recipient.
        /// 3. If the given notification is system notification, then the email is sent out to the specified users.
        /// Make sure the notification details must be configured before invoking this method.
        /// This method has default support for the specified values - $[tenant], $[user].
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="content">Notification content. This content contains the merge feilds that need to</param>
        /// <param name="notificationDestination">Destination information for the notification</param>
        public void ProcessAndSendBatchNotification(string notificationId, string tenantId, IBatchNotificationContent content, IBatchNotificationDestination notificationDestination)
        {
            // Batch variant whose merge values come from the batch content object.
            NotificationManagerDetails.ProcessAndSendBatchNotification(notificationId, tenantId, content, notificationDestination);
        }

        /// <summary>
        /// Query the notification details and returns notification details
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Notification Details</returns>
        public NotificationDetails GetNotificationDetails(string notificationId, string tenantId)
        {
            // Lookup is scoped to the tenant as well as the id.
            return NotificationManagerDetails.GetNotificationDetails(notificationId, tenantId);
        }

        /// <summary>
        /// Query the notification details and returns notification details
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="localeId">Locale Id</param>
        /// <returns>Notification Details</returns>
        public NotificationDetails GetNotificationDetails(string notificationId, string tenantId, string localeId)
        {
            // Locale-specific variant of the lookup by id.
            return NotificationManagerDetails.GetNotificationDetails(notificationId, tenantId, localeId);
        }
        /// <summary>
        /// Query the notification details by notification name and returns notification details
        /// </summary>
        /// <param name="notificationName">Notification name</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Notification Details</returns>
        public NotificationDetails GetNotificationDetailsByName(string notificationName, string tenantId)
        {
            // Lookup by name, scoped to the tenant.
            return NotificationManagerDetails.GetNotificationDetailsByName(notificationName, tenantId);
        }

        /// <summary>
        /// Query the notification details by notification name and locale id and returns notification details
        /// </summary>
        /// <param name="notificationName">Notification name</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="localeId">Locale Id</param>
        /// <returns>Notification Details</returns>
        public NotificationDetails GetNotificationDetailsByName(string notificationName, string tenantId, string localeId)
        {
            // Locale-specific variant of the lookup by name.
            return NotificationManagerDetails.GetNotificationDetailsByName(notificationName, tenantId, localeId);
        }
        #endregion
    }
}

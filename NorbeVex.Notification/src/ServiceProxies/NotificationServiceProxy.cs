using NorbeVex.Library;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.ServiceContracts;
using System;
using System.Collections.Generic;
using NorbeVex.Notification.Model;

namespace NorbeVex.Notification.ServiceProxies
{
    /// <summary>
    /// The proxy for NotificationService
    /// </summary>
    public static class NotificationServiceProxy
    {
        #region NotificationService Proxy methods


        /// <summary>
        /// It sends notification based on the given notification id and notification destination details with given content.
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="notificationContent">Notification Content. contains content informatio that needs to sent out</param>
        /// <param name="notificationDestination">Destination information for the notification</param>
        public static void SendNotification(string notificationId,string tenantId, INotificationContent notificationContent, INotificationDestination notificationDestination)
        {
            // Each method resolves the notification service afresh through the locator.
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // The content is sent without placeholder merging.
            service.SendNotification(notificationId, tenantId, notificationContent, notificationDestination);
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
        public static void ProcessAndSendNotification(string notificationId, string tenantId, NotificationPlaceholder placeholders, INotificationDestination notificationDestination)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // Placeholders are merged before sending; the notification must already be configured.
            service.ProcessAndSendNotification(notificationId, tenantId, placeholders, notificationDestination);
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
        public static void ProcessAndSendNotification(string notificationId, string tenantId, string localeId, NotificationPlaceholder placeholders, INotificationDestination notificationDestination)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // The locale id selects the localized template to merge.
            service.ProcessAndSendNotification(notificationId, tenantId, localeId, placeholders, notificationDestination);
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
        public static void ProcessAndSendBatchNotification(string notificationId, string tenantId, List<NotificationPlaceholder> placeholders, IBatchNotificationDestination notificationDestination)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // One placeholder set per batch entry.
            service.ProcessAndSendBatchNotification(notificationId, tenantId, placeholders, notificationDestination);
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
        public static void ProcessAndSendBatchNotification(string notificationId, string tenantId, string localeId, List<NotificationPlaceholder> placeholders, IBatchNotificationDestination notificationDestination)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // Batch variant with locale selection.
            service.ProcessAndSendBatchNotification(notificationId, tenantId, localeId, placeholders, notificationDestination);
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
        /// <returns></returns>
        public static void ProcessAndSendNotification(string notificationId,string tenantId, INotificationContent notificationContent, INotificationDestination notificationDestination)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // Merge values come from the content object.
            service.ProcessAndSendNotification(notificationId, tenantId, notificationContent, notificationDestination);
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
        /// <returns></returns>
        public static void ProcessAndSendBatchNotification(string notificationId, string tenantId, IBatchNotificationContent content, IBatchNotificationDestination notificationDestination)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // Batch variant whose merge values come from the batch content.
            service.ProcessAndSendBatchNotification(notificationId, tenantId, content, notificationDestination);
        }

        /// <summary>
        /// Query the notification details and returns notification details
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Notification Details</returns>
        public static NotificationDetails GetNotificationDetails(string notificationId, string tenantId)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // Lookup is scoped to the tenant.
            return service.GetNotificationDetails(notificationId, tenantId);
        }

        /// <summary>
        /// Query the notification details and returns notification details
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="localeId">Locale Id</param>
        /// <returns>Notification Details</returns>
        public static NotificationDetails GetNotificationDetails(string notificationId, string tenantId, string localeId)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // Locale-specific lookup by id.
            return service.GetNotificationDetails(notificationId, tenantId, localeId);
        }

        /// <summary>
        /// Query the notification details by notification name and returns notification details
        /// </summary>
        /// <param name="notificationName">Notification name</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Notification Details</returns>
        public static NotificationDetails GetNotificationDetailsByName(string notificationName, string tenantId)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // Lookup by name, scoped to the tenant.
            return service.GetNotificationDetailsByName(notificationName, tenantId);
        }

        /// <summary>
        /// Query the notification details by notification name and locale id and returns notification details
        /// </summary>
        /// <param name="notificationName">Notification name</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="localeId">Locale Id</param>
        /// <returns>Notification Details</returns>
        public static NotificationDetails GetNotificationDetailsByName(string notificationName, string tenantId, string localeId)
        {
            Type type = typeof(INotificationService);
            INotificationService service = (INotificationService)ServiceLocator.GetServiceImplementation(type);
            // Locale-specific lookup by name.
            return service.GetNotificationDetailsByName(notificationName, tenantId, localeId);
        }
        #endregion
    }
}

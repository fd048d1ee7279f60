using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Notification.Model.Ftp;
using System.Collections.Generic;
using System.ServiceModel;

namespace NorbeVex.Notification.ServiceContracts
{
    /// <summary>
    /// Defines the Service Contract for sending notifications and reading notification details.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(TextMessageContent))]
    [ServiceKnownType(typeof(EmailDestination))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.TextMessageNotificationTemplate))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileContent))]
    [ServiceKnownType(typeof(FtpDestination))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
    [ServiceKnownType(typeof(BatchEmailDestination))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchTextMessageContent))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchFileContent))]
    [ServiceKnownType(typeof(BatchFtpDestination))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.SystemNotificationDestination))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.SystemNotificationContent))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.BatchSystemNotificationDestination))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchSystemNotificationContent))]
    public interface INotificationService
    {
        /// <summary>
        /// Sends the notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="notificationContent">Content of the notification.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        [OperationContract]
        void SendNotification(string notificationId, string tenantId, INotificationContent notificationContent, INotificationDestination notificationDestination);

        /// <summary>
        /// Processes the and send notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        [OperationContract]
        void ProcessAndSendNotification(string notificationId, string tenantId, NotificationPlaceholder placeholders, INotificationDestination notificationDestination);

        /// <summary>
        /// Processes the and send notification with locale id.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        [OperationContract(Name = "ProcessAndSendNotificationWithLocale")]
        void ProcessAndSendNotification(string notificationId, string tenantId, string localeId, NotificationPlaceholder placeholders, INotificationDestination notificationDestination);

        #region ProcessAndSendBatchNotification

        /// <summary>
        /// Processes the and send batch notification.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        [OperationContract]
        void ProcessAndSendBatchNotification(string notificationId, string tenantId, List<NotificationPlaceholder> placeholders, IBatchNotificationDestination notificationDestination);

        /// <summary>
        /// Processes the and send batch notification with locale id.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        [OperationContract(Name = "ProcessAndSendBatchNotificationWithLocale")]
        void ProcessAndSendBatchNotification(string notificationId, string tenantId, string localeId, List<NotificationPlaceholder> placeholders, IBatchNotificationDestination notificationDestination);

        /// <summary>
        /// Processes the and send notification with direct content.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="notificationContent">Content of the notification.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        [OperationContract(Name = "ProcessAndSendNotificationWithDirectContent")]
        void ProcessAndSendNotification(string notificationId, string tenantId, INotificationContent notificationContent, INotificationDestination notificationDestination);

        /// <summary>
        /// Processes the and send batch notification with direct content.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="content">Content of the notification.</param>
        /// <param name="notificationDestination">The notification destination.</param>
        [OperationContract(Name = "ProcessAndSendBatchNotificationWithDirectContent")]
        void ProcessAndSendBatchNotification(string notificationId, string tenantId, IBatchNotificationContent content, IBatchNotificationDestination notificationDestination);

        #endregion

        /// <summary>
        /// Gets the notification details.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [ServiceKnownType(typeof(TextMessageContent))]
        [ServiceKnownType(typeof(EmailDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.TextMessageNotificationTemplate))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileContent))]
        [ServiceKnownType(typeof(FtpDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
        [ServiceKnownType(typeof(BatchEmailDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchTextMessageContent))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchFileContent))]
        [ServiceKnownType(typeof(BatchFtpDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.SystemNotificationDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.SystemNotificationContent))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.BatchSystemNotificationDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchSystemNotificationContent))]
        NotificationDetails GetNotificationDetails(string notificationId, string tenantId);

        /// <summary>
        /// Gets the notification details.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetNotificationDetailsWithLocaleId")]
        [ServiceKnownType(typeof(TextMessageContent))]
        [ServiceKnownType(typeof(EmailDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.TextMessageNotificationTemplate))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileContent))]
        [ServiceKnownType(typeof(FtpDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
        [ServiceKnownType(typeof(BatchEmailDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchTextMessageContent))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchFileContent))]
        [ServiceKnownType(typeof(BatchFtpDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.SystemNotificationDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.SystemNotificationContent))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.BatchSystemNotificationDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchSystemNotificationContent))]
        NotificationDetails GetNotificationDetails(string notificationId, string tenantId, string localeId);

        /// <summary>
        /// Gets the notification details by name.
        /// </summary>
        /// <param name="notificationName">Name of the notification.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [ServiceKnownType(typeof(TextMessageContent))]
        [ServiceKnownType(typeof(EmailDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.TextMessageNotificationTemplate))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileContent))]
        [ServiceKnownType(typeof(FtpDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
        [ServiceKnownType(typeof(BatchEmailDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchTextMessageContent))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchFileContent))]
        [ServiceKnownType(typeof(BatchFtpDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.SystemNotificationDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.SystemNotificationContent))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.BatchSystemNotificationDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchSystemNotificationContent))]
        NotificationDetails GetNotificationDetailsByName(string notificationName, string tenantId);

        /// <summary>
        /// Gets the notification details by name.
        /// </summary>
        /// <param name="notificationName">Name of the notification.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetNotificationDetailsByNameAndLocaleId")]
        [ServiceKnownType(typeof(TextMessageContent))]
        [ServiceKnownType(typeof(EmailDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.TextMessageNotificationTemplate))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileContent))]
        [ServiceKnownType(typeof(FtpDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
        [ServiceKnownType(typeof(BatchEmailDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchTextMessageContent))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchFileContent))]
        [ServiceKnownType(typeof(BatchFtpDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.SystemNotificationDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.SystemNotificationContent))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.BatchSystemNotificationDestination))]
        [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchSystemNotificationContent))]
        NotificationDetails GetNotificationDetailsByName(string notificationName, string tenantId, string localeId);
    }
}

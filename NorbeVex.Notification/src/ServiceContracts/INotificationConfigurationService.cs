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
    /// Defines the Service Contract for NotificationMaster related Objects.
    /// All Service Operations related to NotificationMaster entity will be defined in this Interface.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(TextMessageContent))]
    [ServiceKnownType(typeof(EmailDestination))]
    [ServiceKnownType(typeof(BatchTextMessageContent))]
    [ServiceKnownType(typeof(FileContent))]
    [ServiceKnownType(typeof(FtpDestination))]
    [ServiceKnownType(typeof(BatchFileContent))]
    [ServiceKnownType(typeof(BatchEmailDestination))]
    [ServiceKnownType(typeof(BatchFtpDestination))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.TextMessageNotificationTemplate))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.FileNotificationTemplate))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.SystemNotificationDestination))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.SystemNotificationContent))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Dispatch.BatchSystemNotificationDestination))]
    [ServiceKnownType(typeof(NorbeVex.Notification.Model.Content.BatchSystemNotificationContent))]
    public interface INotificationConfigurationService
    {
        /// <summary>
        /// Configures the email details.
        /// </summary>
        /// <param name="notificationDetails">The notification details.</param>
        /// <param name="emailDetails">The email details.</param>
        [OperationContract]
        void ConfigureEmailDetails(NotificationDetails notificationDetails, EmailDetails emailDetails);

        /// <summary>
        /// Configures the FTP details.
        /// </summary>
        /// <param name="notificationDetails">The notification details.</param>
        /// <param name="ftpDetails">The FTP details.</param>
        [OperationContract]
        void ConfigureFtpDetails(NotificationDetails notificationDetails, FtpDetails ftpDetails);

        /// <summary>
        /// Takes a system notification destination and content directly, because unlike email and
        /// FTP there is no separate details type for system notifications in this contract. Both
        /// types are registered as known types on this contract.
        /// </summary>
        [OperationContract]
        void ConfigureSystemNotificationDetails(NotificationDetails notificationDetails, SystemNotificationDestination systemNotificationDestination, SystemNotificationContent systemNotificationContent);

        /// <summary>
        /// Configures the notification master.
        /// </summary>
        /// <param name="notificationDetails">The notification details.</param>
        /// <returns></returns>
        [OperationContract]
        string ConfigureNotificationMaster(NotificationDetails notificationDetails);

        /// <summary>
        /// Removes the configuration.
        /// </summary>
        /// <param name="NotificationDetailsNotificationId">The notification details notification id.</param>
        [OperationContract]
        void RemoveConfiguration(string NotificationDetailsNotificationId);

        /// <summary>
        /// Gets the notification master details by tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        List<NotificationDetails> GetNotificationMasterDetailsByTenantId(string tenantId);

        /// <summary>
        /// Gets the notification master details by id.
        /// </summary>
        /// <param name="notificationMasterId">The notification master id.</param>
        /// <returns></returns>
        [OperationContract]
        NotificationDetails GetNotificationMasterDetailsById(string notificationMasterId);

        /// <summary>
        /// Updates the notification master details.
        /// </summary>
        /// <param name="notificationDetails">The notification details.</param>
        /// <returns></returns>
        [OperationContract]
        string UpdateNotificationMasterDetails(NotificationDetails notificationDetails);

        /// <summary>
        /// Updates the email dispatch details.
        /// </summary>
        /// <param name="emailDestination">The email destination.</param>
        /// <returns></returns>
        [OperationContract]
        string UpdateEmailDispatchDetails(EmailDestination emailDestination);

        /// <summary>
        /// Updates the email details.
        /// </summary>
        /// <param name="emailDestination">The email destination.</param>
        /// <param name="notificationContent">Content of the notification.</param>
        /// <param name="emailContent">Content of the email.</param>
        /// <returns></returns>
        [OperationContract]
        string UpdateEmailDetails(EmailDestination emailDestination, TextMessageContent notificationContent, string emailContent);

        /// <summary>
        /// Updates the FTP details.
        /// </summary>
        /// <param name="ftpDestination">The FTP destination.</param>
        /// <param name="fileContent">Content of the file.</param>
        /// <returns></returns>
        [OperationContract]
        string UpdateFtpDetails(FtpDestination ftpDestination, FileContent fileContent);
    }
}

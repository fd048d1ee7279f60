/*
 * Declares the WCF contract for notification audits: logging an audit entry, recording a status
 * against an audit id together with its content and destination, and searching audit entries. The
 * ServiceKnownType list names the concrete content, destination and template classes allowed
 * behind the interface-typed parameters and results. WCF serialization rejects a concrete type
 * missing from that list, so a new implementation has to be listed here before it can be passed.
 */
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using System.ServiceModel;

namespace NorbeVex.Notification.ServiceContracts
{
    /// <summary>
    /// Defines the Service Contract for NotificationAudit related Objects.
    /// All Service Operations related to NotificationAudit entity will be defined in this Interface.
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
    public interface INotificationAuditService
    {
        /// <summary>
        /// The NotificationAudit reaches the service as a serialized copy, so anything the service
        /// produces comes back to the caller only through the returned string.
        /// </summary>
        [OperationContract]
        string LogPreNotification(NotificationAudit notificationAudit);

        /// <summary>
        /// Content and destination are interfaces, so the objects sent must be among the listed
        /// known types; NotificationStatus marks every value with EnumMember, and a new value needs
        /// that attribute too to be serialized.
        /// </summary>
        [OperationContract]
        void LogPostNotification(string notificationAuditId, INotificationContent notificationContent, INotificationDestination notificationDestination, NotificationStatus notificationStatus);

        /// <summary>
        /// Lists the same fourteen known types as the contract, in the same order, so the search
        /// result can carry any of those content, destination or template classes.
        /// </summary>
        [OperationContract]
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
        NotificationAuditSearchResult SearchNotificationAuditDetails(NotificationAuditSearchCondition notificationAuditSearchCondition);

    }
}

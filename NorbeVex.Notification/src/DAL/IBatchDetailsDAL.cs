/*
 * Declares the data-access contracts of the notification service: item and batch stores for email,
 * FTP and system notifications, notification definitions, audit and batch records, locale
 * templates and templates, plus a few string constants. Nothing here is implemented;
 * EmailQueueService obtains implementations through DALImplementationFactory.GetDALImplementation
 * with an interface type and a cast. The email, FTP and system notification interfaces share one
 * shape: they add single and batch items, write statuses, record dispatched and undispatched
 * items, read open items and read per-batch counts by status.
 */
#region NameSpaces

using System.Collections.Generic;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Content;
using NorbeVex.Notification.Model.Dispatch;
using NorbeVex.Notification.Model.Email;
using NorbeVex.Notification.Model.Ftp;
using NorbeVex.Notification.Model.SystemNotification;

#endregion

namespace NorbeVex.Notification.DAL
{
    /// <summary>
    /// EmailQueueService uses five members: GetOpenStatusEmails to fill its queue,
    /// UpdateBatchEmailDetails for every status change, UpdateDispatchedEmails and
    /// UpdateUndispatchedEmails for the Success and Failure lists after sending, and
    /// GetBatchDetailsCountWithEmailStatus for the batch completion check.
    /// </summary>
    public interface IEmailDetailsDAL
    {
        string AddEmailDetails(EmailDetails emailDetails);
        void UpdateEmailDetails(EmailDetails emailDetails);
        void AddBatchEmailDetails(EmailBatch emailBatch);
        /// <summary>
        /// Every caller in EmailQueueService sets EmailStatus on each item before passing the list,
        /// so this call receives the new status on the objects themselves.
        /// </summary>
        void UpdateBatchEmailDetails(System.Collections.Generic.List<EmailDetails> emailList);
        /// <summary>
        /// Called with the Success list after each SmtpPassword has been passed through
        /// EncryptPassword; UpdateUndispatchedEmails receives the Failure list prepared the same
        /// way.
        /// </summary>
        void UpdateDispatchedEmails(System.Collections.Generic.List<EmailDetails> successList);
        List<EmailDetails> GetProcessedEmailsList(string batchId);
        /// <summary>
        /// EmailQueueService runs DecryptPassword on each returned item's SmtpPassword right after
        /// this call.
        /// </summary>
        List<EmailDetails> GetOpenStatusEmails();
        void UpdateUndispatchedEmails(System.Collections.Generic.List<EmailDetails> failureEmailList);
        /// <summary>
        /// The outer key is a batch id and the inner map counts items per status. EmailQueueService
        /// treats a batch as finished when its inner map is non-empty and lacks the Open,
        /// InProgress and Queued keys, so a zero count stored under one of those keys still keeps
        /// the batch open.
        /// </summary>
        Dictionary<string, Dictionary<EmailStatus, int>> GetBatchDetailsCountWithEmailStatus();
    }

    /// <summary>
    /// Has the same members as IEmailDetailsDAL, with FtpDetails, BatchFtp and FtpStatus in place
    /// of the email types, plus GetBatchFtpDetailsForBatchId, which returns a single FtpDetails for
    /// a batch id.
    /// </summary>
    public interface IFtpDetailsDAL
    {
        string AddFtpDetails(FtpDetails ftpDetails);

        void UpdateFtpDetails(FtpDetails ftpDetails);

        void AddBatchFtpDetails(BatchFtp ftpBatch);

        void UpdateBatchFtpDetails(System.Collections.Generic.List<FtpDetails> ftpList);

        void UpdateDispatchedFtpDetails(System.Collections.Generic.List<FtpDetails> successfulFtpDetailsList);

        void UpdateUndispatchedFtpDetails(System.Collections.Generic.List<FtpDetails> failureFtpDetailsList);

        List<FtpDetails> GetProcessedFtpList(string batchId);        

        List<FtpDetails> GetOpenStatusFtpDetails();

        /// <summary>
        /// Same shape as the email count map: keyed by batch id, then by FtpStatus.
        /// </summary>
        Dictionary<string, Dictionary<FtpStatus, int>> GetBatchDetailsCountWithFtpStatus();

        FtpDetails GetBatchFtpDetailsForBatchId(string batchId);

    }

    /// <summary>
    /// Many members take a tenantId; GetNotificationDetails is overloaded with and without one, and
    /// CheckDuplicateNotificationName and CheckTenantId answer with a bool.
    /// </summary>
    public interface INotificationDetailsDAL
    {
        NotificationDetails GetNotificationDetails(string notificationId);
        NotificationDetails GetNotificationDetails(string notificationId, string tenantId);
        TextMessageContent GetTextContentDetails(string notificationContentId);
        FileContent GetFileContentDetails(string notificationContentId);
        SystemNotificationContent GetSystemNotificationContentDetails(string notificationContentId);
        EmailDestination GetEmailDestinationDetails(string notificationDestinationId);
        FtpDestination GetFtpDestinationDetails(string notificationDestinationId);        
        SystemNotificationDestination GetSystemNotificationDestinationDetails(string notificationDestinationId);
        string GetNotificationIdFromNotificationMaster(string notificationId, string tenantId);
        string GetNotificationIdByNotificationName(string notificationName, string tenantId);
        /// <summary>
        /// AddEmailNotification, AddFtpNotification and AddSystemNotification each pair the
        /// NotificationDetails with the record types of their own channel and return nothing.
        /// </summary>
        void AddEmailNotification(NotificationDetails notificationDetails, EmailDetails emailDetails);
        void AddFtpNotification(NotificationDetails notificationDetails, FtpDetails ftpDetails);
        void AddSystemNotification(NotificationDetails notificationDetails, SystemNotificationDestination systemNotificationDestination, SystemNotificationContent systemNotificationContent);
        void UpdateSystemNotification(NotificationDetails notificationDetails, SystemNotificationDestination systemNotificationDestination, SystemNotificationContent systemNotificationContent);
        string AddNotificationMaster(NotificationDetails notificationDetails);
        void AddNotificationDetails(NotificationDetails notificationDetails);
        void UpdateNotificationDetails(NotificationDetails notificationDetails);
        void RemoveNotificationConfiguration(string notificationMasterId);
        string EditNotificationMasterDetails(NotificationDetails notificationDetails);
        string EditEmailDispatchDetails(EmailDestination emailDestination);
        List<NotificationDetails> GetNotificationMasterDetails();
        List<NotificationDetails> GetNotificationMasterDetailsByTenantId(string tenantId);
        List<EmailDestination> GetEmailDispatchDetails(string tenantId);
        NotificationDetails GetNotificationMasterDetailsById(string notificationMasterId);
        string EditEmailDetails(EmailDestination emailDestination, TextMessageContent notificationContent, string content);
        string EditFtpDetails(FtpDestination ftpDestination, FileContent fileContent);
        bool CheckDuplicateNotificationName(string notificationName, string notificationId, string tenantId);
        bool CheckTenantId(string notificationId, string tenantId);
    }

    #region INotificationAuditDetailsDAL Interface
    /// <summary>
    /// EmailQueueService uses two members: GetNotificationBatchDetails, given an array of batch
    /// ids, and the dictionary overload of UpdateNotificationBatchDispatchedStatus, given a
    /// DispatchStatus per BatchId.
    /// </summary>
    public interface INotificationAuditDetailsDAL
    {
        #region Add notifications

        #region Add pre notifications 
        string LogPreNotification(NotificationAudit notificationAudit);
        void UpdateNotificationAuditDetailsStatus(string notificationAuditId, NotificationStatus notificationStatus, string notificationAuditUpdatedBy);
        #endregion
    

        string AddNotificationContent(Model.Content.INotificationContent notificationContent);

        string AddTextMessageContent(Model.Content.TextMessageContent textMessageContent);

        string AddSystemNotificationContent(Model.Content.SystemNotificationContent systemNotificationContent);

        string AddFileContent(Model.Content.FileContent fileContent);

        string AddNotificationDispatch(Model.Dispatch.INotificationDestination notificationDestination);
        string AddEmailNotificationDispatch(Model.Dispatch.EmailDestination emailDestination);
        string AddFtpNotificationDispatch(Model.Dispatch.FtpDestination ftpDestination);
        string AddSystemNotificationDispatch(Model.Dispatch.SystemNotificationDestination systemNotificationDestination);

        void UpdateAuditDetails(string batchId, string auditId, string updatedUserId);

        string AddNotificationBatchDetails(NotificationBatch notificationBatch);

        string GetAuditId(string batchId);

        string AddNotificationFailureDetails(string notificationAuditId, string serializedNotificationContent, string serializedNotificationDestination, string userId, string trackId);

        /// <summary>
        /// EmailQueueService calls this with the ids of finished batches and reads only the
        /// returned values, using each record's BatchId rather than the key; a null or empty result
        /// skips the update.
        /// </summary>
        Dictionary<string, NotificationBatch> GetNotificationBatchDetails(string[] batchIds);

        /// <summary>
        /// Bulk form of the overload below; EmailQueueService passes Completed for every entry.
        /// </summary>
        void UpdateNotificationBatchDispatchedStatus(Dictionary<string, DispatchStatus> notificationBatchDispatchedStatus);

        /// <summary>
        /// Single-batch form, taking one id and one status.
        /// </summary>
        void UpdateNotificationBatchDispatchedStatus(string batchId, DispatchStatus dispatchedStatus);
        /// <summary>
        /// Takes one FtpDetails, unlike IFtpDetailsDAL.AddBatchFtpDetails, which takes a BatchFtp.
        /// </summary>
        void AddBatchFtpDetails(FtpDetails ftpDetails);

        /// <summary>
        /// Groups audit records by NotificationStatus; GetNotificationAuditDetails keys them by
        /// string instead, and GetNotificationAuditDetailsCount returns only a count, all three
        /// filtered by a NotificationAuditSearchCondition.
        /// </summary>
        Dictionary<NotificationStatus, List<NotificationAudit>> GetNotificationAuditDetailsWithNotificationStatus(NotificationAuditSearchCondition notificationAuditSearchCondition);

        Dictionary<string, NotificationAudit> GetNotificationAuditDetails(NotificationAuditSearchCondition notificationAuditSearchCondition);

        int GetNotificationAuditDetailsCount(NotificationAuditSearchCondition notificationAuditSearchCondition);
        /// <summary>
        /// Bulk reads that take arrays of ids and return maps keyed by string, with values typed as
        /// the content and destination interfaces rather than the concrete classes.
        /// </summary>
        Dictionary<string, Model.Content.INotificationContent> GetNotificationContentDetails(string[] contentIds);

        Dictionary<string, Model.Dispatch.INotificationDestination> GetNotificationDestinationDetails(string[] destinationIds);

        void UpdateNotificationAuditStatus(Dictionary<string, DispatchStatus> dispatchStatuses);
        /// <summary>
        /// Each of these four takes a content and destination pair for one channel, the first
        /// through the two interfaces and the others through concrete types, and returns one
        /// string.
        /// </summary>
        string AddNotificationContentAndDispatch(Model.Content.INotificationContent notificationContent, Model.Dispatch.INotificationDestination notificationDestination);
        string AddTextMessageContentAndDispatch(Model.Content.TextMessageContent textMessageContent, Model.Dispatch.EmailDestination emailDestination);
        string AddFileContentAndDispatch(Model.Content.FileContent fileContent, Model.Dispatch.FtpDestination ftpDestination);
        string AddSystemNotificationContentAndDispatch(Model.Content.SystemNotificationContent systemNotificationContent, Model.Dispatch.SystemNotificationDestination systemNotificationDestination);
        #endregion
    }
    #endregion

    #region ILocaleTemplateDAL Interface
    /// <summary>
    /// GetLocaleTemplateByLocaleId takes a template id and a locale id and returns one
    /// LocaleTemplate; GetLocaleTemplates takes only the template id and returns a list.
    /// </summary>
    public interface ILocaleTemplateDAL
    {
        Model.LocaleTemplate GetLocaleTemplateByLocaleId(string templateId, string localeId);
        List<Model.LocaleTemplate> GetLocaleTemplates(string templateId);

        void AddLocaleTemplate(Model.LocaleTemplate localeTemplate);
        string GetNotificationTemplateId(string notificationMasterId);
        string UpdateLocaleTemplate(Model.LocaleTemplate localeTemplate);

        string DeleteLocaleTemplate(string localeId, string templateId);
    }
    #endregion

    #region INotificationTemplateDAL Interface
    /// <summary>
    /// Every lookup takes a NotificationContentType; the two GetTemplateDetails overloads differ by
    /// a localeId, and GetTemplateByTemplateName also takes a localeId and a tenantId.
    /// </summary>
    public interface INotificationTemplateDAL
    {
        Model.Content.INotificationTemplate GetTemplateDetails(string templateId, NotificationContentType contentType);

        Model.Content.INotificationTemplate GetTemplateByTemplateName(string templateName, string localeId, string tenantId, NotificationContentType contentType);

        Model.Content.INotificationTemplate GetTemplateDetails(string templateId, string localeId, NotificationContentType contentType);
    }
    #endregion

    /// <summary>
    /// Has the same members as IEmailDetailsDAL, with the system notification types and
    /// SystemNotificationStatus in place of the email ones, and no extra members.
    /// </summary>
    public interface ISystemNotificationDAL
    {
        string AddSystemNotificationDetails(SystemNotificationDetails systemNotificationDetails);

        void UpdateSystemNotificationDetails(SystemNotificationDetails systemNotificationDetails);

        void AddBatchSystemNotificationDetails(SystemNotificationBatch systemNotificationBatch);

        void UpdateBatchSystemNotificationDetails(System.Collections.Generic.List<SystemNotificationDetails> systemNotificationList);

        void UpdateDispatchedSystemNotifications(System.Collections.Generic.List<SystemNotificationDetails> successList);

        List<SystemNotificationDetails> GetProcessedSystemNotificationList(string batchId);

        List<SystemNotificationDetails> GetOpenStatusSystemNotification();

        void UpdateUndispatchedSystemNotification(System.Collections.Generic.List<SystemNotificationDetails> failureSystemNotificationList);

        Dictionary<string, Dictionary<SystemNotificationStatus, int>> GetBatchDetailsCountWithSystemNotificationStatus();

    }

    #region NotificationDalConstants
    /// <summary>
    /// NotificationDalConstants : Contains the constant values used in the DAL of the
    /// NotificationRuleEngine.
    /// </summary>
    public static class NotificationDalConstants
    {
        public const string ConnectionString = "NorbeVexConnectionString";
        public const string BatchFolderPath = "BatchFolderPath";
        public const string DefaultLocaleId = "a1d85bdf-986a-427d-961f-6ff7df839c53";
    }
    #endregion
}

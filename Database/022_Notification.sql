-- Notifications (022 NorbeVex.Notification): the configured notifications (master, details, their
-- content and destination of each kind), templates and their locale texts, the audit of every
-- send with its content, dispatch and failure rows, and the email, FTP and system notification
-- records with their batches, with the columns the notification DALs read and write. Loaded by
-- the SQL Server stand-in (stubs/SqlServer) at its start; plain T-SQL.

CREATE TABLE [dbo].[BatchFtpDetails] (
    BatchFtpDetails_BatchId UNIQUEIDENTIFIER NULL,
    BatchFtpDetails_FileName NVARCHAR(255) NULL,
    BatchFtpDetails_FilePath NVARCHAR(MAX) NULL,
    BatchFtpDetails_FtpAddress NVARCHAR(MAX) NULL,
    BatchFtpDetails_FtpPassword NVARCHAR(MAX) NULL,
    BatchFtpDetails_FtpStatus INT NULL,
    BatchFtpDetails_FtpUserName NVARCHAR(255) NULL,
    BatchFtpDetails_IsSecured BIT NULL,
    BatchFtpDetails_StatusMessage NVARCHAR(MAX) NULL,
    BatchFtpDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    BatchFtpDetails_CreatedOn DATETIME NULL,
    BatchFtpDetails_Status BIT NULL,
    BatchFtpDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    BatchFtpDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[EmailContentDetails] (
    EmailContentDetails_AttachmentFileFolderPath NVARCHAR(MAX) NULL,
    EmailContentDetails_AttachmentFiles NVARCHAR(MAX) NULL,
    EmailContentDetails_Content NVARCHAR(MAX) NULL,
    EmailContentDetails_ContentDetailsId UNIQUEIDENTIFIER NULL,
    EmailContentDetails_RuleSetCode NVARCHAR(255) NULL,
    EmailContentDetails_Subject NVARCHAR(255) NULL,
    EmailContentDetails_TemplateId UNIQUEIDENTIFIER NULL,
    EmailContentDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    EmailContentDetails_CreatedOn DATETIME NULL,
    EmailContentDetails_Status BIT NULL,
    EmailContentDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    EmailContentDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[EmailDetails] (
    EmailDetails_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EmailDetails_AttachmentFileFolderPath NVARCHAR(MAX) NULL,
    EmailDetails_AttachmentFiles NVARCHAR(MAX) NULL,
    EmailDetails_BatchId UNIQUEIDENTIFIER NULL,
    EmailDetails_Bcc NVARCHAR(MAX) NULL,
    EmailDetails_Content NVARCHAR(MAX) NULL,
    EmailDetails_EmailStatus INT NULL,
    EmailDetails_EnableSSL BIT NULL,
    EmailDetails_PortNumber INT NULL,
    EmailDetails_Recipient NVARCHAR(MAX) NULL,
    EmailDetails_SecondaryRecipient NVARCHAR(MAX) NULL,
    EmailDetails_Sender NVARCHAR(255) NULL,
    EmailDetails_SmtpAddress NVARCHAR(255) NULL,
    EmailDetails_SmtpPassword NVARCHAR(MAX) NULL,
    EmailDetails_SmtpUserName NVARCHAR(255) NULL,
    EmailDetails_StatusMessage NVARCHAR(MAX) NULL,
    EmailDetails_Subject NVARCHAR(255) NULL,
    EmailDetails_TrackId NVARCHAR(255) NULL,
    EmailDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    EmailDetails_CreatedOn DATETIME NULL,
    EmailDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    EmailDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[EmailDispatchDetails] (
    EmailDispatchDetails_Bcc NVARCHAR(MAX) NULL,
    EmailDispatchDetails_DispatchDetailsId UNIQUEIDENTIFIER NULL,
    EmailDispatchDetails_EnableSSL BIT NULL,
    EmailDispatchDetails_PortNumber INT NULL,
    EmailDispatchDetails_RecipientAddress NVARCHAR(MAX) NULL,
    EmailDispatchDetails_SecondaryRecipientAddress NVARCHAR(MAX) NULL,
    EmailDispatchDetails_SenderAddress NVARCHAR(255) NULL,
    EmailDispatchDetails_SmtpAddress NVARCHAR(255) NULL,
    EmailDispatchDetails_SmtpPassword NVARCHAR(MAX) NULL,
    EmailDispatchDetails_SmtpUserName NVARCHAR(255) NULL,
    EmailDispatchDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    EmailDispatchDetails_CreatedOn DATETIME NULL,
    EmailDispatchDetails_Status BIT NULL,
    EmailDispatchDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    EmailDispatchDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[EmailNotificationDispatch] (
    EmailNotificationDispatch_Bcc NVARCHAR(MAX) NULL,
    EmailNotificationDispatch_EnableSSL BIT NULL,
    EmailNotificationDispatch_NotificationDispatchId UNIQUEIDENTIFIER NULL,
    EmailNotificationDispatch_PortNumber INT NULL,
    EmailNotificationDispatch_RecipientAddress NVARCHAR(MAX) NULL,
    EmailNotificationDispatch_SecondaryRecipientAddress NVARCHAR(MAX) NULL,
    EmailNotificationDispatch_SenderAddress NVARCHAR(255) NULL,
    EmailNotificationDispatch_SmtpAddress NVARCHAR(255) NULL,
    EmailNotificationDispatch_SmtpPassword NVARCHAR(MAX) NULL,
    EmailNotificationDispatch_SmtpUserName NVARCHAR(255) NULL,
    EmailNotificationDispatch_CreatedBy UNIQUEIDENTIFIER NULL,
    EmailNotificationDispatch_CreatedOn DATETIME NULL,
    EmailNotificationDispatch_Status BIT NULL,
    EmailNotificationDispatch_UpdatedBy UNIQUEIDENTIFIER NULL,
    EmailNotificationDispatch_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[FileContentDetails] (
    FileContentDetails_ContentDetailsId UNIQUEIDENTIFIER NULL,
    FileContentDetails_FileName NVARCHAR(255) NULL,
    FileContentDetails_FilePath NVARCHAR(MAX) NULL,
    FileContentDetails_FileTemplateId UNIQUEIDENTIFIER NULL,
    FileContentDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    FileContentDetails_CreatedOn DATETIME NULL,
    FileContentDetails_Status BIT NULL,
    FileContentDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    FileContentDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[FileNotificationContent] (
    FileNotificationContent_ArchivedFilePath NVARCHAR(MAX) NULL,
    FileNotificationContent_FileName NVARCHAR(255) NULL,
    FileNotificationContent_FileType NVARCHAR(255) NULL,
    FileNotificationContent_NotificationContentId UNIQUEIDENTIFIER NULL,
    FileNotificationContent_CreatedBy UNIQUEIDENTIFIER NULL,
    FileNotificationContent_CreatedOn DATETIME NULL,
    FileNotificationContent_Status BIT NULL,
    FileNotificationContent_UpdatedBy UNIQUEIDENTIFIER NULL,
    FileNotificationContent_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[FtpDetails] (
    FtpDetails_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    FtpDetails_BatchId UNIQUEIDENTIFIER NULL,
    FtpDetails_FileName NVARCHAR(255) NULL,
    FtpDetails_FilePath NVARCHAR(MAX) NULL,
    FtpDetails_FtpAddress NVARCHAR(MAX) NULL,
    FtpDetails_FtpPassword NVARCHAR(MAX) NULL,
    FtpDetails_FtpStatus INT NULL,
    FtpDetails_FtpUserName NVARCHAR(255) NULL,
    FtpDetails_IsSecured BIT NULL,
    FtpDetails_StatusMessage NVARCHAR(MAX) NULL,
    FtpDetails_TrackId NVARCHAR(255) NULL,
    FtpDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    FtpDetails_CreatedOn DATETIME NULL,
    FtpDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    FtpDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[FtpDispatchDetails] (
    FtpDispatchDetails_DispatchDetailsId UNIQUEIDENTIFIER NULL,
    FtpDispatchDetails_FtpAddress NVARCHAR(MAX) NULL,
    FtpDispatchDetails_IsSecured BIT NULL,
    FtpDispatchDetails_Password NVARCHAR(MAX) NULL,
    FtpDispatchDetails_UserName NVARCHAR(255) NULL,
    FtpDispatchDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    FtpDispatchDetails_CreatedOn DATETIME NULL,
    FtpDispatchDetails_Status BIT NULL,
    FtpDispatchDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    FtpDispatchDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[FtpNotificationDispatch] (
    FtpNotificationDispatch_FtpAddress NVARCHAR(MAX) NULL,
    FtpNotificationDispatch_IsSecured BIT NULL,
    FtpNotificationDispatch_NotificationDispatchId UNIQUEIDENTIFIER NULL,
    FtpNotificationDispatch_Password NVARCHAR(MAX) NULL,
    FtpNotificationDispatch_UserName NVARCHAR(255) NULL,
    FtpNotificationDispatch_CreatedBy UNIQUEIDENTIFIER NULL,
    FtpNotificationDispatch_CreatedOn DATETIME NULL,
    FtpNotificationDispatch_Status BIT NULL,
    FtpNotificationDispatch_UpdatedBy UNIQUEIDENTIFIER NULL,
    FtpNotificationDispatch_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[LocaleTemplate] (
    LocaleTemplate_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LocaleTemplate_Content NVARCHAR(MAX) NULL,
    LocaleTemplate_LocaleId UNIQUEIDENTIFIER NULL,
    LocaleTemplate_LocaleName NVARCHAR(255) NULL,
    LocaleTemplate_TemplateId UNIQUEIDENTIFIER NULL,
    LocaleTemplate_CreatedBy UNIQUEIDENTIFIER NULL,
    LocaleTemplate_CreatedOn DATETIME NULL,
    LocaleTemplate_Status BIT NULL,
    LocaleTemplate_UpdatedBy UNIQUEIDENTIFIER NULL,
    LocaleTemplate_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[NotificationAudit] (
    NotificationAudit_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationAudit_NotificationBatchCount INT NULL,
    NotificationAudit_NotificationBatchId UNIQUEIDENTIFIER NULL,
    NotificationAudit_NotificationContentType INT NULL,
    NotificationAudit_NotificationDispatchType INT NULL,
    NotificationAudit_NotificationId UNIQUEIDENTIFIER NULL,
    NotificationAudit_NotificationStatus INT NULL,
    NotificationAudit_TenantId UNIQUEIDENTIFIER NULL,
    NotificationAudit_CreatedBy UNIQUEIDENTIFIER NULL,
    NotificationAudit_CreatedOn DATETIME NULL,
    NotificationAudit_Status BIT NULL,
    NotificationAudit_UpdatedBy UNIQUEIDENTIFIER NULL,
    NotificationAudit_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[NotificationAuditFailure] (
    NotificationAuditFailure_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationAuditFailure_NotificationAuditId UNIQUEIDENTIFIER NULL,
    NotificationAuditFailure_NotificationContent NVARCHAR(MAX) NULL,
    NotificationAuditFailure_NotificationDispatch NVARCHAR(MAX) NULL,
    NotificationAuditFailure_TrackId NVARCHAR(255) NULL,
    NotificationAuditFailure_CreatedBy UNIQUEIDENTIFIER NULL,
    NotificationAuditFailure_CreatedOn DATETIME NULL,
    NotificationAuditFailure_Status BIT NULL,
    NotificationAuditFailure_UpdatedBy UNIQUEIDENTIFIER NULL,
    NotificationAuditFailure_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[NotificationBatch] (
    NotificationBatch_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationBatch_Combine BIT NULL,
    NotificationBatch_Comments NVARCHAR(MAX) NULL,
    NotificationBatch_DispatchedStatus INT NULL,
    NotificationBatch_NotificationContentType INT NULL,
    NotificationBatch_NotificationDispatchType INT NULL,
    NotificationBatch_Priority INT NULL,
    NotificationBatch_CreatedBy UNIQUEIDENTIFIER NULL,
    NotificationBatch_CreatedOn DATETIME NULL,
    NotificationBatch_Status BIT NULL,
    NotificationBatch_UpdatedBy UNIQUEIDENTIFIER NULL,
    NotificationBatch_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[NotificationContent] (
    NotificationContent_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationContent_NotificationAuditId UNIQUEIDENTIFIER NULL,
    NotificationContent_TemplateId UNIQUEIDENTIFIER NULL,
    NotificationContent_CreatedBy UNIQUEIDENTIFIER NULL,
    NotificationContent_CreatedOn DATETIME NULL,
    NotificationContent_Status BIT NULL,
    NotificationContent_UpdatedBy UNIQUEIDENTIFIER NULL,
    NotificationContent_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[NotificationContentDetails] (
    NotificationContentDetails_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationContentDetails_Type INT NULL
);

CREATE TABLE [dbo].[NotificationDetails] (
    NotificationDetails_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationDetails_ContentDetailsId UNIQUEIDENTIFIER NULL,
    NotificationDetails_DispatchDetailsId UNIQUEIDENTIFIER NULL,
    NotificationDetails_NotificationId UNIQUEIDENTIFIER NULL,
    NotificationDetails_TenantId UNIQUEIDENTIFIER NULL,
    NotificationDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    NotificationDetails_CreatedOn DATETIME NULL,
    NotificationDetails_Status BIT NULL,
    NotificationDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    NotificationDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[NotificationDispatch] (
    NotificationDispatch_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationDispatch_NotificationAuditId UNIQUEIDENTIFIER NULL,
    NotificationDispatch_TrackId NVARCHAR(255) NULL,
    NotificationDispatch_CreatedBy UNIQUEIDENTIFIER NULL,
    NotificationDispatch_CreatedOn DATETIME NULL,
    NotificationDispatch_Status BIT NULL,
    NotificationDispatch_UpdatedBy UNIQUEIDENTIFIER NULL,
    NotificationDispatch_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[NotificationDispatchDetails] (
    NotificationDispatchDetails_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationDispatchDetails_Type INT NULL
);

CREATE TABLE [dbo].[NotificationMaster] (
    NotificationMaster_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationMaster_Category NVARCHAR(255) NULL,
    NotificationMaster_Description NVARCHAR(MAX) NULL,
    NotificationMaster_Name NVARCHAR(255) NULL,
    NotificationMaster_TenantId UNIQUEIDENTIFIER NULL,
    NotificationMaster_CreatedBy UNIQUEIDENTIFIER NULL,
    NotificationMaster_CreatedOn DATETIME NULL,
    NotificationMaster_Status BIT NULL,
    NotificationMaster_UpdatedBy UNIQUEIDENTIFIER NULL,
    NotificationMaster_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[NotificationTemplate] (
    NotificationTemplate_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    NotificationTemplate_Description NVARCHAR(MAX) NULL,
    NotificationTemplate_Name NVARCHAR(255) NULL,
    NotificationTemplate_Template NVARCHAR(MAX) NULL,
    NotificationTemplate_CreatedBy UNIQUEIDENTIFIER NULL,
    NotificationTemplate_CreatedOn DATETIME NULL,
    NotificationTemplate_Status BIT NULL,
    NotificationTemplate_UpdatedBy UNIQUEIDENTIFIER NULL,
    NotificationTemplate_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[SystemNotificationContent] (
    SystemNotificationContent_Content NVARCHAR(MAX) NULL,
    SystemNotificationContent_NotificationContentId UNIQUEIDENTIFIER NULL,
    SystemNotificationContent_ProcessedContent NVARCHAR(MAX) NULL,
    SystemNotificationContent_CreatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationContent_CreatedOn DATETIME NULL,
    SystemNotificationContent_Status BIT NULL,
    SystemNotificationContent_UpdatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationContent_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[SystemNotificationContentDetails] (
    SystemNotificationContentDetails_Content NVARCHAR(MAX) NULL,
    SystemNotificationContentDetails_ContentDetailsId UNIQUEIDENTIFIER NULL,
    SystemNotificationContentDetails_RuleSetCode NVARCHAR(255) NULL,
    SystemNotificationContentDetails_TemplateId UNIQUEIDENTIFIER NULL,
    SystemNotificationContentDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationContentDetails_CreatedOn DATETIME NULL,
    SystemNotificationContentDetails_Status BIT NULL,
    SystemNotificationContentDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationContentDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[SystemNotificationDetails] (
    SystemNotificationDetails_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    SystemNotificationDetails_BatchId UNIQUEIDENTIFIER NULL,
    SystemNotificationDetails_Content NVARCHAR(MAX) NULL,
    SystemNotificationDetails_MapId NVARCHAR(255) NULL,
    SystemNotificationDetails_StatusMessage NVARCHAR(MAX) NULL,
    SystemNotificationDetails_SystemNotificationStatus INT NULL,
    SystemNotificationDetails_TrackId NVARCHAR(255) NULL,
    SystemNotificationDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationDetails_CreatedOn DATETIME NULL,
    SystemNotificationDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[SystemNotificationDispatch] (
    SystemNotificationDispatch_MapId NVARCHAR(255) NULL,
    SystemNotificationDispatch_NotificationDispatchId UNIQUEIDENTIFIER NULL,
    SystemNotificationDispatch_CreatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationDispatch_CreatedOn DATETIME NULL,
    SystemNotificationDispatch_Status BIT NULL,
    SystemNotificationDispatch_UpdatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationDispatch_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[SystemNotificationDispatchDetails] (
    SystemNotificationDispatchDetails_DispatchDetailsId UNIQUEIDENTIFIER NULL,
    SystemNotificationDispatchDetails_MapId NVARCHAR(255) NULL,
    SystemNotificationDispatchDetails_CreatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationDispatchDetails_CreatedOn DATETIME NULL,
    SystemNotificationDispatchDetails_Status BIT NULL,
    SystemNotificationDispatchDetails_UpdatedBy UNIQUEIDENTIFIER NULL,
    SystemNotificationDispatchDetails_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[Template] (
    Template_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Template_Category NVARCHAR(255) NULL,
    Template_Content NVARCHAR(MAX) NULL,
    Template_Description NVARCHAR(MAX) NULL,
    Template_Name NVARCHAR(255) NULL,
    Template_TenantId UNIQUEIDENTIFIER NULL,
    Template_CreatedBy UNIQUEIDENTIFIER NULL,
    Template_CreatedOn DATETIME NULL,
    Template_Status BIT NULL,
    Template_UpdatedBy UNIQUEIDENTIFIER NULL,
    Template_UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[TextNotificationContent] (
    TextNotificationContent_AttachmentFileFolderPath NVARCHAR(MAX) NULL,
    TextNotificationContent_AttachmentFiles NVARCHAR(MAX) NULL,
    TextNotificationContent_Content NVARCHAR(MAX) NULL,
    TextNotificationContent_NotificationContentId UNIQUEIDENTIFIER NULL,
    TextNotificationContent_ProcessedContent NVARCHAR(MAX) NULL,
    TextNotificationContent_Subject NVARCHAR(255) NULL,
    TextNotificationContent_CreatedBy UNIQUEIDENTIFIER NULL,
    TextNotificationContent_CreatedOn DATETIME NULL,
    TextNotificationContent_Status BIT NULL,
    TextNotificationContent_UpdatedBy UNIQUEIDENTIFIER NULL,
    TextNotificationContent_UpdatedOn DATETIME NULL
);

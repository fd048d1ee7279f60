-- Data backup (010 NorbeVex.DataBackup): the backup requests BackupRequestDAL writes and searches,
-- and the backup engine picks up by status. Plain T-SQL, loaded by the SQL Server stand-in.

CREATE TABLE [dbo].[BackupRequest] (
    RequestId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Source NVARCHAR(MAX) NOT NULL,
    DestinationType NVARCHAR(50) NOT NULL,
    DestinationDetails NVARCHAR(MAX) NULL,
    Description NVARCHAR(MAX) NULL,
    PrimaryTenantId NVARCHAR(50) NOT NULL,
    TenantIds NVARCHAR(MAX) NOT NULL,
    BackupMode NVARCHAR(50) NOT NULL,
    RequestDate DATETIME NOT NULL,
    RequestBy NVARCHAR(255) NOT NULL,
    BackupStatus NVARCHAR(50) NOT NULL,
    StartDate DATETIME NULL,
    CompletedDate DATETIME NULL,
    BackupSize FLOAT NULL,
    ExceptionDetails NVARCHAR(MAX) NULL
);

-- Database analytics (011 NorbeVex.DbAnalytics): the usage figures its tracking job samples
-- (DbAnalyticsTracking, one row per program, server and database and sample), and the weekly
-- summary its daily job rolls them into (DbAnalyticsSummary, Week1 the newest week to Week15, each
-- the figures as JSON). The daily job's update of the summary goes through the table type and
-- procedure below.

CREATE TABLE [dbo].[DbAnalyticsTracking] (
    DbAnalyticsTracking_Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ProgramName NVARCHAR(255) NOT NULL,
    ServerName NVARCHAR(255) NOT NULL,
    DbName NVARCHAR(255) NOT NULL,
    MemoryUsage FLOAT NOT NULL,
    CpuTime FLOAT NOT NULL,
    Reads FLOAT NOT NULL,
    Writes FLOAT NOT NULL,
    LogicalReads FLOAT NOT NULL,
    TotalConnection FLOAT NOT NULL,
    NewConnection FLOAT NOT NULL,
    Status VARCHAR(20) NOT NULL,
    AnalyticsDate DATETIME NOT NULL
)
GO

CREATE TABLE [dbo].[DbAnalyticsSummary] (
    ProgramName NVARCHAR(255) NOT NULL,
    ServerName NVARCHAR(255) NOT NULL,
    DbName NVARCHAR(255) NOT NULL,
    Week1 NVARCHAR(MAX) NULL, Week2 NVARCHAR(MAX) NULL, Week3 NVARCHAR(MAX) NULL,
    Week4 NVARCHAR(MAX) NULL, Week5 NVARCHAR(MAX) NULL, Week6 NVARCHAR(MAX) NULL,
    Week7 NVARCHAR(MAX) NULL, Week8 NVARCHAR(MAX) NULL, Week9 NVARCHAR(MAX) NULL,
    Week10 NVARCHAR(MAX) NULL, Week11 NVARCHAR(MAX) NULL, Week12 NVARCHAR(MAX) NULL,
    Week13 NVARCHAR(MAX) NULL, Week14 NVARCHAR(MAX) NULL, Week15 NVARCHAR(MAX) NULL,
    PRIMARY KEY (ProgramName, ServerName, DbName)
)
GO

CREATE TYPE [dbo].[DbAnalyticsTable] AS TABLE (
    ProgramName NVARCHAR(255) NOT NULL,
    ServerName NVARCHAR(255) NOT NULL,
    DbName NVARCHAR(255) NOT NULL,
    Week1 NVARCHAR(MAX) NULL
)
GO

-- The current week's figures of the summary rows named in the table, as the daily job merged them.
CREATE PROCEDURE [dbo].[Sp_UpdateDbAnalyticsSummaryDetails]
    @dbAnalyticsTable [dbo].[DbAnalyticsTable] READONLY
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE DbAnalyticsSummary SET Week1 = T.Week1
    FROM @dbAnalyticsTable AS T
    WHERE T.ProgramName = DbAnalyticsSummary.ProgramName AND T.ServerName = DbAnalyticsSummary.ServerName AND T.DbName = DbAnalyticsSummary.DbName
END
GO

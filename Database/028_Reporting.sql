-- Reporting data sources (028 NorbeVex.Reporting.DataSources): a tenant's data sources
-- (DataSource, the type DataSourceConstants names, pointing at its SourceContent: a built-in
-- query's id, or SQL text or a stored procedure with its parameters, serialized), the table
-- sources shown from them (TableSource) with their result columns per report object
-- (TableResultColumn), and text sources (TextSource). The query builder's (026) query
-- definitions (Query, the query info as XML, a NULL tenant for a global query) and the relations
-- between them (QueryRelations). The chart builder's (007) charts (ChartDetails), each drawn from
-- a data source. The report builder's (027) reports (Report), the objects placed on them
-- (ReportObject: a table, text, image or chart over a source) and those objects' types.

CREATE TABLE [dbo].[SourceContent] (
    SourceContent_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    SourceContent_Content NVARCHAR(MAX) NULL,
    SourceContent_CreatedBy NVARCHAR(255) NULL,
    SourceContent_CreatedOn DATETIME NOT NULL,
    SourceContent_UpdatedBy NVARCHAR(255) NULL,
    SourceContent_UpdatedOn DATETIME NULL,
    SourceContent_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[DataSource] (
    DataSource_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    DataSource_Name NVARCHAR(255) NOT NULL,
    DataSource_SourceType NVARCHAR(50) NOT NULL,
    DataSource_ContentId UNIQUEIDENTIFIER NULL,
    DataSource_TenantId NVARCHAR(50) NOT NULL,
    DataSource_CreatedBy NVARCHAR(255) NULL,
    DataSource_CreatedOn DATETIME NOT NULL,
    DataSource_UpdatedBy NVARCHAR(255) NULL,
    DataSource_UpdatedOn DATETIME NULL,
    DataSource_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[TableSource] (
    TableSource_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TableSource_Name NVARCHAR(255) NOT NULL,
    TableSource_Description NVARCHAR(MAX) NULL,
    TableSource_DataSourceId UNIQUEIDENTIFIER NULL,
    TableSource_TenantId NVARCHAR(50) NOT NULL,
    TableSource_CreatedBy NVARCHAR(255) NULL,
    TableSource_CreatedOn DATETIME NOT NULL,
    TableSource_UpdatedBy NVARCHAR(255) NULL,
    TableSource_UpdatedOn DATETIME NULL,
    TableSource_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[TableResultColumn] (
    TableResultColumn_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TableResultColumn_TenantId NVARCHAR(50) NOT NULL,
    TableResultColumn_TableSourceId NVARCHAR(50) NULL,
    TableResultColumn_ReportObjectId NVARCHAR(50) NULL,
    TableResultColumn_Column NVARCHAR(255) NULL,
    TableResultColumn_DisplayName NVARCHAR(255) NULL,
    TableResultColumn_Ordinal INT NULL,
    TableResultColumn_CreatedBy NVARCHAR(255) NULL,
    TableResultColumn_CreatedOn DATETIME NOT NULL,
    TableResultColumn_UpdatedBy NVARCHAR(255) NULL,
    TableResultColumn_UpdatedOn DATETIME NULL,
    TableResultColumn_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[TextSource] (
    TextSource_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TextSource_Name NVARCHAR(255) NOT NULL,
    TextSource_Content NVARCHAR(MAX) NULL,
    TextSource_TenantId NVARCHAR(50) NOT NULL,
    TextSource_CreatedBy NVARCHAR(255) NULL,
    TextSource_CreatedOn DATETIME NOT NULL,
    TextSource_UpdatedBy NVARCHAR(255) NULL,
    TextSource_UpdatedOn DATETIME NULL,
    TextSource_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[Query] (
    Query_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Query_Name NVARCHAR(255) NOT NULL,
    Query_Description NVARCHAR(MAX) NULL,
    Query_XmlQuery NVARCHAR(MAX) NULL,
    Query_TenantId NVARCHAR(50) NULL,
    Query_Type INT NOT NULL,
    Query_RenderMode NVARCHAR(20) NULL,
    Query_CreatedBy NVARCHAR(255) NULL,
    Query_CreatedOn DATETIME NOT NULL,
    Query_UpdatedBy NVARCHAR(255) NULL,
    Query_UpdatedOn DATETIME NULL,
    Query_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[QueryRelations] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Name NVARCHAR(255) NOT NULL,
    Description NVARCHAR(MAX) NULL,
    TenantId NVARCHAR(50) NOT NULL,
    ParentQueryId NVARCHAR(50) NOT NULL,
    RelatedQueryId NVARCHAR(50) NOT NULL,
    VariableMappings NVARCHAR(MAX) NULL,
    RelationType NVARCHAR(50) NULL,
    RenderMode NVARCHAR(20) NULL,
    RenderArea NVARCHAR(20) NULL
)
GO

CREATE TABLE [dbo].[ChartDetails] (
    ChartDetails_ChartId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    ChartDetails_DataSourceId NVARCHAR(50) NOT NULL,
    ChartDetails_TenantId NVARCHAR(50) NOT NULL,
    ChartDetails_Name NVARCHAR(255) NOT NULL,
    ChartDetails_Type NVARCHAR(50) NULL,
    ChartDetails_Options NVARCHAR(MAX) NULL,
    ChartDetails_AddedBy NVARCHAR(255) NULL,
    ChartDetails_AddedOn DATETIME NOT NULL,
    ChartDetails_UpdatedBy NVARCHAR(255) NULL,
    ChartDetails_UpdatedOn DATETIME NULL,
    ChartDetails_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[Report] (
    Report_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Report_TenantId NVARCHAR(50) NOT NULL,
    Report_Name NVARCHAR(255) NOT NULL,
    Report_Description NVARCHAR(MAX) NULL,
    Report_CreatedBy NVARCHAR(255) NULL,
    Report_CreatedOn DATETIME NOT NULL,
    Report_UpdatedBy NVARCHAR(255) NULL,
    Report_UpdatedOn DATETIME NULL,
    Report_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[ReportObjectType] (
    ReportObjectType_Id NVARCHAR(50) NOT NULL PRIMARY KEY,
    ReportObjectType_Name NVARCHAR(255) NOT NULL,
    ReportObjectType_CreatedBy NVARCHAR(255) NULL,
    ReportObjectType_CreatedOn DATETIME NOT NULL,
    ReportObjectType_UpdatedBy NVARCHAR(255) NULL,
    ReportObjectType_UpdatedOn DATETIME NULL,
    ReportObjectType_Status BIT NOT NULL
)
GO

-- The report object types the screens and ReportObjectTypeConstants name; Config/ReportBuilder.config maps
-- the names of those with data sources to their source types.
INSERT INTO [dbo].[ReportObjectType] (ReportObjectType_Id, ReportObjectType_Name, ReportObjectType_CreatedOn, ReportObjectType_Status) VALUES ('A0DFECED-33F3-4DE1-91C4-3203E5EB2194', 'Table', GETDATE(), 1);
INSERT INTO [dbo].[ReportObjectType] (ReportObjectType_Id, ReportObjectType_Name, ReportObjectType_CreatedOn, ReportObjectType_Status) VALUES ('AE02E1E0-F37A-41B9-8098-64C9E71360C1', 'Text', GETDATE(), 1);
INSERT INTO [dbo].[ReportObjectType] (ReportObjectType_Id, ReportObjectType_Name, ReportObjectType_CreatedOn, ReportObjectType_Status) VALUES ('5A3B3969-F960-4B1F-B9DD-9DE2A776AEA5', 'Image', GETDATE(), 1);
INSERT INTO [dbo].[ReportObjectType] (ReportObjectType_Id, ReportObjectType_Name, ReportObjectType_CreatedOn, ReportObjectType_Status) VALUES ('35F17E82-DC46-491F-A6E2-A874258DC135', 'Chart', GETDATE(), 1);
GO

CREATE TABLE [dbo].[ReportObject] (
    ReportObject_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    ReportObject_ReportId NVARCHAR(50) NOT NULL,
    ReportObject_TenantId NVARCHAR(50) NOT NULL,
    ReportObject_TypeId NVARCHAR(50) NULL,
    ReportObject_SourceId NVARCHAR(50) NULL,
    ReportObject_Name NVARCHAR(255) NULL,
    ReportObject_Ordinal INT NULL,
    ReportObject_RowsPerPage INT NULL,
    ReportObject_CreatedBy NVARCHAR(255) NULL,
    ReportObject_CreatedOn DATETIME NOT NULL,
    ReportObject_UpdatedBy NVARCHAR(255) NULL,
    ReportObject_UpdatedOn DATETIME NULL,
    ReportObject_Status BIT NOT NULL
)
GO

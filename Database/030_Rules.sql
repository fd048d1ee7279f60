-- Business rules (030 NorbeVex.Rules.Core): rule sets stored as XML by type and group, their
-- metadata and their activities, as the rules SqlDAL reads and writes them. Plain T-SQL, loaded
-- by the SQL Server stand-in.

CREATE TABLE [dbo].[LookupRuleSetType] (
    RuleSetTypeId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RuleSetTypeCode NVARCHAR(255) NOT NULL
);

CREATE TABLE [dbo].[LookupRuleSetGroup] (
    RuleSetGroupId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RuleSetGroupCode NVARCHAR(255) NOT NULL
);

CREATE TABLE [dbo].[RuleSet] (
    RuleSetId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RuleSetTypeId NVARCHAR(255) NOT NULL,
    RulesSetGroupId NVARCHAR(255) NULL,
    RuleContent NVARCHAR(MAX) NOT NULL,
    TenantId NVARCHAR(50) NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedDate DATETIME NULL,
    UpdatedBy NVARCHAR(255) NULL,
    UpdatedDate DATETIME NULL
);

CREATE TABLE [dbo].[RuleSetMetadata] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RulesetCode NVARCHAR(255) NOT NULL,
    Name NVARCHAR(255) NOT NULL,
    Description NVARCHAR(MAX) NULL,
    TenantId NVARCHAR(50) NULL,
    Category NVARCHAR(255) NULL,
    ScreenType NVARCHAR(50) NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy NVARCHAR(255) NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL DEFAULT (1)
);

CREATE TABLE [dbo].[RuleActivities] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RulesetCode NVARCHAR(255) NOT NULL,
    TenantId NVARCHAR(50) NULL,
    ActivityType NVARCHAR(50) NOT NULL,
    ServiceEndpointId NVARCHAR(255) NULL,
    ServiceOutputXML NVARCHAR(MAX) NULL,
    AssemblyTypeName NVARCHAR(MAX) NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    Status BIT NOT NULL DEFAULT (1)
);

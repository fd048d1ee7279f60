-- Data partitions (025 NorbeVex.PartitionManagement): data servers, data modules, partitions and
-- the mappings of a partition's modules to servers, as the entity model of PartitionManagementModel
-- maps them. Tenants name their partition in TenantDetails.Tenant_DataPartitionId. Plain T-SQL,
-- loaded by the SQL Server stand-in.

CREATE TABLE [dbo].[DataServers] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    Name NVARCHAR(100) NOT NULL,
    ServerAddress NVARCHAR(255) NULL,
    DataBaseName NVARCHAR(255) NULL,
    ConnectionString NVARCHAR(MAX) NOT NULL,
    Status BIT NOT NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[DataModules] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    DataModuleName NVARCHAR(100) NOT NULL,
    DataModuleCode NVARCHAR(100) NOT NULL,
    Description NVARCHAR(MAX) NULL,
    CreateScript NVARCHAR(MAX) NULL,
    UpdateScript NVARCHAR(MAX) NULL,
    Status BIT NOT NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[DataPartitions] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    DataPartitionName NVARCHAR(100) NOT NULL,
    Description NVARCHAR(MAX) NULL,
    IsDefault BIT NOT NULL,
    Status BIT NOT NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[DataPartitionMappings] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    DataModuleId UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[DataModules] (Id),
    DataServerId UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[DataServers] (Id),
    DataPartitionId UNIQUEIDENTIFIER NOT NULL REFERENCES [dbo].[DataPartitions] (Id),
    Status BIT NOT NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL
);

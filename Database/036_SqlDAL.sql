-- The platform's own tables that the data access layers (036 NorbeVex.SqlDAL, 008's configuration
-- reader) read and write beside those of 001: master data (Country, Language: the active rows the
-- screens list), module configurations, product analytics (one row per request), the exception
-- log the logger searches and its subscriptions (EF: ExceptionSubscriptions), tenant scopes per
-- entity, user entity permissions, tenant relations and their expansion (each ancestor of a child
-- with its level), and the entity metadata: entities, their data views and features, the data
-- field types (the ids NorbeVex.Model.DataManagement.DataFieldType names), entity privileges and
-- data scopes, the extension columns an entity's extended fields map to, and virtual entities
-- with their extension table.

CREATE TABLE [dbo].[Country] (
    Country_ID NVARCHAR(50) NOT NULL PRIMARY KEY,
    Country_Name NVARCHAR(255) NOT NULL,
    Country_CreatedBy NVARCHAR(255) NULL,
    Country_CreatedOn DATETIME NULL,
    Country_UpdatedBy NVARCHAR(255) NULL,
    Country_UpdatedOn DATETIME NULL,
    Country_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[Language] (
    Language_Id NVARCHAR(50) NOT NULL PRIMARY KEY,
    Language_Name NVARCHAR(255) NOT NULL,
    Language_Code NVARCHAR(20) NOT NULL,
    Language_CreatedBy NVARCHAR(255) NULL,
    Language_CreatedOn DATETIME NOT NULL,
    Language_UpdatedBy NVARCHAR(255) NULL,
    Language_UpdatedOn DATETIME NULL,
    Language_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[ModuleConfiguration] (
    ModuleConfiguration_Id NVARCHAR(255) NOT NULL PRIMARY KEY,
    ModuleConfiguration_Name NVARCHAR(255) NOT NULL,
    ModuleConfiguration_Description NVARCHAR(MAX) NULL,
    ModuleConfiguration_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[ProductAnalytics] (
    ProductAnalytics_Id BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ProductAnalytics_UserId NVARCHAR(255) NULL,
    ProductAnalytics_TenantId NVARCHAR(255) NULL,
    ProductAnalytics_Controller NVARCHAR(255) NULL,
    ProductAnalytics_Action NVARCHAR(255) NULL,
    ProductAnalytics_TimeStamp DATETIME NULL,
    ProductAnalytics_BrowserData NVARCHAR(MAX) NULL,
    ProductAnalytics_MachineName NVARCHAR(255) NULL,
    ProductAnalytics_RequestMethod NVARCHAR(50) NULL,
    ProductAnalytics_RequestMode NVARCHAR(50) NULL,
    ProductAnalytics_Exception NVARCHAR(MAX) NULL,
    ProductAnalytics_Url NVARCHAR(MAX) NULL,
    ProductAnalytics_ResponseLength BIGINT NULL,
    ProductAnalytics_ResponseCode INT NULL,
    ProductAnalytics_ResponseDescription NVARCHAR(MAX) NULL,
    ProductAnalytics_CreatedOn DATETIME NULL,
    ProductAnalytics_CreatedBy NVARCHAR(255) NULL,
    ProductAnalytics_Status BIT NULL,
    ProductAnalytics_UserIP NVARCHAR(50) NULL,
    ProductAnalytics_SessionID NVARCHAR(255) NULL
);

CREATE TABLE [dbo].[ExceptionCategory] (
    CategoryId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CategoryName NVARCHAR(64) NOT NULL
);

CREATE TABLE [dbo].[ExceptionLog] (
    LogId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EventId INT NULL,
    Priority INT NOT NULL,
    Severity NVARCHAR(32) NOT NULL,
    Title NVARCHAR(256) NOT NULL,
    [TimeStamp] DATETIME NOT NULL,
    MachineName NVARCHAR(32) NOT NULL,
    ProcessID NVARCHAR(256) NOT NULL,
    ProcessName NVARCHAR(512) NOT NULL,
    Message NVARCHAR(MAX) NULL,
    FormattedMessage NVARCHAR(MAX) NULL,
    TenantId NVARCHAR(255) NULL,
    UserID NVARCHAR(255) NULL
);

CREATE TABLE [dbo].[ExceptionCategoryLog] (
    CategoryLogId INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CategoryId INT NOT NULL REFERENCES ExceptionCategory (CategoryId),
    LogId INT NOT NULL REFERENCES ExceptionLog (LogId)
);

CREATE TABLE [dbo].[ExceptionSubscriptions] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWSEQUENTIALID()),
    Name NVARCHAR(255) NULL,
    Categories NVARCHAR(MAX) NULL,
    [To] NVARCHAR(MAX) NULL,
    NotificationId UNIQUEIDENTIFIER NOT NULL,
    Status BIT NOT NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NOT NULL,
    UpdatedOn DATETIME NOT NULL
);

CREATE TABLE [dbo].[TenantScope] (
    TenantScope_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantScope_Name NVARCHAR(255) NOT NULL,
    TenantScope_Description NVARCHAR(MAX) NULL,
    TenantScope_FilterQuery NVARCHAR(MAX) NULL,
    TenantScope_CreatedBy NVARCHAR(255) NULL,
    TenantScope_CreatedOn DATETIME NULL,
    TenantScope_UpdatedBy NVARCHAR(255) NULL,
    TenantScope_UpdatedOn DATETIME NULL,
    TenantScope_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[EntityBasedTenantScope] (
    EntityBasedTenantScope_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EntityBasedTenantScope_EntityId NVARCHAR(255) NOT NULL,
    EntityBasedTenantScope_BridgeCondition NVARCHAR(MAX) NULL,
    EntityBasedTenantScope_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[EntityTenantScope] (
    EntityTenantScope_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EntityTenantScope_TenantId UNIQUEIDENTIFIER NOT NULL,
    EntityTenantScope_EntityId NVARCHAR(255) NOT NULL,
    EntityTenantScope_TenantScopeId UNIQUEIDENTIFIER NULL,
    EntityTenantScope_ViewTenantScopeId UNIQUEIDENTIFIER NULL,
    EntityTenantScope_EditTenantScopeId UNIQUEIDENTIFIER NULL,
    EntityTenantScope_DeleteTenantScopeId UNIQUEIDENTIFIER NULL,
    EntityTenantScope_ViewSelectiveTenant NVARCHAR(MAX) NULL,
    EntityTenantScope_EditSelectiveTenant NVARCHAR(MAX) NULL,
    EntityTenantScope_DeleteSelectiveTenant NVARCHAR(MAX) NULL,
    EntityTenantScope_CreatedBy NVARCHAR(255) NULL,
    EntityTenantScope_CreatedOn DATETIME NULL,
    EntityTenantScope_UpdatedBy NVARCHAR(255) NULL,
    EntityTenantScope_UpdatedOn DATETIME NULL,
    EntityTenantScope_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[UserEntityPermission] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EntityId NVARCHAR(255) NOT NULL,
    ReferenceId NVARCHAR(255) NULL,
    ReferenceName NVARCHAR(255) NULL,
    FieldIdentifier NVARCHAR(255) NULL,
    UserId UNIQUEIDENTIFIER NULL,
    RoleId NVARCHAR(255) NULL,
    TenantId UNIQUEIDENTIFIER NULL,
    ViewPermission BIT NULL,
    AddPermission BIT NULL,
    EditPermission BIT NULL,
    DeletePermission BIT NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy NVARCHAR(255) NULL,
    UpdatedOn DATETIME NULL,
    [Status] BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[UserEntityOtherPermission] (
    OtherPermissionId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    UserEntityPermissionId UNIQUEIDENTIFIER NOT NULL REFERENCES UserEntityPermission (Id),
    Privilege NVARCHAR(255) NOT NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy NVARCHAR(255) NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[TenantRelationTypes] (
    TenantRelationType_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantRelationType_Name NVARCHAR(255) NOT NULL,
    TenantRelationType_CreatedBy NVARCHAR(255) NULL,
    TenantRelationType_CreatedOn DATETIME NULL,
    TenantRelationType_UpdateBy NVARCHAR(255) NULL,
    TenantRelationType_UpdateOn DATETIME NULL,
    TenantRelationType_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[TenantRelationMappings] (
    TenantRelationMapping_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantRelationMapping_ParentTenantID UNIQUEIDENTIFIER NULL,
    TenantRelationMapping_ChildTenantID UNIQUEIDENTIFIER NOT NULL,
    TenantRelationMapping_TenantRelationTypeID UNIQUEIDENTIFIER NULL,
    TenantRelationMapping_CreatedBy NVARCHAR(255) NULL,
    TenantRelationMapping_CreatedOn DATETIME NULL,
    TenantRelationMapping_UpdatedBy NVARCHAR(255) NULL,
    TenantRelationMapping_UpdatedOn DATETIME NULL,
    TenantRelationMapping_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[TenantRelationExpanded] (
    TenantRelationExpanded_MappingId UNIQUEIDENTIFIER NOT NULL,
    TenantRelationExpanded_ChildTenantId UNIQUEIDENTIFIER NOT NULL,
    TenantRelationExpanded_ParentTenantId UNIQUEIDENTIFIER NOT NULL,
    TenantRelationExpanded_Level INT NOT NULL,
    TenantRelationExpanded_CreatedBy NVARCHAR(255) NULL,
    TenantRelationExpanded_CreatedOn DATETIME NULL,
    TenantRelationExpanded_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[Entity] (
    Entity_ID NVARCHAR(255) NOT NULL PRIMARY KEY,
    Entity_Name NVARCHAR(255) NULL,
    Entity_SchemaTableName NVARCHAR(255) NULL,
    Entity_ExtendedSchemaTableName NVARCHAR(255) NULL,
    Entity_PrimaryKeyName NVARCHAR(255) NULL,
    Entity_DisplayColumnName NVARCHAR(255) NULL,
    Entity_TenantIdColumnName NVARCHAR(255) NULL,
    Entity_SchemaTableConnectionStringName NVARCHAR(255) NULL,
    Entity_ExtnSchemaTableConnectionName NVARCHAR(255) NULL,
    Entity_IsExtendable BIT NULL,
    Entity_IsTenantBasedExtn BIT NULL,
    Entity_TypeName NVARCHAR(255) NULL,
    Entity_AssemblyName NVARCHAR(255) NULL,
    Entity_TenantId UNIQUEIDENTIFIER NULL,
    Entity_CreatedBy NVARCHAR(255) NULL,
    Entity_CreatedOn DATETIME NULL,
    Entity_UpdatedBy NVARCHAR(255) NULL,
    Entity_UpdatedOn DATETIME NULL,
    Entity_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[EntityFeaturePrivilege] (
    EntityFeaturePrivilege_EntityId NVARCHAR(255) NOT NULL,
    EntityFeaturePrivilege_FeatureCode NVARCHAR(255) NOT NULL,
    EntityFeaturePrivilege_TenantId UNIQUEIDENTIFIER NULL,
    EntityFeaturePrivilege_CreatedBy NVARCHAR(255) NULL,
    EntityFeaturePrivilege_CreatedOn DATETIME NULL,
    EntityFeaturePrivilege_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[EntityPrivileges] (
    EntityPrivilegesID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EntityID NVARCHAR(255) NOT NULL,
    PrivilegeID NVARCHAR(255) NOT NULL,
    EntityPrivileges_TenantId UNIQUEIDENTIFIER NULL,
    AddedBy NVARCHAR(255) NULL,
    AddedOn DATETIME NULL,
    EditedBy NVARCHAR(255) NULL,
    EditedOn DATETIME NULL,
    Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[EntityDataScope] (
    EntityDataScope_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EntityDataScope_EntityID NVARCHAR(255) NOT NULL,
    EntityDataScope_DataScopeID UNIQUEIDENTIFIER NOT NULL,
    EntityDataScope_Property NVARCHAR(255) NULL,
    EntityDataScope_BridgeCondition NVARCHAR(MAX) NULL,
    EntityDataScope_CreatedBy NVARCHAR(255) NULL,
    EntityDataScope_CreatedOn DATETIME NOT NULL,
    EntityDataScope_UpdatedBy NVARCHAR(255) NULL,
    EntityDataScope_UpdatedOn DATETIME NULL,
    EntityDataScope_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[DataView] (
    DataView_ID INT NOT NULL PRIMARY KEY,
    DataView_DataViewID NVARCHAR(255) NOT NULL,
    DataView_Name NVARCHAR(255) NULL,
    DataView_Application NVARCHAR(255) NULL,
    DataView_Description NVARCHAR(MAX) NULL,
    DataView_MainEntity NVARCHAR(255) NULL,
    DataView_TenantId UNIQUEIDENTIFIER NULL
);

CREATE TABLE [dbo].[DataViewFeature] (
    DataViewFeature_DataViewID INT NOT NULL,
    DataViewFeature_FeatureCode NVARCHAR(255) NOT NULL
);

CREATE TABLE [dbo].[DataFieldType] (
    DataFieldType_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    DataFieldType_Name NVARCHAR(255) NOT NULL,
    DataFieldType_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[EntityExtnColumnMetadata] (
    EntityExtnColumnMetadata_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EntityExtnColumnMetadata_EntityId NVARCHAR(255) NOT NULL,
    DataFieldType_ID UNIQUEIDENTIFIER NOT NULL,
    EntityExtnColumnMetadata_NoOfColumn INT NOT NULL,
    EntityExtnColumnMetadata_Dimension NVARCHAR(50) NULL,
    EntityExtnColumnMetadata_CreatedBy NVARCHAR(255) NULL,
    EntityExtnColumnMetadata_CreatedOn DATETIME NULL,
    EntityExtnColumnMetadata_UpdatedBy NVARCHAR(255) NULL,
    EntityExtnColumnMetadata_UpdatedOn DATETIME NULL,
    EntityExtnColumnMetadata_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[EntityExtnColumnDetails] (
    EntityExtnColumnDetails_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EntityExtnColumnDetails_EntityId NVARCHAR(255) NOT NULL,
    EntityExtnColumnDetails_ColumnMetadataId UNIQUEIDENTIFIER NOT NULL,
    EntityExtnColumnDetails_ColumnName NVARCHAR(255) NOT NULL,
    EntityExtnColumnDetails_CreatedBy NVARCHAR(255) NULL,
    EntityExtnColumnDetails_CreatedOn DATETIME NULL,
    EntityExtnColumnDetails_UpdatedBy NVARCHAR(255) NULL,
    EntityExtnColumnDetails_UpdatedOn DATETIME NULL,
    EntityExtnColumnDetails_Status BIT NOT NULL DEFAULT 1
);

CREATE TABLE [dbo].[VirtualEntity] (
    VirtualEntity_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    VirtualEntity_EntityId NVARCHAR(255) NOT NULL,
    VirtualEntity_TenantId UNIQUEIDENTIFIER NULL,
    VirtualEntity_CreatedBy NVARCHAR(255) NULL,
    VirtualEntity_CreatedOn DATETIME NULL,
    VirtualEntity_UpdatedBy NVARCHAR(255) NULL,
    VirtualEntity_UpdatedOn DATETIME NULL,
    VirtualEntity_Status BIT NOT NULL DEFAULT 1
);

-- A virtual entity's extended fields: the columns SaveMetaDataAndColumnDetails lays out, five of
-- each field type in the order of its column metadata (ten text columns).
CREATE TABLE [dbo].[VirtualEntityExtn] (
    VirtualEntityExtn_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    VirtualEntityExtn_ReferenceId NVARCHAR(255) NOT NULL,
    VirtualEntityExtn_EntityId NVARCHAR(255) NOT NULL,
    VirtualEntityExtn_TenantId UNIQUEIDENTIFIER NOT NULL,
    VirtualEntityExtn_Column1 INT NULL, VirtualEntityExtn_Column2 INT NULL, VirtualEntityExtn_Column3 INT NULL, VirtualEntityExtn_Column4 INT NULL, VirtualEntityExtn_Column5 INT NULL,
    VirtualEntityExtn_Column6 DATETIME NULL, VirtualEntityExtn_Column7 DATETIME NULL, VirtualEntityExtn_Column8 DATETIME NULL, VirtualEntityExtn_Column9 DATETIME NULL, VirtualEntityExtn_Column10 DATETIME NULL,
    VirtualEntityExtn_Column11 NVARCHAR(255) NULL, VirtualEntityExtn_Column12 NVARCHAR(255) NULL, VirtualEntityExtn_Column13 NVARCHAR(255) NULL, VirtualEntityExtn_Column14 NVARCHAR(255) NULL, VirtualEntityExtn_Column15 NVARCHAR(255) NULL,
    VirtualEntityExtn_Column16 NVARCHAR(MAX) NULL, VirtualEntityExtn_Column17 NVARCHAR(MAX) NULL, VirtualEntityExtn_Column18 NVARCHAR(MAX) NULL, VirtualEntityExtn_Column19 NVARCHAR(MAX) NULL, VirtualEntityExtn_Column20 NVARCHAR(MAX) NULL, VirtualEntityExtn_Column21 NVARCHAR(MAX) NULL, VirtualEntityExtn_Column22 NVARCHAR(MAX) NULL, VirtualEntityExtn_Column23 NVARCHAR(MAX) NULL, VirtualEntityExtn_Column24 NVARCHAR(MAX) NULL, VirtualEntityExtn_Column25 NVARCHAR(MAX) NULL,
    VirtualEntityExtn_Column26 FLOAT NULL, VirtualEntityExtn_Column27 FLOAT NULL, VirtualEntityExtn_Column28 FLOAT NULL, VirtualEntityExtn_Column29 FLOAT NULL, VirtualEntityExtn_Column30 FLOAT NULL,
    VirtualEntityExtn_Column31 BIT NULL, VirtualEntityExtn_Column32 BIT NULL, VirtualEntityExtn_Column33 BIT NULL, VirtualEntityExtn_Column34 BIT NULL, VirtualEntityExtn_Column35 BIT NULL,
    VirtualEntityExtn_Column36 NVARCHAR(255) NULL, VirtualEntityExtn_Column37 NVARCHAR(255) NULL, VirtualEntityExtn_Column38 NVARCHAR(255) NULL, VirtualEntityExtn_Column39 NVARCHAR(255) NULL, VirtualEntityExtn_Column40 NVARCHAR(255) NULL,
    VirtualEntityExtn_Status BIT NOT NULL DEFAULT 1
);

-- The field types the code names (DataFieldType, DataViewUtility).
INSERT INTO DataFieldType (DataFieldType_ID, DataFieldType_Name, DataFieldType_Status) VALUES
    ('0886b5c3-ac29-495b-891f-a3518080f119', N'Varchar', 1),
    ('0cb87b97-1064-4bd5-9446-19f63cb44913', N'Int', 1),
    ('18dd64f3-330a-40ce-8777-c8a0256f6df6', N'Float', 1),
    ('7a31dc0a-6e6e-4284-88c1-cef92aa54782', N'Boolean', 1),
    ('904da674-2436-43c3-be5e-422b46d73c84', N'Date', 1),
    ('0419e788-0182-4f85-a91c-5b13fc71de85', N'PickUpField', 1),
    ('f195bb56-894f-4ab0-9fc3-de7baf40ff31', N'Entity', 1),
    ('baf4eade-cf20-4345-a2da-03aa0b47d51c', N'File', 1);

-- The countries and languages the address and user screens offer.
INSERT INTO Country (Country_ID, Country_Name, Country_CreatedOn, Country_Status) VALUES
    (N'AU', N'Australia', GETDATE(), 1),
    (N'CA', N'Canada', GETDATE(), 1),
    (N'FR', N'France', GETDATE(), 1),
    (N'DE', N'Germany', GETDATE(), 1),
    (N'IN', N'India', GETDATE(), 1),
    (N'JP', N'Japan', GETDATE(), 1),
    (N'ES', N'Spain', GETDATE(), 1),
    (N'GB', N'United Kingdom', GETDATE(), 1),
    (N'US', N'United States', GETDATE(), 1);

INSERT INTO Language (Language_Id, Language_Name, Language_Code, Language_CreatedOn, Language_Status) VALUES
    (N'en-US', N'English', N'en-US', GETDATE(), 1),
    (N'fr-FR', N'French', N'fr-FR', GETDATE(), 1),
    (N'de-DE', N'German', N'de-DE', GETDATE(), 1),
    (N'es-ES', N'Spanish', N'es-ES', GETDATE(), 1),
    (N'ja-JP', N'Japanese', N'ja-JP', GETDATE(), 1);

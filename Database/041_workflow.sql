-- Workflows (041 NorbeVex.WorkFlow): the workflows, their definitions (the items kept as the
-- definition's XML) with task, router and designer UI rows, the instances with their input and
-- state, the task runs with their outcomes, execution statuses, actors and exceptions, the tracking
-- of task runs whose conditions are evaluated again, workflow requests and activities, with the
-- columns the workflow DALs read and write. Loaded by the SQL Server stand-in (stubs/SqlServer) at
-- its start; plain T-SQL.

CREATE TABLE [dbo].[WorkFlow] (
    WfId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    Name NVARCHAR(255) NOT NULL,
    Description NVARCHAR(MAX) NULL,
    TenantId NVARCHAR(255) NULL,
    ActiveVersion INT NULL,
    WFInputFinderType NVARCHAR(MAX) NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy NVARCHAR(255) NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[WFDefinition] (
    WfDefinitionId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    WfId UNIQUEIDENTIFIER NOT NULL,
    TenantId NVARCHAR(255) NULL,
    FilterId NVARCHAR(255) NULL,
    DefinitionXml NVARCHAR(MAX) NULL,
    Version INT NOT NULL,
    WfDefinitionStatus NVARCHAR(50) NOT NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy NVARCHAR(255) NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[WFTaskDefinition] (
    ItemId UNIQUEIDENTIFIER NOT NULL,
    WfDefinitionId UNIQUEIDENTIFIER NOT NULL,
    Code NVARCHAR(255) NULL,
    Name NVARCHAR(255) NULL,
    DefinitionXml NVARCHAR(MAX) NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy NVARCHAR(255) NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[WFRouterDefinition] (
    ItemId UNIQUEIDENTIFIER NOT NULL,
    WfDefinitionId UNIQUEIDENTIFIER NOT NULL,
    Code NVARCHAR(255) NULL,
    Name NVARCHAR(255) NULL,
    DefinitionXml NVARCHAR(MAX) NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy NVARCHAR(255) NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[WFDefinitionUIModel] (
    WfDefinitionId UNIQUEIDENTIFIER NOT NULL,
    UIModelXml NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[WFInstance] (
    WfInstanceId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TenantId UNIQUEIDENTIFIER NULL,
    WfDefinitionId UNIQUEIDENTIFIER NOT NULL,
    InstanceStatus NVARCHAR(50) NULL,
    WfId UNIQUEIDENTIFIER NULL,
    WfName NVARCHAR(255) NULL,
    MapId NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    CreatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[WFInstanceDetails] (
    WFInstanceId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    Input NVARCHAR(MAX) NULL,
    WFState NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[WFInstanceTaskRun] (
    WfInstanceTaskRunId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    WfInstanceId UNIQUEIDENTIFIER NOT NULL,
    WfTaskDefinitionId UNIQUEIDENTIFIER NULL,
    TaskCode NVARCHAR(255) NULL,
    CurrentExecutionStatus NVARCHAR(50) NULL,
    ActorId NVARCHAR(255) NULL,
    DateTimeUpdated DATETIME NULL,
    DateTimeStarted DATETIME NULL,
    DateTimeCompleted DATETIME NULL,
    DateTimeExpired DATETIME NULL,
    InvokedTaskDefinitionRouterId UNIQUEIDENTIFIER NULL,
    CreatedOn DATETIME NULL,
    CreatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[WFInstanceTaskRunOutcomes] (
    WfInstanceTaskRunId UNIQUEIDENTIFIER NOT NULL,
    Outcome NVARCHAR(255) NULL,
    DateTime DATETIME NULL,
    CreatedOn DATETIME NULL,
    CreatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[WFInstanceTaskRunExecutionAudit] (
    WfInstanceTaskRunId UNIQUEIDENTIFIER NOT NULL,
    ExecutionStatus NVARCHAR(50) NULL,
    DateTime DATETIME NULL,
    CreatedOn DATETIME NULL,
    CreatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    Status BIT NOT NULL
);

-- Column order is the batch repository's bulk copy order (no column mappings).
CREATE TABLE [dbo].[WFTaskActor] (
    WfInstanceTaskRunId UNIQUEIDENTIFIER NOT NULL,
    ActorId NVARCHAR(255) NOT NULL,
    CreatedOn DATETIME NULL,
    CreatedBy UNIQUEIDENTIFIER NULL,
    Status BIT NULL
);

CREATE TABLE [dbo].[WFDynamicTaskActor] (
    WFInstanceId UNIQUEIDENTIFIER NOT NULL,
    TaskCode NVARCHAR(255) NOT NULL,
    ActorId NVARCHAR(255) NOT NULL,
    CreatedOn DATETIME NULL,
    CreatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    Status BIT NULL
);

CREATE TABLE [dbo].[WFExceptionDetails] (
    WfInstanceId UNIQUEIDENTIFIER NOT NULL,
    WfInstanceTaskRunId UNIQUEIDENTIFIER NULL,
    ExceptionMessage NVARCHAR(MAX) NULL,
    ExceptionDetails NVARCHAR(MAX) NULL,
    DateTime DATETIME NULL,
    CreatedOn DATETIME NULL,
    CreatedBy NVARCHAR(255) NULL,
    Status BIT NOT NULL
);

-- Column order is the tracking DALs' INSERT ... VALUES order.
CREATE TABLE [dbo].[WFTracking] (
    WFTaskInstanceRunId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    WFInstanceId UNIQUEIDENTIFIER NOT NULL,
    Status NVARCHAR(50) NOT NULL,
    DateTime DATETIME NULL,
    MapId NVARCHAR(255) NULL,
    TrackingId UNIQUEIDENTIFIER NULL
);

CREATE TABLE [dbo].[WFTrackAudit] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    WFTaskInstanceRunId UNIQUEIDENTIFIER NOT NULL,
    PreviousStatus NVARCHAR(50) NULL,
    CurrentStatus NVARCHAR(50) NOT NULL,
    DateTime DATETIME NULL
);

CREATE TABLE [dbo].[WorkflowRequest] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantId UNIQUEIDENTIFIER NULL,
    WfId UNIQUEIDENTIFIER NULL,
    MapId NVARCHAR(255) NULL,
    Status NVARCHAR(50) NULL,
    CreatedBy UNIQUEIDENTIFIER NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL
);

CREATE TABLE [dbo].[Activities] (
    ActivityId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TenantId NVARCHAR(255) NULL,
    Outcomes NVARCHAR(MAX) NULL,
    KeyValues NVARCHAR(MAX) NULL,
    Name NVARCHAR(255) NULL,
    Description NVARCHAR(MAX) NULL,
    Type NVARCHAR(50) NULL,
    WorkflowId UNIQUEIDENTIFIER NULL,
    TypeName NVARCHAR(MAX) NULL,
    AssemblyName NVARCHAR(MAX) NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy NVARCHAR(255) NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);

-- The module configuration settings (036's ModuleConfigurationSettingDAL): the workflow's tenant
-- lookup reads whether a tenant keeps its own workflow settings. Made here only when no other
-- script has made it.
IF NOT EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'ModuleConfigurationSetting')
CREATE TABLE [dbo].[ModuleConfigurationSetting] (
    ModuleConfigurationSetting_TenantId NVARCHAR(255) NOT NULL,
    ModuleConfigurationSetting_ConfigurationId NVARCHAR(255) NOT NULL,
    ModuleConfigurationSetting_Value NVARCHAR(255) NULL,
    ModuleConfigurationSetting_CreatedBy NVARCHAR(255) NULL,
    ModuleConfigurationSetting_CreatedOn DATETIME NULL,
    ModuleConfigurationSetting_UpdatedBy NVARCHAR(255) NULL,
    ModuleConfigurationSetting_UpdatedOn DATETIME NULL,
    ModuleConfigurationSetting_Status BIT NULL
);

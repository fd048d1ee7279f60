-- Project management (068 ProjectManagement, its EF model Model.ProjectManagementModel and ProjectAdoDal):
-- a tenant's projects, their tasks and the employees' assignments to tasks, and the extension
-- tables of the two extensible entities (one row per extended record, as ExtendedSchemaDAL reads them).

CREATE TABLE [dbo].[Project] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TenantId UNIQUEIDENTIFIER NOT NULL,
    ProjectName NVARCHAR(255) NOT NULL,
    ProjectDescription NVARCHAR(MAX) NULL,
    StartDate DATETIME NOT NULL,
    EndDate DATETIME NOT NULL,
    Project_Status BIT NOT NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    ProjectOwner NVARCHAR(255) NULL,
    Type NVARCHAR(255) NULL,
    ProjectManager NVARCHAR(255) NULL,
    ProjectStatus NVARCHAR(255) NULL,
    Comments NVARCHAR(MAX) NULL,
    ProjectPriority NVARCHAR(255) NULL,
    Cost FLOAT NOT NULL
)
GO

CREATE TABLE [dbo].[ProjectTask] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TenantId UNIQUEIDENTIFIER NOT NULL,
    ProjectId UNIQUEIDENTIFIER NOT NULL REFERENCES Project (Id),
    TaskName NVARCHAR(255) NOT NULL,
    TaskDescription NVARCHAR(MAX) NULL,
    Estimated_StartDate DATETIME NOT NULL,
    Estimated_EndDate DATETIME NOT NULL,
    Status BIT NOT NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    TaskPriority NVARCHAR(255) NULL,
    TaskGroup NVARCHAR(255) NULL,
    TaskType NVARCHAR(255) NULL,
    Actual_StartDate DATETIME NULL,
    Actual_EndDate DATETIME NULL,
    Estimated_Hours FLOAT NULL,
    Actual_Hours FLOAT NULL
)
GO

CREATE TABLE [dbo].[EmployeeTask] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TenantId UNIQUEIDENTIFIER NOT NULL,
    ProjectTaskId UNIQUEIDENTIFIER NOT NULL REFERENCES ProjectTask (Id),
    EmployeeId NVARCHAR(255) NOT NULL,
    TaskStatus NVARCHAR(255) NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[ProjectExtn] (
    ProjectExtn_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    ProjectExtn_EntityId NVARCHAR(255) NOT NULL,
    ProjectExtn_ReferenceId NVARCHAR(255) NOT NULL,
    ProjectExtn_TenantId UNIQUEIDENTIFIER NOT NULL,
    ProjectExtn_Status BIT NOT NULL DEFAULT 1
)
GO

CREATE TABLE [dbo].[ProjectTaskExtn] (
    ProjectTaskExtn_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    ProjectTaskExtn_EntityId NVARCHAR(255) NOT NULL,
    ProjectTaskExtn_ReferenceId NVARCHAR(255) NOT NULL,
    ProjectTaskExtn_TenantId UNIQUEIDENTIFIER NOT NULL,
    ProjectTaskExtn_Status BIT NOT NULL DEFAULT 1
)
GO

-- The master data of the project screens (TormeLia's masterDataConfiguration, read and written by 036's
-- MasterDataDAL): the priorities of projects and tasks, the task groups and task types (ProjectPriority,
-- TaskPriority, TaskGroup and TaskType above hold their ids); a group or type with no tenant is for all tenants.
CREATE TABLE [dbo].[Priority] (
    Priority_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    Priority_Name NVARCHAR(255) NOT NULL,
    Priority_Status BIT NOT NULL,
    Priority_CreatedBy UNIQUEIDENTIFIER NOT NULL,
    Priority_CreatedOn DATETIME NOT NULL,
    Priority_UpdatedBy UNIQUEIDENTIFIER NULL,
    Priority_UpdatedOn DATETIME NULL
)
GO

CREATE TABLE [dbo].[TaskGroup] (
    TaskGroup_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TaskGroup_Name NVARCHAR(255) NOT NULL,
    TaskGroup_Status BIT NOT NULL,
    TaskGroup_TenantId UNIQUEIDENTIFIER NULL,
    TaskGroup_CreatedBy UNIQUEIDENTIFIER NOT NULL,
    TaskGroup_CreatedOn DATETIME NOT NULL,
    TaskGroup_UpdatedBy UNIQUEIDENTIFIER NULL,
    TaskGroup_UpdatedOn DATETIME NULL
)
GO

CREATE TABLE [dbo].[TaskType] (
    TaskType_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TaskType_Name NVARCHAR(255) NOT NULL,
    TaskType_Status BIT NOT NULL,
    TaskType_TenantId UNIQUEIDENTIFIER NULL,
    TaskType_CreatedBy UNIQUEIDENTIFIER NOT NULL,
    TaskType_CreatedOn DATETIME NOT NULL,
    TaskType_UpdatedBy UNIQUEIDENTIFIER NULL,
    TaskType_UpdatedOn DATETIME NULL
)
GO

-- Events, scheduling and background jobs (014 NorbeVex.EventScheduler, 038 NorbeVex.TimeScheduler):
-- the events, the jobs and the event schedules that hand an event to its jobs (beside 001's
-- Schedules and ScheduleJobs), the audit of every event and job run, and the time schedules the
-- Quartz scheduler runs, with the columns their DALs read and write. Loaded by the SQL Server
-- stand-in (stubs/SqlServer) at its start; plain T-SQL.

CREATE TABLE [dbo].[Events] (
    Event_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Event_Name NVARCHAR(255) NOT NULL,
    Event_Category NVARCHAR(255) NULL,
    Event_Description NVARCHAR(MAX) NULL,
    Event_TenantId UNIQUEIDENTIFIER NULL
);

CREATE TABLE [dbo].[Jobs] (
    Job_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Job_Name NVARCHAR(255) NULL,
    Job_Description NVARCHAR(MAX) NULL,
    Job_Type NVARCHAR(512) NULL,
    Job_CreatedBy NVARCHAR(255) NULL,
    Job_CreatedOn DATETIME NULL,
    Job_UpdatedBy NVARCHAR(255) NULL,
    Job_UpdatedOn DATETIME NULL,
    Job_Status BIT NULL
);

CREATE TABLE [dbo].[EventSchedules] (
    EventSchedule_EventId UNIQUEIDENTIFIER NOT NULL,
    EventSchedule_ScheduleId UNIQUEIDENTIFIER NOT NULL
);

CREATE TABLE [dbo].[JobAudits] (
    JobAudit_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    JobAudit_JobId UNIQUEIDENTIFIER NULL,
    JobAudit_TenantId UNIQUEIDENTIFIER NULL,
    JobAudit_StartTime DATETIME NULL,
    JobAudit_EndTime DATETIME NULL,
    JobAudit_ExecutionStatus BIT NULL,
    JobAudit_ExceptionDetails NVARCHAR(MAX) NULL,
    JobAudit_CreatedBy NVARCHAR(255) NULL,
    JobAudit_CreatedOn DATETIME NULL,
    JobAudit_UpdatedBy NVARCHAR(255) NULL,
    JobAudit_UpdatedOn DATETIME NULL,
    JobAudit_Status BIT NULL
);

CREATE TABLE [dbo].[EventAudit] (
    EventAudit_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EventAudit_EventId NVARCHAR(255) NULL,
    EventAudit_TenantId UNIQUEIDENTIFIER NULL,
    EventAudit_UserId NVARCHAR(255) NULL,
    EventAudit_SubjectId NVARCHAR(255) NULL,
    EventAudit_SubjectType NVARCHAR(255) NULL,
    EventAudit_SubjectValue NVARCHAR(MAX) NULL,
    EventAudit_SubjectXml NVARCHAR(MAX) NULL,
    EventAudit_TargetId NVARCHAR(255) NULL,
    EventAudit_TargetType NVARCHAR(255) NULL,
    EventAudit_TargetValue NVARCHAR(MAX) NULL,
    EventAudit_TargetXml NVARCHAR(MAX) NULL,
    EventAudit_ContextId NVARCHAR(255) NULL,
    EventAudit_ContextType NVARCHAR(255) NULL,
    EventAudit_ContextValue NVARCHAR(MAX) NULL,
    EventAudit_ContextXml NVARCHAR(MAX) NULL,
    EventAudit_EventStatus NVARCHAR(50) NULL,
    EventAudit_Priority NVARCHAR(50) NULL,
    EventAudit_EventParameterValue NVARCHAR(MAX) NULL,
    EventAudit_EventParameterXml NVARCHAR(MAX) NULL,
    EventAudit_CreatedBy NVARCHAR(255) NULL,
    EventAudit_CreatedOn DATETIME NULL,
    EventAudit_UpdatedBy NVARCHAR(255) NULL,
    EventAudit_UpdatedOn DATETIME NULL,
    EventAudit_Status BIT NULL
);

CREATE TABLE [dbo].[TimeSchedules] (
    TimeSchedule_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TimeSchedule_ScheduleId NVARCHAR(255) NULL,
    TimeSchedule_JobId UNIQUEIDENTIFIER NULL,
    TimeSchedule_JobReferenceName NVARCHAR(255) NULL,
    TimeSchedule_StartDateTime DATETIME NULL,
    TimeSchedule_EndDateTime DATETIME NULL,
    TimeSchedule_CreatedBy NVARCHAR(255) NULL,
    TimeSchedule_CreatedOn DATETIME NULL,
    TimeSchedule_UpdatedBy NVARCHAR(255) NULL,
    TimeSchedule_UpdatedOn DATETIME NULL,
    TimeSchedule_Status BIT NULL
);

-- The notification template a tenant sends for an event, and the parameters a tenant gives a job
-- of an event (serialized with their type).
CREATE TABLE [dbo].[EventTemplate] (
    EventTemplate_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    EventTemplate_EventId UNIQUEIDENTIFIER NOT NULL,
    EventTemplate_TenantId NVARCHAR(255) NULL,
    EventTemplate_TemplateId NVARCHAR(255) NULL
);

CREATE TABLE [dbo].[JobParameter] (
    JobParameter_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    JobParameter_EventId UNIQUEIDENTIFIER NOT NULL,
    JobParameter_TenantId NVARCHAR(255) NULL,
    JobParameter_JobId UNIQUEIDENTIFIER NOT NULL,
    JobParameter_ParameterXML NVARCHAR(MAX) NULL,
    JobParameter_CreatedBy NVARCHAR(255) NULL,
    JobParameter_CreatedOn DATETIME NULL,
    JobParameter_UpdatedBy NVARCHAR(255) NULL,
    JobParameter_UpdatedOn DATETIME NULL,
    JobParameter_Status BIT NULL
);

-- The jobs of 018 NorbeVex.Jobs: the password expiry job the host schedules daily through the time
-- scheduler service, and the event jobs a tenant's event schedules hand events to
-- (EventSchedulerService.AddEventJob).
INSERT INTO [dbo].[Jobs] (Job_Id, Job_Name, Job_Description, Job_Type, Job_Status, Job_CreatedOn) VALUES ('6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d01', 'ExpiryPasswordJob', 'Marks the passwords whose expiration date has come as expired', 'NorbeVex.Jobs.ExpiryPasswordJob, NorbeVex.Jobs', 1, GETDATE());
INSERT INTO [dbo].[Jobs] (Job_Id, Job_Name, Job_Description, Job_Type, Job_Status, Job_CreatedOn) VALUES ('6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d02', 'ResetBillingPeriodBlockedUsageJob', 'Resets the blocked usage of the event''s tenant for a new billing period', 'NorbeVex.Jobs.ResetBillingPeriodBlockedUsageJob, NorbeVex.Jobs', 1, GETDATE());
INSERT INTO [dbo].[Jobs] (Job_Id, Job_Name, Job_Description, Job_Type, Job_Status, Job_CreatedOn) VALUES ('6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d03', 'TenantApprovalJob', 'Mails the user of an approved tenant', 'NorbeVex.Jobs.TenantApprovalJob, NorbeVex.Jobs', 1, GETDATE());
INSERT INTO [dbo].[Jobs] (Job_Id, Job_Name, Job_Description, Job_Type, Job_Status, Job_CreatedOn) VALUES ('6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d04', 'UserApprovalJob', 'Tells a linked user who answered the link request', 'NorbeVex.Jobs.UserApprovalJob, NorbeVex.Jobs', 1, GETDATE());
INSERT INTO [dbo].[Jobs] (Job_Id, Job_Name, Job_Description, Job_Type, Job_Status, Job_CreatedOn) VALUES ('6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d05', 'UserCreationJob', 'Mails a new user their account details', 'NorbeVex.Jobs.UserCreationJob, NorbeVex.Jobs', 1, GETDATE());

-- The Quartz jobs of 011 (database analytics, scheduled by time) and 012's workflow event job
-- (compiled by NorbeVex.WorkFlow), which a schedule hands an event's workflow parameter.
INSERT INTO [dbo].[Jobs] (Job_Id, Job_Name, Job_Description, Job_Type, Job_Status, Job_CreatedOn) VALUES ('6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d06', 'DailyAnalyticsJobs', 'Collects the day''s database analytics', 'NorbeVex.DbAnalytics.Services.DailyAnalyticsJobs, NorbeVex.DbAnalytics', 1, GETDATE());
INSERT INTO [dbo].[Jobs] (Job_Id, Job_Name, Job_Description, Job_Type, Job_Status, Job_CreatedOn) VALUES ('6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d07', 'DbAnalyticsTrackingManagerJob', 'Tracks the tenants'' database usage', 'NorbeVex.DbAnalytics.Services.DbAnalyticsTrackingManagerJob, NorbeVex.DbAnalytics', 1, GETDATE());
INSERT INTO [dbo].[Jobs] (Job_Id, Job_Name, Job_Description, Job_Type, Job_Status, Job_CreatedOn) VALUES ('6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d08', 'WFEventHandler', 'Starts the workflow the event''s parameter names', 'NorbeVex.DefaultActivities.WFEventHandler, NorbeVex.WorkFlow', 1, GETDATE());

-- The events the code registers (sign-in and out, tenant and licence changes, billing), and the product
-- admin tenant's event schedules that hand them to their jobs: an approved tenant to TenantApprovalJob,
-- a generated bill (a new billing period) to ResetBillingPeriodBlockedUsageJob.
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('12cda0b9-4d87-e011-a964-6c626d6bbc12', 'Successful Login');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('13cda0b9-4d87-e011-a964-6c626d6bbc12', 'Successful Logout');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('3f012358-e519-e211-89c2-000000000000', 'Tenant Created');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('fa9980ec-36a6-e111-98c8-000000000000', 'Tenant Approved');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('20ddf1ef-3aa6-e111-98c8-000000000000', 'Tenant Rejected');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('fb9980ec-36a6-e111-98c8-000000000000', 'Tenant Activated');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('fc9980ec-36a6-e111-98c8-000000000000', 'Tenant Licence Expired');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('ce9980ec-36a6-e111-98c8-000000000000', 'Tenant Licence Changed');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('ab9980ea-36a6-e111-98c8-000000000000', 'Trial Ended');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('bc9980eb-36a6-e111-98c8-000000000000', 'Subscription Ended');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('ae1f552a-4dd2-e211-9b6b-000000000000', 'Bill Generated');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('27dc8184-4dd2-e211-9b6b-000000000000', 'Bill Payment Completed');
INSERT INTO [dbo].[Events] (Event_Id, Event_Name) VALUES ('6d65ab6e-4dd2-e211-9b6b-000000000000', 'Bill Payment Failed');
INSERT INTO [dbo].[Schedules] (Schedule_Id, Schedule_Name, Schedule_TenantId, Schedule_Status) VALUES ('7b2d9b6f-3f1c-4e4f-8a62-1d8f4c2a5e01', 'Tenant approval', 'b590cd25-3093-df11-8deb-001ec9dab123', 1);
INSERT INTO [dbo].[Schedules] (Schedule_Id, Schedule_Name, Schedule_TenantId, Schedule_Status) VALUES ('7b2d9b6f-3f1c-4e4f-8a62-1d8f4c2a5e02', 'Billing period reset', 'b590cd25-3093-df11-8deb-001ec9dab123', 1);
INSERT INTO [dbo].[ScheduleJobs] (ScheduleJobs_ScheduleId, ScheduleJobs_JobId) VALUES ('7b2d9b6f-3f1c-4e4f-8a62-1d8f4c2a5e01', '6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d03');
INSERT INTO [dbo].[ScheduleJobs] (ScheduleJobs_ScheduleId, ScheduleJobs_JobId) VALUES ('7b2d9b6f-3f1c-4e4f-8a62-1d8f4c2a5e02', '6a1c8a5e-2f0b-4d3e-9a51-0c7e3b1f4d02');
INSERT INTO [dbo].[EventSchedules] (EventSchedule_EventId, EventSchedule_ScheduleId) VALUES ('fa9980ec-36a6-e111-98c8-000000000000', '7b2d9b6f-3f1c-4e4f-8a62-1d8f4c2a5e01');
INSERT INTO [dbo].[EventSchedules] (EventSchedule_EventId, EventSchedule_ScheduleId) VALUES ('ae1f552a-4dd2-e211-9b6b-000000000000', '7b2d9b6f-3f1c-4e4f-8a62-1d8f4c2a5e02');

-- Base data of the notifications the programs' code sends by name or id (022 NorbeVex.Notification): the
-- services' SendEmailHelper and LicenseService, the billing scheduler, the jobs (018), TormeLia's tenant and
-- project task screens. Each is shared (tenant NULL): a lookup for a tenant falls back to it
-- (DefaultNotificationDetailsManager), and a tenant may configure its own details for the same notification.
-- Emails go from the product's no-reply address to the SMTP server on this machine (127.0.0.1:25, no SSL); it
-- asks no sign-in, but the code decrypts the stored password, so one is kept (the text no-reply), encrypted as
-- TripleDESPasswordEncryptionService stores it for no tenant (the default tenant key). The content is HTML
-- with the placeholders each caller fills ({{Key}} or {{Object.Property}}, as NotificationTemplateManager
-- fills them). Loaded after 022_Notification.sql by the SQL Server stand-in; plain T-SQL.

INSERT INTO NotificationMaster (NotificationMaster_Id, NotificationMaster_Name, NotificationMaster_Description, NotificationMaster_TenantId, NotificationMaster_CreatedBy, NotificationMaster_CreatedOn, NotificationMaster_Status) VALUES
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000001', N'Tenant Welcome Mailer', N'To a tenant''s contact when the tenant is approved (TenantWelcomeMail).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000002', N'Tenant Rejected Mailer', N'To a tenant''s contact when the tenant is rejected (TenantRejectedMail).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000003', N'Tenant Activation Mailer', N'To a new tenant''s contact with the activation link (TenantActivationMail).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000004', N'Tenant License Activate Mailer', N'To a tenant''s contact when its subscription is activated (TenantLicenseActivateMail).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000005', N'Tenant License Deactivate Mailer', N'To a tenant''s contact when its subscription is deactivated (TenantLicenseDeactivateMail).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000006', N'Tenant Subscription Changed Mailer', N'To a tenant''s contact when its package changes (TenantSubscriptionChangedMail).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000007', N'TenantCreated', N'To a new tenant''s administrator when the tenant screen creates the tenant; the screen gives the subject.', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000008', N'User Confirmation Mailer', N'To a user added by an administrator, with the password.', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000009', N'User Registration Mailer', N'To a user who registered, until the account is approved.', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000010', N'User Approved Mailer', N'To a user whose account is approved.', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000011', N'Forgot Password Mailer', N'To a user who asked for the password.', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000012', N'Reset Password Mail', N'To a user whose password has been reset.', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('64f8744c-eed6-4ddc-9987-7f41898b28fc', N'User Creation Notification', N'To the user of an event of the user creation and tenant approval jobs.', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('eed0e174-fba1-49e8-b5f9-cc58d910fb88', N'User Approval Notification', N'System notification to a linked user: who answered the link request (user approval job).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000015', N'Pre-Trial End Notification', N'To a tenant''s contact some days before its trial ends (billing scheduler).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000016', N'Trial Ended Notification', N'To a tenant''s contact when its trial has ended (billing scheduler).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000017', N'Pre-Subscription End Notification', N'To a tenant''s contact some days before its subscription ends (billing scheduler).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000018', N'Subscription Ended Notification', N'To a tenant''s contact when its subscription has ended (billing scheduler).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('f04bae41-eaa7-46d8-81d0-9c3a1919e774', N'Bill Generated Notification', N'To a tenant''s contact when a bill is generated (billing).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('818cedbb-80ba-4154-a045-d40d16ec98ce', N'Payment Success Notification', N'To a tenant''s contact when a bill is paid (billing).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('105f2585-12e9-4b2e-ad9a-7d6b084bd69b', N'Payment Failure Notification 1', N'To a tenant''s contact when the first payment of a bill fails (billing).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000022', N'Payment Failure Notification 2', N'To a tenant''s contact when payment attempt 2 of a bill fails (billing).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000023', N'Payment Failure Notification 3', N'To a tenant''s contact when payment attempt 3 of a bill fails (billing).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000024', N'Payment Failure Notification 4', N'To a tenant''s contact when payment attempt 4 of a bill fails (billing).', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000025', N'Task Assigned Mail', N'To an employee assigned a project task, copied to the manager and the project owner.', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-000000000026', N'Task Status Mail', N'To a project manager when an employee updates a task, copied to the employee and the project owner.', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

-- Content type 0 is Text (email), 5 SystemNotification; dispatch type 0 is Email, 7 SystemNotification.
INSERT INTO NotificationContentDetails (NotificationContentDetails_Id, NotificationContentDetails_Type) VALUES
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000001', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000002', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000003', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000004', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000005', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000006', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000007', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000008', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000009', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000010', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000011', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000012', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000013', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000014', 5),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000015', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000016', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000017', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000018', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000019', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000020', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000021', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000022', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000023', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000024', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000025', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000026', 0);

INSERT INTO NotificationDispatchDetails (NotificationDispatchDetails_Id, NotificationDispatchDetails_Type) VALUES
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000001', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000002', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000003', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000004', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000005', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000006', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000007', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000008', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000009', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000010', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000011', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000012', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000013', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000014', 7),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000015', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000016', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000017', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000018', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000019', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000020', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000021', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000022', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000023', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000024', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000025', 0),
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000026', 0);

INSERT INTO NotificationDetails (NotificationDetails_Id, NotificationDetails_ContentDetailsId, NotificationDetails_DispatchDetailsId, NotificationDetails_NotificationId, NotificationDetails_TenantId, NotificationDetails_CreatedBy, NotificationDetails_CreatedOn, NotificationDetails_Status) VALUES
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000001', '2b6e1f0a-8c3d-4e5f-a7b9-200000000001', '2b6e1f0a-8c3d-4e5f-a7b9-300000000001', '2b6e1f0a-8c3d-4e5f-a7b9-000000000001', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000002', '2b6e1f0a-8c3d-4e5f-a7b9-200000000002', '2b6e1f0a-8c3d-4e5f-a7b9-300000000002', '2b6e1f0a-8c3d-4e5f-a7b9-000000000002', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000003', '2b6e1f0a-8c3d-4e5f-a7b9-200000000003', '2b6e1f0a-8c3d-4e5f-a7b9-300000000003', '2b6e1f0a-8c3d-4e5f-a7b9-000000000003', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000004', '2b6e1f0a-8c3d-4e5f-a7b9-200000000004', '2b6e1f0a-8c3d-4e5f-a7b9-300000000004', '2b6e1f0a-8c3d-4e5f-a7b9-000000000004', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000005', '2b6e1f0a-8c3d-4e5f-a7b9-200000000005', '2b6e1f0a-8c3d-4e5f-a7b9-300000000005', '2b6e1f0a-8c3d-4e5f-a7b9-000000000005', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000006', '2b6e1f0a-8c3d-4e5f-a7b9-200000000006', '2b6e1f0a-8c3d-4e5f-a7b9-300000000006', '2b6e1f0a-8c3d-4e5f-a7b9-000000000006', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000007', '2b6e1f0a-8c3d-4e5f-a7b9-200000000007', '2b6e1f0a-8c3d-4e5f-a7b9-300000000007', '2b6e1f0a-8c3d-4e5f-a7b9-000000000007', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000008', '2b6e1f0a-8c3d-4e5f-a7b9-200000000008', '2b6e1f0a-8c3d-4e5f-a7b9-300000000008', '2b6e1f0a-8c3d-4e5f-a7b9-000000000008', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000009', '2b6e1f0a-8c3d-4e5f-a7b9-200000000009', '2b6e1f0a-8c3d-4e5f-a7b9-300000000009', '2b6e1f0a-8c3d-4e5f-a7b9-000000000009', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000010', '2b6e1f0a-8c3d-4e5f-a7b9-200000000010', '2b6e1f0a-8c3d-4e5f-a7b9-300000000010', '2b6e1f0a-8c3d-4e5f-a7b9-000000000010', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000011', '2b6e1f0a-8c3d-4e5f-a7b9-200000000011', '2b6e1f0a-8c3d-4e5f-a7b9-300000000011', '2b6e1f0a-8c3d-4e5f-a7b9-000000000011', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000012', '2b6e1f0a-8c3d-4e5f-a7b9-200000000012', '2b6e1f0a-8c3d-4e5f-a7b9-300000000012', '2b6e1f0a-8c3d-4e5f-a7b9-000000000012', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000013', '2b6e1f0a-8c3d-4e5f-a7b9-200000000013', '2b6e1f0a-8c3d-4e5f-a7b9-300000000013', '64f8744c-eed6-4ddc-9987-7f41898b28fc', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000014', '2b6e1f0a-8c3d-4e5f-a7b9-200000000014', '2b6e1f0a-8c3d-4e5f-a7b9-300000000014', 'eed0e174-fba1-49e8-b5f9-cc58d910fb88', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000015', '2b6e1f0a-8c3d-4e5f-a7b9-200000000015', '2b6e1f0a-8c3d-4e5f-a7b9-300000000015', '2b6e1f0a-8c3d-4e5f-a7b9-000000000015', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000016', '2b6e1f0a-8c3d-4e5f-a7b9-200000000016', '2b6e1f0a-8c3d-4e5f-a7b9-300000000016', '2b6e1f0a-8c3d-4e5f-a7b9-000000000016', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000017', '2b6e1f0a-8c3d-4e5f-a7b9-200000000017', '2b6e1f0a-8c3d-4e5f-a7b9-300000000017', '2b6e1f0a-8c3d-4e5f-a7b9-000000000017', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000018', '2b6e1f0a-8c3d-4e5f-a7b9-200000000018', '2b6e1f0a-8c3d-4e5f-a7b9-300000000018', '2b6e1f0a-8c3d-4e5f-a7b9-000000000018', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000019', '2b6e1f0a-8c3d-4e5f-a7b9-200000000019', '2b6e1f0a-8c3d-4e5f-a7b9-300000000019', 'f04bae41-eaa7-46d8-81d0-9c3a1919e774', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000020', '2b6e1f0a-8c3d-4e5f-a7b9-200000000020', '2b6e1f0a-8c3d-4e5f-a7b9-300000000020', '818cedbb-80ba-4154-a045-d40d16ec98ce', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000021', '2b6e1f0a-8c3d-4e5f-a7b9-200000000021', '2b6e1f0a-8c3d-4e5f-a7b9-300000000021', '105f2585-12e9-4b2e-ad9a-7d6b084bd69b', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000022', '2b6e1f0a-8c3d-4e5f-a7b9-200000000022', '2b6e1f0a-8c3d-4e5f-a7b9-300000000022', '2b6e1f0a-8c3d-4e5f-a7b9-000000000022', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000023', '2b6e1f0a-8c3d-4e5f-a7b9-200000000023', '2b6e1f0a-8c3d-4e5f-a7b9-300000000023', '2b6e1f0a-8c3d-4e5f-a7b9-000000000023', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000024', '2b6e1f0a-8c3d-4e5f-a7b9-200000000024', '2b6e1f0a-8c3d-4e5f-a7b9-300000000024', '2b6e1f0a-8c3d-4e5f-a7b9-000000000024', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000025', '2b6e1f0a-8c3d-4e5f-a7b9-200000000025', '2b6e1f0a-8c3d-4e5f-a7b9-300000000025', '2b6e1f0a-8c3d-4e5f-a7b9-000000000025', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-100000000026', '2b6e1f0a-8c3d-4e5f-a7b9-200000000026', '2b6e1f0a-8c3d-4e5f-a7b9-300000000026', '2b6e1f0a-8c3d-4e5f-a7b9-000000000026', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

INSERT INTO EmailContentDetails (EmailContentDetails_ContentDetailsId, EmailContentDetails_Subject, EmailContentDetails_Content, EmailContentDetails_CreatedBy, EmailContentDetails_CreatedOn, EmailContentDetails_Status) VALUES
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000001', N'Your tenant {{TenantName}} is ready', N'<p>Hello,</p><p>The tenant {{TenantName}} has been approved and is ready to use. Sign in with the company code {{CompanyCode}}.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000002', N'Your tenant {{TenantName}} was not approved', N'<p>Hello,</p><p>The registration of the tenant {{TenantName}} (company code {{CompanyCode}}) has been rejected.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000003', N'Activate your account', N'<p>Hello {{UserName}},</p><p>Activate the account of the company code {{CompanyCode}} here: <a href="{{ActivationLink}}">{{ActivationLink}}</a></p><p>{{Password}}</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000004', N'Subscription of {{Tenant.TenantDetails.TenantName}} activated', N'<p>Hello,</p><p>The subscription of the tenant {{Tenant.TenantDetails.TenantName}} to the package {{TenantLicense.PackageName}} is active.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000005', N'Subscription of {{Tenant.TenantDetails.TenantName}} deactivated', N'<p>Hello,</p><p>The subscription of the tenant {{Tenant.TenantDetails.TenantName}} to the package {{TenantLicense.PackageName}} has been deactivated.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000006', N'Subscription of {{Tenant.TenantDetails.TenantName}} changed', N'<p>Hello,</p><p>The subscription of the tenant {{Tenant.TenantDetails.TenantName}} has changed from the package {{PreviousPackageName}} to {{CurrentPackageName}}.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000007', N'Tenant created', N'<p>Hello,</p><p>Your tenant has been created and its administrator account is ready.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000008', N'Your account at {{tenantname}}', N'<p>Hello {{firstname}} {{lastname}},</p><p>Your user account {{username}} of {{tenantname}} has been created. Your password: {{password}}</p><p>Sign in at <a href="{{tenanturl}}">{{tenanturl}}</a>.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000009', N'Registration received', N'<p>Hello {{UserName}},</p><p>Your registration has been received. You will get a mail when your account is approved.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000010', N'Your account is approved', N'<p>Hello {{UserName}},</p><p>Your account has been approved. Sign in at <a href="{{ApplicationUrl}}">{{ApplicationUrl}}</a>.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000011', N'Your password', N'<p>Hello {{firstname}} {{lastname}},</p><p>You asked for the password of your user {{username}} of {{tenantname}}: {{password}}</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000012', N'Your password has been reset', N'<p>Hello {{firstname}} {{lastname}},</p><p>The password of your user {{username}} of {{tenantname}} has been reset. Your new password: {{password}}</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000013', N'Your account {{UserDetails.MembershipDetails.UserName}}', N'<p>Hello {{UserDetails.User.FirstName}},</p><p>Your user account {{UserDetails.MembershipDetails.UserName}} is ready to use.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000015', N'The trial of {{Tenant.TenantDetails.TenantName}} ends soon', N'<p>Hello,</p><p>The trial of the tenant {{Tenant.TenantDetails.TenantName}} ends on {{TenantLicense.TrialEndDate}}.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000016', N'The trial of {{Tenant.TenantDetails.TenantName}} has ended', N'<p>Hello,</p><p>The trial of the tenant {{Tenant.TenantDetails.TenantName}} ended on {{TenantLicense.TrialEndDate}}.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000017', N'The subscription of {{Tenant.TenantDetails.TenantName}} ends soon', N'<p>Hello,</p><p>The subscription of the tenant {{Tenant.TenantDetails.TenantName}} to the package {{TenantLicense.PackageName}} ends on {{TenantLicense.ValidityEnd}}.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000018', N'The subscription of {{Tenant.TenantDetails.TenantName}} has ended', N'<p>Hello,</p><p>The subscription of the tenant {{Tenant.TenantDetails.TenantName}} to the package {{TenantLicense.PackageName}} ended on {{TenantLicense.ValidityEnd}}.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000019', N'Bill {{Invoice.InvoiceNo}} of {{Tenant.TenantDetails.TenantName}}', N'<p>Hello,</p><p>The bill {{Invoice.InvoiceNo}} of the tenant {{Tenant.TenantDetails.TenantName}} for {{Invoice.StartDate}} to {{Invoice.EndDate}} has been generated. It is due on {{Invoice.DueDate}}.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000020', N'Payment of bill {{Invoice.InvoiceNo}} received', N'<p>Hello,</p><p>The payment of {{PaymentAudit.Amount}} for the bill {{Invoice.InvoiceNo}} of the tenant {{Tenant.TenantDetails.TenantName}} has been received.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000021', N'Payment of bill {{Invoice.InvoiceNo}} failed', N'<p>Hello,</p><p>The payment of {{PaymentAudit.Amount}} for the bill {{Invoice.InvoiceNo}} of the tenant {{Tenant.TenantDetails.TenantName}} failed (attempt {{PaymentAudit.Attempt}}).</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000022', N'Payment of bill {{Invoice.InvoiceNo}} failed', N'<p>Hello,</p><p>The payment of {{PaymentAudit.Amount}} for the bill {{Invoice.InvoiceNo}} of the tenant {{Tenant.TenantDetails.TenantName}} failed (attempt {{PaymentAudit.Attempt}}).</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000023', N'Payment of bill {{Invoice.InvoiceNo}} failed', N'<p>Hello,</p><p>The payment of {{PaymentAudit.Amount}} for the bill {{Invoice.InvoiceNo}} of the tenant {{Tenant.TenantDetails.TenantName}} failed (attempt {{PaymentAudit.Attempt}}).</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000024', N'Payment of bill {{Invoice.InvoiceNo}} failed', N'<p>Hello,</p><p>The payment of {{PaymentAudit.Amount}} for the bill {{Invoice.InvoiceNo}} of the tenant {{Tenant.TenantDetails.TenantName}} failed (attempt {{PaymentAudit.Attempt}}).</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000025', N'Task assigned: {{EmployeeTaskView.ProjectTaskName}}', N'<p>Hello {{EmployeeName}},</p><p>{{ManagerName}} has assigned you the task {{EmployeeTaskView.ProjectTaskName}} of the project {{EmployeeTaskView.ProjectName}}.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000026', N'Task status: {{EmployeeTaskView.ProjectTaskName}}', N'<p>Hello {{ManagerName}},</p><p>{{EmployeeName}} has updated the status of the task {{EmployeeTaskView.ProjectTaskName}} of the project {{EmployeeTaskView.ProjectName}}.</p>', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

INSERT INTO EmailDispatchDetails (EmailDispatchDetails_DispatchDetailsId, EmailDispatchDetails_SenderAddress, EmailDispatchDetails_SmtpAddress, EmailDispatchDetails_PortNumber, EmailDispatchDetails_EnableSSL, EmailDispatchDetails_SmtpUserName, EmailDispatchDetails_SmtpPassword, EmailDispatchDetails_CreatedBy, EmailDispatchDetails_CreatedOn, EmailDispatchDetails_Status)
SELECT NotificationDispatchDetails_Id, N'no-reply@norbevex.local', N'127.0.0.1', 25, 0, N'no-reply@norbevex.local', N'aZDKZNwjA81QiwGh0z5GBg==', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1
FROM NotificationDispatchDetails WHERE NotificationDispatchDetails_Type = 0;

INSERT INTO SystemNotificationContentDetails (SystemNotificationContentDetails_ContentDetailsId, SystemNotificationContentDetails_Content, SystemNotificationContentDetails_CreatedBy, SystemNotificationContentDetails_CreatedOn, SystemNotificationContentDetails_Status) VALUES
    ('2b6e1f0a-8c3d-4e5f-a7b9-200000000014', N'Your link request has been {{Status}} by the {{Responder}}.', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

-- The job names the linked user (MapId) it notifies.
INSERT INTO SystemNotificationDispatchDetails (SystemNotificationDispatchDetails_DispatchDetailsId, SystemNotificationDispatchDetails_MapId, SystemNotificationDispatchDetails_CreatedBy, SystemNotificationDispatchDetails_CreatedOn, SystemNotificationDispatchDetails_Status) VALUES
    ('2b6e1f0a-8c3d-4e5f-a7b9-300000000014', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

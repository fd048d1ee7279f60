-- Base data of a first start, as the product's install holds it: the product admin tenant (the
-- id the code names in ProductAdminConstants), the key store's default tenant key, the product
-- admin user able to sign in (company code productadmin, user admin, password Admin@123), the
-- global roles and the privileges the code names (PrivilegeConstants.ViewTenant is View_Tenant).
-- No licence is held here: a tenant's licence comes from the product's own flows.

-- Default tenant key (TenantId NULL): a tenant private key, encrypted with the key store's crypt key
-- (EncryptionKeyStore). Passwords are stored as TripleDESPasswordEncryptionService encrypts them.
INSERT INTO TenantCryptKey (TenantCryptKey_Id, TenantCryptKey_TenantId, TenantCryptKey_Key, TenantCryptKey_CreatedBy, TenantCryptKey_CreatedOn, TenantCryptKey_Status)
VALUES ('7c1e2b53-5d0f-4a43-9a61-0d3c4f1a2b01', NULL, N'uLpDxNC4B16NU7YQ8OYm7D2TQng+++nlwP5sDnpGTzE=', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

INSERT INTO TenantDetails (Tenant_Code, Tenant_CodeString, Tenant_Name, Tenant_Description, Tenant_BillOther, Tenant_ApprovalStatus, Tenant_IsProductAdmin, Tenant_EnableAutoDebit, Tenant_IsSelfRegistered, Tenant_CreatedBy, Tenant_CreatedOn, Tenant_Status)
VALUES ('b590cd25-3093-df11-8deb-001ec9dab123', N'productadmin', N'Product Admin', N'The product administrator tenant', 0, N'APPROVED', 1, 0, 0, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

-- The tenant types the code names (TenantTypeConstants); the product admin tenant is the ISV.
INSERT INTO TenantTypes (TenantType_ID, TenantType_Name, TenantType_AccessLevel, TenantType_CreatedBy, TenantType_CreatedOn, TenantType_Status) VALUES
    ('634d5275-b5c5-49eb-b92c-726cde403e15', N'ISV', 1, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('af4d738c-6b7c-49b3-afa8-f7840568ba9d', N'Reseller', 2, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('88144449-0a44-4da7-950c-d18c937dcf44', N'Enterprise', 3, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('1056db3b-a45d-414b-8dff-4c9833a9988e', N'SMB', 4, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    ('a459db23-d2bd-4b7a-a761-deb236499c1a', N'OrgUnit', 5, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

INSERT INTO TenantDetailsTenantType (TenantDetailsTenantType_Tenant_Code, TenantDetailsTenantType_TenantType_ID, TenantDetailsTenantType_Priority, TenantDetailsTenantType_CreatedBy, TenantDetailsTenantType_CreatedOn, TenantDetailsTenantType_Status)
VALUES ('b590cd25-3093-df11-8deb-001ec9dab123', '634d5275-b5c5-49eb-b92c-726cde403e15', 1, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

INSERT INTO Membership (Membership_ID, Membership_TenantID, Membership_UserName, Membership_EmailID, Membership_Password, Membership_IsApproved, Membership_CreationDate, Membership_LastPasswordChangedDate, Membership_LastActivityDate, Membership_IsLockedOut, Membership_FailedPasswordAttemptCount, Membership_FailedPasswordAnswerAttemptCount, Membership_Status, Membership_IsFirstTimeUser, Membership_IsUserPasswordChangeForced)
VALUES ('5f0b8c7e-2a4d-4e3b-8c1a-6d2e9f3a4b02', 'b590cd25-3093-df11-8deb-001ec9dab123', N'admin', N'admin@norbevex.local', N'/ccgcT/18pbvHU5c2sHIcA==', 1, GETDATE(), GETDATE(), GETDATE(), 0, 0, 0, 1, 0, 0);

INSERT INTO UserDetails (User_UserID, User_MembershipID, User_TenantId, User_FirstName, User_LastName, User_CreatedBy, User_CreatedOn, User_Status)
VALUES ('3398f837-b988-4708-999d-d3dfe11875b3', '5f0b8c7e-2a4d-4e3b-8c1a-6d2e9f3a4b02', 'b590cd25-3093-df11-8deb-001ec9dab123', N'Product', N'Admin', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

-- The product admin tenant's API key, the password of its Basic calls (ValidateWCFUser): the tenant setting
-- WCFSharedKey, stored as a tenant's settings template and SaveClientValidatorSetting store it (3DES with the
-- tenant's key). The key is 7d3f9a2c-5b1e-4c8d-a6f0-2e9b4d1c8a53.
INSERT INTO TenantSetting (TenantSetting_TenantID, TenantSetting_AttributeID, TenantSetting_AttributeValue, TenantSetting_CreatedBY, TenantSetting_CreatedOn, TenantSetting_Status)
VALUES ('b590cd25-3093-df11-8deb-001ec9dab123', N'WCFSharedKey', N'Qtf+LsTyIZBHHwvxrRxA1Q3f4zv9UylGAmZ4rLESFIc2JMJxZKW9fw==', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

INSERT INTO Roles (Role_ID, Role_Name, Role_Description, Role_TenantCode, Role_CreatedBy, Role_CreatedOn, Role_Status) VALUES
    (N'GR$Product_Admin', N'Product Admin', N'Administers the product and its tenants', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Tenant Admin', N'Administers a tenant', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Service_Admin', N'Service Admin', N'Administers a service of a tenant', NULL, '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

INSERT INTO UserRoles (UserRole_ID, UserRole_UserID, UserRole_RoleID, UserRole_CreatedBy, UserRole_CreatedOn, UserRole_Status)
VALUES ('a3d4e5f6-0b1c-4d2e-9f3a-8b7c6d5e4f03', '3398f837-b988-4708-999d-d3dfe11875b3', N'GR$Product_Admin', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

INSERT INTO UserRoleTenant (UserRoleTenant_UserRoleId, UserRoleTenant_StratifiedTenantId, UserRoleTenant_RoleAssigningTenantId, UserRoleTenant_CreatedBy, UserRoleTenant_CreatedOn, UserRoleTenant_Status)
VALUES ('a3d4e5f6-0b1c-4d2e-9f3a-8b7c6d5e4f03', 'b590cd25-3093-df11-8deb-001ec9dab123', 'b590cd25-3093-df11-8deb-001ec9dab123', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

INSERT INTO Privileges (Privilege_ID, Privilege_Name, Privilege_CreatedBy, Privilege_CreatedOn, Privilege_Status) VALUES
    (N'Add_Chart', N'Add Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_Package', N'Add Package', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_PackageSettings', N'Add Package Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_PickupList', N'Add Pickup List', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_PickupListValue', N'Add Pickup List Value', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_Role', N'Add Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_RoleFeature', N'Add Role Feature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_RolePrivilege', N'Add Role Privilege', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_RoleSettings', N'Add Role Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_SettingsTemplate', N'Add Settings Template', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_Tenant', N'Add Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_TenantSettings', N'Add Tenant Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_TenantTemplate', N'Add Tenant Template', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Add_UserRole', N'Add User Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_Chart', N'Delete Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_Package', N'Delete Package', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_PackageSettings', N'Delete Package Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_PickupList', N'Delete Pickup List', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_PickupListValue', N'Delete Pickup List Value', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_Role', N'Delete Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_RoleFeature', N'Delete Role Feature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_RolePrivilege', N'Delete Role Privilege', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_RoleSettings', N'Delete Role Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_Tenant', N'Delete Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_TenantSettings', N'Delete Tenant Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_TenantTemplate', N'Delete Tenant Template', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Delete_UserRole', N'Delete User Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Edit_Chart', N'Edit Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Edit_SettingsTemplate', N'Edit Settings Template', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Edit_TenantTemplate', N'Edit Tenant Template', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Insert_TenantLicense', N'Insert Tenant License', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Search_OtherTenantRoles', N'Search Other Tenant Roles', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Search_Tenant', N'Search Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_Package', N'Update Package', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_PackageSettings', N'Update Package Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_PickupList', N'Update Pickup List', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_PickupListValue', N'Update Pickup List Value', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_Role', N'Update Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_RoleFeature', N'Update Role Feature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_RolePrivilege', N'Update Role Privilege', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_RoleSettings', N'Update Role Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_Tenant', N'Update Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_TenantLicense', N'Update Tenant License', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'Update_TenantSettings', N'Update Tenant Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_Chart', N'View Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_Package', N'View Package', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_PackageSettings', N'View Package Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_PickupList', N'View Pickup List', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_PickupListValue', N'View Pickup List Value', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_Role', N'View Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_RoleFeature', N'View Role Feature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_RoleSettings', N'View Role Settings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_SettingsTemplate', N'View Settings Template', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'View_Tenant', N'View Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

-- The product admin role holds every privilege; the tenant admin role those within its tenant.
INSERT INTO RolePrivileges (RolePrivilege_RoleID, RolePrivilege_PrivilegeID, RolePrivilege_CreatedBy, RolePrivilege_CreatedOn, RolePrivilege_Status) VALUES
    (N'GR$Product_Admin', N'Add_Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_Package', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_PackageSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_PickupList', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_PickupListValue', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_RoleFeature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_RolePrivilege', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_RoleSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_SettingsTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_TenantSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_TenantTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Add_UserRole', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_Package', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_PackageSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_PickupList', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_PickupListValue', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_RoleFeature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_RolePrivilege', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_RoleSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_TenantSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_TenantTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Delete_UserRole', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Edit_Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Edit_SettingsTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Edit_TenantTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Insert_TenantLicense', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Search_OtherTenantRoles', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Search_Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_Package', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_PackageSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_PickupList', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_PickupListValue', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_RoleFeature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_RolePrivilege', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_RoleSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_TenantLicense', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'Update_TenantSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_Package', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_PackageSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_PickupList', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_PickupListValue', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_RoleFeature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_RoleSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_SettingsTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Product_Admin', N'View_Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_PickupList', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_PickupListValue', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_RoleFeature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_RolePrivilege', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_RoleSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_SettingsTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_TenantSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_TenantTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Add_UserRole', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_PickupList', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_PickupListValue', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_RoleFeature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_RolePrivilege', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_RoleSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_TenantSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_TenantTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Delete_UserRole', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Edit_Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Edit_SettingsTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Edit_TenantTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Search_Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Update_PickupList', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Update_PickupListValue', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Update_Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Update_RoleFeature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Update_RolePrivilege', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Update_RoleSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Update_Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'Update_TenantSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'View_Chart', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'View_PickupList', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'View_PickupListValue', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'View_Role', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'View_RoleFeature', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'View_RoleSettings', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'View_SettingsTemplate', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1),
    (N'GR$Tenant_Admin', N'View_Tenant', '3398f837-b988-4708-999d-d3dfe11875b3', GETDATE(), 1);

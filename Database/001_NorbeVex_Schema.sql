-- NorbeVex database: the tables of tenants, users and memberships, roles and privileges, features
-- and modules, settings and setting templates, and licence packages, with the columns the data
-- access layers (036 SqlDAL, 013 TenantCryptKeyDAL) read and write. Loaded by the SQL Server
-- stand-in (stubs/SqlServer) at its start, in file name order; plain T-SQL.

CREATE TABLE [dbo].[TenantDetails] (
    Tenant_Code UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Tenant_CodeString NVARCHAR(255) NOT NULL,
    Tenant_Name NVARCHAR(255) NULL,
    Tenant_Description NVARCHAR(MAX) NULL,
    Tenant_URL NVARCHAR(255) NULL,
    Tenant_Website NVARCHAR(255) NULL,
    Tenant_AddressID UNIQUEIDENTIFIER NULL,
    Tenant_ContactID UNIQUEIDENTIFIER NULL,
    Tenant_BillingType NVARCHAR(50) NULL,
    Tenant_PaymentTypeCode NVARCHAR(50) NULL,
    Tenant_BillOther BIT NULL,
    Tenant_BillingContactID UNIQUEIDENTIFIER NULL,
    Tenant_BillingAddressID UNIQUEIDENTIFIER NULL,
    Tenant_ApprovalStatus NVARCHAR(50) NULL,
    Tenant_IsProductAdmin BIT NULL,
    Tenant_ParentTenantId UNIQUEIDENTIFIER NULL,
    Tenant_Size NVARCHAR(50) NULL,
    Tenant_EnableAutoDebit BIT NULL,
    Tenant_IsSelfRegistered BIT NULL,
    Tenant_DataPartitionId UNIQUEIDENTIFIER NULL,
    Tenant_CreatedBy UNIQUEIDENTIFIER NULL,
    Tenant_CreatedOn DATETIME NULL,
    Tenant_UpdatedBy UNIQUEIDENTIFIER NULL,
    Tenant_UpdatedOn DATETIME NULL,
    Tenant_Status BIT NULL
);

CREATE TABLE [dbo].[TenantActivationDetails] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantId UNIQUEIDENTIFIER NOT NULL,
    ActivationKey NVARCHAR(MAX) NULL,
    ExpirationDate DATETIME NULL,
    CreatedBy UNIQUEIDENTIFIER NULL,
    CreatedOn DATETIME NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NULL
);

CREATE TABLE [dbo].[TenantCryptKey] (
    TenantCryptKey_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantCryptKey_TenantId UNIQUEIDENTIFIER NULL,
    TenantCryptKey_Key NVARCHAR(MAX) NOT NULL,
    TenantCryptKey_CreatedBy UNIQUEIDENTIFIER NULL,
    TenantCryptKey_CreatedOn DATETIME NULL,
    TenantCryptKey_Status BIT NULL
);

CREATE TABLE [dbo].[TenantTypes] (
    TenantType_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantType_Name NVARCHAR(255) NULL,
    TenantType_AccessLevel SMALLINT NULL,
    TenantType_CreatedBy UNIQUEIDENTIFIER NULL,
    TenantType_CreatedOn DATETIME NULL,
    TenantType_UpdatedBy UNIQUEIDENTIFIER NULL,
    TenantType_UpdatedOn DATETIME NULL,
    TenantType_Status BIT NULL
);

CREATE TABLE [dbo].[TenantDetailsTenantType] (
    TenantDetailsTenantType_Tenant_Code UNIQUEIDENTIFIER NOT NULL,
    TenantDetailsTenantType_TenantType_ID UNIQUEIDENTIFIER NOT NULL,
    TenantDetailsTenantType_Priority INT NULL,
    TenantDetailsTenantType_CreatedBy UNIQUEIDENTIFIER NULL,
    TenantDetailsTenantType_CreatedOn DATETIME NULL,
    TenantDetailsTenantType_Status BIT NULL,
    PRIMARY KEY (TenantDetailsTenantType_Tenant_Code, TenantDetailsTenantType_TenantType_ID)
);

CREATE TABLE [dbo].[Address] (
    Address_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Address_Address1 NVARCHAR(255) NULL,
    Address_Address2 NVARCHAR(255) NULL,
    Address_City NVARCHAR(255) NULL,
    Address_State NVARCHAR(255) NULL,
    Address_CountryId NVARCHAR(50) NULL,
    Address_PostalCode NVARCHAR(50) NULL,
    Address_UniqueId NVARCHAR(255) NULL,
    Address_CreatedBy UNIQUEIDENTIFIER NULL,
    Address_CreatedOn DATETIME NULL,
    Address_UpdatedBy UNIQUEIDENTIFIER NULL,
    Address_UpdatedOn DATETIME NULL,
    Address_Status BIT NULL
);

CREATE TABLE [dbo].[Contact] (
    Contact_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Contact_FirstName NVARCHAR(255) NULL,
    Contact_LastName NVARCHAR(255) NULL,
    Contact_Email NVARCHAR(255) NULL,
    Contact_Phone NVARCHAR(50) NULL,
    Contact_Fax NVARCHAR(50) NULL,
    Contact_CreatedBy UNIQUEIDENTIFIER NULL,
    Contact_CreatedOn DATETIME NULL,
    Contact_UpdatedBy UNIQUEIDENTIFIER NULL,
    Contact_UpdatedOn DATETIME NULL,
    Contact_Status BIT NULL
);

CREATE TABLE [dbo].[Membership] (
    Membership_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Membership_TenantID UNIQUEIDENTIFIER NOT NULL,
    Membership_UserName NVARCHAR(255) NOT NULL,
    Membership_EmailID NVARCHAR(255) NULL,
    Membership_Password NVARCHAR(MAX) NULL,
    Membership_PasswordQuestion NVARCHAR(MAX) NULL,
    Membership_PasswordAnswer NVARCHAR(MAX) NULL,
    Membership_Comment NVARCHAR(MAX) NULL,
    Membership_IsApproved BIT NULL,
    Membership_CreationDate DATETIME NULL,
    Membership_LastActivityDate DATETIME NULL,
    Membership_LastLoginDate DATETIME NULL,
    Membership_LastPasswordChangedDate DATETIME NULL,
    Membership_IsLockedOut BIT NULL,
    Membership_LastLockedOutDate DATETIME NULL,
    Membership_FailedPasswordAttemptCount INT NULL,
    Membership_FailedPasswordAttemptWindowStart DATETIME NULL,
    Membership_FailedPasswordAnswerAttemptCount INT NULL,
    Membership_FailedPasswordAnswerAttemptWindowStart DATETIME NULL,
    Membership_Status BIT NULL,
    Membership_IsFirstTimeUser BIT NULL,
    Membership_IsUserPasswordChangeForced BIT NULL
);

CREATE TABLE [dbo].[MembershipHistory] (
    MembershipHistory_ID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Membership_ID UNIQUEIDENTIFIER NOT NULL,
    Membership_TenantID UNIQUEIDENTIFIER NULL,
    Membership_UserName NVARCHAR(255) NULL,
    Membership_EmailID NVARCHAR(255) NULL,
    Membership_Comment NVARCHAR(MAX) NULL,
    Membership_Password NVARCHAR(MAX) NULL,
    Membership_PasswordQuestion NVARCHAR(MAX) NULL,
    Membership_PasswordAnswer NVARCHAR(MAX) NULL,
    Membership_IsApproved BIT NULL,
    Membership_LastActivityDate DATETIME NULL,
    Membership_LastLoginDate DATETIME NULL,
    Membership_LastPasswordChangedDate DATETIME NULL,
    Membership_CreationDate DATETIME NULL,
    Membership_IsLockedOut BIT NULL,
    Membership_LastLockedOutDate DATETIME NULL,
    Membership_FailedPasswordAttemptCount INT NULL,
    Membership_FailedPasswordAttemptWindowStart DATETIME NULL,
    Membership_FailedPasswordAnswerAttemptCount INT NULL,
    Membership_FailedPasswordAnswerAttemptWindowStart DATETIME NULL,
    Membership_Status BIT NULL,
    Membership_IsFirstTimeUser BIT NULL,
    Membership_IsUserPasswordChangeForced BIT NULL,
    Membership_HistoryCreatedOn DATETIME NULL DEFAULT (GETDATE())
);

CREATE TABLE [dbo].[UserDetails] (
    User_UserID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    User_MembershipID UNIQUEIDENTIFIER NOT NULL,
    User_TenantId UNIQUEIDENTIFIER NULL,
    User_FirstName NVARCHAR(255) NULL,
    User_LastName NVARCHAR(255) NULL,
    User_Description NVARCHAR(MAX) NULL,
    User_AddressID UNIQUEIDENTIFIER NULL,
    User_CreatedBy UNIQUEIDENTIFIER NULL,
    User_CreatedOn DATETIME NULL,
    User_UpdatedBy UNIQUEIDENTIFIER NULL,
    User_UpdatedOn DATETIME NULL,
    User_Status BIT NULL
);

CREATE TABLE [dbo].[UserActivity] (
    UserActivity_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    UserActivity_UserId UNIQUEIDENTIFIER NOT NULL,
    UserActivity_LastActivityTimeStamp DATETIME NULL
);

CREATE TABLE [dbo].[LinkByOtherTenantUsers] (
    LinkByOtherTenantUsers_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LinkByOtherTenantUsers_TenantId UNIQUEIDENTIFIER NOT NULL,
    LinkByOtherTenantUsers_UserId UNIQUEIDENTIFIER NOT NULL,
    LinkByOtherTenantUsers_ReqStatus NVARCHAR(50) NULL,
    LinkByOtherTenantUsers_Comments NVARCHAR(MAX) NULL,
    LinkByOtherTenantUsers_RequestedBy UNIQUEIDENTIFIER NULL,
    LinkByOtherTenantUsers_CreatedBy UNIQUEIDENTIFIER NULL,
    LinkByOtherTenantUsers_CreatedOn DATETIME NULL,
    LinkByOtherTenantUsers_UpdatedBy UNIQUEIDENTIFIER NULL,
    LinkByOtherTenantUsers_UpdatedOn DATETIME NULL,
    LinkByOtherTenantUsers_Status BIT NULL
);

CREATE TABLE [dbo].[Roles] (
    Role_ID NVARCHAR(255) NOT NULL PRIMARY KEY,
    Role_Name NVARCHAR(255) NOT NULL,
    Role_Description NVARCHAR(MAX) NULL,
    Role_TenantCode UNIQUEIDENTIFIER NULL,
    Role_CreatedBy UNIQUEIDENTIFIER NULL,
    Role_CreatedOn DATETIME NULL,
    Role_UpdatedBy UNIQUEIDENTIFIER NULL,
    Role_UpdatedOn DATETIME NULL,
    Role_Status BIT NULL
);

CREATE TABLE [dbo].[UserRoles] (
    UserRole_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    UserRole_UserID UNIQUEIDENTIFIER NOT NULL,
    UserRole_RoleID NVARCHAR(255) NOT NULL,
    UserRole_CreatedBy UNIQUEIDENTIFIER NULL,
    UserRole_CreatedOn DATETIME NULL,
    UserRole_Status BIT NULL
);

CREATE TABLE [dbo].[UserRoleTenant] (
    UserRoleTenant_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    UserRoleTenant_UserRoleId UNIQUEIDENTIFIER NOT NULL,
    UserRoleTenant_StratifiedTenantId UNIQUEIDENTIFIER NULL,
    UserRoleTenant_RoleAssigningTenantId UNIQUEIDENTIFIER NULL,
    UserRoleTenant_CreatedBy UNIQUEIDENTIFIER NULL,
    UserRoleTenant_CreatedOn DATETIME NULL,
    UserRoleTenant_Status BIT NULL
);

CREATE TABLE [dbo].[Privileges] (
    Privilege_ID NVARCHAR(255) NOT NULL PRIMARY KEY,
    Privilege_Name NVARCHAR(255) NULL,
    Privilege_Description NVARCHAR(MAX) NULL,
    Privilege_BasePrivilege NVARCHAR(255) NULL,
    Privilege_TenantId UNIQUEIDENTIFIER NULL,
    Privilege_CreatedBy UNIQUEIDENTIFIER NULL,
    Privilege_CreatedOn DATETIME NULL,
    Privilege_UpdatedBy UNIQUEIDENTIFIER NULL,
    Privilege_UpdatedOn DATETIME NULL,
    Privilege_Status BIT NULL
);

CREATE TABLE [dbo].[RolePrivileges] (
    RolePrivilege_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RolePrivilege_RoleID NVARCHAR(255) NOT NULL,
    RolePrivilege_PrivilegeID NVARCHAR(255) NOT NULL,
    RolePrivilege_DataScopeID NVARCHAR(255) NULL,
    RolePrivilege_TenantID UNIQUEIDENTIFIER NULL,
    RolePrivilege_CreatedBy UNIQUEIDENTIFIER NULL,
    RolePrivilege_CreatedOn DATETIME NULL,
    RolePrivilege_UpdatedBy UNIQUEIDENTIFIER NULL,
    RolePrivilege_UpdatedOn DATETIME NULL,
    RolePrivilege_Status BIT NULL
);

CREATE TABLE [dbo].[Services] (
    Service_Code NVARCHAR(255) NOT NULL PRIMARY KEY,
    Service_Name NVARCHAR(255) NULL,
    Service_Description NVARCHAR(MAX) NULL,
    Service_Admin NVARCHAR(255) NULL,
    Service_CreatedBy UNIQUEIDENTIFIER NULL,
    Service_CreatedOn DATETIME NULL,
    Service_UpdatedBy UNIQUEIDENTIFIER NULL,
    Service_UpdatedOn DATETIME NULL,
    Service_Status BIT NULL
);

CREATE TABLE [dbo].[Modules] (
    Module_Code NVARCHAR(255) NOT NULL PRIMARY KEY,
    Module_Name NVARCHAR(255) NULL,
    Module_ServiceCode NVARCHAR(255) NULL,
    Module_CreatedBy UNIQUEIDENTIFIER NULL,
    Module_CreatedOn DATETIME NULL,
    Module_UpdatedBy UNIQUEIDENTIFIER NULL,
    Module_UpdatedOn DATETIME NULL,
    Module_Status BIT NULL
);

CREATE TABLE [dbo].[Features] (
    Feature_Code NVARCHAR(255) NOT NULL PRIMARY KEY,
    Feature_Name NVARCHAR(255) NULL,
    Feature_ModuleCode NVARCHAR(255) NULL,
    Feature_CreatedBy UNIQUEIDENTIFIER NULL,
    Feature_CreatedOn DATETIME NULL,
    Feature_UpdatedBy UNIQUEIDENTIFIER NULL,
    Feature_UpdatedOn DATETIME NULL,
    Feature_Status BIT NULL
);

CREATE TABLE [dbo].[FeaturePrivileges] (
    FeaturePrivileges_FeatureCode NVARCHAR(255) NOT NULL,
    FeaturePrivileges_PrivilegeCode NVARCHAR(255) NOT NULL,
    FeaturePrivileges_TenantId UNIQUEIDENTIFIER NULL,
    FeaturePrivileges_CreatedBy UNIQUEIDENTIFIER NULL,
    FeaturePrivileges_CreatedOn DATETIME NULL,
    FeaturePrivileges_Status BIT NULL
);

CREATE TABLE [dbo].[RoleFeature] (
    RoleFeature_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RoleFeature_RoleID NVARCHAR(255) NOT NULL,
    RoleFeature_FeatureID NVARCHAR(255) NOT NULL,
    RoleFeature_DataScopeID NVARCHAR(255) NULL,
    RoleFeature_TenantID UNIQUEIDENTIFIER NULL,
    RoleFeature_CreatedBy UNIQUEIDENTIFIER NULL,
    RoleFeature_CreatedOn DATETIME NULL,
    RoleFeature_UpdatedBy UNIQUEIDENTIFIER NULL,
    RoleFeature_UpdatedOn DATETIME NULL,
    RoleFeature_Status BIT NULL
);

CREATE TABLE [dbo].[RoleService] (
    RoleService_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RoleService_RoleId NVARCHAR(255) NOT NULL,
    RoleService_ServiceCode NVARCHAR(255) NOT NULL,
    RoleService_CreatedBy UNIQUEIDENTIFIER NULL,
    RoleService_CreatedOn DATETIME NULL,
    RoleService_Status BIT NULL
);

CREATE TABLE [dbo].[UserService] (
    UserService_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    UserService_UserId UNIQUEIDENTIFIER NOT NULL,
    UserService_ServiceCode NVARCHAR(255) NOT NULL,
    UserService_CreatedBy UNIQUEIDENTIFIER NULL,
    UserService_CreatedOn DATETIME NULL,
    UserService_Status BIT NULL
);

CREATE TABLE [dbo].[AttributeSet] (
    AttributeSet_ID NVARCHAR(255) NOT NULL PRIMARY KEY,
    AttributeSet_Name NVARCHAR(255) NULL,
    AttributeSet_Status BIT NULL
);

CREATE TABLE [dbo].[SettingsAttribute] (
    SettingsAttribute_ID NVARCHAR(255) NOT NULL PRIMARY KEY,
    SettingsAttribute_Name NVARCHAR(255) NULL,
    SettingsAttribute_AttributeSetId NVARCHAR(255) NULL,
    SettingsAttribute_DataFieldTypeId NVARCHAR(255) NULL,
    SettingsAttribute_ModuleCode NVARCHAR(255) NULL,
    SettingsAttribute_FeatureCode NVARCHAR(255) NULL,
    SettingsAttribute_Status BIT NULL
);

CREATE TABLE [dbo].[TenantSetting] (
    TenantSetting_TenantID UNIQUEIDENTIFIER NOT NULL,
    TenantSetting_AttributeID NVARCHAR(255) NOT NULL,
    TenantSetting_AttributeValue NVARCHAR(MAX) NULL,
    TenantSetting_CreatedBY UNIQUEIDENTIFIER NULL,
    TenantSetting_CreatedOn DATETIME NULL,
    TenantSetting_UpdatedBy UNIQUEIDENTIFIER NULL,
    TenantSetting_UpdatedOn DATETIME NULL,
    TenantSetting_Status BIT NULL
);

CREATE TABLE [dbo].[UserSetting] (
    UserSetting_UserID UNIQUEIDENTIFIER NOT NULL,
    UserSetting_AttributeID NVARCHAR(255) NOT NULL,
    UserSetting_AttributeValue NVARCHAR(MAX) NULL,
    UserSetting_CreatedBY UNIQUEIDENTIFIER NULL,
    UserSetting_CreatedOn DATETIME NULL,
    UserSetting_UpdatedBy UNIQUEIDENTIFIER NULL,
    UserSetting_UpdatedOn DATETIME NULL,
    UserSetting_Status BIT NULL
);

CREATE TABLE [dbo].[RoleSetting] (
    RoleSetting_RoleID NVARCHAR(255) NOT NULL,
    RoleSetting_AttributeID NVARCHAR(255) NOT NULL,
    RoleSetting_AttributeValue NVARCHAR(MAX) NULL,
    RoleSetting_CreatedBY UNIQUEIDENTIFIER NULL,
    RoleSetting_CreatedOn DATETIME NULL,
    RoleSetting_UpdatedBy UNIQUEIDENTIFIER NULL,
    RoleSetting_UpdatedOn DATETIME NULL,
    RoleSetting_Status BIT NULL
);

CREATE TABLE [dbo].[SettingTemplate] (
    SettingTemplate_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    SettingTemplate_Name NVARCHAR(255) NOT NULL,
    SettingTemplate_Type NVARCHAR(255) NULL,
    SettingTemplate_TenantId UNIQUEIDENTIFIER NULL,
    SettingTemplate_CreatedBy UNIQUEIDENTIFIER NULL,
    SettingTemplate_CreatedOn DATETIME NULL,
    SettingTemplate_UpdatedBy UNIQUEIDENTIFIER NULL,
    SettingTemplate_UpdatedOn DATETIME NULL,
    SettingTemplate_Status BIT NULL
);

CREATE TABLE [dbo].[SettingTemplateValue] (
    SettingTemplateValue_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    SettingTemplateValue_SettingTemplateId UNIQUEIDENTIFIER NOT NULL,
    SettingTemplateValue_AttributeId NVARCHAR(255) NOT NULL,
    SettingTemplateValue_AttributeValue NVARCHAR(MAX) NULL,
    SettingTemplateValue_CreatedBy UNIQUEIDENTIFIER NULL,
    SettingTemplateValue_CreatedOn DATETIME NULL,
    SettingTemplateValue_UpdatedBy UNIQUEIDENTIFIER NULL,
    SettingTemplateValue_UpdatedOn DATETIME NULL,
    SettingTemplateValue_Status BIT NULL
);

CREATE TABLE [dbo].[TenantSettingTemplate] (
    TenantSettingTemplate_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantSettingTemplate_SettingTemplateId UNIQUEIDENTIFIER NOT NULL,
    TenantSettingTemplate_TenantId UNIQUEIDENTIFIER NOT NULL,
    TenantSettingTemplate_CreatedBy UNIQUEIDENTIFIER NULL,
    TenantSettingTemplate_CreatedOn DATETIME NULL,
    TenantSettingTemplate_UpdatedBy UNIQUEIDENTIFIER NULL,
    TenantSettingTemplate_UpdatedOn DATETIME NULL,
    TenantSettingTemplate_Status BIT NULL
);

CREATE TABLE [dbo].[LicensePackage] (
    LicensePackage_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LicensePackage_Name NVARCHAR(255) NOT NULL,
    LicensePackage_Description NVARCHAR(MAX) NULL,
    LicensePackage_TenantId UNIQUEIDENTIFIER NULL,
    LicensePackage_IntegrateForBilling BIT NULL,
    LicensePackage_ExpiryDays INT NULL,
    LicensePackage_IsEvaluation BIT NULL,
    LicensePackage_CreatedBy UNIQUEIDENTIFIER NULL,
    LicensePackage_CreatedOn DATETIME NULL,
    LicensePackage_UpdatedBy UNIQUEIDENTIFIER NULL,
    LicensePackage_UpdatedOn DATETIME NULL,
    LicensePackage_Status BIT NULL
);

CREATE TABLE [dbo].[LicensePackageModule] (
    LicensePackageModule_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LicensePackageModule_LicensepackageID UNIQUEIDENTIFIER NOT NULL,
    LicensePackageModule_ModuleID NVARCHAR(255) NOT NULL,
    LicensePackageModule_IsAssignable BIT NULL,
    LicensePackageModule_IsPossessed BIT NULL,
    LicensePackageModule_CreatedBy UNIQUEIDENTIFIER NULL,
    LicensePackageModule_CreatedOn DATETIME NULL,
    LicensePackageModule_UpdatedBy UNIQUEIDENTIFIER NULL,
    LicensePackageModule_UpdatedOn DATETIME NULL,
    LicensePackageModule_Status BIT NULL
);

CREATE TABLE [dbo].[LicensePackageFeature] (
    LicensePackageFeature_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LicensePackageFeature_LicensePackageID UNIQUEIDENTIFIER NOT NULL,
    LicensePackageFeature_FeatureID NVARCHAR(255) NOT NULL,
    LicensePackageFeature_IsAssignable BIT NULL,
    LicensePackageFeature_IsPossessed BIT NULL,
    LicensePackageFeature_CreatedBy UNIQUEIDENTIFIER NULL,
    LicensePackageFeature_CreatedOn DATETIME NULL,
    LicensePackageFeature_Status BIT NULL
);

CREATE TABLE [dbo].[LicensePackageService] (
    LicensePackageService_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LicensePackageService_LicensepackageID UNIQUEIDENTIFIER NOT NULL,
    LicensePackageService_ServiceID NVARCHAR(255) NOT NULL,
    LicensePackageService_IsAssignable BIT NULL,
    LicensePackageService_IsPossessed BIT NULL,
    LicensePackageService_CreatedBy UNIQUEIDENTIFIER NULL,
    LicensePackageService_CreatedOn DATETIME NULL,
    LicensePackageService_UpdatedBy UNIQUEIDENTIFIER NULL,
    LicensePackageService_UpdatedOn DATETIME NULL,
    LicensePackageService_Status BIT NULL
);

CREATE TABLE [dbo].[LicensePackageUsage] (
    LicensePackageUsage_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LicensePackageUsage_LicensePackageID UNIQUEIDENTIFIER NOT NULL,
    LicensePackageUsage_UsageCode NVARCHAR(255) NOT NULL,
    LicensePackageUsage_MinCap DECIMAL(18,2) NULL,
    LicensePackageUsage_MaxCap DECIMAL(18,2) NULL,
    LicensePackageUsage_NumberPurchased DECIMAL(18,2) NULL,
    LicensePackageUsage_AllowOverUsage BIT NULL,
    LicensePackageUsage_IsAssignable BIT NULL,
    LicensePackageUsage_IsPossessed BIT NULL,
    LicensePackageUsage_CreatedBy UNIQUEIDENTIFIER NULL,
    LicensePackageUsage_CreatedOn DATETIME NULL,
    LicensePackageUsage_UpdatedBy UNIQUEIDENTIFIER NULL,
    LicensePackageUsage_UpdatedOn DATETIME NULL,
    LicensePackageUsage_Status BIT NULL
);

CREATE TABLE [dbo].[PackageSetting] (
    PackageSetting_PackageID UNIQUEIDENTIFIER NOT NULL,
    PackageSetting_AttributeID NVARCHAR(255) NOT NULL,
    PackageSetting_AttributeValue NVARCHAR(MAX) NULL,
    PackageSetting_CreatedBY UNIQUEIDENTIFIER NULL,
    PackageSetting_CreatedOn DATETIME NULL,
    PackageSetting_UpdatedBy UNIQUEIDENTIFIER NULL,
    PackageSetting_UpdatedOn DATETIME NULL,
    PackageSetting_Status BIT NULL
);

CREATE TABLE [dbo].[TenantLicense] (
    TenantLicense_Code UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantLicense_TenantID UNIQUEIDENTIFIER NOT NULL,
    TenantLicense_LicensePackageId UNIQUEIDENTIFIER NULL,
    TenantLicense_PricePlanId UNIQUEIDENTIFIER NULL,
    TenantLicense_NumberOfUser INT NULL,
    TenantLicense_ValidityStart DATETIME NULL,
    TenantLicense_ValidityEnd DATETIME NULL,
    TenantLicense_TrialEndDate DATETIME NULL,
    TenantLicense_CreatedBy UNIQUEIDENTIFIER NULL,
    TenantLicense_CreatedOn DATETIME NULL,
    TenantLicense_UpdatedBy UNIQUEIDENTIFIER NULL,
    TenantLicense_UpdatedOn DATETIME NULL,
    TenantLicense_Status BIT NULL
);

CREATE TABLE [dbo].[LicenseModule] (
    LicenseModule_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LicenseModule_TenantLicenseCode UNIQUEIDENTIFIER NOT NULL,
    LicenseModule_PurchasedModuleCode NVARCHAR(255) NOT NULL,
    LicenseModule_NumberOfUsers INT NULL,
    LicenseModule_ValidityStart DATETIME NULL,
    LicenseModule_ValidityEnd DATETIME NULL,
    LicenseModule_CreatedBy UNIQUEIDENTIFIER NULL,
    LicenseModule_CreatedOn DATETIME NULL,
    LicenseModule_Status BIT NULL
);

CREATE TABLE [dbo].[LicenseFeature] (
    LicenseFeature_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LicenseFeature_TenantLicenseCode UNIQUEIDENTIFIER NOT NULL,
    LicenseFeature_PurchasedFeatureCode NVARCHAR(255) NOT NULL,
    LicenseFeature_ValidityStartDate DATETIME NULL,
    LicenseFeature_ValidityEndDate DATETIME NULL,
    LicenseFeature_CreatedBy UNIQUEIDENTIFIER NULL,
    LicenseFeature_CreatedOn DATETIME NULL,
    LicenseFeature_Status BIT NULL
);

CREATE TABLE [dbo].[LicenseUsage] (
    LicenseUsage_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    LicenseUsage_TenantLicenseCode UNIQUEIDENTIFIER NOT NULL,
    LicenseUsage_UsageCode NVARCHAR(255) NOT NULL,
    LicenseUsage_MinCap DECIMAL(18,2) NULL,
    LicenseUsage_MaxCap DECIMAL(18,2) NULL,
    LicenseUsage_NumberPurchased DECIMAL(18,2) NULL,
    LicenseUsage_PaymentTypeCode NVARCHAR(50) NULL,
    LicenseUsage_AllowOverUsage BIT NULL,
    LicenseUsage_CreatedBy UNIQUEIDENTIFIER NULL,
    LicenseUsage_CreatedOn DATETIME NULL,
    LicenseUsage_UpdatedBy UNIQUEIDENTIFIER NULL,
    LicenseUsage_UpdatedOn DATETIME NULL,
    LicenseUsage_Status BIT NULL
);

CREATE TABLE [dbo].[UsageType] (
    UsageType_Code NVARCHAR(255) NOT NULL PRIMARY KEY,
    UsageType_Name NVARCHAR(255) NULL
);

CREATE TABLE [dbo].[Usage] (
    Usage_Code NVARCHAR(255) NOT NULL PRIMARY KEY,
    Usage_Name NVARCHAR(255) NULL,
    Usage_ModuleCode NVARCHAR(255) NULL,
    Usage_UsageTypeCode NVARCHAR(255) NULL,
    Usage_Threshold DECIMAL(18,2) NULL,
    Usage_CanGenerateInvoice BIT NULL,
    Usage_CreatedBy UNIQUEIDENTIFIER NULL,
    Usage_CreatedOn DATETIME NULL,
    Usage_UpdatedBy UNIQUEIDENTIFIER NULL,
    Usage_UpdatedOn DATETIME NULL,
    Usage_Status BIT NULL
);

CREATE TABLE [dbo].[TenantServiceMapping] (
    TenantServiceMapping_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantServiceMapping_TenantId UNIQUEIDENTIFIER NOT NULL,
    TenantServiceMapping_ServiceId NVARCHAR(255) NOT NULL,
    TenantServiceMapping_StartDate DATETIME NULL,
    TenantServiceMapping_EndDate DATETIME NULL,
    TenantServiceMapping_CreatedBy UNIQUEIDENTIFIER NULL,
    TenantServiceMapping_CreatedOn DATETIME NULL,
    TenantServiceMapping_UpdatedBy UNIQUEIDENTIFIER NULL,
    TenantServiceMapping_UpdatedOn DATETIME NULL,
    TenantServiceMapping_Status BIT NULL
);

CREATE TABLE [dbo].[DataScope] (
    DataScope_ID NVARCHAR(255) NOT NULL PRIMARY KEY,
    DataScope_Name NVARCHAR(255) NULL,
    DataScope_Condition NVARCHAR(MAX) NULL,
    DataScope_SelectQuery NVARCHAR(MAX) NULL,
    DataScope_FilteredSubject NVARCHAR(255) NULL,
    DataScope_AccessLevel NVARCHAR(50) NULL,
    DataScope_IsDynamic BIT NULL,
    DataScope_CreatedBy UNIQUEIDENTIFIER NULL,
    DataScope_CreatedOn DATETIME NULL,
    DataScope_UpdatedBy UNIQUEIDENTIFIER NULL,
    DataScope_UpdatedOn DATETIME NULL,
    DataScope_Status BIT NULL
);

CREATE TABLE [dbo].[DynamicVariable] (
    DynamicVariable_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    DynamicVariable_DataScopeId NVARCHAR(255) NULL,
    DynamicVariable_Name NVARCHAR(255) NULL,
    DynamicVariable_VariableName NVARCHAR(255) NULL,
    DynamicVariable_DataTypeId NVARCHAR(255) NULL,
    DynamicVariable_FieldTypeId NVARCHAR(255) NULL,
    DynamicVariable_DynamicValueQuery NVARCHAR(MAX) NULL,
    DynamicVariable_CreatedBy UNIQUEIDENTIFIER NULL,
    DynamicVariable_CreatedOn DATETIME NULL,
    DynamicVariable_UpdatedBy UNIQUEIDENTIFIER NULL,
    DynamicVariable_UpdatedOn DATETIME NULL,
    DynamicVariable_Status BIT NULL
);

CREATE TABLE [dbo].[DynamicDataScopeValue] (
    DynamicDataScopeValue_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    DynamicDataScopeValue_RolePrivilegeId UNIQUEIDENTIFIER NOT NULL,
    DynamicDataScopeValue_DynamicVariableId UNIQUEIDENTIFIER NOT NULL,
    DynamicDataScopeValue_Value NVARCHAR(MAX) NULL,
    DynamicDataScopeValue_CreatedBy UNIQUEIDENTIFIER NULL,
    DynamicDataScopeValue_CreatedOn DATETIME NULL,
    DynamicDataScopeValue_UpdatedBy UNIQUEIDENTIFIER NULL,
    DynamicDataScopeValue_UpdatedOn DATETIME NULL,
    DynamicDataScopeValue_Status BIT NULL
);

CREATE TABLE [dbo].[RoleAssignablePrivilege] (
    RoleAssignablePrivilege_RoleId NVARCHAR(255) NOT NULL,
    RoleAssignablePrivilege_PrivilegeId NVARCHAR(255) NOT NULL,
    RoleAssignablePrivilege_Status BIT NULL
);

CREATE TABLE [dbo].[DefaultRoles] (
    DefaultRole_ID NVARCHAR(255) NOT NULL PRIMARY KEY,
    DefaultRole_Status BIT NULL
);

CREATE TABLE [dbo].[RoleTenant] (
    RoleTenant_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RoleTenant_RoleId NVARCHAR(255) NOT NULL,
    RoleTenant_TenantCode UNIQUEIDENTIFIER NOT NULL,
    RoleTenant_CreatedBy UNIQUEIDENTIFIER NULL,
    RoleTenant_CreatedOn DATETIME NULL,
    RoleTenant_Status BIT NULL
);

-- Tables of other parts that a tenant's deletion and search reach (only the columns they use).
CREATE TABLE [dbo].[DataViewFields] (
    DataViewField_ID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DataViewField_FieldID NVARCHAR(255) NULL,
    DataViewField_DataViewID INT NULL,
    DataViewField_TypeID INT NULL,
    DataViewField_ExtendedTenantCode UNIQUEIDENTIFIER NULL,
    DataViewField_GlobalId INT NULL,
    DataViewField_IsGlobalField BIT NULL,
    DataViewField_IsFixed BIT NULL
);

CREATE TABLE [dbo].[Schedules] (
    Schedule_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Schedule_Name NVARCHAR(255) NULL,
    Schedule_Description NVARCHAR(MAX) NULL,
    Schedule_TenantId UNIQUEIDENTIFIER NULL,
    Schedule_CreatedBy UNIQUEIDENTIFIER NULL,
    Schedule_CreatedOn DATETIME NULL,
    Schedule_UpdatedBy UNIQUEIDENTIFIER NULL,
    Schedule_UpdatedOn DATETIME NULL,
    Schedule_Status BIT NULL
);

CREATE TABLE [dbo].[ScheduleJobs] (
    ScheduleJobs_ScheduleId UNIQUEIDENTIFIER NOT NULL,
    ScheduleJobs_JobId UNIQUEIDENTIFIER NOT NULL
);

CREATE TABLE [dbo].[UserDetailExtn] (
    UserDetailExtn_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    UserDetailExtn_TenantId UNIQUEIDENTIFIER NULL
);

CREATE TABLE [dbo].[AddressExtn] (
    AddressExtn_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    AddressExtn_TenantId UNIQUEIDENTIFIER NULL
);

CREATE TABLE [dbo].[UserPasswordExpiration] (
    Expiration_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Expiration_Membership_Id UNIQUEIDENTIFIER NOT NULL,
    Expiration_PasswordChangedDate DATETIME NULL,
    Expiration_ExpirationDate DATETIME NULL,
    Expiration_IsExpired BIT NULL,
    Expiration_Status BIT NULL,
    Expiration_CreatedBy UNIQUEIDENTIFIER NULL,
    Expiration_CreatedOn DATETIME NULL
);

CREATE TABLE [dbo].[PaymentAccountSettings] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantId UNIQUEIDENTIFIER NOT NULL,
    StoreKey NVARCHAR(255) NULL,
    Status BIT NULL
);

-- Pickup lists: a list's values stand in PickupListValue, or in the list's own table (PickupList_TableName).
CREATE TABLE [dbo].[PickupList] (
    PickupList_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    PickupList_Name NVARCHAR(255) NOT NULL,
    PickupList_TableName NVARCHAR(255) NULL,
    PickupList_TenantCode UNIQUEIDENTIFIER NULL,
    PickupList_CreatedBy UNIQUEIDENTIFIER NULL,
    PickupList_CreatedOn DATETIME NULL,
    PickupList_UpdatedBy UNIQUEIDENTIFIER NULL,
    PickupList_UpdatedOn DATETIME NULL,
    PickupList_Status BIT NULL
);

CREATE TABLE [dbo].[PickupListValue] (
    PickupListValue_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    PickupListValue_PickupListID UNIQUEIDENTIFIER NOT NULL,
    PickupListValue_ItemID NVARCHAR(255) NULL,
    PickupListValue_ItemName NVARCHAR(255) NULL,
    PickupListValue_Description NVARCHAR(MAX) NULL,
    PickupListValue_TenantCode UNIQUEIDENTIFIER NULL,
    PickupListValue_CreatedBy UNIQUEIDENTIFIER NULL,
    PickupListValue_CreatedOn DATETIME NULL,
    PickupListValue_UpdatedBy UNIQUEIDENTIFIER NULL,
    PickupListValue_UpdatedOn DATETIME NULL,
    PickupListValue_Status BIT NULL
);

CREATE TABLE [dbo].[PickupList_Country] (
    PickupListValue_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    PickupListValue_PickupListID UNIQUEIDENTIFIER NOT NULL,
    PickupListValue_ItemID NVARCHAR(255) NULL,
    PickupListValue_ItemName NVARCHAR(255) NULL,
    PickupListValue_Description NVARCHAR(MAX) NULL,
    PickupListValue_TenantCode UNIQUEIDENTIFIER NULL,
    PickupListValue_CreatedBy UNIQUEIDENTIFIER NULL,
    PickupListValue_CreatedOn DATETIME NULL,
    PickupListValue_UpdatedBy UNIQUEIDENTIFIER NULL,
    PickupListValue_UpdatedOn DATETIME NULL,
    PickupListValue_Status BIT NULL
);

CREATE TABLE [dbo].[RelationshipMetaData] (
    RelationshipMetaData_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    RelationshipMetaData_SourceID NVARCHAR(255) NULL,
    RelationshipMetaData_TargetID NVARCHAR(255) NULL,
    RelationshipMetaData_TargetKeyName NVARCHAR(255) NULL,
    RelationshipMetaData_TargetDisplayName NVARCHAR(255) NULL,
    RelationshipMetaData_RelationType NVARCHAR(255) NULL,
    RelationshipMetaData_TargetType NVARCHAR(255) NULL,
    RelationshipMetaData_TenantID UNIQUEIDENTIFIER NULL,
    RelationshipMetaData_CreatedBy UNIQUEIDENTIFIER NULL,
    RelationshipMetaData_CreatedOn DATETIME NULL,
    RelationshipMetaData_UpdatedBy UNIQUEIDENTIFIER NULL,
    RelationshipMetaData_UpdatedOn DATETIME NULL,
    RelationshipMetaData_Status BIT NULL
);

CREATE TABLE [dbo].[PickupListValueMapping] (
    PickupListValueMapping_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    PickupListValueMapping_SourceValueID UNIQUEIDENTIFIER NOT NULL,
    PickupListValueMapping_TargetValueID UNIQUEIDENTIFIER NOT NULL,
    PickupListValueMapping_RelationshipMetaDataID UNIQUEIDENTIFIER NOT NULL,
    PickupListValueMapping_TenantID UNIQUEIDENTIFIER NULL,
    PickupListValueMapping_CreatedBy UNIQUEIDENTIFIER NULL,
    PickupListValueMapping_CreatedOn DATETIME NULL,
    PickupListValueMapping_UpdatedBy UNIQUEIDENTIFIER NULL,
    PickupListValueMapping_UpdatedOn DATETIME NULL,
    PickupListValueMapping_Status BIT NULL
);

CREATE TABLE [dbo].[Metering] (
    Metering_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Metering_TenantID UNIQUEIDENTIFIER NOT NULL,
    Metering_UsageCode NVARCHAR(255) NOT NULL,
    Metering_UsageAmount DECIMAL(18,2) NULL,
    Metering_CreatedBy UNIQUEIDENTIFIER NULL,
    Metering_CreatedOn DATETIME NULL,
    Metering_UpdatedBy UNIQUEIDENTIFIER NULL,
    Metering_UpdatedOn DATETIME NULL,
    Metering_Status BIT NULL
);

CREATE TABLE [dbo].[MeteringLog] (
    MeteringLog_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    MeteringLog_TenantID UNIQUEIDENTIFIER NOT NULL,
    MeteringLog_UsageCode NVARCHAR(255) NOT NULL,
    MeteringLog_Amount DECIMAL(18,2) NULL,
    MeteringLog_LoggedBy UNIQUEIDENTIFIER NULL,
    MeteringLog_LoggedDate DATETIME NULL
);

CREATE TABLE [dbo].[EntityFields] (
    EntityFields_Id NVARCHAR(255) NOT NULL PRIMARY KEY,
    EntityFields_TenantId UNIQUEIDENTIFIER NULL,
    EntityFields_EntityId NVARCHAR(255) NULL,
    EntityFields_DataFieldTypeId NVARCHAR(255) NULL,
    EntityFields_Name NVARCHAR(255) NULL,
    EntityFields_IsUnique BIT NULL,
    EntityFields_AvailableInMainSchema BIT NULL,
    EntityFields_PickUpListId NVARCHAR(255) NULL,
    EntityFields_Length INT NULL,
    EntityFields_ValidationRegEx NVARCHAR(MAX) NULL,
    EntityFields_MappedColumnName NVARCHAR(255) NULL,
    EntityFields_ExtnColumnDetailsId NVARCHAR(255) NULL,
    EntityFields_ReferenceEntityId NVARCHAR(255) NULL,
    EntityFields_ActivatedDate DATETIME NULL,
    EntityFields_DeactivatedDate DATETIME NULL,
    EntityFields_CreatedBy UNIQUEIDENTIFIER NULL,
    EntityFields_CreatedOn DATETIME NULL,
    EntityFields_UpdatedBy UNIQUEIDENTIFIER NULL,
    EntityFields_UpdatedOn DATETIME NULL,
    EntityFields_Status BIT NULL
);

CREATE TABLE [dbo].[DataViewFieldProperties] (
    FieldProperties_ID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    FieldProperties_FieldID INT NULL,
    FieldProperties_TenantID UNIQUEIDENTIFIER NULL,
    FieldProperties_FieldName NVARCHAR(255) NULL,
    FieldProperties_Ordinal INT NULL,
    FieldProperties_Description NVARCHAR(MAX) NULL,
    FieldProperties_IsEditable BIT NULL,
    FieldProperties_IsMandatory BIT NULL,
    FieldProperties_IsVisible BIT NULL,
    FieldProperties_IsHidden BIT NULL,
    FieldProperties_IsMultiLine BIT NULL,
    FieldProperties_MaxLength INT NULL,
    FieldProperties_RegExpression NVARCHAR(MAX) NULL,
    FieldProperties_ControlFieldID NVARCHAR(255) NULL,
    FieldProperties_PickupListID NVARCHAR(255) NULL,
    FieldProperties_ViewDataName NVARCHAR(255) NULL,
    FieldProperties_DefaultValue NVARCHAR(MAX) NULL,
    FieldProperties_CreatedBy UNIQUEIDENTIFIER NULL,
    FieldProperties_CreatedOn DATETIME NULL,
    FieldProperties_UpdatedBy UNIQUEIDENTIFIER NULL,
    FieldProperties_UpdatedOn DATETIME NULL
);

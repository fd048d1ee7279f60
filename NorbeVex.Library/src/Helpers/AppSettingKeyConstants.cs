/*
 * Gathers the string constants that name configuration keys, so that code refers to a key through
 * a constant instead of a literal. Most values match their constant names, but a few differ, and
 * configuration must contain the value, not the constant name. Because they are const, each value
 * is copied into calling assemblies at compile time, so changing a value means rebuilding every
 * assembly that uses it.
 */
namespace NorbeVex.Library.Helpers
{
    public static class AppSettingKeyConstants
    {
        public const string ApplicationDirectoryPath = "ApplicationDirectoryPath";

        public const string DefaultTheme = "DefaultTheme";

        public const string DefaultLogo = "DefaultLogo";

        public const string LogoImageFolderPath = "LogoImageFolderPath";

        /// <summary>
        /// The key is "PasswordFormat"; the AppKey suffix appears only in the constant name, as it
        /// does for SendConfirmationAppKey below.
        /// </summary>
        public const string PasswordFormatAppKey = "PasswordFormat";

        public const string SendConfirmationAppKey = "SendConfirmation";

        /// <summary>
        /// Here the key differs most from the constant: the string is "DalConnectionStringManager".
        /// </summary>
        public const string ConnectionProviderAppKey = "DalConnectionStringManager";

        public const string UnLockKey = "UnLockKey";

        public const string ActivationKey = "ActivationKey";

        public const string DefaultHomeRealm = "DefaultHomeRealm";

        public const string EnableFederation = "EnableFederation";

        public const string EnableProductAnalytics = "EnableProductAnalytics";

        public const string EnableUserActivityTrace = "EnableUserActivityTrace";

        public const string EnableAuditTrail = "EnableAuditTrail";

        public const string EnableExtendedFields = "EnableExtendedFields";

        public const string UseServerValidation = "UseServerValidation";

        public const string RegularExpressionErrorMessage = "RegularExpressionErrorMessage";

        public const string RequiredFieldErrorMessage = "RequiredFieldErrorMessage";

        public const string RequestFilteringExtensions = "RequestFilteringExtensions";

        /// <summary>
        /// The key is "DateFormat", not "DateTimeFormat", and it is a separate key from
        /// "DateTimeFormats" further down.
        /// </summary>
        public const string DateTimeFormat = "DateFormat";

        public const string JQueryDateFormat = "JQueryDateFormat";

        public const string AutoCreateTableSource = "AutoCreateTableSource";

        public const string DataBackupPath = "DataBackupPath";

        public const string BusinessRuleWcfURL = "BusinessRuleWcfURL";

        public const string ErrorViewPagePath = "ErrorViewPagePath";

        public const string ErrorPartialViewPagePath = "ErrorPartialViewPagePath";

        /// <summary>
        /// Plural key, distinct from "DateFormat" above; both can appear in one configuration.
        /// </summary>
        public const string DateTimeFormats = "DateTimeFormats";

        public const string DefaultUserPassword = "DefaultUserPassword";

        public const string AutoGenerateUserPassword = "AutoGenerateUserPassword";

        public const string SendTenantActivationLink = "SendTenantActivationLink";

        public const string TenantActivationExpirationDays = "TenantActivationExpirationDays";

        public const string TenantActivationMail = "TenantActivationMail";

        public const string TenantActivationUrl = "TenantActivationUrl";

        public const string LicenseValidationSkipUrls = "LicenseValidationSkipUrls";

        public const string UpgradeSubscriptionUrl = "UpgradeSubscriptionUrl";

        public const string UpdatePaymentAccountUrl = "UpdatePaymentAccountUrl";

        public const string TenantSelfRegistrationController = "TenantSelfRegistrationController";

        public const string RoboUserUserName = "RoboUserUserName";

        public const string RoboUserTenantCodeString = "RoboUserTenantCodeString";

        public const string ApplicationUrl = "ApplicationUrl";
        
        /// <summary>
        /// UseAPIKey, CommonApiKey and UseCommonAPIKey are three separate keys whose letter case
        /// differs, so copy each one exactly into configuration.
        /// </summary>
        public const string UseAPIKey = "UseAPIKey";

        public const string CommonApiKey = "CommonApiKey";

        public const string UseCommonAPIKey = "UseCommonAPIKey";

        public const string DefaultDataPartitionId = "DefaultDataPartitionId";

        public const string MandatePaymentDetails = "MandatePaymentDetails";

        public const string TenantUrlFormat = "TenantUrlFormat";

        public const string DefaultSelfRegistrationDataPartitionId = "DefaultSelfRegistrationDataPartitionId";

        public const string TenantLicenseActivateMail = "TenantLicenseActivateMail";

        public const string TenantLicenseDeactivateMail = "TenantLicenseDeactivateMail";

        public const string TenantSubscriptionChangedMail = "TenantSubscriptionChangedMail";

        public const string TenantWelcomeMail = "TenantWelcomeMail";

        public const string TenantRejectedMail = "TenantRejectedMail";

        public const string EnableEntityCURDBusinessRule = "EnableEntityCURDBusinessRule";

        public const string OnlineUserActiveMinutes = "OnlineUserActiveMinutes";

        public const string DefaultCulture = "DefaultCulture";

        public const string PageProfiler = "PageProfiler";

        /// <summary>
        /// The underscore is part of the key value too, which makes "PageProfiler_Role" a key
        /// distinct from "PageProfiler".
        /// </summary>
        public const string PageProfiler_Role = "PageProfiler_Role";

        public const string AppHomePageUrl = "AppHomePageUrl";

        public const string ApplyGlobalBillSettingForPrepaidMode = "ApplyGlobalBillSettingForPrepaidMode";

        public const string PasswordExpiryDays = "PasswordExpiryDays";

        /// <summary>
        /// This is its own key, separate from EnableProductAnalytics above; setting one does not
        /// set the other.
        /// </summary>
        public const string DisableProductAnalytics = "DisableProductAnalytics";

        public const string PreExecuteDataScopeQuery = "PreExecuteDataScopeQuery";

        public const string TenantIdColumnName = "TenantIdColumnName";

        public const string DisablePolicyInjection = "DisablePolicyInjection";

        public const string EnableExternalAuthentication = "EnableExternalAuthentication";

        public const string CelloOpenIdProviderId = "CelloOpenIdProviderId";

        public const string ProgramName = "ProgramName";

        public const string DbAnalyticsFrequencyInterval = "DbAnalyticsFrequencyInterval";

        public const string DbAnalyticsFrequencyCount = "DbAnalyticsFrequencyCount";

        public const string TenantCodeInUrlSegment = "TenantCodeInUrlSegment";

        public const string UsernameUniquenessEnabled = "UsernameUniquenessEnabled";

        public const string UseClaimsIdentity = "UseClaimsIdentity";

        /// <summary>
        /// The key is "DatabaseMigrationTablePrefix", which shares no wording with the
        /// "DbMigrationUtility" part of the constant name.
        /// </summary>
        public const string DbMigrationUtilityTablePrefix = "DatabaseMigrationTablePrefix";

        public const string EnableUserNameInTenantRegistration = "EnableUserNameInTenantRegistration";

        public const string UsePortNumberinUri = "UsePortNumberinUri";

        public const string BillingCurrency = "BillingCurrency";

        public const string ServiceType = "ServiceType";

        public const string ApplicationName = "ApplicationName";

        public const string ProductSupportSkypeName = "ProductSupportSkypeName";

        public const string ProductSupportEmail = "ProductSupportEmail";

        public const string ProductWebSite = "ProductWebSite";

        public const string ProductSupportSignatureName = "ProductSupportSignatureName";

        public const string EnablePaymentAudits = "EnablePaymentAudits";

        public const string EnableUserInvitation = "EnableUserInvitation";

        public const string UserActivationBaseUri = "UserActivationBaseUri";

        public const string ApplicationType = "ApplicationType";

        public const string AuthenticationProfileServiceType = "AuthenticationProfileServiceType";

        /// <summary>
        /// Only the key name lives here; the delimiter itself is whatever value configuration holds
        /// under "DelimiterToConsolidateTenants".
        /// </summary>
        public const string DelimiterToConsolidateTenants = "DelimiterToConsolidateTenants";

        public const string AssignSelfRegistrationURL = "AssignSelfRegistrationURL";

        public const string SaveInCache = "SaveInCache";

        /// <summary>
        /// Unlike its neighbours, this holds the short value "Config" instead of a string spelled
        /// like the constant name.
        /// </summary>
        public const string ConfigFolderName = "Config";

        public const string RedisCacheConfigFileName = "RedisCacheConfigFileName";

        /// <summary>
        /// Like every key above it, configuration must use the string value "APIRoute" exactly as
        /// written.
        /// </summary>
        public const string APIRoute = "APIRoute";
    }
}

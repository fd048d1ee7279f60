/*
 * Each member reads one key of ConfigurationManager.AppSettings through Get at the moment it is
 * called, then converts the text with GetBool, GetInt or an enum parse; none keeps a value of its
 * own, so a property and a method here differ only in how they are called. Keys are either literal
 * names or constants of AppSettingKeyConstants. A setting that cannot be converted reads the same
 * as a missing one, so callers cannot tell an absent key from a false, 0 or Clear value.
 */
using System;
using System.Configuration;

namespace NorbeVex.Library.Helpers
{
    /// <summary>
    /// The application settings of the config file, typed: a missing text setting reads null, a
    /// missing or unreadable flag false and a missing number 0.
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// Text settings come back exactly as written, an empty string included; only a missing key
        /// gives null, and the contents are neither trimmed nor checked.
        /// </summary>
        public static string APIRoute { get { return Get("APIRoute"); } }

        public static string ActivationKey { get { return Get(AppSettingKeyConstants.ActivationKey); } }

        public static string AppHomePageUrl { get { return Get(AppSettingKeyConstants.AppHomePageUrl); } }

        public static string ApplicationName { get { return Get("ApplicationName"); } }

        public static string ApplicationUrl { get { return Get(AppSettingKeyConstants.ApplicationUrl); } }

        public static string BillingCurrency { get { return Get("BillingCurrency"); } }

        public static string CelloOpenIdProvider { get { return Get(AppSettingKeyConstants.CelloOpenIdProviderId); } }

        public static string CommonApiKey { get { return Get(AppSettingKeyConstants.CommonApiKey); } }

        /// <summary>
        /// Returned as written, relative or absolute; no path is resolved or checked for existence
        /// here.
        /// </summary>
        public static string ConfigFolderPath { get { return Get("ConfigFolderPath"); } }

        public static string ConfiguredDateTimeFormat { get { return Get(AppSettingKeyConstants.DateTimeFormats); } }

        public static string DefaultCulture { get { return Get(AppSettingKeyConstants.DefaultCulture); } }

        public static string DefaultLogo { get { return Get(AppSettingKeyConstants.DefaultLogo); } }

        public static string DefaultTheme { get { return Get(AppSettingKeyConstants.DefaultTheme); } }

        public static string DefaultUserPassword { get { return Get(AppSettingKeyConstants.DefaultUserPassword); } }

        public static string ErrorPartialViewPagePath { get { return Get(AppSettingKeyConstants.ErrorPartialViewPagePath); } }

        public static string ErrorViewPagePath { get { return Get(AppSettingKeyConstants.ErrorViewPagePath); } }

        /// <summary>
        /// Returned as one string; any splitting into separate URLs is left to the caller.
        /// </summary>
        public static string LicenseValidationSkipUrls { get { return Get(AppSettingKeyConstants.LicenseValidationSkipUrls); } }

        public static string LogoImageFolderPath { get { return Get(AppSettingKeyConstants.LogoImageFolderPath); } }

        public static string ProductSupportEmail { get { return Get("ProductSupportEmail"); } }

        public static string ProductSupportSignatureName { get { return Get("ProductSupportSignatureName"); } }

        public static string ProductSupportSkypeName { get { return Get("ProductSupportSkypeName"); } }

        public static string ProductWebSite { get { return Get("ProductWebSite"); } }

        public static string ProgramName { get { return Get(AppSettingKeyConstants.ProgramName); } }

        public static string RegularExpressionErrorMessage { get { return Get(AppSettingKeyConstants.RegularExpressionErrorMessage); } }

        public static string RequiredFieldErrorMessage { get { return Get(AppSettingKeyConstants.RequiredFieldErrorMessage); } }

        public static string RoboUserTenantCodeString { get { return Get(AppSettingKeyConstants.RoboUserTenantCodeString); } }

        public static string RoboUserUserName { get { return Get(AppSettingKeyConstants.RoboUserUserName); } }

        public static string TenantActivationMail { get { return Get(AppSettingKeyConstants.TenantActivationMail); } }

        public static string TenantActivationUrl { get { return Get(AppSettingKeyConstants.TenantActivationUrl); } }

        public static string TenantIdColumnName { get { return Get(AppSettingKeyConstants.TenantIdColumnName); } }

        public static string TenantLicenseActivateMail { get { return Get(AppSettingKeyConstants.TenantLicenseActivateMail); } }

        public static string TenantLicenseDeactivateMail { get { return Get(AppSettingKeyConstants.TenantLicenseDeactivateMail); } }

        public static string TenantRejectedMail { get { return Get(AppSettingKeyConstants.TenantRejectedMail); } }

        public static string TenantSelfRegistartionController { get { return Get(AppSettingKeyConstants.TenantSelfRegistrationController); } }

        public static string TenantSubscriptionChangedMail { get { return Get(AppSettingKeyConstants.TenantSubscriptionChangedMail); } }

        public static string TenantUrlFormat { get { return Get(AppSettingKeyConstants.TenantUrlFormat); } }

        public static string TenantWelcomeMail { get { return Get(AppSettingKeyConstants.TenantWelcomeMail); } }

        public static string UpdatePaymentAccountUrl { get { return Get(AppSettingKeyConstants.UpdatePaymentAccountUrl); } }

        public static string UpgradeSubscriptionUrl { get { return Get(AppSettingKeyConstants.UpgradeSubscriptionUrl); } }

        /// <summary>
        /// Flags pass through GetBool, so only text that bool.TryParse reads as true turns them on;
        /// "1", "yes" or a missing key all give false.
        /// </summary>
        public static bool ApplyGlobalBillSettingForPrepaidMode { get { return GetBool(AppSettingKeyConstants.ApplyGlobalBillSettingForPrepaidMode); } }

        /// <summary>
        /// This key is written as a literal here rather than taken from AppSettingKeyConstants, so
        /// renaming it in the config file means editing this string.
        /// </summary>
        public static bool AssignSelfRegistrationURL { get { return GetBool("AssignSelfRegistrationURL"); } }

        public static bool AutoGenerateUserPassword { get { return GetBool(AppSettingKeyConstants.AutoGenerateUserPassword); } }

        public static bool EnableEntityCURDBusinessRule { get { return GetBool(AppSettingKeyConstants.EnableEntityCURDBusinessRule); } }

        public static bool EnableExternalAuthentication { get { return GetBool(AppSettingKeyConstants.EnableExternalAuthentication); } }

        public static bool EnableUserNameInTenantRegistration { get { return GetBool("EnableUserNameInTenantRegistration"); } }

        public static bool MandatePaymentDetails { get { return GetBool(AppSettingKeyConstants.MandatePaymentDetails); } }

        public static bool PreExecuteDataScopeQuery { get { return GetBool(AppSettingKeyConstants.PreExecuteDataScopeQuery); } }

        public static bool SaveInCache { get { return GetBool("SaveInCache"); } }

        public static bool SendTenantActivationLink { get { return GetBool(AppSettingKeyConstants.SendTenantActivationLink); } }

        public static bool TenantCodeInUrlSegment { get { return GetBool(AppSettingKeyConstants.TenantCodeInUrlSegment); } }

        /// <summary>
        /// Read independently of UseCommonAPIKey; nothing here makes one flag depend on the other,
        /// and CommonApiKey is read whether or not either is set.
        /// </summary>
        public static bool UseAPIKey { get { return GetBool(AppSettingKeyConstants.UseAPIKey); } }

        public static bool UseClaimsIdentity { get { return GetBool(AppSettingKeyConstants.UseClaimsIdentity); } }

        public static bool UseCommonAPIKey { get { return GetBool(AppSettingKeyConstants.UseCommonAPIKey); } }

        public static bool UsePortNumberinUri { get { return GetBool("UsePortNumberinUri"); } }

        public static bool UseServerValidation { get { return GetBool(AppSettingKeyConstants.UseServerValidation); } }

        /// <summary>
        /// Numbers pass through GetInt: "30" gives 30, while "30.5", "thirty" or a value beyond
        /// Int32 give 0, the same as a missing key.
        /// </summary>
        public static int OnlineUserActiveMinutes { get { return GetInt(AppSettingKeyConstants.OnlineUserActiveMinutes); } }

        public static int PasswordExpiryDays { get { return GetInt(AppSettingKeyConstants.PasswordExpiryDays); } }

        public static int SweepCount { get { return GetInt("SweepCount"); } }

        public static int TenantActivationExpirationDays { get { return GetInt(AppSettingKeyConstants.TenantActivationExpirationDays); } }

        /// <summary>
        /// Tells whether the DAL connection strings come from the user connection string provider.
        /// </summary>
        public static bool IsUserConnectionStringProvider
        {
            // Ordinal comparison ignoring case: "userconnectionstringprovider" matches, but a
            // missing key or text with surrounding spaces does not, and both give false.
            get { return string.Equals(Get(AppSettingKeyConstants.ConnectionProviderAppKey), "UserConnectionStringProvider", StringComparison.OrdinalIgnoreCase); }
        }

        public static bool CanEnableAuditTrail()
        {
            // These Can methods read flags exactly as the bool properties do; each call reads the
            // setting again.
            return GetBool(AppSettingKeyConstants.EnableAuditTrail);
        }

        public static bool CanEnableExtendedFields()
        {
            return GetBool(AppSettingKeyConstants.EnableExtendedFields);
        }

        public static bool CanTraceUserActivity()
        {
            return GetBool(AppSettingKeyConstants.EnableUserActivityTrace);
        }

        /// <summary>
        /// Gets the pattern of the file extensions that requests may name.
        /// </summary>
        public static string AllowableFileExtensions()
        {
            // Returned as the raw setting text; null when the key is missing.
            return Get(AppSettingKeyConstants.RequestFilteringExtensions);
        }

        public static string GetApplicationDirectoryPath()
        {
            // Only the configured value; no fallback to the running application's folder is made
            // here.
            return Get(AppSettingKeyConstants.ApplicationDirectoryPath);
        }

        /// <summary>
        /// Gets the format passwords are stored in; clear when the setting is missing.
        /// </summary>
        public static MembershipPasswordFormat GetPasswordFormat()
        {
            MembershipPasswordFormat format;
            // Enum.TryParse ignores case, so "hashed" gives Hashed; it also accepts numeric text
            // such as "1", even a number with no named member, while null, empty or unknown names
            // give Clear.
            return Enum.TryParse(Get(AppSettingKeyConstants.PasswordFormatAppKey), true, out format) ? format : MembershipPasswordFormat.Clear;
        }

        private static string Get(string key)
        {
            // The indexer returns null for an absent key; a key present with an empty value
            // returns an empty string.
            return ConfigurationManager.AppSettings[key];
        }

        private static bool GetBool(string key)
        {
            bool value;
            // bool.TryParse accepts "true" or "false" in any case with surrounding white space; a
            // failed parse and "False" both end as false.
            return bool.TryParse(Get(key), out value) && value;
        }

        private static int GetInt(string key)
        {
            int value;
            // int.TryParse uses the current culture's integer style, so a leading sign or
            // surrounding spaces are allowed, but group separators or decimals make it fail and
            // give 0.
            return int.TryParse(Get(key), out value) ? value : 0;
        }
    }
}

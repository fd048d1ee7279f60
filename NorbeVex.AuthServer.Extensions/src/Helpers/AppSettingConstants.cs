/*
 * Holds the configuration key names as string constants, so lookups share one spelling per
 * setting.
 */
namespace NorbeVex.AuthServer.Extensions.Helpers
{
    public static class AppSettingConstants
    {
        public const string AddUserProfileURI = "AddUserProfileURI";

        public const string UpdateUserProfileURI = "UpdateUserProfileURI";

        public const string RemoveUserProfileURI = "RemoveUserProfileURI";

        public const string AuthServerURI = "AuthServerURI";

        /// <summary>
        /// The key text differs from the constant name; configuration must use
        /// DisableSSLCertificateCheck.
        /// </summary>
        public const string DisableSSLCheck = "DisableSSLCertificateCheck";
    }
}

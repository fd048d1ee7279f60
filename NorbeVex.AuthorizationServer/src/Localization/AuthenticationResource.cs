/*
 * Each property reads one string from the embedded AuthenticationResource resources through a
 * single shared ResourceManager, in the culture set on Culture or, when that is null, the thread's
 * current UI culture. Values are looked up on every read and are not held here.
 */
using System.Globalization;
using System.Resources;

namespace NorbeVex.AuthorizationServer.Localization
{
    /// <summary>
    /// The authentication messages (AuthenticationResource.resx), in the current UI culture.
    /// </summary>
    public static class AuthenticationResource
    {
        /// <summary>
        /// The base name must match the embedded resource's namespace-qualified name; otherwise the
        /// first read throws MissingManifestResourceException. A culture without its own resources
        /// falls back through its parent cultures to the neutral resources.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("NorbeVex.AuthorizationServer.Localization.AuthenticationResource", typeof(AuthenticationResource).Assembly);

        /// <summary>
        /// This property is static, so a value set here applies to every later read on every thread
        /// until it is set back to null.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// GetString returns null, not an error, when the key is absent from every culture it
        /// searches, so a renamed resource entry makes its property silently null.
        /// </summary>
        public static string CelloTitle => Manager.GetString("CelloTitle", Culture);
        public static string LoginFailure => Manager.GetString("LoginFailure", Culture);
        public static string e_AuthenticationTypesFound => Manager.GetString("e_AuthenticationTypesFound", Culture);
        public static string ex_AuthFailed => Manager.GetString("ex_AuthFailed", Culture);
        public static string ex_AuthTypeFetchFailed => Manager.GetString("ex_AuthTypeFetchFailed", Culture);
        public static string msg_AccessKeyEmpty => Manager.GetString("msg_AccessKeyEmpty", Culture);
        public static string msg_AuthProviderInferenceFailed => Manager.GetString("msg_AuthProviderInferenceFailed", Culture);
        public static string msg_AuthProviderLogoutFailed => Manager.GetString("msg_AuthProviderLogoutFailed", Culture);
        public static string msg_ClientIdFailed => Manager.GetString("msg_ClientIdFailed", Culture);
        public static string msg_ClientInfoMissing => Manager.GetString("msg_ClientInfoMissing", Culture);
        public static string msg_CompanyCodeInferenceFailed => Manager.GetString("msg_CompanyCodeInferenceFailed", Culture);
        public static string msg_InvalidCompanyCode => Manager.GetString("msg_InvalidCompanyCode", Culture);
        public static string msg_InvalidSecurityAnswer => Manager.GetString("msg_InvalidSecurityAnswer", Culture);
        public static string msg_InvalidSecurityQuestions => Manager.GetString("msg_InvalidSecurityQuestions", Culture);
        public static string msg_InvalidUser_RequireRegistration => Manager.GetString("msg_InvalidUser_RequireRegistration", Culture);
        public static string msg_LoginCookieEmpty => Manager.GetString("msg_LoginCookieEmpty", Culture);
        public static string msg_LoginParamsInvalid => Manager.GetString("msg_LoginParamsInvalid", Culture);
        public static string msg_NoAuthTypeMatched => Manager.GetString("msg_NoAuthTypeMatched", Culture);
        public static string msg_NoExternalAccountMatch => Manager.GetString("msg_NoExternalAccountMatch", Culture);
        public static string msg_OldPasswordInvalid => Manager.GetString("msg_OldPasswordInvalid", Culture);
        public static string msg_PasswordChangeFailed => Manager.GetString("msg_PasswordChangeFailed", Culture);
        public static string msg_PasswordInvalid => Manager.GetString("msg_PasswordInvalid", Culture);
        public static string msg_PasswordSecurityCheckFailed => Manager.GetString("msg_PasswordSecurityCheckFailed", Culture);
        public static string msg_ProviderUserIdNull => Manager.GetString("msg_ProviderUserIdNull", Culture);
        public static string msg_RequestStale => Manager.GetString("msg_RequestStale", Culture);
        public static string msg_SecurityQuestionsFailure => Manager.GetString("msg_SecurityQuestionsFailure", Culture);
        public static string msg_SessionExpiredOrInvalid => Manager.GetString("msg_SessionExpiredOrInvalid", Culture);
        public static string msg_UserFirst_LastNameMissing => Manager.GetString("msg_UserFirst_LastNameMissing", Culture);
        /// <summary>
        /// The key's lower case must match the resx entry exactly, because ResourceManager looks
        /// keys up case-sensitively by default.
        /// </summary>
        public static string msg_passwordmissing => Manager.GetString("msg_passwordmissing", Culture);
    }
}

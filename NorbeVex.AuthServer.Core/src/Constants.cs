/*
 * Groups fixed values shared across the core: four lifetimes, LDAP filter templates and setting
 * keys, logging policy and log names, and enums for prompt modes and error types.
 */
namespace NorbeVex.AuthServer.Core
{
    [System.Diagnostics.DebuggerStepThrough]
    public static class LifetimeConstants
    {
        public const int AuthorizationCodeLifetime = 60;
        public const int IdentityTokenLifetime = 60;
        public const int AccessTokenLifetime = 60;
        public const int RefreshTokenLifetime = 60;
    }
    [System.Diagnostics.DebuggerStepThrough]
    public static class LDAPConstants
    {
        public const string LDAPConnectionString = "LDAPConnectionString";
        /// <summary>
        /// These are LDAP filter templates with a {0} slot for string.Format. For example,
        /// formatting with "jdoe" gives (sAMAccountName=jdoe).
        /// </summary>
        public const string LDAPAccountNameSearchString = @"(sAMAccountName={0})";
        public const string LDAPObjectCategorySearchString = @"(objectCategory={0})";
        public const string LDAPObjectGuid = "objectguid";
        /// <summary>
        /// These two and LDAPConnectionString are setting keys, not LDAP syntax.
        /// </summary>
        public const string LDAPAdminUserName = "LDAPUserName";
        public const string LDAPAdminUserPassword = "LDAPUserPassword";
        /// <summary>
        /// These are prefixes for building LDAP paths and distinguished names. One DC= component is
        /// written per domain part, e.g. DC=example.
        /// </summary>
        public const string LDAPScheme = "LDAP://";
        public const string LDAPDomainController = "DC=";
    }
    [System.Diagnostics.DebuggerStepThrough]
    public static class LoggingConstants
    {
        /// <summary>
        /// DefaultPolicy's value differs from its constant name.
        /// </summary>
        public const string DefaultPolicy = "GlobalExceptionLogger";
        public const string AuthServerExceptionPolicy = "AuthServerLogger";
        public const string AuthServerExceptionLog = "AuthServer";
        public const string AuthServerPerfLog = "AuthServerPerformance";
    }

    /// <summary>
    /// None is the zero value, so default(PromptModes) is None.
    /// </summary>
    public enum PromptModes
    {
        None,
        Login,
        Consent,
        SelectAccount
    }
    public enum ErrorTypes
    {
        Client,
        User,
        PublicClient,
        CompanyCodeProblem
    }
}

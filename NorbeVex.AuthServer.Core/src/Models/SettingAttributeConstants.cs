/*
 * Names the setting keys for login, identity providers, claim and role mapping, user registration,
 * LDAP attributes and login retry limits.
 */
namespace NorbeVex.AuthServer.Core.Models
{
    /// <summary>
    /// Every value except IdentityProviders matches its field name, but renaming a field leaves the
    /// key unchanged; only editing the string changes the key.
    /// </summary>
    public static class SettingAttributeConstants
    {
        public static string LoginProvider = "LoginProvider";
        public static string DefaultAuthenticationType = "DefaultAuthenticationType";
        /// <summary>
        /// The stored key is IdProviders, not the field name; lookups must use the value.
        /// </summary>
        public static string IdentityProviders = "IdProviders";
        public static string ClaimMap = "ClaimMap";
        public static string AuthorizationSettings = "AuthorizationSettings";
        public static string AllowUserRegistration = "AllowUserRegistration";
        public static string LdapAttributeCollection = "LdapAttributeCollection";
        public static string RoleMaps = "RoleMaps";
        public static string MaximumLoginAttempts = "MaximumLoginAttempts";
        public static string RetryWaitingPeriod = "RetryWaitingPeriod";
    }
}

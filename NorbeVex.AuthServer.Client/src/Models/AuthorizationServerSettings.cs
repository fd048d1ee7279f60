/*
 * Plain data classes for an authorization server's settings: claim maps, endpoint URIs, ADFS and
 * tenant client details, LDAP connection info and registration flags. They are shaped for
 * Json.NET, which writes property names as declared, so lowercase names such as claimMaps and
 * ldapConfig appear in JSON exactly like that. One class uses Json.NET conditional serialization
 * to leave out its name field on request. A static class collects the string keys used for these
 * settings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Client.Models
{
    public class AuthorizationServerSettings
    {
        /// <summary>
        /// Each entry ties an authorization type, by id and optional name, to its claim-map text.
        /// </summary>
        public List<AuthorizationTypeClaimMap> claimMaps { get; set; }

        public AuthorizationSettings ldapConfig { get; set; }

        public AuthorizationTypeSettings AuthenticationTypeSettings { get; set; }
        public LDAPAuthenticationInfo LdapAuthInfo { get; set; }

        public bool AllowUserRegistration { get; set; }
    }

    public class AuthorizationTypeSettings
    {
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
        public string TypeId { get; set; }
        public string TypeName { get; set; }
        public string DefaultScopes { get; set; }
    }
    /// <summary>
    /// _canSerializeName and ReadOnly are JsonIgnore, so they steer code and serialization but
    /// never appear in the JSON.
    /// </summary>
    public class AuthorizationTypeClaimMap
    {
        [JsonIgnore]
        public bool? _canSerializeName { get; set; }
        [JsonIgnore]
        public bool? ReadOnly { get; set; }
        /// <summary>
        /// Json.NET calls ShouldSerialize plus a property name before writing that property: null
        /// or true writes AuthTypeName, false leaves it out of the output.
        /// </summary>
        public bool ShouldSerializeAuthTypeName()
        {
            if (!_canSerializeName.HasValue)
            {
                return true;
            }
            return _canSerializeName.Value;
        }
        public string AuthTypeId { get; set; }
        public string AuthTypeName { get; set; }
        public string ClaimMap { get; set; }
    }


    public class AuthorizationSettings
    {
        public string AuthorizationEndpointUri { get; set; }

        public string TokenEndpointUri { get; set; }
        public string UserInfoEndpointUri { get; set; }
    }
    /// <summary>
    /// Adds federation metadata details to the three endpoint URIs inherited from
    /// AuthorizationSettings.
    /// </summary>
    public class ADFSAuthorizationSettings : AuthorizationSettings
    {
        public string FederationMetadataUrl { get; set; }
        public bool RequireFedMetadata { get; set; }

    }

    /// <summary>
    /// Groups one tenant's ADFS endpoints, claim-map type and OAuth client id and secret.
    /// </summary>
    public class TenantAuthorizationSettings
    {
        public ADFSAuthorizationSettings AuthorizationSettings { get; set; }
        public string ClaimMapType { get; set; }
        public string TenantId { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class LDAPAuthenticationInfo
    {
        public string LdapUserName { get; set; }

        public string LdapUserPassword { get; set; }

        public string LdapConnectionString { get; set; }
    }

    /// <summary>
    /// These are public static fields, not constants, so any code can reassign them at runtime.
    /// </summary>
    public static class AuthServerSettingConstants
    {
        public static string LoginProvider = "LoginProvider";
        public static string DefaultAuthenticationType = "DefaultAuthenticationType";
        public static string IdentityProviders = "IdProviders";
        public static string ClaimMap = "ClaimMap";

        public static string AuthorizationSettings = "AuthorizationSettings";
        public static string AllowUserRegistration = "AllowUserRegistration";
        public static string DefaultScopes = "DefaultScopes";

        public static string LDAPAdminUserName = "LDAPUserName";

        public static string LDAPAdminUserPassword = "LDAPUserPassword";

        public static string LDAPConnectionString = "LDAPConnectionString";

        public static string FederationMetadataUri = "FederationMetadataUri";

        /// <summary>
        /// These two keys use OAuth parameter spelling, unlike the PascalCase keys above.
        /// </summary>
        public static string ClientId = "client_id";
        public static string ClientSecret = "client_secret";

    }
}

using System.Collections.Generic;
using System.Security.Principal;
using NorbeVex.Library;

namespace NorbeVex.Library
{
    /// <summary>
    /// Provides method to retrieve properties of an user identity
    /// </summary>
    public interface IUserIdentityProvider
    {
        /// <summary>
        /// Gets the user id.
        /// </summary>
        /// <value>The user id.</value>
        string UserId { get;}

        /// <summary>
        /// Gets the tenant id.
        /// </summary>
        /// <value>The tenant id.</value>
        string TenantId { get;}

        /// <summary>
        /// Gets the tenant id.
        /// </summary>
        /// <value>The tenant id.</value>
        string SessionTenantId { get;}

        /// <summary>
        /// Gets or sets the shared key of the wcf calls.
        /// </summary>
        /// <value>The shared key required to make secure wcf calls.</value>
        string WCFSharedKey { get;set;}

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get;}

        /// <summary>
        /// Gets the roles.
        /// </summary>
        /// <value>The roles.</value>
        string[] Roles { get;}

        /// <summary>
        /// Gets the roles in session object.
        /// </summary>
        /// <value>The roles.</value>
        string[] SessionRoles { get;}

        /// <summary>
        /// Gets the privileges.
        /// </summary>
        /// <value>The Privileges.</value>
        string[] Privileges { get;set;}

        /// <summary>
        /// Gets the additional properties.
        /// </summary>
        /// <value>The additional properties.</value>
        Dictionary<string, string> AdditionalProperties { get; }

        /// <summary>
        /// Gets the ticket.
        /// </summary>
        /// <value>The ticket.</value>
        IPrincipal Ticket { get; }

        /// <summary>
        /// Get the flag if user is using ServiceUserPrincipal
        /// </summary>
        bool OnBehalfOfUser { get;}

        /// <summary>
        /// Get the User Id of "The user on whose behalf service call is called with"
        /// </summary>
        string LoggedInUserId { get; }

        /// <summary>
        /// Get the TenantId of "The user on whose behalf service call is called with"
        /// </summary>
        string LoggedInUserTenantId { get; }

        /// <summary>
        /// Get the UserName of "The user on whose behalf service call is called with"
        /// </summary>
        string LoggedInUserName { get; }

        /// <summary>
        /// Get the Roles associated with "The user on whose behalf service call is called with"
        /// </summary>
        string[] LoggedInUserRoles { get; }

        /// <summary>
        /// Gets or sets the Privileges.
        /// </summary>
        /// <value>The Privileges associated with "The user on whose behalf service call is called with"</value>
        string[] LoggedInUserPrivileges { get; set; }

        /// <summary>
        /// Gets or sets the tenant settings.
        /// </summary>
        /// <value>The tenant setting.</value>
        Dictionary<string, string> TenantSettings { get; set; }

        /// <summary>
        /// Gets or sets the tenant code string.
        /// </summary>
        /// <value>The tenant code string.</value>
        string TenantCodeString { get; set; }
    }
}

namespace NorbeVex.Library.IdentityProviders
{
    /// <summary>
    /// Key strings. AdditionalProperties, WCFSharedKey, Privileges and TenantSettings spell
    /// IUserIdentityProvider member names exactly, but as const strings they won't follow a rename
    /// of those members.
    /// </summary>
    public static class IdentityProviderConstants
    {
        /// <summary>
        /// Of the four member-named keys, only AdditionalProperties is get-only on
        /// IUserIdentityProvider; WCFSharedKey, Privileges and TenantSettings all have setters.
        /// </summary>
        public const string AdditionalProperties = "AdditionalProperties";

        /// <summary>
        /// Casing is exact: a case-sensitive lookup with "WcfSharedKey" would miss this key.
        /// </summary>
        public const string WCFSharedKey = "WCFSharedKey";

        public const string Privileges = "Privileges";

        public const string TenantSettings = "TenantSettings";

        /// <summary>
        /// Lower case, unlike the other values, so a case-sensitive comparison against "Local"
        /// fails.
        /// </summary>
        public const string Local = "local";

        /// <summary>
        /// The value is "external", not the constant's name; search by value when tracing where it
        /// is used.
        /// </summary>
        public const string ExternalIdProvider = "external";
    }
}

using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Library
{
    /// <summary>
    /// The identity of the current user, read through the identity provider that the
    /// "IdentityProvider" section names.
    /// </summary>
    public static class UserIdentity
    {
        private static IUserIdentityProvider provider;

        /// <summary>
        /// Gets the configured provider, created on first use.
        /// </summary>
        private static IUserIdentityProvider Provider
        {
            get
            {
                return provider ?? (provider = UserIdentityProviderFactory.GetUserIdentityProvider());
            }
        }

        public static string UserId { get { return Provider.UserId; } }

        public static string TenantID { get { return Provider.TenantId; } }

        public static string SessionTenantID { get { return Provider.SessionTenantId; } }

        public static string Name { get { return Provider.Name; } }

        public static string[] Roles { get { return Provider.Roles; } }

        public static string[] Privileges
        {
            get { return Provider.Privileges; }
            set { Provider.Privileges = value; }
        }

        public static string WCFSharedKey
        {
            get { return Provider.WCFSharedKey; }
            set { Provider.WCFSharedKey = value; }
        }

        public static Dictionary<string, string> AdditionalProperties { get { return Provider.AdditionalProperties; } }

        public static Dictionary<string, string> TenantSettings
        {
            get { return Provider.TenantSettings; }
            set { Provider.TenantSettings = value; }
        }

        public static string LoggedInUserTenantId { get { return Provider.LoggedInUserTenantId; } }

        public static string LoggedInUserName { get { return Provider.LoggedInUserName; } }

        public static string[] LoggedInUserRoles { get { return Provider.LoggedInUserRoles; } }

        /// <summary>
        /// Tells whether the current user has the role.
        /// </summary>
        public static bool IsInRole(string role)
        {
            string[] roles = Roles;
            return roles != null && roles.Contains(role);
        }

        /// <summary>
        /// Tells whether the current user has the privilege.
        /// </summary>
        public static bool HasPrivilege(string privilege)
        {
            string[] privileges = Privileges;
            return privileges != null && privileges.Contains(privilege);
        }

        /// <summary>
        /// Tells whether the current user has every one of the privileges.
        /// </summary>
        public static bool HasAllPrivileges(string[] privileges)
        {
            return privileges != null && privileges.All(HasPrivilege);
        }
    }
}

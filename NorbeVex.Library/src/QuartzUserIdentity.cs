using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace NorbeVex.Library
{
    /// <summary>
    /// Identity provider for code running outside a web request. Every value comes from per-thread
    /// static fields, and each one falls back to the configured product admin account when its
    /// field is empty.
    /// </summary>
    public class QuartzUserIdentity : IUserIdentityProvider
    {
        #region Properties
        /// <summary>
        /// These are read once, when the type is first used, and they are shared by all threads. A
        /// missing or empty app setting falls back to the built-in value.
        /// </summary>
        public static string ProductAdminTenantId = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ProductAdminTenantId"]) ?
                System.Configuration.ConfigurationManager.AppSettings["ProductAdminTenantId"] : "b590cd25-3093-df11-8deb-001ec9dab123";
        public static string ProductAdminUserId = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ProductAdminUserId"]) ?
                System.Configuration.ConfigurationManager.AppSettings["ProductAdminUserId"] : "3398f837-b988-4708-999d-d3dfe11875b3";
        public static string ProductAdminUserName = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ProductAdminUserName"]) ?
                System.Configuration.ConfigurationManager.AppSettings["ProductAdminUserName"] : "admin@company.com";
        public static string ProductAdminWCFApiKey = !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ProductAdminWCFApiKey"]) ?
                System.Configuration.ConfigurationManager.AppSettings["ProductAdminWCFApiKey"] : "YOUR_WCF_API_KEY";

        /// <summary>
        /// ThreadStatic gives each thread its own copy of the field. The value is never cleared, so
        /// a pooled thread keeps the id from its last job until something sets it again.
        /// </summary>
        [ThreadStatic]
        public static string ThreadTenantId;

        [ThreadStatic]
        public static string ThreadUserId;

        [ThreadStatic]
        public static string ThreadWCFSharedKey;
        /// <summary>
        /// locagetor for the user id
        /// </summary>
        public string UserId
        {
            get
            {
                // When no id has been set on this thread, the product admin user id is returned.
                // The result is therefore never null or empty unless the configured fallback is
                // itself empty.
                return !string.IsNullOrEmpty(ThreadUserId) ? ThreadUserId : ProductAdminUserId;
            }
            // This writes only to the current thread, so other threads are unaffected. Assigning
            // null or empty brings back the admin fallback.
            set
            {
                ThreadUserId = value;
            }
        }
        /// <summary>
        /// locagetor for the tenant id.
        /// </summary>
        public string TenantId
        {
            get
            {
                // The same per-thread rule as UserId applies here, with the product admin tenant
                // id as the fallback.
                return !string.IsNullOrEmpty(ThreadTenantId) ? ThreadTenantId : ProductAdminTenantId;
            }
            set
            {
                ThreadTenantId = value;
            }
        }

        /// <summary>
        /// Wcf Shared key.
        /// </summary>
        public string WCFSharedKey
        {
            get
            {
                // When no key has been set on this thread, the configured product admin key is
                // returned.
                return !string.IsNullOrEmpty(ThreadWCFSharedKey) ? ThreadWCFSharedKey : ProductAdminWCFApiKey;
            }
            set
            {
                ThreadWCFSharedKey = value;
            }
        }
        /// <summary>
        /// locagetor for the name.
        /// </summary>
        public string Name
        {
            get
            {
                // The name is always the product admin name, whatever user id has been set on the
                // thread.
                return ProductAdminUserName;
            }
            // This setter does nothing, so any assigned name is discarded.
            set
            {
                return;
            }
        }
        /// <summary>
        /// locagetor for the role names.
        /// </summary>
        public string[] Roles
        {
            get
            {
                // The same fixed two-role array instance is always returned. A caller that writes
                // into the array changes the roles for this instance.
                return rolesArray;
            }
            set
            {
                // This setter does nothing, so the roles cannot be replaced.
                return;
            }
        }
        /// <summary>
        /// locagetor for the roles privileges.
        /// </summary>
        public string[] Privileges
        {
            get
            {
                return privilige;
            }
            set
            {
                privilige = value;
            }
        }
        /// <summary>
        /// Additional Properties of the identity.
        /// </summary>
        public Dictionary<string, string> AdditionalProperties
        {
            get
            {
                // There are no additional properties, so callers receive null rather than an empty
                // dictionary.
                return null;
            }
        }
        /// <summary>
        /// The security declaration.
        /// </summary>
        public System.Security.Principal.IPrincipal Ticket
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// gets or sets tenantCodeString.
        /// </summary>
        public string TenantCodeString
        {
            get
            {
                return null;
            }
            set
            {
                return;
            }
        }
        /// <summary>
        /// denoting whether the current login is a switched user or not
        /// </summary>
        public bool OnBehalfOfUser
        {
            get
            {
                // A switched-user login never occurs on this path.
                return false;
            }
        }

        /// <summary>
        /// locgetor for the logged in userid
        /// </summary>
        public string LoggedInUserId
        {
            get
            {
                // The logged-in and session members just mirror the per-thread identity, so they
                // follow the same admin fallbacks.
                return UserId;
            }
        }


        /// <summary>
        /// accessor for the logged in user tenant id.
        /// </summary>
        public string LoggedInUserTenantId
        {
            get
            {
                return TenantId;
            }
        }

        /// <summary>
        ///  accessor for the logged in user name.
        /// </summary>
        public string LoggedInUserName
        {
            get
            {
                return Name;
            }
        }


        /// <summary>
        ///  accessor for the logged in  user roles.
        /// </summary>
        public string[] LoggedInUserRoles
        {
            get
            {
                return Roles;
            }
        }

        /// <summary>
        /// locgetor for the privileges.
        /// </summary>
        public string[] LoggedInUserPrivileges
        {
            get
            {
                return Privileges;
            }
            set
            {
                // This setter does nothing. Use Privileges to change the array instead.
                return;
            }
        }


        /// <summary>
        /// accessor for the available tenantid in the session.
        /// </summary>
        public string SessionTenantId
        {
            get
            {
                return TenantId;
            }
        }

        /// <summary>
        /// accessor for the available roles in the session.
        /// </summary>
        public string[] SessionRoles
        {
            get
            {
                return Roles;
            }
        }

        /// <summary>
        /// settings in dictionary.
        /// </summary>
        public Dictionary<string, string> TenantSettings
        {
            get
            {
                return null;
            }
            set
            {
                return;
            }
        }
        #endregion

        #region Private Element

        /// <summary>
        /// This starts as an empty array, so Privileges is non-null until someone assigns null.
        /// </summary>
        string[] privilige = new string[0];
        string[] rolesArray = { "GR$Tenant_Admin", "GR$Product_Admin" };
        #endregion
    }
}

/*
 * Supplies the current user's identity for the IUserIdentityProvider contract. Most values come
 * from ClaimsHelper, while WCFSharedKey, Privileges and TenantSettings are kept in GlobalContext
 * under fixed keys. Several logged-in and session members return the same values as their plain
 * counterparts, so no separate impersonated identity is tracked here.
 */
using System.Collections.Generic;
using System.Security.Principal;
using NorbeVex.Library.Helpers;

namespace NorbeVex.Library
{
    public class ClaimUserIdentityProvider : IUserIdentityProvider
    {
        /// <summary>
        /// A new ClaimsHelper is built on every access, so each property read goes through a fresh
        /// instance and nothing is cached between reads.
        /// </summary>
        private ClaimsHelper Helper
        {
            get
            {
                return new ClaimsHelper();
            }
        }
        public string UserId
        {
            get { return Helper.UserId; }
        }

        public string TenantId
        {
            get { return Helper.TenantId; }
        }

        public string TenantCodeString
        {
            get
            {
               return Helper.TenantCodeString;                
            }

            set
            {
            }
        }

        public string WCFSharedKey
        {
            // Reads back whatever was stored under this key; the as cast gives null if the stored
            // object is not a string.
            get { return GlobalContext.Get("WCFSharedKey") as string; }
            set { GlobalContext.Add("WCFSharedKey", value); }
        }

        public string Name
        {
            get
            {
                return Helper.Name;
            }
        }

        public string[] Roles
        {
            get
            {
                return Helper.Roles;
            }
        }

        public string[] Privileges
        {
            get { return GlobalContext.Get("Privileges") as string[]; }
            set { GlobalContext.Add("Privileges", value); }
        }

        public bool OnBehalfOfUser
        {
            get;
            private set;
        }

        public string LoggedInUserId
        {
            // Uses the same source as UserId, so the logged-in user id and the current user id
            // always match.
            get { return Helper.UserId; }
        }

        public string LoggedInUserTenantId
        {
            get
            {
                return Helper.LoggedInUserTenantId;
            }
        }

        public string LoggedInUserName
        {
            get
            {
                return Helper.Name;
            }
        }

        public string[] LoggedInUserRoles
        {
            get
            {
                return Helper.Roles;
            }
        }

        public string[] LoggedInUserPrivileges
        {
            get
            {
                // Delegates to Privileges, so it reflects the GlobalContext entry under the key
                // "Privileges".
                return Privileges;
            }
            set
            {
            }
        }

        public string SessionTenantId
        {
            get
            {
               return Helper.SessionTenantId;
            }
        }

        public string[] SessionRoles
        {
            get
            {
                // Returns Roles, which reads ClaimsHelper.Roles.
                return Roles;
            }
        }

        public Dictionary<string, string> TenantSettings
        {
            get { return GlobalContext.Get("TenantSettings") as Dictionary<string,string>; }
            set { GlobalContext.Add("TenantSettings", value); }
        }

        public Dictionary<string, string> AdditionalProperties
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        public IPrincipal Ticket
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
    }
}

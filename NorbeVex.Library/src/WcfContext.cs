/*
 * Keeps per-call values in CelloOperationContext.Current.Items and reads the caller's identity
 * back from that same collection. WcfContextProvider is a general key/value store over the items.
 * WcfIdentityProvider reads fixed item keys such as "UserId", "TenantID", "Roles" and
 * "Privileges". Because both classes use one shared collection, a value stored with
 * WcfContextProvider.Add under one of those keys is what the matching identity property returns
 * later in the same call. Identity values must be stored before they are read; otherwise the
 * getters return empty strings, null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using NorbeVex.Library.Wcf;
using System.Security.Principal;

namespace NorbeVex.Library
{
    /// <summary>
    /// Stores values per service call in CelloOperationContext items; each member needs
    /// CelloOperationContext.Current to exist.
    /// </summary>
    public class WcfContextProvider : IGlobalContextProvider
    {
        #region IGlobalContextProvider Members

        /// <summary>
        /// Session values are not kept in this provider: gets return null and sets are discarded.
        /// </summary>
        public object GetSessionContextValue(string key)
        {
            return null;
        }

        public void SetSessionContextValue(string key, object value)
        {
        }

        /// <summary>
        /// Application and request context values are not kept in this provider either.
        /// </summary>
        public object GetAppContextValue(string key)
        {
            // Unlike the session members, which quietly return null or drop the value, all four
            // app and request members throw NotSupportedException on every call. Do not route
            // application or request values to this provider.
            throw new NotSupportedException();
        }

        public void SetAppContextValue(string key, object value)
        {
            throw new NotSupportedException();
        }

        public object GetRequestContextValue(string key)
        {
            throw new NotSupportedException();
        }

        public void SetRequestConetxtValue(string key, object value)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICelloContextProvider Members


        /// <summary>
        /// Add overwrites an existing key instead of throwing on a duplicate.
        /// </summary>
        public void Add(string key, object value)
        {
            if (CelloOperationContext.Current.Items.Contains(key))
            {
                CelloOperationContext.Current.Items[key] = value;
            }
            else
            {
                CelloOperationContext.Current.Items.Add(key, value);
            }
        }

        public object Get(string key)
        {
            // Get returns null both for a missing key and for a key stored with a null value. Use
            // Contains to tell these two cases apart.
            if (CelloOperationContext.Current.Items.Contains(key))
            {
                return CelloOperationContext.Current.Items[key];
            }
            return null;
        }

        public bool Contains(string key)
        {
            return CelloOperationContext.Current.Items.Contains(key);
        }

        public void Remove(string key)
        {
            // The Contains check makes removing an absent key a no-op, so the result does not
            // depend on how Items.Remove treats unknown keys.
            if (CelloOperationContext.Current.Items.Contains(key))
            {
                CelloOperationContext.Current.Items.Remove(key);
            }
        }

        #endregion
    }

    /// <summary>
    /// Reads the caller's identity from per-call context items; missing string values come back as
    /// empty strings and missing arrays come back as null.
    /// </summary>
    public class WcfIdentityProvider : IUserIdentityProvider
    {
        #region IPrincipal Members




        public string UserId
        {
            get
            {
                // The item is read twice; the check guards against a null value but not against a
                // missing key in an indexer that throws.
                if (CelloOperationContext.Current.Items["UserId"] != null)
                {
                    // Any stored type is converted with ToString, so a non-string value such as a
                    // Guid comes back in its default string form.
                    return CelloOperationContext.Current.Items["UserId"].ToString();
                }
                return string.Empty;
            }
        }

        public string TenantCodeString
        {
            get
            {
                if (CelloOperationContext.Current.Items["TenantCodeString"] != null)
                {
                    return CelloOperationContext.Current.Items["TenantCodeString"].ToString();
                }
                return string.Empty;
            }
            // The setter discards the value; TenantCodeString is only ever read from the call
            // context.
            set
            {

            }
        }

        public string TenantId
        {
            get
            {
                // The item key is "TenantID", with a capital D, not the property name. Anything
                // that writes this value must use that exact key, and the same applies to
                // "SessionTenantID" below.
                if (CelloOperationContext.Current.Items["TenantID"] != null)
                {
                    return CelloOperationContext.Current.Items["TenantID"].ToString();
                }
                return string.Empty;
            }
        }

        public string SessionTenantId
        {
            get
            {
                if (CelloOperationContext.Current.Items["SessionTenantID"] != null)
                {
                    return CelloOperationContext.Current.Items["SessionTenantID"].ToString();
                }
                return string.Empty;
            }
        }

        public string WCFSharedKey
        {
            get
            {
                // Checks only that the key exists, so a stored null value makes ToString throw.
                if (CelloOperationContext.Current.Items.Contains("WCFSharedKey"))
                {
                    return CelloOperationContext.Current.Items["WCFSharedKey"].ToString();
                }
                return string.Empty;
            }
            // Unlike the TenantCodeString setter, this setter does store the value. It uses the
            // same overwrite-or-add pattern as WcfContextProvider.Add, so a later get in the same
            // call returns the new value.
            set
            {
                if (CelloOperationContext.Current.Items.Contains("WCFSharedKey"))
                {
                    CelloOperationContext.Current.Items["WCFSharedKey"] = value;
                }
                else
                {
                    CelloOperationContext.Current.Items.Add("WCFSharedKey", value);
                }
            }
        }

        public string Name
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("Name"))
                {
                    return CelloOperationContext.Current.Items["Name"].ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The cast throws if something other than a string array is stored under "Roles".
        /// </summary>
        public string[] Roles
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("Roles")
                    && CelloOperationContext.Current.Items["Roles"] != null)
                {
                    return (string[])CelloOperationContext.Current.Items["Roles"];
                }
                // A missing key and a stored null both give null here, not an empty array, so
                // callers must check for null before enumerating.
                return null;
            }
        }

        public string[] SessionRoles
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("SessionRoles")
                    && CelloOperationContext.Current.Items["SessionRoles"] != null)
                {
                    return (string[])CelloOperationContext.Current.Items["SessionRoles"];
                }
                return null;
            }
        }

        public string[] Privileges
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("Privileges")
                    && CelloOperationContext.Current.Items["Privileges"] != null)
                {
                    return (string[])CelloOperationContext.Current.Items["Privileges"];
                }
                return null;
            }
            // Writing here changes what HasPrivilege and HasAllPrivileges see for the rest of the
            // call, because both methods read this property.
            set
            {
                if (CelloOperationContext.Current.Items.Contains("Privileges"))
                {
                    CelloOperationContext.Current.Items["Privileges"] = value;
                }
                else
                {
                    CelloOperationContext.Current.Items.Add("Privileges", value);
                }
            }
        }

        public Dictionary<string, ServiceContext> ServiceContext
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("ServiceContext")
                    && CelloOperationContext.Current.Items["ServiceContext"] != null)
                {
                    // The cast returns the stored dictionary itself. It throws if any other type
                    // was stored under "ServiceContext".
                    return (Dictionary<string, ServiceContext>)CelloOperationContext.Current.Items["ServiceContext"];
                }
                return null;
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive match, unlike HasAllPrivileges, which ignores case.
        /// </summary>
        public bool HasPrivilege(string privilegeName)
        {
            // If no privileges are held, every name is rejected, including null. The length check
            // also skips the array search when the list is empty.
            if (Privileges == null || Privileges.Length == 0)
                return false;
            return Privileges.Contains(privilegeName);
        }
        /// <summary>
        /// Counts requested privileges that match any held one, so a case-insensitive duplicate
        /// in the held list cannot stand in for a missing one; an empty request returns true. For
        /// example, holding {A, B} and requesting {a, b} gives a count of 2, which equals 2, so
        /// the result is true.
        /// </summary>
        public bool HasAllPrivileges(string[] privileges)
        {
            int count = 0;

            // A request longer than the held list fails immediately, since it cannot be fully
            // matched.
            if (Privileges != null && privileges != null && Privileges.Length >= privileges.Length)
            {
                foreach (var p in privileges)
                {
                    foreach (var item in Privileges)
                    {
                        // A null entry in the requested array throws here, because Equals is
                        // called on that entry.
                        if (p.Equals(item, StringComparison.OrdinalIgnoreCase))
                        {
                            count++;
                            // Counts each requested privilege at most once.
                            break;
                        }
                    }
                }
                // Duplicates in the request each count separately. For example, requesting {A, A}
                // while holding {A, B} gives a count of 2, which equals the request length of 2,
                // so the result is true.
                return count == privileges.Length;
            }

            // A null held list or a null request returns false. This includes an empty request
            // when no privileges are held, because the length comparison is never reached.
            return false;
        }

        /// <summary>
        /// Case-sensitive match against the caller's roles.
        /// </summary>
        public bool IsInRole(string role)
        {
            // Only the "Roles" item is checked. SessionRoles and LoggedInUserRoles never affect
            // IsInRole.
            if (Roles == null || Roles.Length == 0)
                return false;
            return Roles.Contains(role);
        }

        public bool OnBehalfOfUser
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("OnBehalfOfUser")
                    && CelloOperationContext.Current.Items["OnBehalfOfUser"] != null)
                {
                    // The cast throws if the stored value is not a boolean.
                    return (bool)CelloOperationContext.Current.Items["OnBehalfOfUser"];
                }
                // A missing "OnBehalfOfUser" item and a stored null both count as false.
                return false;
            }
        }





        public string LoggedInUserId
        {
            get
            {
                // The LoggedInUser members read item keys of their own, separate from UserId,
                // TenantId, Roles and Privileges. Each pair of values is filled independently by
                // whatever populates the items, so the two can differ.
                if (CelloOperationContext.Current.Items.Contains("LoggedInUserId")
                    && CelloOperationContext.Current.Items["LoggedInUserId"] != null)
                {
                    return CelloOperationContext.Current.Items["LoggedInUserId"].ToString();
                }
                return string.Empty;
            }
        }

        public string LoggedInUserTenantId
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("LoggedInUserTenantId")
                    && CelloOperationContext.Current.Items["LoggedInUserTenantId"] != null)
                {
                    return CelloOperationContext.Current.Items["LoggedInUserTenantId"].ToString();
                }
                return string.Empty;
            }
        }

        public string LoggedInUserName
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("LoggedInUserName")
                    && CelloOperationContext.Current.Items["LoggedInUserName"] != null)
                {
                    return CelloOperationContext.Current.Items["LoggedInUserName"].ToString();
                }
                return string.Empty;
            }
        }

        public string[] LoggedInUserRoles
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("LoggedInUserRoles")
                    && CelloOperationContext.Current.Items["LoggedInUserRoles"] != null)
                {
                    return (string[])CelloOperationContext.Current.Items["LoggedInUserRoles"];
                }
                return null;
            }
        }

        public string[] LoggedInUserPrivileges
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("LoggedInUserPrivileges")
                    && CelloOperationContext.Current.Items["LoggedInUserPrivileges"] != null)
                {
                    return (string[])CelloOperationContext.Current.Items["LoggedInUserPrivileges"];
                }
                return null;
            }
            // This setter does not affect HasPrivilege or HasAllPrivileges, which read only the
            // "Privileges" item.
            set
            {
                if (CelloOperationContext.Current.Items.Contains("LoggedInUserPrivileges"))
                {
                    CelloOperationContext.Current.Items["LoggedInUserPrivileges"] = value;
                }
                else
                {
                    CelloOperationContext.Current.Items.Add("LoggedInUserPrivileges", value);
                }
            }
        }

        public Dictionary<string, string> TenantSettings
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("TenantSettings")
                    && CelloOperationContext.Current.Items["TenantSettings"] != null)
                {
                    // The cast returns the stored dictionary object, not a copy. Edits made
                    // through the returned reference are seen by later reads in the same call.
                    return (Dictionary<string, string>)CelloOperationContext.Current.Items["TenantSettings"];
                }
                return null;
            }
            set
            {
                if (CelloOperationContext.Current.Items.Contains("TenantSettings"))
                {
                    CelloOperationContext.Current.Items["TenantSettings"] = value;
                }
                else
                {
                    CelloOperationContext.Current.Items.Add("TenantSettings", value);
                }
            }
        }

        public Dictionary<string, string> AdditionalProperties
        {
            get
            {
                if (CelloOperationContext.Current.Items.Contains("AdditionalProperties")
                    && CelloOperationContext.Current.Items["AdditionalProperties"] != null)
                {
                    // AdditionalProperties has no setter, so it can only be filled by writing the
                    // "AdditionalProperties" item directly, for example through
                    // WcfContextProvider.Add.
                    return (Dictionary<string, string>)CelloOperationContext.Current.Items["AdditionalProperties"];
                }
                return null;
            }
        }

        /// <summary>
        /// Always null; no principal is exposed through this provider.
        /// </summary>
        public System.Security.Principal.IPrincipal Ticket
        {
            get { return null; }
        }

        #endregion
    }
}

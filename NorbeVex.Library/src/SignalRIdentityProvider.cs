/*
 * Supplies the current user's identity, tenant, roles, privileges, shared key and tenant settings
 * to callers of IUserIdentityProvider, taking them from the principal on the current thread. Each
 * provider property builds a fresh SignalRIdentityPrincipalHelper, whose constructor reads
 * Thread.CurrentPrincipal once. A forms identity has its ticket user data parsed, while a
 * SignalRIdentity under a SignalRPrincipal has its fields copied. Nothing is cached, so every read
 * reflects the principal at that moment. For the shared key, privileges, logged-in privileges and
 * tenant settings, a null from the helper falls back to per-request HttpContext.Current.Items
 * entries, which the matching setters write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Security.Principal;
using NorbeVex.Library;
using System.Security.Cryptography;
using Microsoft.IdentityModel;
using Microsoft.IdentityModel.Claims;
using System.Threading;

namespace NorbeVex.Library
{
    public class SignalRIdentityProvider : IUserIdentityProvider
    {
        /// <summary>
        /// A new helper is built on every access, so each provider read re-parses the principal on
        /// the current thread and no value is kept between calls.
        /// </summary>
        private SignalRIdentityPrincipalHelper FormsHelper
        {
            get
            {
                return new SignalRIdentityPrincipalHelper();
            }
        }

        public string UserId
        {
            get
            {
                return this.FormsHelper.UserId;
            }
        }

        public string TenantId
        {
            get
            {
                return this.FormsHelper.TenantId;
            }
        }

        public string SessionTenantId
        {
            get
            {
                return this.FormsHelper.SessionTenantID;
            }
        }

        /// <summary>
        /// The principal's ApiKey wins, and otherwise the request's Items entry is used. Outside a
        /// request the getter returns an empty string and the setter does nothing. Inside a request
        /// with no stored key, the result is null rather than empty.
        /// </summary>
        public string WCFSharedKey
        {
            get
            {
                if (FormsHelper.WCFSharedKey != null)
                {
                    return this.FormsHelper.WCFSharedKey;
                }
                else
                {
                    if (HttpContext.Current == null)
                        return string.Empty;

                    return HttpContext.Current.Items["WCFSharedKey"] as string;
                }
            }
            set
            {
                if (HttpContext.Current == null)
                    return;

                if (HttpContext.Current.Items.Contains("WCFSharedKey"))
                    HttpContext.Current.Items["WCFSharedKey"] = value;
                else
                    HttpContext.Current.Items.Add("WCFSharedKey", value);
            }
        }


        public string Name
        {
            get
            {
                return this.FormsHelper.Name;
            }
        }

        public string[] Roles
        {
            get
            {
                return this.FormsHelper.Roles;
            }
        }

        public string[] SessionRoles
        {
            get
            {
                return this.FormsHelper.SessionRoles;
            }
        }

        /// <summary>
        /// Helper privileges come first. A SignalRPrincipal under a SignalRIdentity always yields a
        /// non-null array, possibly empty, so the Items fallback applies only to forms identities
        /// or other principal types.
        /// </summary>
        public string[] Privileges
        {
            get
            {
                if (FormsHelper.Privileges != null)
                {
                    return FormsHelper.Privileges;
                }
                else
                {
                    // A missing key and a stored null both give null.
                    if (HttpContext.Current == null || HttpContext.Current.Items["Privileges"] == null)
                        return null;

                    // The cast expects the string[] the setter stores; any other object in this
                    // slot throws InvalidCastException.
                    return (string[])HttpContext.Current.Items["Privileges"];
                }
            }

            set
            {
                if (HttpContext.Current == null)
                    return;

                // Add runs only when the key is missing. An existing entry, even one holding null,
                // is overwritten.
                if (!HttpContext.Current.Items.Contains("Privileges"))
                    HttpContext.Current.Items.Add("Privileges", value);
                else
                    HttpContext.Current.Items["Privileges"] = value;
            }
        }

        /// <summary>
        /// Always null, so callers have to check before enumerating it.
        /// </summary>
        public Dictionary<string, string> AdditionalProperties
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the thread principal itself rather than anything helper-derived, so it may be
        /// any IPrincipal type.
        /// </summary>
        public IPrincipal Ticket
        {
            get
            {
                return Thread.CurrentPrincipal;
            }
        }

        public bool OnBehalfOfUser
        {
            get
            {
                return this.FormsHelper.OnBehalfOfUser;
            }
        }

        public string LoggedInUserId
        {
            get
            {
                return this.FormsHelper.LoggedInUserId;
            }
        }

        public string LoggedInUserTenantId
        {
            get
            {
                return this.FormsHelper.LoggedInUserTenantId;
            }
        }

        public string LoggedInUserName
        {
            get
            {
                return this.FormsHelper.LoggedInUserName;
            }
        }

        public string[] LoggedInUserRoles
        {
            get
            {
                return this.FormsHelper.LoggedInUserRoles;
            }
        }

        /// <summary>
        /// The helper fills this only from forms user data field 8, so under a SignalR principal
        /// the value always comes from the Items fallback.
        /// </summary>
        public string[] LoggedInUserPrivileges
        {
            get
            {
                if (FormsHelper.LoggedInUserPrivileges != null)
                {
                    return FormsHelper.LoggedInUserPrivileges;
                }
                else
                {
                    if (HttpContext.Current == null || HttpContext.Current.Items["LoggedInUserPrivileges"] == null)
                        return null;

                    return (string[])HttpContext.Current.Items["LoggedInUserPrivileges"];
                }
            }

            set
            {
                if (HttpContext.Current == null)
                    return;

                // Same store rule as Privileges.
                if (!HttpContext.Current.Items.Contains("LoggedInUserPrivileges"))
                    HttpContext.Current.Items.Add("LoggedInUserPrivileges", value);
                else
                    HttpContext.Current.Items["LoggedInUserPrivileges"] = value;
            }
        }

        /// <summary>
        /// SignalRPrincipal keeps a null settings argument as null, so the Items fallback also
        /// applies when the principal was built without settings.
        /// </summary>
        public Dictionary<string, string> TenantSettings
        {
            get
            {
                if (FormsHelper.TenantSettings != null)
                {
                    return FormsHelper.TenantSettings;
                }
                else
                {
                    if (HttpContext.Current == null || HttpContext.Current.Items["TenantSettings"] == null)
                        return null;

                    return (Dictionary<string, string>)HttpContext.Current.Items["TenantSettings"];
                }
            }

            set
            {
                if (HttpContext.Current == null)
                    return;

                // Same store rule as Privileges.
                if (!HttpContext.Current.Items.Contains("TenantSettings"))
                    HttpContext.Current.Items.Add("TenantSettings", value);
                else
                    HttpContext.Current.Items["TenantSettings"] = value;
            }
        }

        /// <summary>
        /// The SignalR principal carries no tenant code: reads give an empty string and writes are
        /// discarded.
        /// </summary>
        public string TenantCodeString
        {
            get { return string.Empty; }
            set { }
        }
    }


    public class SignalRIdentityPrincipalHelper
    {
        /// <summary>
        /// Every property stays at its default when there is no principal or identity.
        /// FormsIdentity and SignalRIdentity are unrelated types, so at most one of the two
        /// branches below fills the helper.
        /// </summary>
        public SignalRIdentityPrincipalHelper()
        {
            if (Thread.CurrentPrincipal == null || Thread.CurrentPrincipal.Identity == null)
                return;

            FormsIdentity formsIdentity = Thread.CurrentPrincipal.Identity as FormsIdentity;
            if (formsIdentity != null)
            {
                this.ConstructFromUserData(formsIdentity.Ticket.UserData);
            }

            SignalRIdentity identity = Thread.CurrentPrincipal.Identity as SignalRIdentity;
            if (identity != null)
            {
                this.Name = identity.Name;
                this.UserId = identity.UserId;
                this.TenantId = identity.TenantId;

                //if principal exists
                SignalRPrincipal principal = Thread.CurrentPrincipal as SignalRPrincipal;
                // Roles, privileges, key and settings live on the principal rather than on the
                // identity. A SignalRIdentity under another principal type therefore gives only
                // name, user id and tenant id.
                if (principal != null)
                {
                    Roles = principal.Roles;
                    Privileges = principal.Privileges;
                    WCFSharedKey = principal.ApiKey;
                    TenantSettings = principal.TenantSettings;
                }
            }
        }

        public string UserId { get; private set; }
        public string Name { get; private set; }
        public string TenantId { get; private set; }
        public string[] Roles { get; private set; }
        public string[] Privileges { get; private set; }
        public string WCFSharedKey { get; private set; }
        public Dictionary<string, string> TenantSettings { get; private set; }

        /// <summary>
        /// Only forms user data sets these and the LoggedInUser properties below; the SignalR
        /// branch leaves them null or false.
        /// </summary>
        public string SessionTenantID { get; private set; }
        public string[] SessionRoles { get; private set; }

        public bool OnBehalfOfUser { get; private set; }
        public string LoggedInUserName { get; private set; }
        public string LoggedInUserId { get; private set; }
        public string[] LoggedInUserRoles { get; private set; }
        public string[] LoggedInUserPrivileges { get; private set; }
        public string LoggedInUserTenantId { get; private set; }

        private const char _userDataDelimiter = '|';
        private const char _userDataSubDelimiter = '~';

        private const string _OnBehalfOfUserStatus = "OnBehalfOfUser";

        /// <summary>
        /// Parses pipe-separated user data, where fields 0 to 3 are user id, '~'-separated roles,
        /// tenant id and session tenant id. At least four fields are required or indexing throws
        /// IndexOutOfRangeException. Empty fields leave their property untouched. Example:
        /// "42|admin~user|7|9" gives UserId 42, Roles [admin, user], TenantId and
        /// LoggedInUserTenantId 7, SessionTenantID 9, and parsing stops there. A current principal
        /// with an identity is needed, as the constructor checks before calling.
        /// </summary>
        public void ConstructFromUserData(string userData)
        {
            // Name is set before the empty check, so a ticket with no user data still yields a
            // name.
            this.Name = Thread.CurrentPrincipal.Identity.Name;

            if (string.IsNullOrEmpty(userData))
            {
                return;
            }

            string[] splitarr = userData.Split(_userDataDelimiter);
            //first entry will always be UserId
            if (!string.IsNullOrEmpty(splitarr[0]))
            {
                this.UserId = splitarr[0];
            }

            //next will be Roles
            if (!string.IsNullOrEmpty(splitarr[1]))
            {
                this.Roles = splitarr[1].Split(_userDataSubDelimiter);
            }

            //TenantId
            if (!string.IsNullOrEmpty(splitarr[2]))
            {
                // The tenant id also seeds LoggedInUserTenantId, which a non-empty field 9 later
                // overrides.
                this.LoggedInUserTenantId = this.TenantId = splitarr[2].ToString();
            }

            //SessionTenantId
            if (!string.IsNullOrEmpty(splitarr[3]))
            {
                this.SessionTenantID = splitarr[3].ToString();
            }

            // A four-field string stops here, while a longer one is read through index 10, so
            // strings of five to ten fields throw IndexOutOfRangeException.
            if (splitarr.Length > 4)
            {
                //OnBehlafOfUserstatus
                if (!string.IsNullOrEmpty(splitarr[4]) && splitarr[4].Equals(_OnBehalfOfUserStatus))
                {
                    // Only an exact, case-sensitive match of the marker string sets the flag; any
                    // other value leaves it false.
                    this.OnBehalfOfUser = true;
                }

                //LoggedInUserName
                if (!string.IsNullOrEmpty(splitarr[5]))
                {
                    this.LoggedInUserName = splitarr[5];
                }

                //LoggedInUserId
                if (!string.IsNullOrEmpty(splitarr[6]))
                {
                    this.LoggedInUserId = splitarr[6];
                }

                /// next will be LoggedInUserRoles
                if (!string.IsNullOrEmpty(splitarr[7]))
                {
                    this.LoggedInUserRoles = splitarr[7].Split(_userDataSubDelimiter);
                }

                //LoggedInUserPrivileges
                if (!string.IsNullOrEmpty(splitarr[8]))
                {
                    this.LoggedInUserPrivileges = splitarr[8].Split(_userDataSubDelimiter);
                }

                //LoggedInTenantId
                if (!string.IsNullOrEmpty(splitarr[9]))
                {
                    // Replaces the value copied from field 2 whenever this field is non-empty.
                    this.LoggedInUserTenantId = splitarr[9].ToString();
                }

                //next will be SessionRoles
                if (!string.IsNullOrEmpty(splitarr[10]))
                {
                    this.SessionRoles = splitarr[10].Split(_userDataSubDelimiter);
                }
            }
        }
    }

    /// <summary>
    /// A GenericIdentity that also carries tenant and user ids, from which the helper copies Name,
    /// UserId and TenantId. The authentication type defaults to "Basic", and as with
    /// GenericIdentity a null user name or type throws ArgumentNullException.
    /// </summary>
    public class SignalRIdentity : GenericIdentity
    {
        public SignalRIdentity(string tenantId, string userId, string userName, string type = "Basic")
            : base(userName, type)
        {
            TenantId = tenantId;
            UserId = userId;
        }

        public string TenantId { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>
    /// Holds roles, privileges, an API key and tenant settings alongside an identity. The helper
    /// reads these only when the identity is a SignalRIdentity.
    /// </summary>
    public class SignalRPrincipal : IPrincipal
    {
        public SignalRPrincipal(IIdentity identity, string[] roles, string[] privileges, string api_key, Dictionary<string, string> settings)
        {
            _identity = identity;
            // Null role and privilege arrays become empty ones, so IsInRole and readers of
            // Privileges need no null check. The key and settings are kept as given and may be
            // null.
            Roles = roles ?? new string[] { };
            Privileges = privileges ?? new string[] { };
            ApiKey = api_key;
            TenantSettings = settings;
        }

        IIdentity _identity = null;
        public IIdentity Identity
        {
            get
            {
                return _identity;
            }
        }

        public bool IsInRole(string role)
        {
            // Uses an exact, case-sensitive ordinal match against the role array, so "Admin" does
            // not match a stored "admin".
            return Roles.Contains(role);
        }

        public string[] Roles { get; private set; }
        public string[] Privileges { get; private set; }
        public string ApiKey { get; private set; }
        public Dictionary<string, string> TenantSettings { get; private set; }
    }
}

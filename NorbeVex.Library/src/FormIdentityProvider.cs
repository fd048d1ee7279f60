using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;
using System.Web;

namespace NorbeVex.Library
{
    /// <summary>
    /// Identity provider for web requests. Values come from the forms principal helper. For a few
    /// members it falls back to HttpContext.Items, which means values set here last only for the
    /// current request.
    /// </summary>
    public class FormIdentityProvider : IUserIdentityProvider
    {
        #region Private properties
        /// <summary>
        /// A new helper is created on every access, so it is assumed to hold no state of its own. A
        /// value assigned through it, as TenantCodeString does, lasts only if the helper stores it
        /// somewhere shared.
        /// </summary>
        private FormsIdentityPrincipalHelper FormsHelper
        {
            get
            {
                return new FormsIdentityPrincipalHelper();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// accessor for the UserId property.
        /// </summary>
        public string UserId
        {
            get
            {
                return FormsHelper.UserId;
            }
        }

        /// <summary>
        /// accessor for the TenantId property.
        /// </summary>
        public string TenantId
        {
            get
            {
                return FormsHelper.TenantId;
            }
        }

        /// <summary>
        ///  accessor for the session tenant Id property.
        /// </summary>
        public string SessionTenantId
        {
            get
            {
                string id = FormsHelper.SessionTenantID;
                return id;
            }
        }

        /// <summary>
        ///  accessor for the wcf shared key property.
        /// </summary>
        public string WCFSharedKey
        {
            get
            {
                // A non-null helper key always wins over the per-request one, so the setter below
                // has no visible effect while the helper supplies a key.
                if (FormsHelper.WCFSharedKey == null)
                {
                    if (HttpContext.Current != null)
                    {
                        return HttpContext.Current.Items["WCFSharedKey"] as string;
                    }
                    // With no helper key and no HTTP context, this returns an empty string rather
                    // than null.
                    return String.Empty;
                }
                else
                    return FormsHelper.WCFSharedKey;
            }
            set
            {
                // Outside a request the assigned value is silently dropped.
                if (HttpContext.Current == null) return;
                if (!HttpContext.Current.Items.Contains("WCFSharedKey"))
                { HttpContext.Current.Items.Add("WCFSharedKey", value); }
                else
                    HttpContext.Current.Items["WCFSharedKey"] = value;
            }
        }

        /// <summary>
        /// accessor for the name property.
        /// </summary>
        public string Name
        {
            get
            {
                return FormsHelper.Name;
            }
        }

        /// <summary>
        /// accessor for the roles property.
        /// </summary>
        public string[] Roles
        {
            get
            {
                return FormsHelper.Roles;
            }
        }

        /// <summary>
        /// accessor for the session roles.
        /// </summary>
        public string[] SessionRoles
        {
            get
            {
                return FormsHelper.SessionRoles;
            }
        }

        /// <summary>
        /// accessor for the privileges property.
        /// </summary>
        public string[] Privileges
        {
            get
            {
                // A non-null helper value takes precedence over any value stored for the request.
                if (FormsHelper.Privileges != null)
                {
                    return FormsHelper.Privileges;
                }
                else
                {
                    if (HttpContext.Current != null && HttpContext.Current.Items["Privileges"] != null)
                        return (string[])HttpContext.Current.Items["Privileges"];
                    return null;
                }
            }
            set
            {
                if (HttpContext.Current == null) return;
                // The check is on whether the key exists, so Items.Add is used only for a new key.
                if (!HttpContext.Current.Items.Contains("Privileges"))
                    HttpContext.Current.Items.Add("Privileges", value);
                else
                    HttpContext.Current.Items["Privileges"] = value;
            }
        }


        /// <summary>
        /// Additional Properties of the identity.
        /// </summary>
        public Dictionary<string, string> AdditionalProperties
        {
            get
            {
                return ResolveAdditionalProperties(FormsHelper);
            }
            set
            {
                InitAdditionalProperties(value, FormsHelper);
            }
        }

        /// <summary>
        /// Additional Properties of the identity.
        /// </summary>
        private static void InitAdditionalProperties(Dictionary<string, string> value, FormsIdentityPrincipalHelper formsHelper)
        {
            // Entries from the helper are copied into the incoming dictionary before it is stored.
            // The caller's dictionary object is therefore modified.
            if (formsHelper.AdditionalProperties != null && formsHelper.AdditionalProperties.Count > 0)
            {
                // The merge is skipped when value is null.
                MergeAdditionalProperties(formsHelper, value);
            }

            if (HttpContext.Current == null)
                return;

            if (!HttpContext.Current.Items.Contains("AdditionalProperties"))
            { HttpContext.Current.Items.Add("AdditionalProperties", null); }
            // The value is always assigned through the indexer, so a null value replaces an
            // earlier one.
            HttpContext.Current.Items["AdditionalProperties"] = value;
        }

        /// <summary>
        /// The per-request dictionary is preferred, and the helper's entries are merged into it on
        /// every read. Keys already in the request dictionary win. For example, with request {a:1}
        /// and helper {a:2, b:3}, the result is {a:1, b:3}.
        /// </summary>
        private static Dictionary<string, string> ResolveAdditionalProperties(FormsIdentityPrincipalHelper formsHelper)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            if (HttpContext.Current != null && HttpContext.Current.Items.Contains("AdditionalProperties") && HttpContext.Current.Items["AdditionalProperties"] != null)
            {
                settings = (Dictionary<string, string>)HttpContext.Current.Items["AdditionalProperties"];
                MergeAdditionalProperties(formsHelper, settings);
                return settings;
            }

            // When nothing is stored for the request, the helper's own dictionary is returned as
            // it is. If that is null too, a new empty dictionary is returned.
            return formsHelper.AdditionalProperties ?? settings;
        }

        private static void MergeAdditionalProperties(FormsIdentityPrincipalHelper formsHelper, Dictionary<string, string> settings)
        {
            if (formsHelper.AdditionalProperties != null && formsHelper.AdditionalProperties.Count > 0 && settings != null)
            {
                foreach (var item in formsHelper.AdditionalProperties)
                {
                    // Existing keys are kept as they are and helper values never overwrite them.
                    if (!settings.ContainsKey(item.Key))
                        settings.Add(item.Key, item.Value);
                }
            }
        }


        /// <summary>
        /// accessor for the ticket property.
        /// </summary>
        public IPrincipal Ticket
        {
            get
            {
                // This returns the thread's principal, not one taken from the forms helper.
                return Thread.CurrentPrincipal;
            }
        }

        /// <summary>
        /// denoting whether the current login is a switched user or not
        /// </summary>
        public bool OnBehalfOfUser
        {
            get
            {
                return FormsHelper.OnBehalfOfUser;
            }
        }

        /// <summary>
        ///  accessor for the logged in userid property.
        /// </summary>
        public string LoggedInUserId
        {
            get
            {
                return FormsHelper.LoggedInUserId;
            }
        }


        /// <summary>
        /// accessor for the logged in user tenant id.
        /// </summary>
        public string LoggedInUserTenantId
        {
            get
            {
                return FormsHelper.LoggedInUserTenantId;
            }
        }

        /// <summary>
        ///  accessor for the logged in user name.
        /// </summary>
        public string LoggedInUserName
        {
            get
            {
                return FormsHelper.LoggedInUserName;
            }
        }


        /// <summary>
        ///  accessor for the logged in  user roles.
        /// </summary>
        public string[] LoggedInUserRoles
        {
            get
            {
                return FormsHelper.LoggedInUserRoles;
            }
        }

        /// <summary>
        /// accessor for the privileges.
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
                    if (HttpContext.Current != null && HttpContext.Current.Items["LoggedInUserPrivileges"] != null)
                        return (string[])HttpContext.Current.Items["LoggedInUserPrivileges"];
                    return null;
                }
            }
            set
            {
                if (HttpContext.Current == null) return;
                // The same rule applies as for Privileges: Add is used only when the key is absent.
                if (!HttpContext.Current.Items.Contains("LoggedInUserPrivileges"))
                    HttpContext.Current.Items.Add("LoggedInUserPrivileges", value);
                else
                    HttpContext.Current.Items["LoggedInUserPrivileges"] = value;
            }
        }


        /// <summary>
        /// settings in dictionary.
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
                    if (HttpContext.Current != null && HttpContext.Current.Items["TenantSettings"] != null)
                        return (Dictionary<string, string>)HttpContext.Current.Items["TenantSettings"];
                    return null;
                }
            }
            set
            {
                if (HttpContext.Current == null) return;
                // The same rule applies as for Privileges: Add is used only when the key is absent.
                if (!HttpContext.Current.Items.Contains("TenantSettings"))
                    HttpContext.Current.Items.Add("TenantSettings", value);
                else
                    HttpContext.Current.Items["TenantSettings"] = value;
            }
        }

        /// <summary>
        /// accessor for the TenantCodeString property.
        /// </summary>
        public string TenantCodeString
        {
            get
            {
                return FormsHelper.TenantCodeString;

            }
            set
            {
                FormsHelper.TenantCodeString = value;
            }
        }
        #endregion
    }
}

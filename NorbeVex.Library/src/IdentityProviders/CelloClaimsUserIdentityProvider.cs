namespace NorbeVex.Library.IdentityProviders
{
    using System.Collections.Generic;
    using System.Security.Principal;

    /// <summary>
    /// Claim UserIdentity Provider
    /// </summary>
    public class CelloClaimsUserIdentityProvider : IUserIdentityProvider
    {
        /// <summary>
        /// A new helper is created on every access, so each property reads the current claims and
        /// nothing is cached in this class.
        /// </summary>
        private CelloClaimsHelper Helper
        {
            get
            {
                return new CelloClaimsHelper();
            }
        }

        /// <summary>
        /// Gets the user id.
        /// </summary>
        public string UserId
        {
            get { return Helper.UserId; }
        }

        /// <summary>
        /// Gets the tenant id.
        /// </summary>
        public string TenantId
        {
            get { return Helper.TenantId; }
        }

        /// <summary>
        /// Gets the Wcf shared key.
        /// </summary>
        public string WCFSharedKey
        {
            get
            {
                // A non-empty claim wins over GlobalContext. The setter writes only to
                // GlobalContext, so a value set here stays hidden while the claim is present.
                if (!string.IsNullOrEmpty(Helper.WCFSharedKey))
                {
                    return Helper.WCFSharedKey;
                }

                string sharedKey = GlobalContext.Get("WCFSharedKey") as string;

                return sharedKey;
            }
            set
            {
                GlobalContext.Add("WCFSharedKey", value);
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return Helper.Name; }
        }

        /// <summary>
        /// Gets the roles.
        /// </summary>
        public string[] Roles
        {
            get { return Helper.Roles; }
        }

        /// <summary>
        /// Gets the privileges.
        /// </summary>
        public string[] Privileges
        {
            get
            {
                // An empty claim array counts as absent. The fallback may still return null.
                if (Helper.Privileges != null && Helper.Privileges.Length > 0)
                {
                    return Helper.Privileges;
                }
                string[] privileges = GlobalContext.Get("Privileges") as string[];
                return privileges;
            }
            set
            {
                GlobalContext.Add("Privileges", value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [on behalf of user].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [on behalf of user]; otherwise, <c>false</c>.
        /// </value>
        public bool OnBehalfOfUser
        {
            // Nothing in this class calls the private setter, so the value stays false.
            get;
            private set;
        }

        /// <summary>
        /// Gets the logged in user id.
        /// </summary>
        public string LoggedInUserId
        {
            get { return Helper.UserId; }
        }

        /// <summary>
        /// Gets the logged in user tenant id.
        /// </summary>
        public string LoggedInUserTenantId
        {
            // Unlike the other LoggedInUser members, this one reads its own claim instead of
            // repeating TenantId.
            get { return Helper.LoggedInUserTenantId; }
        }

        /// <summary>
        /// Gets the logged in user name.
        /// </summary>
        public string LoggedInUserName
        {
            get { return Helper.Name; }
        }

        /// <summary>
        /// Gets the logged in user roles.
        /// </summary>
        public string[] LoggedInUserRoles
        {
            get { return Helper.Roles; }
        }

        /// <summary>
        /// Gets the logged in user privileges.
        /// </summary>
        public string[] LoggedInUserPrivileges
        {
            get { return Privileges; }
            // Assigned values are discarded. Set Privileges instead to store them.
            set { }
        }

        /// <summary>
        /// Gets the session tenant id.
        /// </summary>
        public string SessionTenantId
        {
            get { return Helper.SessionTenantId; }
        }

        /// <summary>
        /// Gets the session roles.
        /// </summary>
        public string[] SessionRoles
        {
            get { return Roles; }
        }

        /// <summary>
        /// Gets the tenant setting.
        /// </summary>
        public Dictionary<string, string> TenantSettings
        {
            get
            {
                // This follows the same pattern: a non-empty claim dictionary wins, and otherwise
                // GlobalContext is used, which may be null.
                if (Helper.TenantSettings != null && Helper.TenantSettings.Count > 0)
                {
                    return Helper.TenantSettings;
                }

                Dictionary<string, string> setting = GlobalContext.Get("TenantSettings") as Dictionary<string, string>;

                return setting;
            }
            set
            {
                GlobalContext.Add("TenantSettings", value);
            }
        }

        /// <summary>
        /// Gets or sets the additional properties.
        /// </summary>
        public Dictionary<string, string> AdditionalProperties
        {
            get
            {
                return ResolveAdditionalProperties(this.Helper);
            }
            set
            {
                InitAdditionalProperties(value, this.Helper);
            }
        }

        /// <summary>
        /// Inits the additional properties.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="helper">The helper.</param>
        private static void InitAdditionalProperties(Dictionary<string, string> value, CelloClaimsHelper helper)
        {
            // Claim entries are added to the caller's dictionary only for keys it lacks, so the
            // values passed in take precedence. A null value skips the merge.
            if (helper.AdditionalProperties != null && helper.AdditionalProperties.Count > 0)
            {
                MergeAdditionalProperties(helper, value);
            }

            // Both branches below end with value stored under AdditionalProperties, whatever was
            // there before.
            object settings = GlobalContext.Get("AdditionalProperties");

            //If there is no entry with global context
            if (settings == null && !(settings is Dictionary<string, string>))
            {
                GlobalContext.Add("AdditionalProperties", value);
            }
            else if (settings != null || (settings is Dictionary<string, string>))
            {
                GlobalContext.Add("AdditionalProperties", null);
                GlobalContext.Add("AdditionalProperties", value);
            }
        }

        /// <summary>
        /// Resolves the additional properties.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <returns>The merged additional properties.</returns>
        private static Dictionary<string, string> ResolveAdditionalProperties(CelloClaimsHelper helper)
        {
            var settings = GlobalContext.Get("AdditionalProperties");

            // null is returned only when neither GlobalContext nor the claims hold any entries.
            if ((settings == null || !(settings is Dictionary<string, string>)) && (helper.AdditionalProperties == null || helper.AdditionalProperties.Count == 0))
            {
                return null;
            }

            // The stored dictionary itself is reused, so merging claims into it also changes the
            // GlobalContext entry. A fresh dictionary is not stored back.
            Dictionary<string, string> result = settings as Dictionary<string, string> ?? new Dictionary<string, string>();

            MergeAdditionalProperties(helper, result);

            return result;
        }

        /// <summary>
        /// Merges the additional properties.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="settings">The settings.</param>
        private static void MergeAdditionalProperties(CelloClaimsHelper helper, Dictionary<string, string> settings)
        {
            if (helper.AdditionalProperties != null && helper.AdditionalProperties.Count > 0 && settings != null)
            {
                foreach (var pair in helper.AdditionalProperties)
                {
                    // Existing keys are kept, so claims never overwrite them and Add never throws
                    // on a duplicate.
                    if (!settings.ContainsKey(pair.Key))
                    {
                        settings.Add(pair.Key, pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the ticket.
        /// </summary>
        public IPrincipal Ticket
        {
            // Ticket and TenantCodeString are plain per-instance values and are not backed by
            // claims or GlobalContext.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the tenant code string.
        /// </summary>
        public string TenantCodeString
        {
            get;
            set;
        }
    }
}

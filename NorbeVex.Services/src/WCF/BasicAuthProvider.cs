/*
 * Turns an HTTP Basic Authorization header into a principal. The header is decoded into user and
 * password, the user part is split into a tenant GUID and a user name, and the credentials are
 * checked with the user service. For a valid user it loads the user id, roles, privileges and
 * tenant settings into a principal. Loading the settings also sets the current thread's culture,
 * and can pick an API key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.ServiceContracts.UserManagement;

namespace NorbeVex.Services.WCF
{
    public static class BasicAuthProvider
    {
        public static IPrincipal Authenticate(string authHeader)
        {
            IPrincipal principal = null;
            string user, password;
            if (TryParseAuthorizationHeader(authHeader, out user, out password))
            {
                TryAuthenticate(user, password, out principal);
            }
            return principal;
        }

        private static bool TryParseAuthorizationHeader(string authHeader, out string user, out string password)
        {
            user = "";
            password = "";

            // Substring(6) below skips "Basic" plus the following space.
            if (string.IsNullOrEmpty(authHeader) || !authHeader.StartsWith("Basic"))
                return false;

            string encodedCredentials = authHeader.Substring(6);

            //Decode to Bytes and then serialize to a string
            string[] credentials =
                System.Text.Encoding.GetEncoding("iso-8859-1").GetString(
                    Convert.FromBase64String(encodedCredentials))
                    .Split(new[] { ':' });

            // The text must split into exactly two non-empty parts at ':', so a password that
            // contains a colon is rejected.
            if (credentials.Length != 2 || string.IsNullOrEmpty(credentials[0]) ||
                string.IsNullOrEmpty(credentials[1]))
                return false;

            user = credentials[0];
            password = credentials[1];

            return true;
        }

        private static bool TryAuthenticate(string user, string password, out IPrincipal principal)
        {
            principal = null;
            // The user name must be "tenantGuid/username". The GUID's ToString() gives the
            // lowercase hyphenated form, which is then used for validation and lookups.
            var userNameParts = user.Split('/');

            Guid tenantCode;
            if (userNameParts.Length == 2 && Guid.TryParse(userNameParts[0], out tenantCode))
            {
                var userService = ServiceLocator.Resolve<IUserDetailsService>();
                string username = userNameParts[1];
                if (userService.ValidateWCFUser(username, password, tenantCode.ToString()))
                {
                    principal = GetPrincipal(tenantCode.ToString(), username);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the user id, roles and privileges for the tenant. It returns null when the tenant
        /// has no settings, and Authenticate then also returns null.
        /// </summary>
        public static IPrincipal GetPrincipal(string tenantId, string userName)
        {
            //Get User Id
            var userService = ServiceLocator.Resolve<IUserDetailsService>();
            var userId = userService.GetUserDetailsByName(userName, tenantId).User.UserId;

            //Get User Roles
            string[] rolenames = ServiceLocator.Resolve<IRoleService>().GetUserRolesForTenant(userId, tenantId);
            //Get Privileges
            List<string> privileges = ServiceLocator.Resolve<IPrivilegeService>().GetPrivilegeNames(tenantId, rolenames);

            TenantSetting tenantSettings;
            string apiKey = GetApiKey(tenantId, out tenantSettings);
            if (tenantSettings == null)
                return null;

            // The principal gets the tenant setting attributes, and a null privilege list stays
            // null instead of becoming an empty array.
            return new CelloPrincipal(new CelloIdentity(tenantId, userId, userName, "Basic"), rolenames, (privileges != null) ? privileges.ToArray() : null, apiKey, tenantSettings.Setting.Attributes);
        }

        private static string GetApiKey(string tenantId, out TenantSetting tenantSettings)
        {
            string apiKey = null;

            tenantSettings = ServiceLocator.Resolve<ITenantSettingsService>().GetTenantSettings(tenantId);
            if (tenantSettings == null)
                return apiKey;

            // With API keys off, the key stays null. Otherwise the common configured key takes
            // priority, and the tenant's WCFSharedKey attribute is used only when the common key
            // is off.
            if (ConfigHelper.UseAPIKey)
            {
                if (ConfigHelper.UseCommonAPIKey)
                    apiKey = ConfigHelper.CommonApiKey;
                else if (tenantSettings.Setting.Attributes.ContainsKey("WCFSharedKey"))
                    apiKey = tenantSettings.Setting.Attributes["WCFSharedKey"];
            }

            // The culture is set only when settings exist, because SetCulture reads their
            // attributes.
            SetCulture(tenantSettings);

            return apiKey;
        }

        /// <summary>
        /// Sets the current thread's culture and UI culture from the tenant's Language attribute,
        /// or from the configured default when it has none. A DateFormat attribute, if present, is
        /// also passed to ContextHelper.
        /// </summary>
        private static void SetCulture(TenantSetting tenantSettings)
        {
            //Set Culture            
            string culture = ConfigHelper.DefaultCulture;
            if (tenantSettings.Setting.Attributes.ContainsKey("Language"))
                culture = tenantSettings.Setting.Attributes["Language"];
            if (tenantSettings.Setting.Attributes.ContainsKey("DateFormat"))
                ContextHelper.SetDateFormat(tenantSettings.Setting.Attributes["DateFormat"]);
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(culture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        }
    }
}

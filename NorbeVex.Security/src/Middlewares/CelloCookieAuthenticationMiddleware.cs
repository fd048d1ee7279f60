using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Security.Helpers;
using NorbeVex.Security.Options.CookieAuthentication;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using Microsoft.Owin;
using Microsoft.Owin.Logging;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace NorbeVex.Security.Middlewares
{
    /// <summary>
    /// Loads privileges and the tenant's service key for a caller already signed in by cookie.
    /// Requests carrying a basic or bearer Authorization header are left to those middlewares, so
    /// this one does no work on them.
    /// </summary>
    public class CelloCookieAuthenticationMiddleware : OwinMiddleware
    {
        private ILogger _logger;
        private CelloCookieAuthenticationOptions _options;
        public CelloCookieAuthenticationMiddleware(OwinMiddleware next, Owin.IAppBuilder app, CelloCookieAuthenticationOptions options) : base(next)
        {
            _options = options;
            if (options.Logger == null)
                _logger = app.CreateLogger<CelloCookieAuthenticationMiddleware>();
            else
                _logger = options.Logger;
        }

        /// <summary>
        /// Every branch ends by calling the next middleware, so this middleware never rejects a
        /// request; it only enriches requests that pass all the checks.
        /// </summary>
        public override Task Invoke(IOwinContext context)
        {
            /* Cello cookie authentication options
             * 1. Verify if the request is already authenticated
             * 2. Verify if HTTP request is provided with a basic authorization header
             * 3. Verify if HTTP request is authorized with bearer
             */

            //*1. Verify if the request is already authenticated
            if (context.Authentication.User == null ||
                !context.Authentication.User.Identity.IsAuthenticated)
                return Next.Invoke(context);


            //*2. Verify if HTTP request is provided with a basic authorization header
            //*3. Verify if HTTP request is authorized with bearer
            if (RequestHeaderHelpers.HasBasicAuthorizationHeader(context.Request.Headers) || RequestHeaderHelpers.HasBearerAuthorizationHeader(context.Request.Headers))
            {
                //then make the upper pipeline handle it
                return Next.Invoke(context);
            }

            //get tenant id from the cookie claims
            var clmTenantId = context.Authentication.User.FindFirst("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid");
            String tenantId = null;
            if (clmTenantId != null && !String.IsNullOrEmpty(clmTenantId.Value))
                tenantId = clmTenantId.Value;

            //validate tenantid
            if (string.IsNullOrEmpty(tenantId))
            {
                // The LogService write is started on a separate task and is not awaited, so this
                // log line may appear after later ones or be lost when the write fails.
                Task.Run(() => LogService.Write("Cannot find the tenant id claim in the current user identity")).ConfigureAwait(false);
                _logger.WriteInformation("Cannot find the tenant id claim in the current user identity");
                return Next.Invoke(context);
            }


            //get roles from the cookie claims
            var clmUserRoles = context.Authentication.User.FindFirst(ClaimTypes.Role);
            // The role claim holds one comma-joined string, as written by the basic middleware.
            // For example, "Admin,Sales" becomes ["Admin","Sales"], and "Admin" becomes ["Admin"].
            String[] userRoles = null;
            if (clmUserRoles != null && !String.IsNullOrEmpty(clmUserRoles.Value))
                userRoles = clmUserRoles.Value.Contains(",") ? clmUserRoles.Value.Split(',') : new String[] { clmUserRoles.Value };


            //get user roles from the claims
            if (userRoles == null || userRoles.Length < 1)
            {
                Task.Run(() => LogService.Write("Cannot get the roles for the currently logging in user against the established identity")).ConfigureAwait(false);
                _logger.WriteInformation("Cannot get the roles for the currently logging in user against the established identity");
                return Next.Invoke(context);
            }


            //Fetch privileges for the user
            var userPrivileges = ServiceLocator.Resolve<IPrivilegeService>().GetPrivilegeNames(tenantId, userRoles);
            // With no privileges the service key is not loaded either, and nothing is added to the
            // global context or environment.
            if (userPrivileges == null || userPrivileges.Count < 1)
                return Next.Invoke(context);


            //Get API Key for WCF service
            String apiKey = null;
            // The key is read as stored in the tenant settings. It is not decrypted here, unlike
            // in the basic middleware.
            var tenantsetting = ServiceLocator.Resolve<ITenantSettingsService>().GetTenantSettings(tenantId);
            if (tenantsetting != null
                && tenantsetting.Setting != null
                && tenantsetting.Setting.Attributes != null
                && tenantsetting.Setting.Attributes.ContainsKey("WCFSharedKey")
                && !String.IsNullOrEmpty(tenantsetting.Setting.Attributes["WCFSharedKey"]))
                apiKey = tenantsetting.Setting.Attributes["WCFSharedKey"];


            //make privileges accessible
            GlobalContext.Add("Privileges", userPrivileges.ToArray());
            // Dictionary Add throws if "Privileges" is already in the OWIN environment, so only
            // one middleware in the pipeline may set this key.
            context.Environment.Add("Privileges", userPrivileges.ToArray());

            //Update API Key to Global Context
            GlobalContext.Add("WCFSharedKey", apiKey);

            //to the next pipeline
            return Next.Invoke(context);
        }
    }
}

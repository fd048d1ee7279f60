/*
 * An OWIN middleware that enriches already authenticated requests. It reads the "sub" and
 * "company_code" claims and checks that the company code resolves to a tenant id. It then builds a
 * CelloPrincipal from user, role, privilege and tenant-setting lookups and publishes its
 * privileges and shared key before handing the request on. Every path ends by invoking the next
 * middleware, so lookup failures are logged or swallowed rather than rejecting the request. The
 * logger comes from the options when one is supplied, otherwise from the app builder.
 */
namespace NorbeVex.Security.Middlewares
{
    using Microsoft.Owin;
    using Owin;
    using NorbeVex.Library;
    using NorbeVex.ServiceProxies.AccessControlManagement;
    using NorbeVex.ServiceProxies.SettingsManagement;
    using NorbeVex.ServiceProxies.TenantManagement;
    using NorbeVex.ServiceProxies.UserManagement;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Claims;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Owin.Logging;
    using NorbeVex.Security.Options;

    /// <summary>
    /// Celloauthenticationmiddleware
    /// </summary>
    public class CelloBearerAuthenticationMiddleware : OwinMiddleware
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Reports and continue.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="message">Error message.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private Task ReportAndContinue(IOwinContext context, string message)
        {
            // Logging is queued on a thread-pool task and not awaited, so the request proceeds
            // without waiting for the write.
            Task.Run(() => _logger.WriteCritical(message));
            // Returns the next component's task, so a missing claim or tenant is logged but the
            // request is still forwarded, not rejected.
            return this.Next.Invoke(context);
        }

        /// <summary>
        /// Gets the principal.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="additionalSettings">The additional settings.</param>
        /// <returns>Principal token</returns>
        internal static CelloPrincipal GetPrincipal(string userId, Dictionary<string, string> additionalSettings)
        {
            try
            {
                // Product-admin privilege is raised around the proxy lookups, and the finally
                // block drops it on every exit, including the early null returns.
                Context.SetProductAdminPrivilege();
                var user = UserDetailsProxy.GetUserDetailsByUserId(userId);
                // A user without membership details or a tenant code yields null, and the tenant
                // used afterwards comes from membership, not from any token claim.
                if (user == null || user.MembershipDetails == null || string.IsNullOrEmpty(user.MembershipDetails.TenantCode))
                {
                    return null;
                }

                var code = user.MembershipDetails.TenantCode;
                var setting = TenantSettingsProxy.GetTenantSettings(code);
                var roles = RoleProxy.GetUserRolesForTenant(userId, code);

                // No roles for that tenant, or no privilege names below, also yield null, so
                // callers get either a principal with at least one role and one privilege or
                // nothing.
                if (roles == null || roles.Length < 1)
                {
                    return null;
                }

                var privileges = PrivilegeProxy.GetPrivilegeNames(code, roles);

                if (privileges == null || privileges.Count < 1)
                {
                    return null;
                }

                string apiKey = null;

                // The API key is taken only when the tenant's attributes carry a non-empty
                // "WCFSharedKey"; otherwise it stays null.
                if (setting != null && setting.Setting != null && setting.Setting.Attributes != null && setting.Setting.Attributes.ContainsKey("WCFSharedKey") && !string.IsNullOrEmpty(setting.Setting.Attributes["WCFSharedKey"]))
                {
                    apiKey = setting.Setting.Attributes["WCFSharedKey"];
                }

                // Identity uses the membership tenant code and user name with authentication type
                // "Basic", and the tenant attribute dictionary and the caller's additional
                // settings travel with the principal.
                var principal = new CelloPrincipal(new CelloIdentity(code, userId, user.MembershipDetails.UserName, "Basic"), roles, privileges != null ? privileges.ToArray() : null, apiKey, setting != null ? setting.Setting.Attributes : null, additionalSettings);

                return principal;
            }
            catch (Exception e)
            {
                // Any lookup failure is handed to the exception policy on a background task and
                // turned into null, so callers see the same result as for a missing user.
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionPolicy"));
                return null;
            }
            finally
            {
                Context.ClearProductAdminPrivilege();
            }
        }

        /// <summary>
        /// Cellobearerauthenticationmiddleware
        /// </summary>
        /// <param name="next">The next.</param>
        /// <param name="app">The app.</param>
        /// <param name="options">The options.</param>
        public CelloBearerAuthenticationMiddleware(OwinMiddleware next, IAppBuilder app, CelloBearerAuthenticationOptions options)
            : base(next)
        {
            // A caller-supplied logger wins; otherwise one is created from the app builder, named
            // after this type.
            if (options.Logger == null)
            {
                this._logger = app.CreateLogger<CelloBearerAuthenticationMiddleware>();
            }
            else
            {
                this._logger = options.Logger;
            }
        }

        /// <summary>
        /// Invokes the OWIN middleware.
        /// </summary>
        /// <param name="context">The OWIN environment.</param>
        /// <returns>A <see cref="System.Threading.Tasks.Task"/> for asynchronous programming.</returns>
        public override async Task Invoke(IOwinContext context)
        {
            var authSuccessful = true;

            // Unauthenticated requests pass through untouched, so earlier middleware must have set
            // the user for anything below to run.
            if (context.Authentication.User == null || !context.Authentication.User.Identity.IsAuthenticated)
            {
                await this.Next.Invoke(context);
                return;
            }

            ClaimsPrincipal claimsPrincipal = context.Authentication.User;

            // The thread principal is set to the incoming claims principal and is not replaced by
            // the CelloPrincipal built later.
            Thread.CurrentPrincipal = claimsPrincipal;

            Claim userId = claimsPrincipal.FindFirst("sub");
            if (userId == null || string.IsNullOrEmpty(userId.Value))
            {
                await this.ReportAndContinue(context, Resources.msg_UserInfoNotFound);
                return;
            }

            // The company code must resolve to a tenant id for the request to get privileges
            // published.
            Claim tenantCode = claimsPrincipal.FindFirst("company_code");
            if (tenantCode == null || string.IsNullOrEmpty(tenantCode.Value))
            {
                await this.ReportAndContinue(context, Resources.msg_CompanyInfoNotFound);
                return;
            }

            string tenantId = TenantProxy.GetTenantIdFromTenantCode(tenantCode.Value);
            if (string.IsNullOrEmpty(tenantId))
            {
                await this.ReportAndContinue(context, Resources.msg_InvalidTenantId);
                return;
            }

            // No additional settings are passed, so the principal carries only the tenant
            // attributes.
            CelloPrincipal principal = GetPrincipal(userId.Value, null);

            // With a null principal nothing is published, and the request continues with only the
            // claims principal.
            if (principal != null)
            {
                // Privileges go to GlobalContext as an array and into the OWIN environment under
                // the same key, so later components can read them from either place.
                GlobalContext.Add("Privileges", principal.Privileges.ToArray());
                context.Environment.Add("Privileges", principal.Privileges);
                GlobalContext.Add("WCFSharedKey", principal.ApiKey);
            }

            // Reached whether or not a principal was published.
            await this.Next.Invoke(context);
        }
    }
}

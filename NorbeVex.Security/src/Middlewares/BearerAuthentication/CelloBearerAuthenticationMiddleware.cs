/*
 * Adds tenant, role and privilege data to an already authenticated OWIN request that carries a
 * Bearer Authorization header. Invoke requires an authenticated user, the bearer header, a user id
 * claim, a company_code claim and a resolvable tenant id; if any is missing it logs and passes the
 * request on unchanged. It then calls GetUserPrivileges, which temporarily holds product-admin
 * privilege while it fetches roles, privileges and tenant settings through service proxies. The
 * results are stored in GlobalContext and the OWIN environment. When a SessionTenantId header is
 * present, the principal is replaced with one whose claims SetSessionIdentity rewrites for that
 * tenant. Invoke sets Thread.CurrentPrincipal before calling GetUserPrivileges, because that
 * method reads it.
 */
using NorbeVex.Library;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Security.Helpers;
using NorbeVex.Security.Options.BearerAuthentication;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.SettingsManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.ServiceProxies.UserManagement;
using Microsoft.Owin;
using Microsoft.Owin.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace NorbeVex.Security.Middlewares.BearerAuthentication
{
    public class CelloBearerAuthenticationMiddleware : OwinMiddleware
    {
        /// <summary>
        /// Comes from options.Logger when one is supplied; otherwise it is created from the app
        /// builder in the constructor.
        /// </summary>
        private readonly Microsoft.Owin.Logging.ILogger _logger;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void ReportAndContinue(Microsoft.Owin.IOwinContext context, string message)
        {
            // The write runs on the thread pool and is not awaited, so the request does not wait
            // for it, and a failure inside it is not seen by the caller.
            Task.Run(() => _logger.WriteCritical(message));
        }

        /// <summary>
        /// Builds a CelloPrincipal for the user's own tenant code, using the same lookup order as
        /// GetUserPrivileges. Returns null if user details, the tenant code, roles or privileges
        /// are missing, or if any exception occurs. The identity's authentication type is "Basic".
        /// </summary>
        internal static Library.CelloPrincipal GetPrincipal(string userId, Dictionary<string, string> additionalSettings, string sessionTenantId)
        {
            try
            {
                // The privilege is raised before any proxy call; the finally block clears it on
                // every exit, including the early null returns and exceptions.
                Context.SetProductAdminPrivilege();

                var userDetails = UserDetailsProxy.GetUserDetailsByUserId(userId);

                if (userDetails == null || userDetails.MembershipDetails == null || string.IsNullOrEmpty(userDetails.MembershipDetails.TenantCode))
                {
                    return null;
                }
                string loggedInUserTenantCode = userDetails.MembershipDetails.TenantCode;

                TenantSetting tenantSetting = TenantSettingsProxy.GetTenantSettings(loggedInUserTenantCode);

                var roles = RoleProxy.GetUserRolesForTenant(userId, loggedInUserTenantCode);

                if (roles == null || roles.Length < 1)
                {
                    return null;
                }

                var privileges = PrivilegeProxy.GetPrivilegeNames(loggedInUserTenantCode, roles);

                if (privileges == null || privileges.Count < 1)
                {
                    return null;
                }

                string api_key = null;
                // The API key is set only when the tenant settings contain a non-empty
                // WCFSharedKey attribute; otherwise it stays null.
                if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null && tenantSetting.Setting.Attributes.ContainsKey("WCFSharedKey") && !string.IsNullOrEmpty(tenantSetting.Setting.Attributes["WCFSharedKey"]))
                {
                    api_key = tenantSetting.Setting.Attributes["WCFSharedKey"];
                }

                return new CelloPrincipal(new CelloIdentity(loggedInUserTenantCode, userId, userDetails.MembershipDetails.UserName, "Basic"), roles, privileges?.ToArray(), api_key, tenantSetting?.Setting?.Attributes, additionalSettings);
            }
            catch (Exception e)
            {
                // The exception is handed to the exception service on a background task, and null
                // is returned without waiting for it.
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionPolicy"));
                return null;
            }
            finally
            {
                Context.ClearProductAdminPrivilege();
            }
        }

        /// <summary>
        /// Returns a new identity with the same authentication type. It drops the first claim of
        /// each of five tenant and role claim types, then adds loggedintenantid (the home tenant),
        /// sessiontenantid and tenantid (both the session tenant), role (session roles joined with
        /// commas) and sessionroles (UserIdentity.Roles joined). For example, roles
        /// ["Admin","User"] become a single role claim "Admin,User". A null identity is returned as
        /// null.
        /// </summary>
        private static ClaimsIdentity SetSessionIdentity(ClaimsIdentity identity, string sessionTenantId, string[] sessionRoles, string loggedInUserTenantId)
        {
            if (identity == null)
            {
                return identity;
            }

            // Works on a copied list so the incoming identity's claims are left as they were.
            // Remove with a null argument (no match found) does nothing.
            List<Claim> claims = new List<Claim>(identity.Claims);
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", StringComparison.OrdinalIgnoreCase)));

            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid", StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedintenantid", StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessionroles", StringComparison.OrdinalIgnoreCase)));

            claims.AddRange(new List<Claim>
            {
               new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedintenantid",loggedInUserTenantId),
               new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid",sessionTenantId),
               new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", sessionTenantId),
               new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", string.Join(",",sessionRoles)),
               new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessionroles", string.Join(",",UserIdentity.Roles))
            });

            return new ClaimsIdentity(claims, identity.AuthenticationType);
        }

        /// <summary>
        /// Chooses the tenant for the role lookup: UserIdentity.TenantID by default, or the session
        /// tenant when CheckLinkExists returns true for the UnLinked status. Found roles are
        /// appended to the caller's list.
        /// </summary>
        private static void FillUserRoles(string sessionTenantId, List<string> linkedUserRoles)
        {
            string roleTenantId = UserIdentity.TenantID;
            if (TenantUserAssociationProxy.CheckLinkExists(UserIdentity.UserId, sessionTenantId, RequestStatus.UnLinked))
            {
                roleTenantId = sessionTenantId;
            }
            string[] linkedUserRolesArr = RoleProxy.GetUserRolesForTenant(UserIdentity.UserId, sessionTenantId, roleTenantId);

            //non applied or rejected users will not be assigned with any roles
            if (linkedUserRolesArr != null && linkedUserRolesArr.Count() > 0)
                linkedUserRoles.AddRange(linkedUserRolesArr);
        }

        public CelloBearerAuthenticationMiddleware(OwinMiddleware next, Owin.IAppBuilder app, CelloBearerAuthenticationOptions options)
            : base(next)
        {
            // Options are not null-checked here; UseCelloBearerAuthentication rejects null options
            // before registration.
            if (options.Logger == null)
            {
                _logger = app.CreateLogger<CelloBearerAuthenticationMiddleware>();
            }
            else
            {
                _logger = options.Logger;
            }
        }

        /// <summary>
        /// Every path ends in Next.Invoke: this middleware never rejects a request, it only adds
        /// data when every lookup succeeds.
        /// </summary>
        public override Task Invoke(IOwinContext context)
        {
            // Unauthenticated requests are passed on untouched; this middleware relies on an
            // earlier one to authenticate.
            if (context.Authentication.User == null || !context.Authentication.User.Identity.IsAuthenticated)
            {
                return this.Next.Invoke(context);
            }

            if (!context.Request.Headers.HasBearerAuthorizationHeader())
            {
                Task.Run(() => LogService.Write("The bearer token is not found in the header for this request")).ConfigureAwait(continueOnCapturedContext: false);
                _logger.WriteInformation("The bearer token is not found in the header for this request");

                return this.Next.Invoke(context);
            }

            var principal = context.Authentication.User;

            string userId = null;

            // After this check succeeds, the authenticated principal is assigned to
            // Thread.CurrentPrincipal, which GetUserPrivileges reads later.
            if (!TryGetUserId(principal, out userId) || string.IsNullOrEmpty(userId))
            {
                ReportAndContinue(context, Resources.msg_UserInfoNotFound);
                _logger.WriteInformation(Resources.msg_UserInfoNotFound);

                return this.Next.Invoke(context);
            }

            //update thread principal
            Thread.CurrentPrincipal = principal;

            // The company_code claim is required; without a non-empty value, no tenant data is
            // attached.
            var companyCode = principal.FindFirst("company_code");
            if (companyCode == null || string.IsNullOrEmpty(companyCode.Value))
            {
                ReportAndContinue(context, Resources.msg_CompanyInfoNotFound);
                this._logger.WriteInformation(Resources.msg_CompanyInfoNotFound);

                return this.Next.Invoke(context);
            }

            // The resolved tenant id acts only as a check here; a null or empty result stops
            // enrichment.
            var tenantId = TenantProxy.GetTenantIdFromTenantCode(companyCode.Value);

            if (string.IsNullOrEmpty(tenantId))
            {
                ReportAndContinue(context, Resources.msg_InvalidTenantId);
                this._logger.WriteInformation(Resources.msg_InvalidTenantId);

                return this.Next.Invoke(context);
            }

            string sessionTenantId = null;

            if (context.Request.Headers != null && context.Request.Headers.Count > 0 && context.Request.Headers.ContainsKey("SessionTenantId"))
            {
                // The header value is used as a tenant code in the role, privilege and settings
                // lookups, replacing the user's home tenant.
                sessionTenantId = context.Request.Headers["SessionTenantId"];
            }

            string[] privileges = null;
            string api_key = null;
            Dictionary<string, string> tenantSettingAttributes = null;
            Dictionary<string, string> additionalSettings = null;

            //Note: If this call fails then the HttpContext user is not replaced.
            ClaimsPrincipal cp = GetUserPrivileges(userId, additionalSettings, sessionTenantId, out privileges, out api_key, out tenantSettingAttributes);

            if (cp != null)
            {
                //Change Identity
                if (!string.IsNullOrWhiteSpace(sessionTenantId))
                {
                    Thread.CurrentPrincipal = context.Authentication.User = cp;
                }

                if (privileges != null && privileges.Count() > 0)
                {
                    // An existing entry is removed first so only one Privileges value remains; Add
                    // on the OWIN environment dictionary throws if the key already exists.
                    if (GlobalContext.Contains("Privileges"))
                    {
                        GlobalContext.Remove("Privileges");
                        context.Environment.Remove("Privileges");
                    }

                    GlobalContext.Add("Privileges", privileges);
                    context.Environment.Add("Privileges", privileges);
                }

                // Tenant settings are published only when at least one attribute exists.
                if (tenantSettingAttributes != null && tenantSettingAttributes.Count > 0)
                {
                    if (GlobalContext.Contains("TenantSettings"))
                    {
                        GlobalContext.Remove("TenantSettings");
                        context.Environment.Remove("TenantSettings");
                    }

                    GlobalContext.Add("TenantSettings", tenantSettingAttributes);
                    context.Environment.Add("TenantSettings", tenantSettingAttributes);
                }

                // api_key is null here when the tenant settings have no non-empty WCFSharedKey.
                GlobalContext.Add("WCFSharedKey", api_key);
            }

            return this.Next.Invoke(context);
        }

        /// <summary>
        /// Prefers the "sub" claim and falls back to the nameidentifier claim. For example, with no
        /// sub and a nameidentifier of "42", userId becomes "42". If neither claim has a value, it
        /// returns false with an empty userId.
        /// </summary>
        private bool TryGetUserId(ClaimsPrincipal principal, out string userId)
        {
            userId = string.Empty;

            if (principal == null)
            {
                return false;
            }

            var userIdClaim = principal.FindFirst("sub");

            if (userIdClaim != null && !string.IsNullOrEmpty(userIdClaim.Value))
            {
                userId = userIdClaim.Value;
                return true;
            }

            var defaultUserIdClaim = principal.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");

            if (defaultUserIdClaim != null && !string.IsNullOrEmpty(defaultUserIdClaim.Value))
            {
                userId = defaultUserIdClaim.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves the effective tenant code (the session tenant if one is given, otherwise the
        /// user's home tenant), then loads settings, roles and privileges for it. For example, with
        /// home tenant "T1" and header "T2", roles come from "T2" while the loggedintenantid claim
        /// keeps "T1". The out values start as null and are filled only after roles and privileges
        /// are confirmed.
        /// </summary>
        private static ClaimsPrincipal GetUserPrivileges(string userId, Dictionary<string, string> additionalSettings, string sessionTenantId, out string[] privileges, out string api_key, out Dictionary<string, string> tenantSettingAttributes)
        {
            privileges = null;
            api_key = null;
            tenantSettingAttributes = null;

            try
            {
                Context.SetProductAdminPrivilege();

                var userDetails = UserDetailsProxy.GetUserDetailsByUserId(userId);
                
                string loggedInUserTenantCode;
                string loggedInUserTenantCodeRequest = null;
                if (userDetails == null || userDetails.MembershipDetails == null || string.IsNullOrEmpty(userDetails.MembershipDetails.TenantCode))
                {
                    return null;
                }
                // loggedInUserTenantCodeRequest keeps the home tenant code for the
                // loggedintenantid claim, even when a session tenant replaces
                // loggedInUserTenantCode below.
                loggedInUserTenantCode = loggedInUserTenantCodeRequest = userDetails.MembershipDetails.TenantCode;
                if (!string.IsNullOrWhiteSpace(sessionTenantId))
                {
                    loggedInUserTenantCode = sessionTenantId;
                }

                TenantSetting tenantSetting = TenantSettingsProxy.GetTenantSettings(loggedInUserTenantCode);

                var roles = RoleProxy.GetUserRolesForTenant(userId, loggedInUserTenantCode);

                if (roles == null || roles.Length < 1)
                {
                    return null;
                }

                var privilegeList = PrivilegeProxy.GetPrivilegeNames(loggedInUserTenantCode, roles);

                if (privilegeList == null || privilegeList.Count < 1)
                {
                    return null;
                }

                if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null)
                {
                    tenantSettingAttributes = tenantSetting.Setting.Attributes;
                    api_key = tenantSetting.Setting.Attributes.ContainsKey("WCFSharedKey") && !string.IsNullOrEmpty(tenantSetting.Setting.Attributes["WCFSharedKey"]) ? tenantSetting.Setting.Attributes["WCFSharedKey"] : null;
                }

                privileges = privilegeList.ToArray();

                if (!string.IsNullOrWhiteSpace(sessionTenantId))
                {
                    // SingleOrDefault throws if the thread principal has more than one identity;
                    // the catch then turns that into a null result.
                    return new ClaimsPrincipal(SetSessionIdentity(((ClaimsPrincipal)Thread.CurrentPrincipal).Identities.SingleOrDefault(), sessionTenantId, roles, loggedInUserTenantCodeRequest));
                }

                // Without a session tenant, the thread principal set in Invoke is returned as it
                // is.
                return Thread.CurrentPrincipal as ClaimsPrincipal;
            }
            catch (Exception e)
            {
                // Any failure in the lookups yields null, so Invoke leaves the principal and
                // context unchanged.
                Task.Run(() => ExceptionService.HandleException(e, "GlobalExceptionPolicy"));
                return null;
            }
            finally
            {
                // Clearing the privilege in finally keeps it from remaining set after this method
                // returns, whichever path is taken.
                Context.ClearProductAdminPrivilege();
            }
        }
    }
}

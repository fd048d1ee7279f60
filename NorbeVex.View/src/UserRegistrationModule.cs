/*
 * Signs anonymous visitors of the configured registration controller in as a fixed account taken
 * from ConfigHelper. The account's tenant must be active, with a license whose package is active,
 * and the account must hold at least one role defined in that tenant. When these hold, a forms or
 * claims principal is built, depending on ConfigHelper.UseClaimsIdentity, and placed on both the
 * thread and HttpContext. Any failed lookup returns early.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Security;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.ServiceProxies.UserManagement;

namespace NorbeVex.View
{
    public class UserRegistrationModule : IHttpModule
    {
        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.PostAuthenticateRequest += context_PostAuthenticateRequest;
        }

        private void context_PostAuthenticateRequest(object sender, EventArgs e)
        {
            if (!HttpModuleHelper.ValidateUrl())
                return;

            var httpContext = HttpContext.Current;
            var baseUrl = httpContext.Request.RawUrl;
            var userRegistrationController = ConfigurationManager.AppSettings["UserRegistrationController"];
            // The UserRegistrationController setting must exist, because ToLowerInvariant is
            // called on it without a null check.
            userRegistrationController = userRegistrationController.ToLowerInvariant();

            // Contains is only a coarse filter; the exact controller comparison happens below.
            if (baseUrl.ToLowerInvariant().Contains(userRegistrationController) && !httpContext.Request.IsAuthenticated)
            {
                var url = httpContext.Request.Url.Segments;

                var controllerSegments = userRegistrationController.Split('/');

                // Rebuilds the controller path from the first URL segment plus the configured
                // segments after the first. With the setting "registration/signup" and the URL
                // "/Registration/Index", this gives "Registration/signup", which matches ignoring
                // case.
                var controller = url.Length > 1 ? url[1].Replace("/", string.Empty) : string.Empty;

                if (controllerSegments.Count() > 1)
                {
                    for (int i = 1; i < controllerSegments.Count(); i++)
                    {
                        controller = controller + "/" + controllerSegments[i];
                    }
                }

                if (controller.Equals(userRegistrationController, StringComparison.OrdinalIgnoreCase))
                {
                    RoboUserLogin();
                }
            }
        }

        private static void RoboUserLogin()
        {
            var robo = UserDetailsProxy.GetUserDetails(ConfigHelper.RoboUserTenantCodeString, ConfigHelper.RoboUserUserName);
            if (robo == null || robo.MembershipDetails == null)
                return;

            var tenantDetails = TenantProxy.GetTenantInfo(robo.MembershipDetails.TenantCode);
            // The tenant must exist and its Status must be true.
            if (tenantDetails == null || !tenantDetails.TenantDetails.Status.Equals(true))
                return;

            var licObj = LicenseProxy.GetTenantLicense(robo.MembershipDetails.TenantCode);
            if (licObj == null)
                return;

            var packageObj = LicenseProxy.GetPackageDetailsByPackageId(licObj.PackageId);
            if (packageObj == null || !packageObj.Status.Equals(true))
                return;

            var roleList = RoleProxy.GetUserRolesForTenant(robo.User.UserId, tenantDetails.TenantDetails.TenantCode,
                                                        tenantDetails.TenantDetails.TenantCode);
            // If the user has no roles for this tenant, roles from GetUserRoles for the user ID
            // are used instead.
            roleList = roleList == null || roleList.Count() < 1 ? RoleProxy.GetUserRoles(robo.User.UserId) : roleList;

            bool hasValidRole = false;

            var tenantRoles = RoleProxy.SearchRolesInCurrentTenant(string.Empty, robo.MembershipDetails.TenantCode);
            // At least one of the user's role IDs must match a role that exists in the tenant,
            // otherwise no principal is built.
            if (tenantRoles != null && tenantRoles.Count > 0 && roleList != null && roleList.Count() > 0)
            {
                var roles = roleList.ToList();

                foreach (var role in tenantRoles)
                {
                    if (roles.Contains(role.RoleId))
                    {
                        hasValidRole = true;
                        break;
                    }
                }
            }

            if (hasValidRole &&!ConfigHelper.UseClaimsIdentity)
            {
                // The user data takes the form "userId|role1~role2|tenantCode|" and is carried in
                // a persistent version-1 ticket that expires ten minutes after creation.
                var userData = robo.User.UserId + "|" + String.Join("~", roleList) + "|" + robo.MembershipDetails.TenantCode + "|";

                Thread.CurrentPrincipal = new GenericPrincipal(new FormsIdentity(new FormsAuthenticationTicket(1,
                                                    robo.MembershipDetails.UserName, DateTime.Now,
                                                    DateTime.Now.AddMinutes(10), true, userData,
                                                    FormsAuthentication.FormsCookiePath)), roleList);
            }

            if (hasValidRole && ConfigHelper.UseClaimsIdentity)
            {
                // All roles go into a single comma-joined role claim, and the identity uses the
                // authentication type "ApplicationCookie".
                Thread.CurrentPrincipal = new ClaimsPrincipal(
                    new ClaimsIdentity(new List<Claim>
                    {
                        new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/userid", robo.User.UserId),
                        new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", robo.MembershipDetails.TenantCode),
                        new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", robo.MembershipDetails.UserName),
                        new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", string.Join(",", (IEnumerable<string>)roleList)),
                        new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedintenantid", robo.MembershipDetails.TenantCode)
                    }, "ApplicationCookie")
                );
            }

            // This runs even when no role matched, in which case HttpContext.User receives
            // whatever principal the thread already held.
            HttpContext.Current.User = Thread.CurrentPrincipal;
        }
    }
}

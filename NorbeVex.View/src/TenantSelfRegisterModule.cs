/*
 * Signs in a fixed service user, named in configuration, for anonymous requests to the tenant
 * self-registration controller. The PostAuthenticateRequest handler first filters by URL;
 * RoboUserLogin then loads that user, checks that its tenant and license package are active and
 * that it holds at least one of the tenant's roles, and only then installs a forms-based or
 * claims-based principal, chosen by UseClaimsIdentity, on the thread and on HttpContext for the
 * current request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Security;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.ServiceProxies.UserManagement;
using System.Security.Principal;
using System.Security.Claims;

namespace NorbeVex.View
{
    public class TenantSelfRegisterModule : IHttpModule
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
            {
                return;
            }

            // A case-insensitive substring test on the raw URL, query string included; the segment
            // comparison below then rules out matches found elsewhere in the URL.
            if (HttpContext.Current.Request.RawUrl.ToLowerInvariant().Contains(ConfigHelper.TenantSelfRegistartionController.ToLowerInvariant()))
            {
                // If the user is not already logged in
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    string[] UrlSegemnts = HttpContext.Current.Request.Url.Segments;
                    string TenantSelfRegController = ConfigHelper.TenantSelfRegistartionController;
                    string[] TenantSplitted = TenantSelfRegController.Split('/');
                    // Builds a candidate from the URL's first segment plus the configured path
                    // after its first '/'. With setting "Register/Tenant" and URL
                    // "/Register/Index", Segments are "/", "Register/" and "Index", so self
                    // becomes "Register/Tenant" and matches; only the first URL segment is really
                    // compared.
                    string self = UrlSegemnts.Length > 1 ? UrlSegemnts[1].Replace("/", String.Empty) : String.Empty;
                    if (TenantSplitted.Count() > 1)
                    {
                        for (int i = 1; i < TenantSplitted.Count(); i++)
                        {
                            self += "/" + TenantSplitted[i];
                        }
                    }
                    if (self.Equals(ConfigHelper.TenantSelfRegistartionController, StringComparison.OrdinalIgnoreCase))
                    {
                        RoboUserLogin();
                    }
                }
            }
        }

        private static void RoboUserLogin()
        {
            // Tenant code and user name come from configuration; any failed lookup below returns
            // without changing the principal.
            UserDetails user = UserDetailsProxy.GetUserDetails(ConfigHelper.RoboUserTenantCodeString , ConfigHelper.RoboUserUserName);
            if (user == null || user.MembershipDetails == null)
            {
                return;
            }
            NorbeVex.Model.TenantManagement.Tenant tenant = TenantProxy.GetTenantInfo(user.MembershipDetails.TenantCode);
            // Both the tenant and the package of its license must have Status true before any
            // sign-in happens.
            if (tenant == null || !tenant.TenantDetails.Status.Equals(true))
            {
                return;
            }
            NorbeVex.Model.LicenseManagement.TenantLicense tenantLicense = LicenseProxy.GetTenantLicense(user.MembershipDetails.TenantCode);
            if (tenantLicense == null)
            {
                return;
            }
            PackageDetails package = LicenseProxy.GetPackageDetailsByPackageId(tenantLicense.PackageId);
            if (package == null || !package.Status.Equals(true))
            {
                return;
            }

            string[] CurrentRoleInUser = RoleProxy.GetUserRolesForTenant(user.User.UserId, tenant.TenantDetails.TenantCode, tenant.TenantDetails.TenantCode);
            // Falls back to GetUserRoles by user id alone when the tenant-scoped lookup gives null
            // or nothing.
            if (CurrentRoleInUser == null || CurrentRoleInUser.Count() < 1)
                CurrentRoleInUser = RoleProxy.GetUserRoles(user.User.UserId);
            bool hasRole = false;
            var roles = RoleProxy.SearchRolesInCurrentTenant(String.Empty, user.MembershipDetails.TenantCode);
            
            //Check if the user has role
            if (roles != null && roles.Count > 0 && CurrentRoleInUser != null && CurrentRoleInUser.Count() > 0)
            {
                List<string> currentUserRoles = CurrentRoleInUser.ToList<string>();
                foreach (var rl in roles)
                {
                    if (currentUserRoles.Contains(rl.RoleId))
                    {
                        hasRole = true;
                        break;
                    }
                }
            }

            if (hasRole && !ConfigHelper.UseClaimsIdentity)
            {
                // User data joins id, roles separated by '~' and tenant code with '|'; user u1
                // with roles r1 and r2 in tenant t1 gives "u1|r1~r2|t1|". The ticket is persistent
                // and expires ten minutes after creation.
                var userData = user.User.UserId + "|" + string.Join("~", CurrentRoleInUser) + "|" + user.MembershipDetails.TenantCode + "|";
                Thread.CurrentPrincipal =
                    new GenericPrincipal(new FormsIdentity(new FormsAuthenticationTicket(1,
                                                                                         user.MembershipDetails.UserName,
                                                                                         DateTime.Now,
                                                                                         DateTime.Now.AddMinutes(10),
                                                                                         true, userData,
                                                                                         FormsAuthentication.
                                                                                             FormsCookiePath)),
                                         CurrentRoleInUser);
            }
            
            if (hasRole && ConfigHelper.UseClaimsIdentity)
            {
                // All roles go into one Role claim joined by commas, for example "r1,r2", rather
                // than one claim per role.
                var claims = new List<Claim>
                                 {
                                     new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/userid", user.User.UserId),
                                     new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", user.MembershipDetails.TenantCode),
                                     new Claim(ClaimTypes.Name,user.MembershipDetails.UserName),
                                     new Claim(ClaimTypes.Role, string.Join(",",CurrentRoleInUser)),
                                     new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedintenantid", user.MembershipDetails.TenantCode)
                                 };

                // A non-empty authentication type is what makes this identity report
                // IsAuthenticated as true.
                Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity(claims, "ApplicationCookie"));
            }

            // Runs even when no role matched, in which case HttpContext.User receives the thread
            // principal already in place.
            HttpContext.Current.User = Thread.CurrentPrincipal;
        }
    }
}

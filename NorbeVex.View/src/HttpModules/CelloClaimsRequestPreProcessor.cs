/*
 * Keeps requests licensed and keeps the claims on the current principal in step with the user's
 * tenant. On BeginRequest it checks the URL and the license, and sends unlicensed requests to the
 * license page. On PostAuthenticateRequest it reads tenant ids for authenticated claims identities
 * outside /api, taking them from the forms authentication ticket or else from the tenantid claim.
 * It then loads the user and roles through the service proxies and rewrites claims on the first
 * identity. The forms cookie and the sessiontenantid claim together decide whether the claims are
 * already current and the lookup can be skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading;
using System.Web;
using System.Web.Security;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Web;
using Microsoft.IdentityModel.Web.Configuration;

namespace NorbeVex.View.HttpModules
{
    /// <summary>
    /// Global Request Pre-Processor used to re-establish the principal object.
    /// This class is registered as a http module to process web requests from ADFS.
    /// </summary>
    public class CelloClaimsRequestPreProcessor : IHttpModule
    {
        /// <summary>Disposes of the resources (other than memory) used by the module that implements <see cref="T:System.Web.IHttpModule"></see>.</summary>
        public void Dispose()
        {
        }

        /// <summary>Initializes a module and prepares it to handle requests.</summary>
        /// <param name="context">An <see cref="T:System.Web.HttpApplication"></see> that provides access to the methods, properties, and events common to all application objects within an ASP.NET application </param>
        public void Init(HttpApplication context)
        {
            // PostAuthenticateRequest is used because by then authentication has set
            // Thread.CurrentPrincipal, which the claim rebuilding reads.
            context.PostAuthenticateRequest += new EventHandler(this.context_PostAuthenticateRequest);
            context.BeginRequest += new EventHandler(context_BeginRequest);
        }

        private void context_BeginRequest(object sender, EventArgs e)
        {
            if (!HttpModuleHelper.ValidateUrl())
                return;

            // The path is rewritten in place rather than redirected, so the browser URL stays the
            // same; paths already containing "License" are let through so the license page itself
            // can be served.
            if (!HttpModuleHelper.ValidateLicense() && !HttpContext.Current.Request.Path.Contains("License"))
            {
                HttpContext.Current.RewritePath("~/License/Index", true);
            }
        }

        private void context_PostAuthenticateRequest(object sender, EventArgs e)
        {
            // Only authenticated claims identities are processed.
            if (Thread.CurrentPrincipal.Identity == null ||
                !Thread.CurrentPrincipal.Identity.IsAuthenticated ||
                !(Thread.CurrentPrincipal.Identity is ClaimsIdentity))
                return;

            // API calls keep whatever claims they arrived with; this module does not rebuild them.
            if (HttpContext.Current.Request.Path.StartsWith("/api", StringComparison.OrdinalIgnoreCase))
                return;
            if (!HttpModuleHelper.ValidateUrl())
                return;


            // Get the claims identity
            IClaimsIdentity identity = ((IClaimsPrincipal)Thread.CurrentPrincipal).Identities[0];

            // Only the first identity is read and later updated, and an identity without claims is
            // left as it is.
            if (identity == null || identity.Claims == null || identity.Claims.Count() < 1)
                return;

            ClaimCollection claims = identity.Claims;

            // An identity that already carries a non-empty userid claim, as InitializeIdentity
            // writes, is taken as current when there is no forms cookie that could carry a tenant
            // switch.
            if (!String.IsNullOrEmpty(claims.Where(
                c => c.ClaimType.Equals(
                "http://schemas.microsoft.com/ws/2008/06/identity/claims/userid")).Select(c => c.Value).FirstOrDefault()) &&
                  !HttpContext.Current.Request.Cookies.AllKeys.Contains(FormsAuthentication.FormsCookieName))
            {
                return;
            }

            string tenantId = null, sessionTenantId = null, loggedInUserTenantId = null;

            // get the user name
            string userName = null; ;

            userName
                = claims.Where(
                c => c.ClaimType.Equals(
                ClaimTypes.Name)).Select(c => c.Value).FirstOrDefault();


            if (HttpContext.Current.Request.Cookies.AllKeys.Contains(FormsAuthentication.FormsCookieName))
            {
                NorbeVex.Library.FormsIdentityPrincipalHelper helper = new FormsIdentityPrincipalHelper();

                HttpCookie formsAuthenticationCookie = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
                if (formsAuthenticationCookie != null)
                {
                    // If Decrypt yields no ticket, the helper is left as constructed, and the
                    // tenant ids below come from its unset values.
                    FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(formsAuthenticationCookie.Value);
                    if (ticket != null)
                        helper.ConstructFromUserData(ticket.UserData);
                    // When the ticket's session tenant differs from the logged-in tenant, the user
                    // is working in another tenant. For example, session "B" and logged-in "A"
                    // give tenantId "B", sessionTenantId "B" and loggedInUserTenantId "A". With no
                    // session tenant, both tenantId and loggedInUserTenantId are "A" and
                    // sessionTenantId stays null.
                    if (!string.IsNullOrEmpty(helper.SessionTenantID) && !helper.SessionTenantID.Equals(helper.LoggedInUserTenantId))
                    {
                        tenantId = helper.SessionTenantID;
                        sessionTenantId = helper.SessionTenantID;
                        loggedInUserTenantId = helper.LoggedInUserTenantId ?? tenantId;
                    }
                    else
                    {
                        tenantId = loggedInUserTenantId = helper.LoggedInUserTenantId;
                    }

                }

                var claimExists = claims.Exists(c => c.ClaimType.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid"));

                Claim sessionTenantClaim = null;

                if (claimExists)
                {
                    sessionTenantClaim =
                        claims.FirstOrDefault(
                            c => c.ClaimType.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid"));
                }
                // The claims count as current only when a sessiontenantid claim exists and equals
                // the ticket's session tenant, with a null ticket value compared as an empty
                // string. An empty claim and no session tenant therefore match and end processing,
                // while a tenant switch causes a mismatch and forces a rebuild.
                claimExists &= (sessionTenantClaim != null ? sessionTenantClaim.Value.Equals(helper.SessionTenantID ?? String.Empty) : false);

                if (claimExists)
                {
                    return;
                }
            }

            // Get the tenantId
            if (string.IsNullOrEmpty(tenantId))
            {
                tenantId
                = claims.Where(
                c => c.ClaimType.Equals(
                "http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid")).Select(c => c.Value).FirstOrDefault();

                if (string.IsNullOrEmpty(loggedInUserTenantId))
                {
                    loggedInUserTenantId = tenantId;
                }

                if (string.IsNullOrWhiteSpace(userName) ||
                    string.IsNullOrWhiteSpace(tenantId))
                {
                    return;
                }
            }


            // sessionTenantId is non-null only when the ticket named a session tenant different
            // from the logged-in one.
            InitializeIdentity(userName, sessionTenantId, loggedInUserTenantId);

        }

        /// <summary>
        /// Looks the user up by name within the logged-in tenant; an unknown user leaves the claims
        /// untouched. The tenantid claim gets the session tenant when set, else the logged-in
        /// tenant. sessiontenantid is written as an empty string rather than null, so the check in
        /// the post-authenticate handler can match it on a later request.
        /// </summary>
        private void InitializeIdentity(string userName, string sessionTenantId, string loggedInUserTenantId)
        {
            NorbeVex.Model.UserManagement.UserDetails user = NorbeVex.ServiceProxies.UserManagement.UserDetailsProxy.GetUserDetailsByName(userName, loggedInUserTenantId);

            if (user == null)
                return;

            string[] userRoles = GetUserRoles(user.User.UserId, loggedInUserTenantId, sessionTenantId);

            // Attach additional claims if any
            IClaimsIdentity claimsIdentity = ((IClaimsPrincipal)Thread.CurrentPrincipal).Identities[0];
            SetClaim(ClaimTypes.Name, user.MembershipDetails.UserName,
                claimsIdentity);
            SetClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/userid", user.User.UserId,
                claimsIdentity);
            SetClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", !string.IsNullOrEmpty(sessionTenantId) ? sessionTenantId : loggedInUserTenantId,
                claimsIdentity);
            SetClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid", sessionTenantId ?? string.Empty,
                claimsIdentity);

            SetClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedintenantid", loggedInUserTenantId,
                claimsIdentity);

            // Roles are kept in a single comma-joined claim, and a null role list becomes an empty
            // string.
            SetClaim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", String.Join(",", userRoles ?? new string[0]),
                claimsIdentity);



        }

        /// <summary>
        /// Removes the first claim of that type, ignoring case, before adding the new one, so
        /// calling this on every rebuild does not add a further claim of the same type.
        /// </summary>
        private static void SetClaim(string claimType, string value, IClaimsIdentity claimsIdentity)
        {
            var claim = claimsIdentity.Claims.FirstOrDefault(c => c.ClaimType.Equals(claimType, StringComparison.OrdinalIgnoreCase));
            if (claim != null)
                claimsIdentity.Claims.Remove(claim);
            claimsIdentity.Claims.Add(new Claim(claimType, value));
        }

        private static string[] GetUserRoles(string userId, string primaryTenantId, string sessionTenantId)
        {
            // With a session tenant, roles are asked for in that tenant together with the primary
            // one; otherwise only the primary tenant is used. An empty result falls back to every
            // role of the user.
            string[] roles = string.IsNullOrEmpty(sessionTenantId) ? RoleProxy.GetUserRolesForTenant(userId, primaryTenantId) : RoleProxy.GetUserRolesForTenant(userId, sessionTenantId, primaryTenantId);

            if (roles == null || roles.Length == 0)
            {
                roles = RoleProxy.GetUserRoles(userId);
            }

            if (roles != null && roles.Length != 0)
            {
                // The roles are returned only if at least one of their ids appears among the roles
                // searched in the primary tenant; otherwise the caller gets null.
                List<Role> allRoles = RoleProxy.SearchRolesInCurrentTenant(string.Empty, primaryTenantId);

                if (allRoles != null && allRoles.Any(x => roles.Contains(x.RoleId)))
                {
                    return roles;
                }
            }

            return null;
        }


    }
}

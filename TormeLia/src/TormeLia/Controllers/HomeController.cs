/*
 * Serves the home workspace and lets a signed-in user switch the tenant their session acts for,
 * then switch back. Index clears the tenant context and sends the user to the tenant picker when
 * asked to or when no privileges are loaded. SessionTenant builds the list of approved linked
 * tenants. SetSessionTenant checks the chosen tenant's license and the user's roles there,
 * rebuilds the claims identity with that tenant and those roles, and reissues the application
 * cookie through OWIN. ResetSessionTenant rebuilds the identity for the logged-in tenant the same
 * way. TempData carries error messages and the chosen tenant id across each redirect to the
 * picker.
 */
#region Namespace References

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using System.Security.Claims;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.ViewManagement;
using NorbeVex.Library;
using NorbeVex.View;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.ServiceProxies.Configuration;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceProxies.LicenseManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using TormeLia.Models;
using NorbeVex.EventScheduler.ServiceProxies;
using NorbeVex.EventScheduler.EventPublishingEngine;
using Microsoft.AspNet.Identity;
using Microsoft.Owin.Security;

#endregion

namespace TormeLia.Controllers
{
    /// <summary>
    /// The Root Controller
    /// </summary>
    [HandleError()]
    public class HomeController : CelloController
    {
        /// <summary>
        /// The name of the policy for exception handling.
        /// </summary>
        const string policyName = "GlobalExceptionLogger";

        /// <summary>
        /// The landing page
        /// </summary>
        /// <returns>The action result of Home/Index</returns>
        public ActionResult Index()
        {
            // Reset the Tenant context
            TenantContext.Clear();
            
            // Because && binds tighter than ||, this reads as (the flag is present and true) or
            // (no privileges are loaded); the null test comes first so the bool cast never unboxes
            // a missing entry.
            if (TempData["RedirectToSessionTenant"] != null && (bool)TempData["RedirectToSessionTenant"]
                || UserIdentity.Privileges == null
            )
                return RedirectToAction("SessionTenant", "Home");

            // Otherwise the default Index view is rendered with the tenant context already
            // cleared.
            return View();
        }

        /// <summary>
        /// Displays the work space for a tenant.
        /// </summary>
        /// <returns>The action result of work space</returns>
        public ActionResult SessionTenant()
        {
            // When the identity already carries a session tenant, the view is rendered at once,
            // with no tenant list in ViewData.
            if (!string.IsNullOrEmpty(UserIdentity.SessionTenantID))
            {
                return View();
            }

            // The logged-in user's own tenant goes to the view through ViewBag.
            var currentTenant = TenantProxy.GetTenantInfo(UserIdentity.LoggedInUserTenantId);

            ViewBag.currentTenant = currentTenant;

            // Linked tenants come back keyed by tenant code; a null or empty result renders the
            // view without a list.
            Dictionary<string, TenantDetails> tenants = TenantProxy.GetStratifiedTenantsByUser(UserIdentity.UserId, UserIdentity.LoggedInUserTenantId);

            if (tenants == null || tenants.Count < 1)
                return View();

            var tenantsToDisplay = new List<TenantDetails>();
            
            // The user's own TenantID is dropped from the candidates; the null and count test here
            // repeats the one above and always passes at this point.
            if (tenants != null && tenants.Count > 0)
            {
                if (tenants.ContainsKey(UserIdentity.TenantID))
                {
                    tenants.Remove(UserIdentity.TenantID);
                }
            }
            
            // Only entries whose ApprovalStatus is "Approved", compared without case, are kept,
            // and an entry is skipped when a tenant with the same code, again ignoring case, was
            // already added, so each code appears at most once.
            foreach (var tenantDetails in tenants.Where(td => td.Value.ApprovalStatus.Equals("Approved", StringComparison.OrdinalIgnoreCase)))
            {
                // Where never returns null, so the test below depends only on Count.
                var tenant = tenantsToDisplay.Where(t => t.TenantCode.Equals(tenantDetails.Key, StringComparison.OrdinalIgnoreCase));
                if (tenant != null && tenant.Count() > 0)
                    continue;
                else
                    tenantsToDisplay.Add(tenantDetails.Value);
            }

            // When no approved tenant other than the user's own remains, a model error is added
            // and the view is rendered without a list.
            if (tenantsToDisplay == null || tenantsToDisplay.Count < 1)
            {
                ModelState.AddModelError("Error", Resources.HomeResource.e_PrimaryTenantAllowed);
                return View();
            }

            List<TenantViewModel> tenantList = new List<TenantViewModel>();

            // Tenant codes are expected to be GUID strings; Guid.Parse throws FormatException for
            // any code that is not one.
            var TenantCodes = tenantsToDisplay.Select(x => x.TenantCode).ToArray();
            var TenantIds = TenantCodes.Select(x => Guid.Parse(x)).ToArray();

            // Details for all candidate codes are fetched in one call. A tenant missing from that
            // result, or every tenant when the result is null, is left out of the list.
            Dictionary<string, TenantDetails> tenantsForShareUsers = TenantProxy.GetTenantDetailsForShareUsers(TenantCodes);

            foreach (var tenant in tenantsToDisplay)
            {
                string tcode = tenant.TenantCode;

                Guid tenantId = Guid.Parse(tcode);

                if (tenantsForShareUsers == null || !tenantsForShareUsers.ContainsKey(tcode))
                    continue;

                var cred = tenantsForShareUsers[tcode];
                // Only TenantDetails is filled on each view model.
                tenantList.Add(new TenantViewModel()
                {
                    TenantDetails = tenant
                });
            }

            ViewData["TenantList"] = tenantList;

            // When SetSessionTenant redirects back after a failure, it leaves the rejected tenant
            // id in TempData, and it reaches the view here.
            ViewData["sessionTenantId"] = TempData["SessionTenant"];

            return View();
        }

        /// <summary>
        /// Sets the session tenant.
        /// </summary>
        /// <param name="sessionTenantId">The session tenant id.</param>
        /// <returns></returns>
        public ActionResult SetSessionTenant(string sessionTenantId)
        {
            // An empty id redirects straight back to the picker. The message is kept in TempData
            // so it survives the redirect.
            if (string.IsNullOrEmpty(sessionTenantId))
            {
                TempData["Error"] = Resources.HomeResource.e_chooseAValidTenant;
                return RedirectToAction("SessionTenant");
            }

            // Each catch below logs through the exception policy and redirects back with its own
            // message. Exception types not listed propagate out of the action.
            try
            {
                // check license for primary tenant
                TenantLicense primaryTenantLicense = LicenseProxy.GetTenantLicense(sessionTenantId);
                // When no active license is found, the inactive one is used, so an expired license
                // is still checked.
                if (primaryTenantLicense == null)
                {
                    primaryTenantLicense = LicenseProxy.GetInActiveTenantLicense(sessionTenantId);
                }

                // Only a license whose end date is earlier than local now blocks the switch; a
                // missing license or one without an end date passes. For example, an end date of
                // yesterday produces the expired message with that date formatted for the UI.
                if (primaryTenantLicense != null && primaryTenantLicense.ValidityEnd.HasValue && primaryTenantLicense.ValidityEnd.Value < DateTime.Now)
                {
                    TempData["Error"] = string.Format(Resources.HomeResource.e_TenantLicenseExpired, NorbeVex.Library.ExtensionsHelper.ToUIDateTimeString(primaryTenantLicense.ValidityEnd.Value));
                    TempData["SessionTenant"] = sessionTenantId;
                    return RedirectToAction("SessionTenant");
                }

                var linkedUserRoles = new List<string>();
                // FillUserRoles appends into the list it is given.
                FillUserRoles(sessionTenantId, linkedUserRoles);

                var primaryLinkedUserRoles = linkedUserRoles.ToArray();
                // ToArray never returns null, so only an empty role set lands here. Without at
                // least one role in the chosen tenant, the switch is refused.
                if (primaryLinkedUserRoles == null || primaryLinkedUserRoles.Length < 1)
                {
                    TempData["Error"] = Resources.HomeResource.e_RolesNotAvailable;
                    TempData["SessionTenant"] = sessionTenantId;
                    return RedirectToAction("SessionTenant");
                }

                ClaimsIdentity sessionIdentity = null;

                // The identity is rebuilt only for a claims principal. SingleOrDefault throws
                // InvalidOperationException if the principal holds several identities. Otherwise
                // sessionIdentity stays null, the cookie is left as it was, and the action still
                // records the event and redirects to Index.
                if (Thread.CurrentPrincipal is ClaimsPrincipal)
                {
                    var identity = ((ClaimsPrincipal)Thread.CurrentPrincipal).Identities.SingleOrDefault();
                    sessionIdentity = SetSessionIdentity(identity, sessionTenantId, primaryLinkedUserRoles);
                }

                // The cookie is replaced before the user details lookup and event registration, so
                // those steps run after the identity swap.
                ResetAuthenticationInfo(sessionIdentity);

                UserDetails details = UserDetailsProxy.GetUserDetailsByUserId(UserIdentity.UserId);
                // Records an event with a fixed id against the chosen tenant; the user's details,
                // serialized to XML, form the event subject.
                EventRegisterProxy.RegisterEvent(new Event
                {
                    EventId = "12cda0b9-4d87-e011-a964-6c626d6bbc12",
                    TenantId = sessionTenantId,
                    UserId = UserIdentity.UserId,
                    SubjectId = UserIdentity.UserId,
                    SubjectType = typeof(UserDetails).Name,
                    SubjectXmlValue = details.SerializeToXml()
                });             

            }
            catch (NorbeVex.ServiceContracts.UserManagement.UserDetailException ex)
            {
                ExceptionService.HandleException(ex, policyName);
                TempData["Error"] = Resources.HomeResource.e_GetUserDetails;
                return RedirectToAction("SessionTenant");
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex, policyName);
                TempData["Error"] = Resources.HomeResource.e_AccessDenied;
                return RedirectToAction("SessionTenant");
            }
            catch (ArgumentNullException ex)
            {
                ExceptionService.HandleException(ex, policyName);
                TempData["Error"] = Resources.HomeResource.e_ParameterNullOrEmpty;
                return RedirectToAction("SessionTenant");
            }
            catch (LicenseException ex)
            {
                ExceptionService.HandleException(ex, policyName);
                TempData["Error"] = Resources.HomeResource.e_GetTenantLicence;
                return RedirectToAction("SessionTenant");
            }
            // On success the user goes to Index, which clears the tenant context again.
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Copies the current claims and removes the first claim of each listed type; removing a
        /// null just returns false when no such claim exists. It then adds the logged-in tenant id,
        /// the chosen tenant as both session tenant and tenant id, one role claim holding the
        /// session roles comma-joined (["Admin","User"] becomes "Admin,User"), and a sessionroles
        /// claim holding the user's current roles. A null identity is returned as null.
        /// </summary>
        private ClaimsIdentity SetSessionIdentity(ClaimsIdentity identity, string sessionTenantId, string[] sessionRoles)
        {
            if (identity == null) return identity;

            var claims = new List<Claim>(identity.Claims);
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals(ClaimTypes.Role, StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid", StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedinusertenantid", StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessionroles", StringComparison.OrdinalIgnoreCase)));

            claims.AddRange(new List<Claim>()
            { 
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedinusertenantid", UserIdentity.LoggedInUserTenantId),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid", sessionTenantId),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", sessionTenantId),
                new Claim(ClaimTypes.Role, string.Join(",", sessionRoles)),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessionroles", string.Join(",",UserIdentity.Roles))
            });

            // The authentication type matches the one ResetAuthenticationInfo signs out and back
            // in.
            return new ClaimsIdentity(claims, DefaultAuthenticationTypes.ApplicationCookie);
        }

        /// <summary>
        /// Does the reverse of SetSessionIdentity. The session tenant is set empty, the tenant id
        /// goes back to the logged-in tenant, and roles come from a lookup for that tenant, falling
        /// back to UserIdentity.LoggedInUserRoles when the lookup returns null. The logged-in
        /// tenant claim is kept, and the first sessionroles claim is removed without being
        /// re-added.
        /// </summary>
        private ClaimsIdentity ResetSessionIdentity(ClaimsIdentity identity)
        {
            if (identity == null) return identity;

            var claims = new List<Claim>(identity.Claims);

            // The logged-in tenant is passed as both the tenant and the roles tenant.
            var loggedinRoles = RoleProxy.GetUserRolesForTenant(UserIdentity.UserId, UserIdentity.LoggedInUserTenantId,
                                                                UserIdentity.LoggedInUserTenantId);

            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals(ClaimTypes.Role, StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid", StringComparison.OrdinalIgnoreCase)));
            claims.Remove(claims.FirstOrDefault(sc => sc.Type.Equals("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessionroles", StringComparison.OrdinalIgnoreCase)));
            claims.AddRange(new List<Claim>()
            {
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid", string.Empty),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", UserIdentity.LoggedInUserTenantId),
                new Claim(ClaimTypes.Role, string.Join(",", loggedinRoles ?? UserIdentity.LoggedInUserRoles))
            });

            return new ClaimsIdentity(claims, DefaultAuthenticationTypes.ApplicationCookie);
        }

        /// <summary>
        /// Swaps the authentication cookie for the given identity by signing out and then signing
        /// in; a null identity does nothing. The lifetime is a number of seconds from now, taken
        /// from the identity's expiration claim when present and otherwise from the app setting.
        /// For example, a claim of "1800" makes the cookie expire thirty minutes after now.
        /// </summary>
        private void ResetAuthenticationInfo(ClaimsIdentity identity)
        {
            if (identity == null) return;

            // scope.Complete runs only after sign-in, so an exception disposes the scope without
            // completing it.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted }))
            {

                var owin = HttpContext.GetOwinContext();
                owin.Authentication.SignOut(DefaultAuthenticationTypes.ApplicationCookie);

                var expirationFromIdentity = identity.FindFirstValue("http://schemas.microsoft.com/ws/2008/06/identity/claims/expiration");

                var cookieTimeoutFrmAppSettings = AppSettingHelper.GetCookieTimeout();

                if (!string.IsNullOrEmpty(expirationFromIdentity))
                {
                    // long.TryParse sets the out value to 0 when it fails, so a non-empty claim
                    // that does not parse replaces the configured timeout with 0 seconds.
                    long.TryParse(expirationFromIdentity, out cookieTimeoutFrmAppSettings);
                }

                owin.Authentication.SignIn(new AuthenticationProperties
                {
                    ExpiresUtc = new DateTimeOffset(DateTime.UtcNow.AddSeconds(cookieTimeoutFrmAppSettings))
                }, identity);

                scope.Complete();
            }
        }

        /// <summary>
        /// Roles for the target tenant are read in the context of the user's own TenantID, unless
        /// an accepted link between the user and that tenant exists, in which case the target
        /// tenant itself is used. A null or empty result adds nothing, which the caller treats as
        /// no roles.
        /// </summary>
        private static void FillUserRoles(string sessionTenantId, List<string> linkedUserRoles)
        {
            var userRolesTenant = UserIdentity.TenantID;
            if (TenantUserAssociationProxy.CheckLinkExists(UserIdentity.UserId, sessionTenantId, RequestStatus.Accepted))
            {
                userRolesTenant = sessionTenantId;
            }

            var userRoles = RoleProxy.GetUserRolesForTenant(UserIdentity.UserId, sessionTenantId, userRolesTenant);
            
            if (userRoles != null && userRoles.Count() > 0)
            {
                    linkedUserRoles.AddRange(userRoles);
            }
        }
        
         /// <summary>
        /// Resets the Tenant to operating Tenant.
        /// </summary>
        /// <returns>The action result of session tenant</returns>
        public ActionResult ResetSessionTenant()
        {
            // A failure while recording the event only leaves an error in TempData; the reset
            // still goes ahead.
            try
            {
                //register the event if the user is moving from one tenant to other tenant
                UserDetails details = UserDetailsProxy.GetUserDetailsByUserId(UserIdentity.UserId);
                // Records a fixed event id against the tenant the session is currently on, before
                // the identity is reset.
                EventRegisterProxy.RegisterEvent(new Event
                {
                    EventId = "13cda0b9-4d87-e011-a964-6c626d6bbc12",
                    TenantId = UserIdentity.TenantID,
                    UserId = UserIdentity.UserId,
                    SubjectId = UserIdentity.UserId,
                    SubjectType = typeof(UserDetails).Name,
                    SubjectXmlValue = details.SerializeToXml()
                });

            }
            catch (NorbeVex.ServiceContracts.UserManagement.UserDetailException ex)
            {
                ExceptionService.HandleException(ex, policyName);
                TempData["Error"] = Resources.HomeResource.e_GetUserDetails;
            }
            catch (UnauthorizedAccessException ex)
            {
                ExceptionService.HandleException(ex, policyName);
                TempData["Error"] = Resources.HomeResource.e_AccessDenied;
            }
            catch (ArgumentNullException ex)
            {
                ExceptionService.HandleException(ex, policyName);
                TempData["Error"] = Resources.HomeResource.e_ParameterNullOrEmpty;
            }

            ClaimsIdentity loggedInIdentity = null;

            if (Thread.CurrentPrincipal is ClaimsPrincipal)
            {
                var loggedinRoles = RoleProxy.GetUserRolesForTenant(UserIdentity.UserId, UserIdentity.LoggedInUserTenantId,
                                                                    UserIdentity.LoggedInUserTenantId);
                
                // As in SetSessionTenant, only a claims principal with at most one identity gets
                // rebuilt, here back to the logged-in tenant.
                var identity = ((ClaimsPrincipal)Thread.CurrentPrincipal).Identities.SingleOrDefault();
                loggedInIdentity = ResetSessionIdentity(identity);
            }
            // A null identity leaves the cookie unchanged; either way the user is sent back to the
            // tenant picker.
            ResetAuthenticationInfo(loggedInIdentity);
            return RedirectToAction("SessionTenant");
        }

        /// <summary>
        /// Returns the json for the tenantList of the current user based on the privilege passed.
        /// </summary>
        /// <param name="entityId">The id of the entity for which tenant should be displayed</param>        
        /// <param name="privilege">The privilege.</param>
        /// <returns></returns>
        [DisableTrackUsage]
        public JsonResult GetTenantsForCurrentUser(string entityId, string privilege)
        {
            // An entity id that is a valid identifier starting with "_" is handed to the
            // privilege-only overload. Any other entity id is not used further.
            if (!string.IsNullOrEmpty(entityId) && Util.ValidateIdentifier(entityId) && entityId.StartsWith("_", StringComparison.OrdinalIgnoreCase))
            {
                return GetTenantsForCurrentUser(privilege);
            }

            try
            {
                if (!string.IsNullOrEmpty(privilege) && Util.ValidateIdentifier(privilege))
                {
                    // The result maps each requested privilege to the tenants, keyed by code,
                    // where the user holds it. A missing key makes the indexer throw, and the bare
                    // catch turns that into the error JSON.
                    Dictionary<string, Dictionary<string, TenantDetails>> privilegeList = AccessControlProxy.GetTenantAccessPrivileges(UserIdentity.UserId, new string[] { privilege });
                    Dictionary<string, TenantDetails> tenants = privilegeList[privilege];
                    if (tenants != null && tenants.Count > 0)
                    {
                        // Tenants are sorted by name and sent as Key = tenant code, Value = tenant
                        // name. Json without an allow-get option is refused by MVC on GET
                        // requests.
                        var tenantList = tenants.OrderBy(x => x.Value.TenantName).Select(t => new { Key = t.Value.TenantCode, Value = t.Value.TenantName });
                        return Json(tenantList);
                    }
                }
            }
            catch
            {
                return Json(new { Error = Resources.ErrorMessage.e_UnableToProcess });
            }

            // An empty or invalid privilege, or no tenants, gives the same error JSON as a
            // failure.
            return Json(new { Error = Resources.ErrorMessage.e_UnableToProcess });
        }

        /// <summary>
        /// Returns the json for the tenantList of the current user based on the privilege passed
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        /// <returns></returns>
        [DisableTrackUsage]
        private JsonResult GetTenantsForCurrentUser(string privilege)
        {
            // Unlike the public overload, this one checks only that the outer map has entries. An
            // empty tenant set for the privilege therefore yields an empty JSON array instead of
            // an error, while a missing or null entry throws inside the try and becomes the error
            // JSON.
            if (!string.IsNullOrEmpty(privilege) && Util.ValidateIdentifier(privilege))
            {
                try
                {
                    Dictionary<string, Dictionary<string, TenantDetails>> privilegeList = AccessControlProxy.GetTenantAccessPrivileges(UserIdentity.UserId, new string[] { privilege });
                    if (privilegeList != null && privilegeList.Count > 0)
                    {
                        var tenantList = privilegeList[privilege].OrderBy(x => x.Value.TenantName).Select(t => new { Key = t.Value.TenantCode, Value = t.Value.TenantName });
                        return Json(tenantList);
                    }
                }
                catch
                {
                    return Json(new { Error = Resources.ErrorMessage.e_UnableToProcess });
                }
            }
            return Json(new { Error = Resources.ErrorMessage.e_UnableToProcess });
        }

        #region Administration

        /// <summary>
        /// Redirects the user to the Administration work space.
        /// </summary>
        /// <returns>The action result.</returns>
        public ActionResult Admin()
        {
            // Renders the Index view directly, without the tenant context reset or the redirect
            // that the Index action performs; the workspace actions below do the same.
            return View("Index");
        }

        #endregion

        #region Tenant

        /// <summary>
        /// Redirects the user to the Tenant work space.
        /// </summary>
        /// <returns>The action result.</returns>
        public ActionResult Tenant()
        {
            // Same Index view, with no tenant handling.
            return View("Index");
        }

        #endregion

        #region Access

        /// <summary>
        /// Redirects the user to the Access work space.
        /// </summary>
        /// <returns>The action result.</returns>
        public ActionResult DefaultAccess()
        {
            // Same Index view, with no tenant handling.
            return View("Index");
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Redirects the user to the Configuration work space.
        /// </summary>
        /// <returns>The action result.</returns>
        public ActionResult Configuration()
        {
            // Same Index view, with no tenant handling.
            return View("Index");
        }

        #endregion

        #region Reporting

        /// <summary>
        /// Redirects the user to the Reporting work space.
        /// </summary>
        /// <returns>The action result.</returns>
        public ActionResult Reporting()
        {
            // Same Index view, with no tenant handling.
            return View("Index");
        }

        #endregion

        #region Adoption

        /// <summary>
        /// Redirects the user to the Workflow work space.
        /// </summary>
        /// <returns>The action result.</returns>
        public ActionResult Workflow()
        {
            // Same Index view, with no tenant handling.
            return View("Index");
        }

        /// <summary>
        /// Redirects the user to the Business rule work space.
        /// </summary>
        /// <returns>The action result.</returns>
        public ActionResult BusinessRule()
        {
            // Same Index view, with no tenant handling.
            return View("Index");
        }
        #endregion

        #region "MyActions"

        public ActionResult MyActions()
        {
            // Same Index view, with no tenant handling.
            return View("Index");
        }

        #endregion

        #region "Template"
        public ActionResult DefaultTemplate()
        {
            // Same Index view, with no tenant handling.
            return View("Index");
        }
        #endregion
        
    }
}

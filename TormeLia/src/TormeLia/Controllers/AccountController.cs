/*
 * Runs the account flow for an MVC web client that signs users in through an external
 * authorization server. It covers invitation links, log-on, the sign-in callback, log-off and
 * password change. LogOn finds a tenant from the company code or the request's base URL, looks up
 * that tenant's single-page-application client and issues an OWIN challenge. The server then
 * returns to AuthorizationCallBack, which copies the external cookie's claims into the application
 * cookie. LogOff clears the user's activity and tenant context, signs out of every cookie scheme
 * and redirects to the server's logout endpoint. LogOn and the callback share
 * GetHomePageRedirectUrl to pick the landing page by role.
 */
namespace TormeLia.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Security;
    using NorbeVex.Library.Encryption;
    using NorbeVex.Model.AccessControlManagement;
    using NorbeVex.Model.TenantManagement;
    using NorbeVex.Model.UserManagement;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using NorbeVex.ServiceContracts.LicenseManagement;
    using NorbeVex.ServiceContracts.TenantManagement;
    using NorbeVex.ServiceContracts.UserManagement;
    using NorbeVex.ServiceProxies.TenantManagement;
    using NorbeVex.ServiceProxies.UserManagement;
    using NorbeVex.View;
    using NorbeVex.Library;
    using NorbeVex.Library.Helpers;
    using Resources;
    using System.Diagnostics;
    using NorbeVex.ServiceProxies.AccessControlManagement;
    using NorbeVex.AuthServer.Core.Models;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Owin.Security;
    using System.Security.Claims;
    using System.Globalization;
    using Microsoft.AspNet.Identity;
    using NorbeVexWebClient.Services;
    using NorbeVex.AuthServer.Extensions.Models;
    using NorbeVex.AuthServer.Core.Models.Clients;
    using ApplicationTypes = NorbeVex.AuthServer.Extensions.Models.ApplicationTypes;
    using ClientTypes = NorbeVex.AuthServer.Extensions.Models.ClientTypes;

    [HandleError]
    public class AccountController : Controller
    {
        /// <summary>
        /// Exception policy name that every HandleException call in this controller passes.
        /// </summary>
        private const string DefaultPolicy = "GlobalExceptionLogger";
        /// <summary>
        /// Checks an invitation key and, if the invited user still has to activate, sends them to
        /// LogOn for their tenant. The key is URL-decoded, then decrypted with the product admin
        /// tenant's key. Index 0 of the result is the tenant code, index 2 the user name and index
        /// 3 a stamp.
        /// </summary>
        public ActionResult InviteLogOn(string activationKey)
        {
            // An empty key returns 404 before any decryption is tried.
            if (string.IsNullOrEmpty(activationKey))
            {
                return HttpNotFound(AccountResource.e_InvalidActivationKey);
            }

            IPasswordEncrptionService encryptionService = ServiceLocator.Resolve<IPasswordEncrptionService>();
            string encryptedString = encryptionService.DecryptPassword(ProductAdminConstants.ProductAdminTenantId, HttpUtility.UrlDecode(activationKey));

            // For example, a decrypted value "T1~x~u1~s" gives four parts and goes on. Three or
            // five parts return the same 404 as an empty key.
            string[] splitedStrings = encryptedString.Split(new char[] { '~' });
            if (splitedStrings.Length != 4)
            {
                return HttpNotFound(AccountResource.e_InvalidActivationKey);
            }

            string tenantCode = splitedStrings[0];
            string userName = splitedStrings[2];
            string secureStamp = splitedStrings[3];

            // Check whether the tenant is valid
            Tenant tenant = TenantProxy.GetTenantInfo(tenantCode);
            if (tenant == null)
            {
                return HttpNotFound(AccountResource.e_InvalidActivationKey + AccountResource.e_TenantNotFound);
            }

            // A rejected tenant gets the view with a model error instead of a 404, so the message
            // can be shown.
            if (tenant.TenantDetails.ApprovalStatus == "Rejected")
            {
                ModelState.AddModelError("ErrorMessage", AccountResource.e_AccountDeactivated);
                return View();
            }

            // Check the user is valid
            UserDetails userDetails = UserDetailsProxy.GetUserDetailsByName(userName, tenantCode);

            // A user record whose membership has no tenant code is handled the same as a missing
            // user.
            if (userDetails == null || string.IsNullOrEmpty(userDetails.MembershipDetails.TenantCode))
            {
                return HttpNotFound(AccountResource.e_InvalidActivationKey + AccountResource.e_UserNotFound);
            }

            // Check user is already activated
            if (!userDetails.MembershipDetails.IsFirstTimeUser && !userDetails.MembershipDetails.IsUserPasswordChangeForced)
            {
                // Only first-time users or users forced to change their password reach the
                // redirect. Anyone else is already active and gets this error.
                ModelState.AddModelError("ErrorMessage", AccountResource.e_AlreadyActive);
                return View();
            }

            // Passes the tenant's code string as companyCode, which LogOn turns back into a tenant
            // id.
            return RedirectToAction("Logon", new { companyCode = tenant.TenantDetails.TenantCodeString });
        }

        /// <summary>
        /// This method is entry point of cello after loading http get method.
        /// </summary>
        [ValidateInput(true)]
        public async Task<ActionResult> LogOn(string companyCode = null, string appType = null)
        {
            // An authenticated caller skips the challenge and goes straight to the role-based
            // landing page. Null roles count as an empty list.
            if (Thread.CurrentPrincipal.Identity.IsAuthenticated)
            {
                return GetHomePageRedirectUrl(UserIdentity.Roles != null ? UserIdentity.Roles.ToList() : new List<string>());
            }
            string tenantId = null;
            // A missing or non-alphanumeric company code falls back to finding the tenant by the
            // request's base URL. On that path appType is forced to Tenant, whatever was passed.
            if (string.IsNullOrEmpty(companyCode) || !companyCode.ValidateAlphaNumeric())
            {
                var requestedUrl = Request.Url.GetBaseUrl();
                if (string.IsNullOrEmpty(requestedUrl))
                {
                    ModelState.AddModelError("", "Not able to infer the requested Uri");
                    return View();
                }

                // An unmatched URL, or a match with no tenant code, falls back to the product
                // admin tenant id.
                TenantDetails details = TenantProxy.GetTenantDetailsByURL(requestedUrl);

                appType = ApplicationTypes.Tenant.ToString("F");

                // If details is null then by default tenant is set to product admin.
                tenantId = (details == null || string.IsNullOrEmpty(details.TenantCode)) ? ProductAdminConstants.ProductAdminTenantId : details.TenantCode;
            }
            else
            {
                // A valid company code is mapped straight to a tenant id, and the caller's appType
                // is kept.
                tenantId = TenantProxy.GetTenantIdFromTenantCode(companyCode);
            }
            var appTypeValue = ApplicationTypes.Other;
            // Other is kept only when appType is empty. A non-empty value that fails to parse
            // leaves the enum's zero value, because TryParse always assigns its out argument.
            if (!string.IsNullOrEmpty(appType)) Enum.TryParse<ApplicationTypes>(appType, out appTypeValue);

            // Get client information for the tenant

            ClientDetail client = null;
            try
            {
                // Guid.Parse throws on a tenant id that is not a GUID. That exception is caught
                // below along with any from the client lookup.
                client = ClientService.GetTenantClient(Guid.Parse(tenantId), appTypeValue.ToString("F"), ClientTypes.SinglePageApplication.ToString("F"));
            }
            catch (Exception ex)
            {
                // Logging runs on a background task, so the error view does not wait for it.
                Task.Run(() => ExceptionService.HandleException(ex, DefaultPolicy));
                ModelState.AddModelError("", "Exception occurred while processing your request, please try back after few minutes");
                return View();
            }

            if (client == null)
            {
                ModelState.AddModelError("", "Not able to find the client matching the given Uri");
                return View();
            }

            Guid clientId = client.Id;

            // A client that comes back with an empty id is rejected the same way as a missing
            // client.
            if (clientId.Equals(Guid.Empty))
            {
                ModelState.AddModelError("", "Could not find a suitable client");
                return View();
            }

            string redirectUris = client.RedirectUris;
            if (string.IsNullOrEmpty(redirectUris))
            {
                ModelState.AddModelError("", "Could not find a suitable client");
                return View();
            }

            // RedirectUris holds a JSON array of strings. Its first entry becomes the redirect
            // target after sign-in.
            var redirectUrisObj = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(redirectUris);

            var ctx = Request.GetOwinContext();

            // client_id goes into the properties dictionary so the middleware handling the
            // challenge can read it.
            var authProps = new AuthenticationProperties { RedirectUri = redirectUrisObj[0] };
            authProps.Dictionary.Add("client_id", clientId.ToString());

            // Challenge only records the request. The 401 returned next is what the OWIN
            // middleware turns into the redirect to the authorization server.
            Request.GetOwinContext().Authentication.Challenge(authProps, "CelloAuth");

            return new HttpUnauthorizedResult();

        }

        /// <summary>
        /// Called on return from the authorization server. It reads the claims the external sign-in
        /// left under ExternalCookie and signs the user in again under ApplicationCookie.
        /// </summary>
        public async Task<ActionResult> AuthorizationCallBack()
        {
            var ctx = Request.GetOwinContext();
            var externalResult = await ctx.Authentication.AuthenticateAsync("ExternalCookie");
            ClaimsIdentity claimsIdentity = null;
            if (externalResult != null && externalResult.Identity != null && externalResult.Identity.Claims != null && externalResult.Identity.Claims.Count() > 0)
            {
                // Clears any earlier application cookie before signing in with the new identity.
                ctx.Authentication.SignOut("ApplicationCookie");
                claimsIdentity = new ClaimsIdentity(externalResult.Identity.Claims, "ApplicationCookie");
                var timeoutValue = claimsIdentity.FindFirstValue("http://schemas.microsoft.com/ws/2008/06/identity/claims/expiration");

                // Example: an expiration claim of "3600" makes the cookie expire one hour from
                // now. With no claim, the configured timeout applies. An unparseable claim sets
                // timeout to zero, because TryParse overwrites it.
                var timeout = AppSettingHelper.GetCookieTimeout();
                if (!string.IsNullOrEmpty(timeoutValue))
                {
                    long.TryParse(timeoutValue, out timeout);
                }

                ctx.Authentication.SignIn(new AuthenticationProperties { ExpiresUtc = new DateTimeOffset(DateTime.UtcNow.AddSeconds(timeout)) },
                      claimsIdentity);
            }


            if (claimsIdentity != null)
            {
                // Only the first role claim is read. A comma-separated value such as
                // "GR$Tenant_Admin,X" is split into two roles; a single name becomes a one-item
                // list.
                var roles = claimsIdentity.FindFirstValue("http://schemas.microsoft.com/ws/2008/06/identity/claims/role");

                if (!string.IsNullOrEmpty(roles))
                    return GetHomePageRedirectUrl(roles.Contains(',') ? roles.Split(new char[] { ',' }).ToList() : new List<string>() { roles });
            }

            // Reached when there is no identity or no role claim, so the user goes to the default
            // landing page.
            return GetHomePageRedirectUrl();
        }

        /// <summary>
        /// Product admin is checked first, so it wins when both admin roles are present. Users with
        /// neither role go to the configured home URL, or to Home/Index if none is set.
        /// </summary>
        private ActionResult GetHomePageRedirectUrl(List<string> userRoles =null)
        {
            if(userRoles != null)
            {
                if(userRoles.Contains("GR$Product_Admin"))
                {
                    return RedirectToAction("ProductDashboard","Dashboard");
                }
                if(userRoles.Contains("GR$Tenant_Admin"))
                {
                    return RedirectToAction("Index","Dashboard");
                }
            }

            if (string.IsNullOrEmpty(ConfigHelper.AppHomePageUrl))
            {
                return RedirectToAction("Index", "Home");
            }
            else
            {
                return Redirect(ConfigHelper.AppHomePageUrl);
            }
        }

        public async Task<ActionResult> Error()
        {
            // Moves a status message from TempData into ViewBag and clears it, so it is shown only
            // once.
            ViewBag.Message = TempData["Status"];
            TempData["Status"] = null;
            return View();
        }


        public async Task<ActionResult> LogOff()
        {
            //Remove user Activity on logoff
            if (!string.IsNullOrEmpty(UserIdentity.UserId))
            {
                // Cleanup is keyed on the user id, so anonymous callers skip removing activity,
                // raising the logout event and clearing the tenant context. The event carries the
                // user's details as XML, fetched before the tenant context is cleared.
                UserActivityProxy.DeleteUserActivity(UserIdentity.UserId);

                //Event handler for logout scenario
                NorbeVex.EventScheduler.ServiceProxies.EventRegisterProxy.RegisterEvent(
                    new NorbeVex.EventScheduler.EventPublishingEngine.Event()
                    {
                        EventId = "13cda0b9-4d87-e011-a964-6c626d6bbc12"
                        ,
                        TenantId = UserIdentity.LoggedInUserTenantId
                        ,
                        UserId = UserIdentity.UserId
                        ,
                        SubjectId = UserIdentity.UserId
                        ,
                        SubjectType = "User"
                        ,
                        SubjectXmlValue = UserDetailsProxy.GetUserDetailsByUserId(UserIdentity.UserId, UserIdentity.LoggedInUserTenantId).SerializeToXml()
                    });

                // Clear the Tenant Context
                TenantContext.Clear();
            }

            // The optional msg parameter is URL-decoded, decrypted and stored in
            // TempData["Error"]. If decryption fails, the error is logged and log-off carries on.
            if (!string.IsNullOrEmpty(Request.QueryString["msg"]))
            {
                try
                {
                    string msg = HttpUtility.UrlDecode(Request.QueryString["msg"]).Decrypt();
                    TempData["Error"] = msg;
                }
                catch (Exception ex)
                {
                    ExceptionService.HandleException(ex, AccountController.DefaultPolicy);
                }
            }

            // Signs out of all four schemes used here, so no local authentication cookie is left.
            Request.GetOwinContext().Authentication.SignOut("ExternalCookie", "ApplicationCookie", "CelloAuth", "FormAuthentication");

            // Redirect to Auth Server
            var baseUrl = Request.Url.GetBaseUrl();
            // Builds the logout address from the configured auth server URI, with the path
            // api/Authentication/LogOut.
            var authServerLogoutUrl = new UriBuilder(AppSettingHelper.GetAuthServerUri())
            {
                Path = "api/Authentication/LogOut"
            };

            string query = null;
            if (!string.IsNullOrEmpty(baseUrl))
            {
                // Example: base URL B gives "redirectUri=B&client_id=" followed by the client id
                // claim, if the identity has one. Otherwise client_id stays empty.
                query = string.Format(CultureInfo.InvariantCulture, "redirectUri={0}&client_id=", baseUrl);
                if(UserIdentity.AdditionalProperties != null && UserIdentity.AdditionalProperties.ContainsKey("http://schemas.microsoft.com/ws/2008/06/identity/claims/clientid"))
                {
                    query += UserIdentity.AdditionalProperties["http://schemas.microsoft.com/ws/2008/06/identity/claims/clientid"];
                }
            }

            // The leading '?' is trimmed because UriBuilder adds its own when the query is read
            // back.
            authServerLogoutUrl.Query = query.TrimStart(new char[]{'?'});
            

            return Redirect(authServerLogoutUrl.Uri.ToString());
        }

        /// <summary>
        /// Shows the empty change-password form.
        /// </summary>
        public ActionResult ChangePassword()
        {
            return View();
        }

        /// <summary>
        /// Checks run in order: required fields and match, then new differs from current, then the
        /// server's password policy, then the change itself for the signed-in user's name and
        /// tenant.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ChangePassword(string currentPassword, string newPassword, string confirmPassword)
        {
            try
            {
                if (this.ValidateChangePassword(currentPassword, newPassword, confirmPassword))
                {
                    // Check changed password same as current password
                    if (currentPassword.Equals(newPassword))
                    {
                        // The comparison is ordinal, so a new password that differs only in letter
                        // case counts as different.
                        ModelState.AddModelError("Error", AccountResource.e_SamePassword);
                        return View();
                    }

                    PasswordValidationStatus status = PasswordValidationProxy.IsPasswordValid(newPassword, confirmPassword);

                    if (status.IsPasswordValid)
                    {
                        // A false result means the current password was wrong, and it is reported
                        // as such.
                        if (UserDetailsProxy.ChangePassword(UserIdentity.Name, UserIdentity.TenantID, currentPassword, newPassword))
                        {
                            TempData["Success"] = AccountResource.s_CurrentPassword;
                        }
                        else
                        {
                            ModelState.AddModelError("Error", AccountResource.e_CurrentPassword);
                        }
                    }
                    else
                    {
                        ModelState.AddModelError("Error", status.Message);
                    }
                }
            }
            catch (NorbeVex.ServiceContracts.UserManagement.UserDetailException ex)
            {
                // Both user-management exceptions are logged and turned into form errors instead
                // of propagating.
                ExceptionService.HandleException(ex, AccountController.DefaultPolicy);
                ModelState.AddModelError("Error", AccountResource.e_CurrentPassword);
            }
            catch (NorbeVex.ServiceContracts.UserManagement.InvalidUserNameException ex)
            {
                ExceptionService.HandleException(ex, AccountController.DefaultPolicy);
                ModelState.AddModelError("Error", AccountResource.e_InvalidUser);
            }

            // Every path returns the same view. Success is reported through TempData["Success"]
            // and failures through ModelState.
            return View();
        }

        /// <summary>
        /// Adds one error for each empty field. On a mismatch, both password fields get
        /// empty-message errors so they are flagged, plus one summary message under "Error".
        /// Returning ModelState.IsValid means any error already in the state also fails the check.
        /// </summary>
        private bool ValidateChangePassword(string currentPassword, string newPassword, string confirmPassword)
        {
            if (string.IsNullOrEmpty(currentPassword))
                ModelState.AddModelError("currentPassword", AccountResource.e_currentpasswordMandatory);

            if (string.IsNullOrEmpty(newPassword))
                ModelState.AddModelError("newPassword", AccountResource.e_newPasswordMandatory);

            if (string.IsNullOrEmpty(confirmPassword))
                ModelState.AddModelError("confirmPassword", AccountResource.e_confirmPasswordMandatory);

            if (!string.IsNullOrEmpty(newPassword) && !string.IsNullOrEmpty(confirmPassword))
            {
                if (!string.Equals(newPassword, confirmPassword, StringComparison.Ordinal))
                {
                    ModelState.AddModelError("newPassword", string.Empty);
                    ModelState.AddModelError("confirmPassword", string.Empty);
                    ModelState.AddModelError("Error", AccountResource.e_confirmPassword);
                }
            }

            return ModelState.IsValid;
        }
    }
}

/*
 * Authenticates Web API requests before they reach a controller. CelloWebApiAuthenticationHandler
 * lets qualifying CORS preflight requests through and decodes an optional scopes header. It then
 * tries an ApiAuthToken cookie and, if there is none, the Authorization header with either the
 * Token or the Basic scheme. BasicAuthProvider validates Basic credentials and builds a
 * CelloPrincipal from the user's details, roles, privileges and tenant settings, setting the
 * thread culture along the way. The principal is stored on the thread and the HttpContext, and any
 * failure returns an early response instead of calling the inner handler.
 */
using System;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Net.Http;
using System.Security.Principal;
using NorbeVex.Library;
using System.Net;
using System.Linq;
using NorbeVex.Library.Encryption;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Library.Helpers;
using NorbeVex.View;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.Tracking;
using System.Globalization;
using System.Collections.Generic;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.AccessControlManagement;
using System.Web;

namespace NorbeVex.View.WebApi
{
    internal static class BasicAuthProvider
    {
        /// <summary>
        /// Returns null when the header cannot be parsed or the credentials fail validation; the
        /// caller turns null into a 401.
        /// </summary>
        internal static IPrincipal Authenticate(string authHeader, Dictionary<string, string> scopes)
        {
            IPrincipal principal = null;
            string username, password;
            if (TryParseAuthorizationHeader(authHeader, out username, out password))
            {
                TryAuthenticate(username, password, out principal, scopes);
            }
            return principal;
        }

        private static bool TryParseAuthorizationHeader(string authHeader, out string user, out string password)
        {
            user = "";
            password = "";

            if (string.IsNullOrEmpty(authHeader) || !authHeader.StartsWith("Basic"))
            {
                return false;
            }
            // Index 6 skips 'Basic ' including its space. The remainder is Base64-decoded as
            // ISO-8859-1, and malformed Base64 throws FormatException, which SendAsync maps to
            // 400.
            var credentials = authHeader.Substring(6);

            var parsedCredentials = System.Text.Encoding.GetEncoding("iso-8859-1").GetString(Convert.FromBase64String(credentials)).Split(':');
            // Exactly one colon is required, with text on both sides. 'user1:pw' parses, while
            // 'user1:p:w' splits into three parts and ':pw' has an empty user, so both are
            // rejected.
            if (parsedCredentials.Length != 2 || string.IsNullOrEmpty(parsedCredentials[0]) || string.IsNullOrEmpty(parsedCredentials[1]))
            {
                return false;
            };

            user = parsedCredentials[0];
            password = parsedCredentials[1];

            return true;
        }

        private static bool TryAuthenticate(string username, string password, out IPrincipal principal, Dictionary<string, string> scopes)
        {
            principal = null;

            string tenantId = null;
            string usernameWithoutTenant = username;

            // A user name containing one '/' or '\' is split into tenant and user, so 't1/user1'
            // gives tenant 't1' and user 'user1'. With no separator, or more than one, the whole
            // name is used and the tenant stays null.
            var items = username.Split('/', '\\');
            if (items.Length == 2)
            {
                tenantId = items[0];
                usernameWithoutTenant = items[1];
            }

            var userService = ServiceLocator.Resolve<IUserDetailsService>();
            // Success depends only on ValidateWCFUser. On true, the principal is built from the
            // user name without the tenant prefix.
            if (userService.ValidateWCFUser(usernameWithoutTenant, password, tenantId))
            {
                principal = GetPrincipal(tenantId, usernameWithoutTenant, scopes);
                return true;
            }

            return false;
        }

        /// <summary>
        /// With a tenant, the user is looked up by name within that tenant; without one, the name
        /// is looked up as an email address. Returns null for an empty name.
        /// </summary>
        internal static UserDetails GetUserDetails(string username, string tenantId)
        {
            if (string.IsNullOrEmpty(username))
            {
                return null;
            }

            var userSvc = ServiceLocator.Resolve<IUserDetailsService>();
            if (!string.IsNullOrEmpty(tenantId))
            {
                return userSvc.GetUserDetailsByName(username, tenantId);
            }
            return userSvc.GetUserDetailsByEmailId(username);
        }

        internal static IPrincipal GetPrincipal(string tenantId, string username, Dictionary<string, string> additionalSettings = null)
        {
            var userDetails = GetUserDetails(username, tenantId);
            var userid = userDetails.User.UserId;
            // The tenant id passed in is replaced by the tenant code from the user's membership,
            // and everything below uses that code.
            tenantId = userDetails.MembershipDetails.TenantCode;
            var roleId = ServiceLocator.Resolve<IRoleService>().GetUserRolesForTenant(userid, tenantId);
            var privilegeNames = ServiceLocator.Resolve<IPrivilegeService>().GetPrivilegeNames(tenantId, roleId);
            TenantSetting tenantSettings;
            string apiKey = GetApiKey(tenantId, out tenantSettings);

            // Null privileges and missing tenant settings are passed on as null. The principal
            // carries the decrypted shared key as its API key and the scopes as its additional
            // settings.
            return new CelloPrincipal(new CelloIdentity(tenantId, userid, username, "Basic"),
                                                        roleId,
                                                        privilegeNames != null ? privilegeNames.ToArray() : null,
                                                        apiKey,
                                                        tenantSettings != null ? tenantSettings.Setting.Attributes : null,
                                                        additionalSettings);
        }

        /// <summary>
        /// Returns null for an unknown tenant, or when no non-empty WCFSharedKey is stored;
        /// otherwise the key is decrypted for that tenant.
        /// </summary>
        private static string GetApiKey(string tenantId, out TenantSetting tenantSettings)
        {
            string requestSourceKey = null;
            tenantSettings = NorbeVex.Library.ServiceLocator.Resolve<ITenantSettingsService>().GetTenantSettings(tenantId);
            if (tenantSettings == null)
            {
                // Not a valid tenant
                return requestSourceKey;
            }

            if (tenantSettings.Setting.Attributes.ContainsKey("WCFSharedKey") && !string.IsNullOrEmpty(tenantSettings.Setting.Attributes["WCFSharedKey"]))
            {
                var passwordEncryptService = NorbeVex.Library.ServiceLocator.Resolve<IPasswordEncrptionService>();
                requestSourceKey = passwordEncryptService.DecryptPassword(tenantId, tenantSettings.Setting.Attributes["WCFSharedKey"]);
            }

            // The culture is applied for every known tenant, whether or not a shared key exists,
            // so each successful GetPrincipal also changes the current thread's culture.
            SetCulture(tenantSettings);

            return requestSourceKey;
        }

        private static void SetCulture(TenantSetting tenantSettings)
        {
            // Language falls back to the configured default. For example, a Language of 'fr-FR'
            // sets both thread cultures to French (France). DateFormat is applied only when it is
            // present.
            var culture = ConfigHelper.DefaultCulture;
            if (tenantSettings.Setting.Attributes.ContainsKey("Language"))
            {
                culture = tenantSettings.Setting.Attributes["Language"];
            }

            if (tenantSettings.Setting.Attributes.ContainsKey("DateFormat"))
            {
                NorbeVex.Library.Helpers.ContextHelper.SetDateFormat(tenantSettings.Setting.Attributes["DateFormat"]);
            }

            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag(culture);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
        }
    }

    public class CelloWebApiAuthenticationHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request, CancellationToken cancellationToken)
        {
            //Return success to preflight request.            
            if (request.Method == HttpMethod.Options)
            {
                IEnumerable<string> listheader = null;
                if (request.Headers.TryGetValues("Access-Control-Request-Headers", out listheader) && listheader != null)
                {
                    foreach (var header in listheader)
                    {
                        if (header.Split(',').Contains("authorization"))
                            return base.SendAsync(request, cancellationToken);
                    }
                }
            }

            // The first scopes header value is Base64-decoded as UTF-8 and stored under the same
            // header name. scopes stays null when the header is absent.
            Dictionary<string, string> scopes = null;
            if (request.Headers.Contains(AccessControlConstants.Scopes))
            {
                scopes = new Dictionary<string, string>();
                IEnumerable<string> scopeValues;
                if (request.Headers.TryGetValues(AccessControlConstants.Scopes, out scopeValues))
                {
                    scopes.Add(AccessControlConstants.Scopes, Encoding.UTF8.GetString(Convert.FromBase64String(scopeValues.FirstOrDefault())));
                }
            }

            var httpContext = request.Properties["MS_HttpContext"] as HttpContextWrapper;

            // A non-empty ApiAuthToken cookie takes precedence: when one is present, the
            // Authorization header is never examined.
            if (httpContext != null && httpContext.Request.Cookies.AllKeys.Contains("ApiAuthToken") && httpContext.Request.Cookies["ApiAuthToken"] != null && !string.IsNullOrEmpty(httpContext.Request.Cookies["ApiAuthToken"].Value))
            {
                string tenantId;
                string username;
                bool isExpired = false;

                if (ApiTokenHelper.ValidateToken(httpContext.Request.Cookies["ApiAuthToken"].Value, out tenantId, out username, out isExpired))
                {
                    // An expired cookie gives 401, whereas an expired Token header below gives
                    // 403.
                    if (isExpired)
                    {
                        return CreateAuthFaildResponse(HttpStatusCode.Unauthorized, "ApiAuthToken cookie expired");
                    }
                    else
                    {
                        SetPrincipal(BasicAuthProvider.GetPrincipal(tenantId, username, scopes), httpContext);
                    }
                }
                else
                {
                    return CreateAuthFaildResponse(HttpStatusCode.Unauthorized, "Invalid ApiAuthToken cookie.");
                }
            }
            else
            {
                var authValue = request.Headers.Authorization;

                // A header that has a scheme but no parameter, such as 'Basic' alone, is treated
                // as missing.
                if (authValue == null || string.IsNullOrEmpty(authValue.Parameter))
                {
                    return CreateAuthFaildResponse(HttpStatusCode.Unauthorized, "Set Basic Authorization header. Username should be in 'tenant_id/username' format. Password should be api_key.");
                }

                try
                {
                    // ToString yields the scheme followed by the parameter, so both ValidateToken
                    // and Authenticate receive the full header text, scheme included.
                    var authStr = authValue.ToString();
                    IPrincipal principal = null;

                    // The scheme comparison is case-sensitive. Any scheme other than 'Token' or
                    // 'Basic' leaves principal null and ends in a 401.
                    if (authValue.Scheme == "Token")
                    {
                        string tenantId;
                        string username;
                        bool isExpired = false;

                        // A token that fails validation also leaves principal null, which gives
                        // 401 rather than 403.
                        if (ApiTokenHelper.ValidateToken(authStr, out tenantId, out username, out isExpired))
                        {
                            if (isExpired)
                            {
                                return CreateAuthFaildResponse(HttpStatusCode.Forbidden, "Token expired.");
                            }
                            else
                            {
                                principal = BasicAuthProvider.GetPrincipal(tenantId, username, scopes);
                            }
                        }
                    }
                    else if (authValue.Scheme == "Basic")
                    {
                        principal = BasicAuthProvider.Authenticate(authStr, scopes);
                    }

                    if (principal == null)
                    {
                        return CreateAuthFaildResponse(HttpStatusCode.Unauthorized, "Authentication failed.");
                    }
                    SetPrincipal(principal, httpContext);
                }
                catch (LicenseException ex)
                {
                    // License, deactivation, lockout and user-detail exceptions from the calls
                    // above each give 403 with the exception message appended. Other exception
                    // types are not caught here.
                    return CreateAuthFaildResponse(HttpStatusCode.Forbidden, "Authentication failed. " + ex.Message);
                }
                catch (UserDeactivateException ex)
                {
                    return CreateAuthFaildResponse(HttpStatusCode.Forbidden, "Authentication failed. " + ex.Message);
                }
                catch (UserLockedOutException ex)
                {
                    return CreateAuthFaildResponse(HttpStatusCode.Forbidden, "Authentication failed. " + ex.Message);
                }
                catch (UserDetailException ex)
                {
                    return CreateAuthFaildResponse(HttpStatusCode.Forbidden, "Authentication failed. " + ex.Message);
                }
                catch (FormatException ex)
                {
                    // Raised, for example, when the Basic credentials are not valid Base64.
                    return CreateAuthFaildResponse(HttpStatusCode.BadRequest, "Invalid Authorization header. " + ex.Message);
                }
            }

            // Reached only after a principal has been set, or for the qualifying preflight case,
            // so every other request reaches the inner handler with an authenticated user.
            return base.SendAsync(request, cancellationToken);
        }

        /// <summary>
        /// Returns an already-completed task, so a rejection skips the inner handler entirely. Only
        /// 401 responses also carry 'WWW-Authenticate: Basic', which asks the client for Basic
        /// credentials; 403 and 400 responses do not.
        /// </summary>
        private static Task<HttpResponseMessage> CreateAuthFaildResponse(HttpStatusCode statusCode, string reason)
        {
            HttpResponseMessage response = new HttpResponseMessage(statusCode) { Content = new StringContent(reason) };
            if (statusCode == HttpStatusCode.Unauthorized)
            {
                response.Headers.WwwAuthenticate.Add(new AuthenticationHeaderValue("Basic"));
            }
            var tsc = new TaskCompletionSource<HttpResponseMessage>();
            tsc.SetResult(response);
            return tsc.Task;
        }

        /// <summary>
        /// The principal is set on both the thread and the HttpContext, so code reading either one
        /// sees the same user. ctx is null when the request properties hold no HttpContextWrapper.
        /// </summary>
        private static void SetPrincipal(IPrincipal principal, HttpContextWrapper ctx)
        {
            Thread.CurrentPrincipal = principal;
            if (ctx != null)
            {
                ctx.User = principal;
            }
        }
    }
}

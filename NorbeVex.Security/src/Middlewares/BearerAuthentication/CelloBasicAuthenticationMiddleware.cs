using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Security.Helpers;
using NorbeVex.Security.Options.BasicAuthentication;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using Microsoft.Owin;
using Microsoft.Owin.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace NorbeVex.Security.Middlewares.BearerAuthentication
{
    public class CelloBasicAuthenticationMiddleware : OwinMiddleware
    {
        private readonly ILogger _logger;
        private readonly CelloBasicAuthenticationOptions _options;

        /* Services */
        private static IUserDetailsService userDetailsSvc;
        /// <summary>
        /// These service fields are static and are reassigned by every constructor, so all
        /// instances share whichever services were resolved last.
        /// </summary>
        private static ITenantService tenantSvc;
        private static IRoleService roleSvc;
        private static ITenantSettingsService tenantSettingsSvc;

        /// <summary>
        /// Returns the first argument when it is non-empty, otherwise the second. Callers pass
        /// (sessionTenantId, tenantId), so the result is the session tenant id whenever it is set, and
        /// the home tenant id only when the session id is empty.
        /// </summary>
        private Func<String, String, String> GetContextualTenantId = (sessiontenantid, tenantid) =>
        {
            return !String.IsNullOrEmpty(sessiontenantid) ? sessiontenantid : tenantid;
        };
        /// <summary>
        /// Constructor for binding configurations
        /// </summary>
        /// <param name="next">Next middleware</param>
        /// <param name="app">App builder</param>
        /// <param name="options">Middleware options</param>
        public CelloBasicAuthenticationMiddleware(OwinMiddleware next, Owin.IAppBuilder app, CelloBasicAuthenticationOptions options) : base(next)
        {
            _options = options;

            //Create logger from the app builder logger
            if (options.Logger == null)
                _logger = app.CreateLogger<CelloBasicAuthenticationMiddleware>();
            else
                _logger = options.Logger;

            userDetailsSvc = ServiceLocator.Resolve<IUserDetailsService>();
            tenantSvc = ServiceLocator.Resolve<ITenantService>();
            roleSvc = ServiceLocator.Resolve<IRoleService>();
            tenantSettingsSvc = ServiceLocator.Resolve<ITenantSettingsService>();
        }

        /// <summary>
        /// Invoke the next middleware with owin context
        /// </summary>
        /// <param name="context">Owin context</param>
        /// <returns></returns>
        public override Task Invoke(IOwinContext context)
        {
            /* Mechanism
             * 1. Check if the request is provided with basic authentication header
             * 2. If so, get the authentication token from the header
             * 3. If one of authentication token is empty, then next
             * 4. Invoke on Service Authenticate
             * 5. Check if the authentication succeed
             * 6. Check if the principal is instantiated
             * 7. Check if claims have been instantiated
             * 8. Run delegate on authenticated
             * 9. Sign in to the current identity
             * 10. Move on to the next middleware
             */

            bool isAuthenticated = false;

            //1. Check if the request is provided with basic authentication header
            if (!RequestHeaderHelpers.HasBasicAuthorizationHeader(context.Request.Headers))
            {
                _logger.WriteInformation(Resources.exp_basicAuthHeaderMissing);
                return Next.Invoke(context);
            }

            //2. If so, get the authentication token from the header
            var authHeader = RequestHeaderHelpers.GetBasicAuthenticationToken(context.Request.Headers);

            //3. If one of authentication token is empty, then next
            if (string.IsNullOrEmpty(authHeader))
            {
                _logger.WriteInformation(Resources.exp_invalidBasicAuthHeader);
                return Next.Invoke(context);
            }

            //4. Invoke on Service Authenticate pre delegate
            if (_options.OnBeforeAuthenticate != null)
                _options.OnBeforeAuthenticate(context);

            //Get the basic authentication attribute
            string username, password;

            //Get session tenant id
            var sessionTenantId = RequestHeaderHelpers.GetSessionTenantId(context.Request.Headers);

            //4. Invoke on Service Authenticate
            if (!RequestHeaderHelpers.TryParseAuthorizationHeader(authHeader, _options.CodePage, out username, out password))
            {
                _logger.WriteError(Resources.exp_basicAuthHeaderAuthFailed);

                // A malformed header gets a 401, yet the pipeline still continues, so later
                // middleware can still run or write to the response.
                ResponseHelpers.Send401(context);
                return Next.Invoke(context);
            }
            else
            {
                ClaimsPrincipal principal = null;
                // TryAuthenticate returns true as soon as the key is valid, even if GetPrincipal
                // later returns null; the null principal is handled in step 6.
                isAuthenticated = this.TryAuthenticate(username, password, sessionTenantId, out principal);

                //5. Check if the authentication succeed
                if (!isAuthenticated)
                {
                    _logger.WriteError(Resources.exp_basicAuthHeaderAuthFailed);
                    ResponseHelpers.Send401(context);

                    return Next.Invoke(context);
                }

                //4. Invoke on Service Authenticate post delegate
                if (_options.OnAfterAuthenticate != null)
                    _options.OnAfterAuthenticate(context);


                //6. Check if the principal is instantiated
                if (principal == null)
                {
                    // Reached when the user, the tenant or the company code could not be resolved
                    // after the key had been accepted.
                    _logger.WriteInformation(Resources.exp_principalInitFailed);

                    if (_options.OnAuthenticationFailed != null)
                        _options.OnAuthenticationFailed(context);

                    ResponseHelpers.Send401(context);
                    return Next.Invoke(context);
                }

                //7. Check if claims have been instantiated
                if (principal.Identities == null || principal.Identities.Count() < 1)
                {
                    _logger.WriteInformation(Resources.exp_claimsIdFailed);

                    if (_options.OnAuthenticationFailed != null)
                        _options.OnAuthenticationFailed(context);

                    // Unlike the other failures, this path sends no 401.
                    return Next.Invoke(context);
                }

                //8. Run delegate on authenticated
                if (_options.OnAuthenticated != null)
                    _options.OnAuthenticated(context, principal);


                //9. Sign in to the current identity
                context.Authentication.User = principal;
                // Setting User makes the principal visible to the rest of this request, while
                // SignIn passes the identities to any downstream authentication middleware that
                // issues sign-in output, such as a cookie.
                context.Authentication.SignIn(principal.Identities.ToArray());

                //10. Move on to the next middleware
                return Next.Invoke(context);
            }

        }

        /// <summary>
        /// Invoke the next middleware with autenthicated identity instance
        /// </summary>
        /// <param name="username">Username to authenticate</param>
        /// <param name="password">Password to authenticate</param>
        /// <param name="sessionTenantId">Session tenant information</param>
        /// <param name="principal">Return: Authenticated principal instance for established identity</param>
        /// <returns>True if the authentication if successful, else false</returns>
        private bool TryAuthenticate(String username, String password, String sessionTenantId, out ClaimsPrincipal principal)
        {
            principal = null;

            //Assume username doesn't have tenant id
            String tenantId = null;
            String actualUsername = username;

            //Check if username has tenant id
            var components = username.Split(new char[] { '/', '\\' });
            // Only a single separator counts. "acme/jdoe" gives tenant "acme" and user "jdoe",
            // while "jdoe" or "a/b/c" leaves the tenant null, and key validation then fails
            // because the tenant is empty.
            if (components.Length == 2)
            {
                tenantId = components[0];
                actualUsername = components[1];
            }

            // validate API key
            UserDetails userDetails = null;
            TenantSetting tenantSettings = null;


            // The user details and tenant settings fetched during validation are passed on, so
            // GetPrincipal does not fetch them again.
            if (ValidateSharedKey(actualUsername, password, tenantId, out userDetails, out tenantSettings))
            {
                //Get principal
                principal = GetPrincipal(tenantId, sessionTenantId, actualUsername, userDetails, tenantSettings);
                return true;
            }

            //Return false as everything fails, credentials might be wrong
            return false;
        }

        /// <summary>
        /// Get principal instance for identity
        /// </summary>
        /// <param name="tenantId">Current user's tenant id</param>
        /// <param name="sessionTenantId">Session tenant id</param>
        /// <param name="username">Username as established identity</param>
        /// <param name="userDetails">User details</param>
        /// <param name="tenantSettings">Tenant settings</param>
        /// <returns>Authenticated principal for newly established user identity from UN and Password</returns>
        internal ClaimsPrincipal GetPrincipal(String tenantId, String sessionTenantId, String username, UserDetails userDetails, TenantSetting tenantSettings)
        {

            //Find UserId (UPN) if not found
            if (userDetails == null)
                userDetails = userDetailsSvc.GetUserDetailsByName(username, tenantId);

            //Validate User Id
            if (userDetails == null || userDetails.User == null || string.IsNullOrEmpty(userDetails.MembershipDetails.TenantCode))
            {
                // A null MembershipDetails throws here, because only User is checked before
                // TenantCode is read.
                _logger.WriteError(Resources.exp_userFetchFailed + username);
                return null;
            }

            //Get user id for the user identity
            string userId = userDetails.User.UserId;

            //update _tenantId if its empty, because we want to resolve user's home tenant
            tenantId = userDetails.MembershipDetails.TenantCode;

            //User Roles
            var userRoles = roleSvc.GetUserRolesForTenant(userId, GetContextualTenantId(sessionTenantId, tenantId));

            //Fetch privileges for the user
            List<string> userPrivileges = ServiceLocator.Resolve<IPrivilegeService>().GetPrivilegeNames(GetContextualTenantId(sessionTenantId, tenantId), userRoles);

            //Initialize other facilities
            String apiKey = InitializeCultureAndGetApiKey(tenantId, tenantSettings);

            /* Values that needs to be added to HTTP Context */
            if (userPrivileges != null && userPrivileges.Count > 0)
                GlobalContext.Add("Privileges", userPrivileges.ToArray());


            //API Key to Global Context
            if (!String.IsNullOrEmpty(apiKey))
                GlobalContext.Add("WCFSharedKey", apiKey);

            // The tenant id used from here on is the user's home tenant from the membership, not
            // the tenant named in the user name.
            var tenant = tenantSvc.GetTenantDetailsByTenantId(tenantId);
            if(tenant == null || tenant.TenantDetails == null)
            {
                _logger.WriteError(Resources.exp_tenantFetchFailed);
                return null;
            }

            // The tenant has already been checked for null above, so the empty-string branch is
            // never taken.
            string tenantCodeString = tenant != null
                ? tenant.TenantDetails.TenantCodeString
                : String.Empty;

            if (String.IsNullOrEmpty(tenantCodeString))
            {
                _logger.WriteInformation(Resources.exp_companycodeIdentificationFailed + tenantId);
                return null;
            }

            //List of Claims for user identity
            var claims = new List<Claim>(new[]
            {                
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedinusertenantid",tenantId),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessiontenantid", sessionTenantId ?? String.Empty),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid", tenantId),
                new Claim(ClaimTypes.Role, string.Join(",", userRoles)),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/userid", userId),
                new Claim(ClaimTypes.Upn, username),
                new Claim(ClaimTypes.Name, username),
                new Claim(ClaimTypes.NameIdentifier, userId),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/sessionroles", string.Join(",", userRoles)),
                new Claim("sub",userId),
                new Claim("company_code", tenantCodeString)
            });

            // The privileges claim is added only when there is at least one privilege; code
            // reading it must allow for the claim being absent.
            if (userPrivileges != null && userPrivileges.Count > 0)
                claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/privileges", String.Join(",", userPrivileges)));

            // _options.AuthenticationType is used as given; if it is null, the identity is not
            // authenticated.
            return new ClaimsPrincipal(new ClaimsIdentity(claims, _options.AuthenticationType));
        }

        /// <summary>
        /// Initialize Culture and Get API Key
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="tenantSettings">Tenant settings for the application</param>
        /// <returns>API key, else null</returns>
        private String InitializeCultureAndGetApiKey(String tenantId, TenantSetting tenantSettings)
        {
            //Encrypted password, *Password - key name*
            String apiKey = null;

            // When the settings are null, the key stays null and the thread culture is left
            // unchanged.
            if (tenantSettings == null)
                tenantSettings = tenantSettingsSvc.GetTenantSettings(tenantId);

            //Check the list for Tenant Settings
            if (tenantSettings == null)
            {
                return apiKey;
            }
            else
            {
                // Setting and Attributes are not null-checked here. Settings passed in from
                // ValidateSharedKey were checked there, but settings loaded by this method were
                // not.
                if (tenantSettings.Setting.Attributes.ContainsKey("WCFSharedKey")
                    && !String.IsNullOrEmpty(tenantSettings.Setting.Attributes["WCFSharedKey"]))
                {
                    apiKey = ServiceLocator.Resolve<IPasswordEncrptionService>().
                        DecryptPassword(tenantId, tenantSettings.Setting.Attributes["WCFSharedKey"]);
                }
            }

            // CurrentCulture is built from an IETF tag and CurrentUICulture from a culture name,
            // so the Language value must be valid for both lookups or one of them throws.
            String culture = ConfigHelper.DefaultCulture;
            //Set Language and DateFormat
            if (tenantSettings.Setting.Attributes.ContainsKey("Language"))
                culture = tenantSettings.Setting.Attributes["Language"];

            if (tenantSettings.Setting.Attributes.ContainsKey("DateFormat"))
                ContextHelper.SetDateFormat(tenantSettings.Setting.Attributes["DateFormat"]);


            //Set the thread language
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(culture);
            // The culture is set on the current thread only; work that continues on another thread
            // after an await does not keep it.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            return apiKey;
        }

        /// <summary>
        /// Validate the shared key and fetch the user details and tenant settings
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="wcfSharedKey">Shared key supplied by the caller</param>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="userDetails">Return: User details</param>
        /// <param name="tenantSettings">Return: Tenant settings</param>
        /// <returns>True if the shared key is valid, else false</returns>
        internal bool ValidateSharedKey(String userName, String wcfSharedKey, String tenantId, out UserDetails userDetails, out TenantSetting tenantSettings)
        {
            // The outputs are cleared first so every false return leaves them null, except after a
            // failure past the settings fetch, which can leave tenantSettings or userDetails
            // filled.
            userDetails = null;
            tenantSettings = null;

            //Check if the user name and credentials are empty
            if (String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(wcfSharedKey) || String.IsNullOrEmpty(tenantId))
            {
                _logger.WriteError(Resources.exp_ApiKeyValidationParametersFailed);
                return false;
            }

            try
            {
                /* NorbeVex Model */
                //Get Tenant License
                TenantLicense list = ServiceLocator.Resolve<ILicenseService>()
                    .GetTenantLicense(tenantId);

                // A null license list rejects the caller. The list's contents are not checked, so
                // an empty list passes.
                if (list == null)
                {
                    _logger.WriteError(Resources.exp_tenantLicExpired);
                    return false;
                }

                //Get WCF Sharedkey from the tenant settings                
                tenantSettings = tenantSettingsSvc.GetTenantSettings(tenantId);

                if (tenantSettings != null
                    && tenantSettings.Setting != null
                    && tenantSettings.Setting.Attributes != null)
                {
                    //Order to get API key
                    // 1. System's global configuration instance key
                    // 2. API Key as Tenant setting
                    String apiKey = null;

                    // The tenant's own WCFSharedKey entry overrides the common key whenever it
                    // exists, even when it is empty, and an empty key then rejects the caller.
                    if (ConfigHelper.UseCommonAPIKey)
                        apiKey = ConfigHelper.CommonApiKey;

                    if (tenantSettings.Setting.Attributes.ContainsKey("WCFSharedKey"))
                    {
                        apiKey = tenantSettings.Setting.Attributes["WCFSharedKey"];
                        if (!String.IsNullOrEmpty(apiKey))
                            apiKey = ServiceLocator.Resolve<IPasswordEncrptionService>().DecryptPassword(tenantId, apiKey);
                    }

                    //Validate shared key
                    if (string.IsNullOrEmpty(apiKey))
                    {
                        _logger.WriteError(Resources.exp_sharedKeyNotFound);
                        return false;
                    }

                    //Fetch User Details
                    userDetails = userDetailsSvc.GetUserDetailsByName(userName, tenantId);

                    // Ordinal comparison makes the key match exact and case-sensitive. A wrong key
                    // or an unknown user falls through to the final false without logging
                    // anything.
                    if (userDetails != null
                        && userDetails.MembershipDetails != null
                        && wcfSharedKey.Equals(apiKey, StringComparison.Ordinal))
                    {
                        //Check if the user is active and unlocked
                        if (userDetails.MembershipDetails.Status.HasValue
                            && !userDetails.MembershipDetails.Status.Value)
                        {
                            _logger.WriteError(Resources.exp_userInactive);
                            return false;
                        }

                        //Check if the user account is locked
                        if (userDetails.MembershipDetails.IsLockedOut)
                        {
                            _logger.WriteError(Resources.exp_userAccountLocked);
                            return false;
                        }

                        //if everything is positive, authentication has proven successful
                        return true;
                    }
                }

            }
            catch
            {
                // Any exception from the license, settings or user lookups is turned into a failed
                // sign-in, and the exception itself is not logged.
                _logger.WriteError(Resources.exp_loginCredFailed);
                return false;
            }

            //if everything fails, authentication fails
            return false;
        }
    }
}

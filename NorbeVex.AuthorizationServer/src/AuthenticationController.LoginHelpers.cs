using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Status;
using Microsoft.Owin;
using NorbeVex.AuthorizationServer.Models;
using NorbeVex.AuthServer.Core.Ancilliary;
using System.Security.Principal;
using NorbeVex.ServiceContracts.UserManagement;
using System.Security.Claims;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.AuthServer.Core.Results.Login;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.Models.Authentication;
using NorbeVex.AuthServer.Core.Models.Clients;
using Microsoft.Owin.Security;
using NorbeVex.Library;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.Facebook;
using Microsoft.Owin.Security.Google;
using Microsoft.Owin.Security.Twitter;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthorizationServer.Localization;
using NorbeVex.Library.Helpers;

namespace NorbeVex.AuthorizationServer.Controllers
{
    using System.Security.Claims;
    using System.Web.Http;

    using NorbeVex.AuthServer.Core.Extensions;




    /// <summary>
    /// Controller class for handling authentication for the NorbeVex Authorization Server.
    /// </summary>
    public partial class AuthenticationController : CelloApiController
    {
        #region PRIVATE METHODS

        /// <summary>
        /// Gets the registered providers that a client allows
        /// </summary>
        /// <returns>The registered providers that a client allows</returns>
        private string GetClientRegisteredProviders(string clientId, string companyCode)
        {
            // Null means no provider list could be found. It is returned for a missing client id,
            // a missing company code, an unknown tenant code or an unknown client.
            if (string.IsNullOrEmpty(clientId))
            {
                return null;
            }

            if (string.IsNullOrEmpty(companyCode))
            {
                return null;
            }

            var tenantId = _tenantService.GetTenantIdFromTenantCode(companyCode);

            if (string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            // The client must exist and carry a tenant id; otherwise no provider list is returned.
            var clientDetail = _clientService.GetAsync(clientId).Result;
            if (clientDetail == null || clientDetail.TenantId.IsEmpty())
            {
                return null;
            }

            // Getting the client settings
            var clientSettings = _settingsService.Get(tenantId);
            // A tenant with no IdentityProviders setting falls back to the application-wide
            // CelloAuthProviderId, so a client on such a tenant still gets the built-in provider.
            if (clientSettings == null || clientSettings.Count < 1 || !clientSettings.ContainsKey(SettingAttributeConstants.IdentityProviders))
            {
                return AppSettingHelpers.GetValue<string>("CelloAuthProviderId");
            }

            return clientSettings.GetValue(SettingAttributeConstants.IdentityProviders);
        }

        /// <summary>
        /// Saves the login request message in a cookie.
        /// </summary>
        /// <param name="message">Login encrypted string.</param>
        /// <param name="clientId">The client identifier from the context decrypted.</param>
        /// <returns>Company code from the value of the context during login.</returns>
        private string SaveLoginRequestMessage(string message, out string clientId)
        {
            clientId = null;

            // Decryption failures are not caught here and reach the caller. The load and verify
            // paths catch them instead.
            var context = message.DecryptString<CelloAuthorizationContext>("JsonStringSerializer");
            if (!string.IsNullOrEmpty(context.ReturnUrl))
            {
                // The client id is read from the return URL's client_id query parameter. If that
                // parameter is absent, clientId stays null and the client lookup below is skipped.
                context.ReturnUrl.TryGetQueryParameter("client_id", out clientId);
            }

            var clientCookieReminder = 0d;

            if (!string.IsNullOrEmpty(clientId))
            {
                var client = _clientService.GetAsync(clientId).Result;
                if (client != null)
                {
                    clientCookieReminder = client.AccessTokenLifetime.GetValueOrDefault();
                }
            }

            var owinContext = Request.GetOwinContext();
            var loginCookieOptions = new CookieOptions
            {
                HttpOnly = true,
                Secure = Request.RequestUri.Scheme == Uri.UriSchemeHttps
            };

            // Expires is set only for a positive lifetime. For example, an AccessTokenLifetime of
            // 3600 makes the cookie expire one hour after the current UTC time. Zero or a negative
            // value leaves a session cookie with no expiry.
            if (clientCookieReminder > 0)
            {
                loginCookieOptions.Expires = DateTime.UtcNow.AddSeconds(clientCookieReminder);
            }

            owinContext.Response.Cookies.Append(LoginRequestCookie, message, loginCookieOptions);

            // The company code comes from the decrypted context, not from any lookup made above.
            return context.CompanyCode;
        }

        /// <summary>
        /// Verifies the login request message in a cookie.
        /// </summary>
        /// <param name="clientId">The client identifier from the context decrypted.</param>
        /// <returns>Company code from the value of the context during login.</returns>
        private string VerifyLoginRequestMessage(out string clientId)
        {
            clientId = null;

            var context = Request.GetOwinContext();
            // Presence is checked case-insensitively before the indexed read. A request with no
            // cookies, or without this one, yields null instead of a failed read.
            if (context.Request.Cookies.Count() < 1 || !context.Request.Cookies.Any(cook => cook.Key.EqualsIgnoreCase(LoginRequestCookie)))
            {
                return null;
            }

            var loginRequestCookie = context.Request.Cookies[LoginRequestCookie];
            if (string.IsNullOrEmpty(loginRequestCookie))
            {
                return null;
            }

            CelloAuthorizationContext cookieContent = null;
            try
            {
                cookieContent = loginRequestCookie.DecryptString<CelloAuthorizationContext>("JsonStringSerializer");
            }
            catch (Exception ex)
            {
                // The exception is logged on a background task so the response is not held up. A
                // cookie that cannot be decrypted is treated like a missing login request.
                Task.Run(() => ExceptionService.HandleException(ex, "AuthServerLogger"));
                return null;
            }

            if (!string.IsNullOrEmpty(cookieContent.ReturnUrl))
            {
                cookieContent.ReturnUrl.TryGetQueryParameter("client_id", out clientId);
            }

            // The client id and company code are taken from the cookie, so they reflect the login
            // request saved earlier by SaveLoginRequestMessage.
            return cookieContent.CompanyCode;
        }

        /// <summary>
        /// Loads the login request from the cookie.
        /// </summary>
        /// <returns>Authorization context from login.</returns>
        private CelloAuthorizationContext LoadLoginRequestMessage()
        {
            var context = Request.GetOwinContext();
            var loginRequestCookie = context.Request.Cookies[LoginRequestCookie];
            // A missing or empty cookie returns null, the same result as a decryption failure, so
            // callers cannot tell the two apart.
            if (string.IsNullOrEmpty(loginRequestCookie))
            {
                return null;
            }

            try
            {
                return loginRequestCookie.DecryptString<CelloAuthorizationContext>("JsonStringSerializer");
            }
            catch (Exception ex)
            {
                Task.Run(() => ExceptionService.HandleException(ex, "AuthServerLogger"));
                return null;
            }
        }

        /// <summary>
        /// Clears the login request cookie.
        /// </summary>
        private void ClearLoginRequestMessage()
        {
            var context = Request.GetOwinContext();
            // Writing a placeholder value with an expiry a year in the past makes the browser
            // delete the cookie. The Secure and HttpOnly flags match those used when the cookie
            // was saved.
            context.Response.Cookies.Append(LoginRequestCookie, ".", new CookieOptions
            {
                Expires = DateTime.UtcNow.AddYears(-1),
                HttpOnly = true,
                Secure = Request.RequestUri.Scheme == Uri.UriSchemeHttps
            });
        }

        /// <summary>
        /// Validates the parameters.
        /// </summary>
        /// <param name="registrationInfo"></param>
        private IHttpActionResult ValidateRegistrationParameters(UserRegistrationInfo registrationInfo, bool SkipProviderUserId = false)
        {
            // With no posted model there is nothing to re-render. The user goes back to the Login
            // route with the stored encrypted request as its message.
            if (registrationInfo == null)
            {
                var context = Request.GetOwinContext();
                var loginRequestCookie = context.Request.Cookies[LoginRequestCookie];

                // We can redirect to the Login Page that was originally requested.
                return RedirectToRoute("Login", new Dictionary<string, object> { { "message", loginRequestCookie } });
            }

            // The state token must be present and still valid. Every error result issues a fresh
            // one, so a resubmitted form passes this check.
            if (string.IsNullOrEmpty(registrationInfo.State) || !this._stateTokenGenerator.IsValid(registrationInfo.State))
            {
                return RegistrationErrorResult(registrationInfo, AuthenticationResource.msg_RequestStale);
            }

            if (string.IsNullOrEmpty(registrationInfo.CompanyCode) || string.IsNullOrEmpty(registrationInfo.UserName))
            {
                return RegistrationErrorResult(registrationInfo, AuthenticationResource.msg_LoginParamsInvalid);
            }

            if (string.IsNullOrEmpty(registrationInfo.ClientId))
            {
                return RegistrationErrorResult(registrationInfo, AuthenticationResource.msg_ClientIdFailed);
            }

            if (string.IsNullOrEmpty(registrationInfo.FirstName) || string.IsNullOrEmpty(registrationInfo.LastName))
            {
                return RegistrationErrorResult(registrationInfo, AuthenticationResource.msg_UserFirst_LastNameMissing);
            }

            // Password and confirmation are compared only when both are given, so an empty pair
            // passes this step.
            if (!string.IsNullOrEmpty(registrationInfo.Password) && !string.IsNullOrEmpty(registrationInfo.ConfirmPassword) &&
                !registrationInfo.Password.EqualsIgnoreCase(registrationInfo.ConfirmPassword))
            {
                return RegistrationErrorResult(registrationInfo, AuthenticationResource.msg_PasswordInvalid);
            }

            var passwordRulesService = ServiceLocator.Resolve<IPasswordValidationService>();

            // For any provider other than the built-in one, the password fields are replaced with
            // the configured DefaultUserPassword. This must run before the next block, because
            // that block then checks the default value against the password rules.
            if (!string.IsNullOrEmpty(registrationInfo.ProviderId) && !registrationInfo.ProviderId.EqualsIgnoreCase(AppSettingHelpers.GetValue<string>("CelloAuthProviderId")))
            {
                registrationInfo.Password = registrationInfo.ConfirmPassword = AppSettingHelpers.GetValue<string>("DefaultUserPassword");
            }

            // The rules check applies to every provider: to the password the user chose for the
            // built-in provider, and to the default password assigned above for the others.
            if (!string.IsNullOrEmpty(registrationInfo.ProviderId))
            {
                if (string.IsNullOrEmpty(registrationInfo.Password) || !passwordRulesService.ValidatePassword(registrationInfo.Password).IsPasswordValid)
                {
                    return RegistrationErrorResult(registrationInfo, AuthenticationResource.msg_PasswordSecurityCheckFailed);
                }
            }

            // An empty ProviderId passes both blocks above and is rejected only here. Moving this
            // check earlier would not change which inputs fail, only which message is shown.
            if (string.IsNullOrEmpty(registrationInfo.ProviderId))
            {
                return RegistrationErrorResult(registrationInfo, AuthenticationResource.msg_AuthProviderInferenceFailed);
            }

            // Callers that have no external user id yet pass SkipProviderUserId to skip this
            // check.
            if (!SkipProviderUserId && string.IsNullOrEmpty(registrationInfo.ProviderUserId))
            {
                return RegistrationErrorResult(registrationInfo, AuthenticationResource.msg_ProviderUserIdNull);
            }

            // Null means every check passed. Any non-null result is the response to send back.
            return null;
        }

        /// <summary>
        /// Registrations the error result.
        /// </summary>
        /// <param name="registrationInfo">The registration information.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        private IHttpActionResult RegistrationErrorResult(UserRegistrationInfo registrationInfo, string errorMessage)
        {
            // A new state token replaces the consumed one so the re-rendered registration form can
            // be posted again.
            registrationInfo.State = _stateTokenGenerator.GenerateToken();
            registrationInfo.Message = errorMessage;
            return new RegistrationResult(registrationInfo);
        }

        /// <summary>
        /// Error login view result.
        /// </summary>
        /// <param name="loginViewModel">The login view model.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        private IHttpActionResult ErrorLoginViewResult(LoginViewModel loginViewModel, string errorMessage, UserStatus status = 0)
        {
            // The postback target is chosen from the user status, so the re-rendered form posts to
            // the page that matches the status.
            var targetUri = GetStatusBasedTargetUri(status, string.Empty);
            return new LoginViewResult<LoginModel>(GetLoginModelFromViewModel(loginViewModel, errorMessage, status, targetUri));
        }

        /// <summary>
        /// Validates the firsttime inputs.
        /// </summary>
        /// <param name="loginViewModel">The login view model.</param>
        /// <returns></returns>
        private async Task<IHttpActionResult> ValidateFirsttimeInputs(LoginViewModel loginViewModel)
        {
            // Order matters: the general login inputs are checked first, then the password change
            // inputs, and sign-in happens only if both return null.
            var errorResult = await ValidateLoginInputParameters(loginViewModel, false, true);

            if (errorResult != null)
            {
                return errorResult;
            }

            errorResult = await ValidatePasswordChangeInputs(loginViewModel);

            if (errorResult != null)
            {
                return errorResult;
            }
            else
            {
                return await AuthenticateAndSignIn(loginViewModel);
            }
        }

        /// <summary>
        /// Validates the password change inputs.
        /// </summary>
        /// <param name="loginViewModel">The login view model.</param>
        /// <param name="comparePasswords">if set to <c>true</c> [compare passwords].</param>
        /// <returns></returns>
        private async Task<IHttpActionResult> ValidatePasswordChangeInputs(LoginViewModel loginViewModel, bool comparePasswords = true, UserStatus status = 0)
        {
            var targetUri = GetStatusBasedTargetUri(status, string.Empty);
            if (string.IsNullOrEmpty(loginViewModel.Password))
            {
                return ErrorLoginViewResult(loginViewModel, AuthenticationResource.msg_passwordmissing, status);
            }

            var passwordRulesService = ServiceLocator.Resolve<IPasswordValidationService>();

            if (comparePasswords)
            {
                // The new password must be present, match its confirmation, and pass the password
                // rules. These checks are skipped when comparePasswords is false.
                if (string.IsNullOrEmpty(loginViewModel.NewPassword) || string.IsNullOrEmpty(loginViewModel.ConfirmPassword) ||
                !loginViewModel.NewPassword.EqualsIgnoreCase(loginViewModel.ConfirmPassword))
                {
                    return ErrorLoginViewResult(loginViewModel, AuthenticationResource.msg_PasswordInvalid, status);
                }

                if (!passwordRulesService.ValidatePassword(loginViewModel.NewPassword).IsPasswordValid)
                {
                    return ErrorLoginViewResult(loginViewModel, AuthenticationResource.msg_PasswordSecurityCheckFailed, status);
                }
            }

            // An unknown user and a wrong current password give the same message.
            if (!NorbeVex.ServiceProxies.UserManagement.UserDetailsProxy.ValidateUser(loginViewModel.UserName, loginViewModel.Password, loginViewModel.CompanyCode))
            {
                return ErrorLoginViewResult(loginViewModel, AuthenticationResource.msg_OldPasswordInvalid, status);
            }

            // A question is always required. The answer may be empty only when the chosen question
            // equals the configured NoneQuestionLabel.
            if (string.IsNullOrEmpty(loginViewModel.SecurityQuestion) || (string.IsNullOrEmpty(loginViewModel.SecurityAnswer) && !loginViewModel.SecurityQuestion.EqualsIgnoreCase(AppSettingHelpers.GetValue<string>("NoneQuestionLabel"))))
            {
                return ErrorLoginViewResult(loginViewModel, AuthenticationResource.msg_SecurityQuestionsFailure, status);
            }
            return null;
        }

        /// <summary>
        /// Gets the login model from view model.
        /// </summary>
        /// <param name="loginViewModel">The login view model.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="status">The user status.</param>
        /// <param name="targetUri">The target URI.</param>
        /// <returns>A LoginView containing all the login parameters.</returns>
        private LoginModel GetLoginModelFromViewModel(LoginViewModel loginViewModel, string errorMessage, UserStatus status, string targetUri)
        {
            return new LoginModel
                   {
                       Message = errorMessage,
                       State = this._stateTokenGenerator.GenerateToken(),
                       Status = status,
                       AccessKey = loginViewModel.AccessKey ?? this._stateTokenGenerator.GenerateToken(),
                       AuthenticationTypeId = loginViewModel.AuthenticationTypeId,
                       ClientId = loginViewModel.ClientId,
                       CompanyCode = loginViewModel.CompanyCode,
                       EmailId = loginViewModel.EmailId,
                       FirstName = loginViewModel.FirstName,
                       Identifier = loginViewModel.Identifier,
                       LastName = loginViewModel.LastName,
                       MiddleName = loginViewModel.MiddleName,
                       PostbackUrl = targetUri,
                       Provider = loginViewModel.Provider,
                       ProviderId = loginViewModel.ProviderId,
                       SecurityQuestion = loginViewModel.SecurityQuestion,
                       TenantId = loginViewModel.TenantId,
                       UserName = loginViewModel.UserName,
                   };
        }

        /// <summary>
        /// Inits the local login.
        /// </summary>
        /// <param name="loginModel">The login model.</param>
        private void InitLocalLogin(LoginModel loginModel)
        {
            // Local login always gets a fresh access key, posts back to the locallogin route, and
            // sets its provider name to "local".
            loginModel.AccessKey = this._stateTokenGenerator.GenerateToken();
            loginModel.PostbackUrl = Request.GetUrlHelper().Route("locallogin", null);
            loginModel.Provider = "local";
        }

        /// <summary>
		/// Selects the claims.
		/// </summary>
		/// <param name="c">The claim.</param>
		/// <returns></returns>
		private static bool SelectClaims(Claim c)
        {
            // The match is exact and case-sensitive on the short "sub" type.
            return c.Type.Equals("sub");
        }

        /// <summary>
        /// Selects the type of the claim.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        private static string SelectClaimType(Claim x)
        {
            return x.Type;
        }

        /// <summary>
        /// Selects the name of the claim.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns></returns>
        private static string SelectClaimName(Claim x)
        {
            return x.Value;
        }

        /// <summary>
        /// Selects the claim type value pair.
        /// </summary>
        /// <param name="c">The c.</param>
        /// <returns></returns>
        private static string SelectClaimTypeValuePair(Claim c)
        {
            return string.Format("Claim Name: {0} & claim Value: {1}", c.Type, c.Value);
        }

        /// <summary>
        /// Determines whether the specified claim is a saas email claim.
        /// </summary>
        /// <param name="x">The claim.</param>
        /// <returns>
        ///   <c>true</c> if the specified claim is a saas email claim; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsSaasEmailClaim(Claim x)
        {
            // Both the WS-Federation URI and the short "email" type are accepted, compared
            // case-sensitively.
            return x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress" || x.Type == "email";
        }

        /// <summary>
        /// Determines whether the specified claim is a saas name claim.
        /// </summary>
        /// <param name="x">The claim.</param>
        /// <returns>
        ///   <c>true</c> if the specified claim is a saas name claim; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsSaasNameClaim(Claim x)
        {
            // Both the WS-Federation URI and the short "name" type are accepted, compared
            // case-sensitively.
            return x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name" || x.Type == "name";
        }

        /// <summary>
        /// Determines whether the specified claim is a saas first name claim.
        /// </summary>
        /// <param name="c">The claim.</param>
        /// <returns>
        ///   <c>true</c> if the specified claim is a saas first name claim; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsSaasFirstNameClaim(Claim c)
        {
            // Only the WS-Federation given name URI is recognised, compared case-insensitively. A
            // short "given_name" claim does not match.
            return c.Type.EqualsIgnoreCase("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname");
        }

        /// <summary>
        /// Determines whether the specified claim is a saas last name claim.
        /// </summary>
        /// <param name="c">The claim.</param>
        /// <returns>
        ///   <c>true</c> if the specified claim is a saas last name claim; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsSaasLastNameClaim(Claim c)
        {
            // Only the WS-Federation surname URI is recognised, compared case-insensitively.
            return c.Type.EqualsIgnoreCase("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname");
        }

        /// <summary>
        /// Determines whether [is saas identifier claim] [the specified claim].
        /// </summary>
        /// <param name="c">The claim.</param>
        /// <returns>
        ///   <c>true</c> if [is saas identifier claim] [the specified claim]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsSaasIdentifierClaim(Claim c)
        {
            // Only the WS-Federation name identifier URI is recognised, compared
            // case-insensitively. The short "sub" type is handled by SelectClaims.
            return c.Type.EqualsIgnoreCase("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");
        }

        /// <summary>
        /// Filters the client enabled login providers.
        /// </summary>
        /// <param name="at">The authentication description.</param>
        /// <returns><c>true</c> if the provider has a caption; otherwise, <c>false</c>.</returns>
        private static bool FilterClientEnabledLoginProviders(AuthenticationDescription at)
        {
            // Providers without a caption are left off the login screen, since there would be no
            // text to show on their button.
            return !string.IsNullOrEmpty(at.Caption);
        }

        #endregion
    }
}

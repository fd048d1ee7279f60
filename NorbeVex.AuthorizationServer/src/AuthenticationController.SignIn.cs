/*
 * Builds the login page model, checks login form input, and signs a user in through the OWIN
 * authentication manager. GetLoginModelFromProvider picks the provider registered for the client,
 * or a configured default. For the social-logins or LDAP provider, it fills the model's external
 * login entries from the OWIN authentication types whose captions match consent type names.
 * DoSignInForClientConnect needs the stored login request message with a return URL, builds the
 * base claims and passes them to DoSignIn. DoSignIn adds provider, client and company claims,
 * replaces any sign-in under the "cello" type, clears the stored message and redirects to the
 * return URL. The validation helpers return null when input passes, or a view result with an error
 * message.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthorizationServer.Models;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.AuthServer.Core.Results.Login;
using NorbeVex.AuthServer.Core.Results;
using NorbeVex.AuthServer.Core.Services;
using NorbeVex.Configuration;
using NorbeVex.AuthServer.Core.Models.Authentication;
using NorbeVex.AuthorizationServer.Localization;
using NorbeVex.Model.TenantManagement;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using NorbeVex.Owin.Security;
using NorbeVex.AuthServer.Core.Extensions;

namespace NorbeVex.AuthorizationServer.Controllers
{
    public partial class AuthenticationController : CelloApiController
    {
        /// <summary>
        /// Returns null when the consent service yields no providers or when no provider key
        /// matches the chosen provider id. Providers other than the social-logins and LDAP ones get
        /// a model whose Providers list stays null.
        /// </summary>
        private async Task<LoginModel> GetLoginModelFromProvider(string companyCode, string clientId, TenancyModes tenancyMode, string message = null)
        {
            var model = new LoginModel()
            {
                CompanyCode = companyCode,
                ClientId = clientId
            };
            var owinContext = Request.GetOwinContext();

            var consentProviders = await this._consentService.GetAuthenticationProviders();
            if (consentProviders != null)
            {
                //Filter providers based on client settings
                var clientProviderId = GetClientRegisteredProviders(clientId, companyCode);
                // In single-tenant mode the client's registration is ignored, and the
                // CelloAuthProviderId setting is used in its place; the same fallback applies when
                // the client has no registered provider.
                if(tenancyMode == TenancyModes.SingleTenant  || string.IsNullOrEmpty(clientProviderId))
                {
                    clientProviderId = AppSettingHelpers.GetValue<string>("CelloAuthProviderId");
                }

                model.Providers = null;
                if (!string.IsNullOrEmpty(message))
                {
                    model.Message = message;
                }

                AuthenticationProvider clientProvider = null;
                // Keys are matched case-insensitively and the first match wins.
                foreach (var provider in consentProviders)
                {
                    if (provider.Key.Equals(clientProviderId, StringComparison.OrdinalIgnoreCase))
                    {
                        clientProvider = provider.Value;
                        break;
                    }
                }

                if(clientProvider == null)
                {
                    return null;
                }

                // Past this check the provider is either the social-logins one or the LDAP one, so
                // the model always gets a Providers list, which may be empty.
                if (!clientProvider.Id.Equals(AppSettingHelpers.GetValue<string>("SocialLoginsProviderId").ToGuid())
                    && !clientProvider.Id.Equals(AppSettingHelpers.GetValue<string>("LDAPAuthProviderId").ToGuid()))
                {
                    return model;
                }

                var consentTypes = await _consentService.GetAuthenticationTypesAsync();

                // The tenant's configured authentication type id, if present, selects a single
                // matching external login for the LDAP provider below.
                var authTypeId = TryGetAuthenticationTypeId(companyCode, null);

                if(model.Providers == null)
                {
                    model.Providers = new List<ExternalLoginProviders>();
                }

                // For the LDAP provider, when the configured type is known to the consent service,
                // only the OWIN type whose caption equals that type's name (ignoring case) is
                // offered, and the method returns at once. If no caption matches, control falls
                // through to the loop.
                if (!clientProvider.Id.Equals(AppSettingHelpers.GetValue<string>("SocialLoginsProviderId").ToGuid())
                    && !string.IsNullOrEmpty(authTypeId) && consentTypes.ContainsKey(authTypeId))
                {
                    var configuredAuthType = consentTypes[authTypeId];

                    var ldapAuthType = owinContext.Authentication.GetAuthenticationTypes(at => !string.IsNullOrEmpty(at.Caption) && at.Caption.EqualsIgnoreCase(configuredAuthType.Name)).FirstOrDefault();
                    
                    if(ldapAuthType != null && configuredAuthType.Name.EqualsIgnoreCase(ldapAuthType.Caption))
                    {
                        AddExternalAuthProvider(companyCode, clientId, model, ldapAuthType, configuredAuthType.ProviderId.ToString());
                        return model;
                    }
                }

                // Only OWIN authentication types with a caption are listed; types without one are
                // never offered as external logins.
                var authTypes = owinContext.Authentication.GetAuthenticationTypes(at => !string.IsNullOrEmpty(at.Caption)).ToArray();

                foreach (var authProvider in authTypes)
                {
                    // When no consent type name matches the caption, FirstOrDefault yields a
                    // default pair whose Value is null, so authTypeKey becomes null instead of
                    // throwing.
                    var authTypeKey = consentTypes.Where(atyp => atyp.Value.Name.Equals(authProvider.Caption, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Value?.ProviderId.ToString();
                    
                    if (model.Providers == null)
                    {
                        model.Providers = new List<ExternalLoginProviders>();
                    }

                    // Entries are added only for the social-logins provider. An LDAP provider that
                    // reached this loop gets an empty Providers list.
                    if (clientProvider.Id.Equals(AppSettingHelpers.GetValue<string>("SocialLoginsProviderId").ToGuid()))
                    {
                        AddExternalAuthProvider(companyCode, clientId, model, authProvider, authTypeKey);
                    }
                }

                return model;
            }

            return null;
        }


        #region Sign In Specific Methods


        private async Task<IHttpActionResult> DoSignInForClientConnect(CelloAuthenticationContext authNCtx, string authenticationMethod, string idProvider, string providerId = null, string clientId = null)
        {
            // The stored login request carries the return URL and company code that DoSignIn
            // needs. Without it the user is sent back to the client with an error.
            CelloAuthorizationContext signInMessage = LoadLoginRequestMessage();

            if (signInMessage == null || string.IsNullOrEmpty(signInMessage.ReturnUrl))
            {
                return RedirectToClientOnError(AuthenticationResource.msg_LoginCookieEmpty, true);
            }

            // This value becomes the identity's authentication type and the "idp" claim, and
            // DoSignIn signs out under it; the "iss" claim gets idProvider instead.
            string issuer = "cello";

            // auth_time holds local DateTime ticks, which count 100-nanosecond intervals from year
            // 1, not Unix seconds.
            var claims = new List<Claim>
                {
                    new Claim("sub", authNCtx.Subject),
                    new Claim("name", authNCtx.Name),
                    new Claim(ClaimTypes.Upn, authNCtx.Name),
                    new Claim("amr", authenticationMethod),
                    new Claim("idp", issuer),
                    new Claim("iss", idProvider),
                    new Claim("auth_time", DateTime.Now.Ticks.ToString(), ClaimValueTypes.Integer)
                };

            // Redirect claims are appended after the base claims, so a claim type present in both
            // appears twice.
            if(authNCtx.RedirectClaims != null && authNCtx.RedirectClaims.Count > 0)
            {
                claims.AddRange(authNCtx.RedirectClaims);
            }

            return await DoSignIn(authNCtx, providerId, clientId, signInMessage, issuer, claims);
        }

        /// <summary>
        /// Mutates the caller's claim list before building the identity. When both
        /// authNCtx.ProviderId and providerId are set, the identity carries two "provider_id"
        /// claims, and providerId is also copied to "ext_provider_id" and "auth_type_id".
        /// </summary>
        private async Task<IHttpActionResult> DoSignIn(CelloAuthenticationContext authNCtx, string providerId, string clientId, CelloAuthorizationContext signInMessage, string issuer, List<Claim> claims)
        {
            if (!string.IsNullOrEmpty(authNCtx.ProviderId))
            {
                claims.Add(new Claim("provider_id", authNCtx.ProviderId));
            }
            if (!string.IsNullOrEmpty(providerId))
            {
                claims.Add(new Claim("provider_id", providerId));
                claims.Add(new Claim("ext_provider_id", providerId));
                claims.Add(new Claim("auth_type_id", providerId));
            }
            if (!string.IsNullOrEmpty(clientId))
            {
                claims.Add(new Claim("client_id", clientId));
            }
            if (!string.IsNullOrEmpty(signInMessage.CompanyCode))
            {
                claims.Add(new Claim("company_code", signInMessage.CompanyCode));
            }

            ClaimsIdentity identity = new ClaimsIdentity(claims, issuer);
            ClaimsPrincipal claimsPrincipal = new ClaimsPrincipal(identity);
            identity = claimsPrincipal.Identities.First();

            IOwinContext context = Request.GetOwinContext();

            // Signs out under the same authentication type before signing in, so an earlier
            // sign-in under that type is cleared in this response and replaced by the new grant.
            context.Authentication.SignOut(issuer);

            // With a client id, the sign-in happens only if the client is found; an unknown client
            // still gets the redirect but no SignIn call. Expiry is now plus AccessTokenLifetime
            // seconds: a lifetime of 3600 expires one hour later, and a null lifetime gives 0, so
            // it expires immediately.
            if (!string.IsNullOrEmpty(clientId))
            {
                ClientDetail client = await _clientService.GetAsync(clientId);
                if (client != null)
                {
                    var props = new AuthenticationProperties
                    {
                        ExpiresUtc = new DateTimeOffset?(new DateTimeOffset(DateTime.UtcNow.AddSeconds(client.AccessTokenLifetime.GetValueOrDefault())))
                    };

                    context.Authentication.SignIn(props, identity);
                }
            }
            else
            {
                context.Authentication.SignIn(identity);
            }
            identity.RegisterLogin();

            // Clears the stored request message that LoadLoginRequestMessage read.
            ClearLoginRequestMessage();

            return new RedirectResponse(signInMessage.ReturnUrl);
        }

        #endregion


        #region Client Context Validations

        /// <summary>
        /// Checks run in order and the first failure returns its error view; null means every check
        /// passed. A null model gets a fresh view model carrying only the message. Passwords are
        /// skipped when skipPasswords is set. A first-time password change fails when ProviderId is
        /// set and differs from the CelloAuthProviderId setting.
        /// </summary>
        private async Task<IHttpActionResult> ValidateLoginInputParameters(LoginViewModel loginViewModel, bool skipPasswords = false, bool isFirsttime = false, bool isChangePassword = false, UserStatus status = UserStatus.None)
        {
            if (loginViewModel == null)
            {
                return new LoginViewResult<LoginViewModel>(new LoginViewModel { Message = AuthenticationResource.msg_LoginParamsInvalid });
            }
            else if (string.IsNullOrEmpty(loginViewModel.State))
            {
                return ErrorLoginViewResult(loginViewModel, AuthenticationResource.msg_RequestStale, status);
            }
            else if (string.IsNullOrEmpty(loginViewModel.CompanyCode) || string.IsNullOrEmpty(loginViewModel.UserName))
            {
                return ErrorLoginViewResult(loginViewModel, AuthenticationResource.msg_LoginParamsInvalid, status);
            }
            else if (!skipPasswords && string.IsNullOrEmpty(loginViewModel.Password))
            {
                return ErrorLoginViewResult(loginViewModel, AuthenticationResource.msg_PasswordInvalid, status);
            }
            else if (isFirsttime && isChangePassword && !string.IsNullOrEmpty(loginViewModel.ProviderId)
                && !loginViewModel.ProviderId.EqualsIgnoreCase(AppSettingHelpers.GetValue<string>("CelloAuthProviderId")))
            {
                return ErrorLoginViewResult(loginViewModel, AuthenticationResource.msg_PasswordChangeFailed, status);
            }

            return null;
        }

        private async Task<IHttpActionResult> SecurityQuestionsValidationForLogin(LoginViewModel loginViewModel)
        {
            // Every failure shows the model with the ForgotSecurityQuestions status and its target
            // URI, so the user stays on the security question step.
            string targetUri = GetStatusBasedTargetUri(UserStatus.ForgotSecurityQuestions, string.Empty);

            if (string.IsNullOrEmpty(loginViewModel.SecurityQuestion))
            {
                return new LoginViewResult<LoginModel>(
                    GetLoginModelFromViewModel(
                        loginViewModel, AuthenticationResource.msg_InvalidSecurityQuestions,
                        UserStatus.ForgotSecurityQuestions, targetUri));
            }
            else if (string.IsNullOrEmpty(loginViewModel.SecurityAnswer))
            {
                return new LoginViewResult<LoginModel>(
                    GetLoginModelFromViewModel(
                        loginViewModel, AuthenticationResource.msg_InvalidSecurityAnswer,
                        UserStatus.ForgotSecurityQuestions, targetUri));
            }
            else if (string.IsNullOrEmpty(loginViewModel.NewPassword) || string.IsNullOrEmpty(loginViewModel.ConfirmPassword)
                || !loginViewModel.NewPassword.EqualsIgnoreCase(loginViewModel.ConfirmPassword))
            {
                return new LoginViewResult<LoginModel>(
                    GetLoginModelFromViewModel(
                        loginViewModel, AuthenticationResource.msg_PasswordSecurityCheckFailed,
                        UserStatus.ForgotSecurityQuestions, targetUri));
            }

            return null;
        }

        /// <summary>
        /// Returns null when the new and confirm passwords are both present and match. When
        /// comparePasswords is set, the new password must also differ from the current Password
        /// under the same comparison. Both failures show the same message with the given status and
        /// its target URI.
        /// </summary>
        private async Task<IHttpActionResult> PasswordsValidationForLogin(LoginViewModel loginViewModel, UserStatus status, bool comparePasswords)
        {
            string targetUri = GetStatusBasedTargetUri(status, string.Empty);

            if (string.IsNullOrEmpty(loginViewModel.NewPassword) || string.IsNullOrEmpty(loginViewModel.ConfirmPassword)
               || !loginViewModel.NewPassword.EqualsIgnoreCase(loginViewModel.ConfirmPassword))
            {
                return new LoginViewResult<LoginModel>(
                    GetLoginModelFromViewModel(
                        loginViewModel, AuthenticationResource.msg_PasswordSecurityCheckFailed, status, targetUri));
            }
            else if (comparePasswords && loginViewModel.Password.EqualsIgnoreCase(loginViewModel.NewPassword))
            {
                return new LoginViewResult<LoginModel>(
                    GetLoginModelFromViewModel(
                        loginViewModel, AuthenticationResource.msg_PasswordSecurityCheckFailed, status, targetUri));
            }

            return null;
        }

        #endregion
    }
}

/*
 * Handles two sign-in flows: the callback after a login at an external identity provider, and a
 * password change posted from the login form. The external flow takes an optional "sub" claim from
 * the CelloOpenId authentication and the external identity from "cello.ext". It then matches the
 * provider name to an authentication type through the consent service and either signs the user
 * in, starts registration, or shows an error login view. The password flow validates the inputs
 * and asks the user service to change the password. On error it redisplays the form; otherwise it
 * signs in with the new password.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Extensions;
using NorbeVex.AuthServer.Core.Models.Authentication;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.AuthServer.Core.Models.Identity;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.AuthServer.Core.Results.Login;
using NorbeVex.AuthorizationServer.Localization;
using NorbeVex.AuthorizationServer.Models;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using NorbeVex.AuthServer.Core.Models;

namespace NorbeVex.AuthorizationServer.Controllers
{
    public partial class AuthenticationController : CelloApiController
    {
        [Route(Constants.AuthRoutes.CelloExternalGetRoute, Name = "CelloExternalGet")]
        public async Task<IHttpActionResult> CelloExternalGet([FromUri]string companyCode, [FromUri]string client_Id, [FromUri]string providerName, [FromUri(Name = "provider-id")]string providerid)
        {
            CompanyCode = companyCode;
            var requestParameters = Request.RequestUri.ParseQueryString();
            var owinContext = Request.GetOwinContext();
            string email = null;

            // When this separate authentication yields a "sub" claim, its value becomes the user
            // key sent to AuthenticateExternalAsync; otherwise the external identity's ProviderId
            // is used.
            var owinAuthContext = await owinContext.Authentication.AuthenticateAsync("CelloOpenId");
            if (owinAuthContext != null && owinAuthContext.Identity != null && owinAuthContext.Identity.IsAuthenticated)
            {
                var emailClaim = owinAuthContext.Identity.Claims.Where(c => c.Type.Equals("sub")).FirstOrDefault();
                if (emailClaim != null && emailClaim != null)
                {
                    email = emailClaim.Value;
                }
            }

            var result = await owinContext.Authentication.AuthenticateAsync("cello.ext");

            // A null result, a missing identity, or an identity with zero claims all count as a
            // failed external login.
            if (result == null || result.Identity == null || !result.Identity.Claims.Any())
            {
                var errorMsg = AuthenticationResource.ex_AuthFailed;
                var errorDictionary = AppSettingHelpers.IdProviderErrorKeys;
                // For a provider with configured error keys, the message is built from those keys
                // found in the query string. For example, keys error and error_description with
                // only error=access_denied present gives "Error Code : error and Message :
                // access_denied". Several matches are appended with no separator. If no key is
                // present, the message becomes an empty string in place of the default.
                if (errorDictionary != null && errorDictionary.ContainsKey(providerName))
                {
                    var keyValues = new StringBuilder();
                    errorDictionary[providerName].ForEach(v =>
                    {
                        if (!string.IsNullOrEmpty(requestParameters[v]))
                        {
                            keyValues.AppendFormat("Error Code : {0} and Message : {1}", v, requestParameters[v]);
                        }
                    });
                    errorMsg = keyValues.ToString();
                }

                return await ErrorLoginViewResult(companyCode, client_Id, errorMsg);
            }

            var externalUserClaims = TransformExternalClaims(result);
            // Logs the claim types and the claim values as two comma-joined lists in matching
            // order.
            ReportingService.Report(string.Format(CultureInfo.InvariantCulture, "claims:{0} & values: {1}", string.Join(",", externalUserClaims.Select(x => x.Type).ToList()), string.Join(",", externalUserClaims.Select(x => x.Value).ToList())));
            string authenticationType = null;
            var providers = await _consentService.GetAuthenticationTypesAsync(new[] { providerid });
            if (providers.IsNullOrEmpty())
            {
                return await ErrorLoginViewResult(companyCode, client_Id, AuthenticationResource.msg_NoAuthTypeMatched);
            }

            // The first provider whose Name or Description equals providerName, ignoring case,
            // wins. If none match, authenticationType stays null and is still passed to
            // GetExternalIdentity.
            foreach (var keyValuePair in providers)
            {
                if (keyValuePair.Value.Name.EqualsIgnoreCase(providerName) || keyValuePair.Value.Description.EqualsIgnoreCase(providerName))
                {
                    authenticationType = keyValuePair.Key;
                    break;
                }
            }

            var externalIdentity = GetExternalIdentity(externalUserClaims.ToList(), providerid, authenticationType);
            if (externalIdentity == null)
            {
                return await ErrorLoginViewResult(companyCode, client_Id, AuthenticationResource.msg_NoExternalAccountMatch);
            }

            // The "sub" value read at the start takes precedence over the provider's own id as the
            // user key.
            var authenticationContext = await _userService.AuthenticateExternalAsync(email ?? externalIdentity.ProviderId, companyCode, client_Id, externalIdentity);

            if (authenticationContext == null)
            {
                return await ErrorLoginViewResult(companyCode, client_Id, AuthenticationResource.msg_NoExternalAccountMatch);
            }

            // Registration is checked before IsError, so a context that needs registration goes to
            // DoRegistration whatever its error flag. The claims are logged one per line first.
            if (authenticationContext.UserAuthenticationStatus == UserStatus.RequiresRegistration)
            {
                string eClaims = Environment.NewLine;
                ReportingService.Report(string.Join(eClaims, externalUserClaims.Select(eC => $"Claim Name: {eC.Type} & claim Value: {eC.Value}")));
                return await DoRegistration(companyCode, client_Id, providerName, providerid, externalUserClaims, authenticationType, providers);
            }

            if (authenticationContext.IsError)
            {
                return await ErrorLoginViewResult(companyCode, client_Id, authenticationContext.ErrorMessage);
            }

            // Only a context that is neither a registration case nor an error reaches sign-in,
            // tagged as an "external" login.
            return await SignInAndRedirect(authenticationContext, "external", authenticationContext.Provider, providerid, client_Id);
        }


        [Route("UpdatePassword", Name = "UpdatePassword")]
        public async Task<IHttpActionResult> UpdatePassword(LoginViewModel loginViewModel)
        {
            // Sanitizing runs before the null check. A null model leaves CompanyCode null and is
            // replaced by a placeholder that already carries the InvalidUsernamePassword status.
            InputSanitizer.SanitizeInputs(loginViewModel);

            CompanyCode = loginViewModel?.CompanyCode;
            // The "f" format turns the enum value into its name, which is used as the message
            // text.
            loginViewModel = loginViewModel ?? new LoginViewModel { Status=UserStatus.InvalidUsernamePassword, Message= UserStatus.InvalidUsernamePassword.ToString("f") };

            // Login parameters are checked before the password-change fields, and the first
            // non-null result is returned as is.
            var errorResult = await ValidateLoginInputParameters(loginViewModel);
            if (errorResult != null)
            {
                return errorResult;
            }

            errorResult = await ValidatePasswordChangeInputs(loginViewModel);
            if (errorResult != null)
            {
                return errorResult;
            }

            var authenticationContext = await _userService.UpdateUserPassword(loginViewModel);

            // A null context skips this branch and falls through to sign-in.
            if (authenticationContext != null && authenticationContext.IsError)
            {
                // The redisplayed form posts back to this same action with a fresh state token and
                // the service's error message.
                var postbackUri = Request.GetUrlHelper().Route("UpdatePassword", new Dictionary<string, object>());
                var model = new LoginModel
                {
                    CompanyCode = loginViewModel.CompanyCode,
                    UserName = loginViewModel.UserName,
                    ProviderId = loginViewModel.ProviderId,
                    Message = authenticationContext.ErrorMessage,
                    Status = UserStatus.InvalidUsernamePassword,
                    State = _stateTokenGenerator.GenerateToken(),
                    PostbackUrl = postbackUri
                };
                return new LoginViewResult<LoginModel>(model);
            }

            // Copying ConfirmPassword into Password makes AuthenticateAndSignIn log in with the
            // newly set password, not the value Password held before.
            loginViewModel.Password = loginViewModel.ConfirmPassword;

            return await AuthenticateAndSignIn(loginViewModel);
            
        }

    }
}

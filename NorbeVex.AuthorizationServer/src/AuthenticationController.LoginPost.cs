/*
 * Handles the password login post and the follow-up to an external-provider sign-in. LoginPost
 * authenticates through the user service. On success it attaches an authentication-context claim
 * and hands off to SignInAndRedirect. On failure it either rebuilds the login view with a status,
 * a message and a fresh state token, or sends a registered caller to its client's first redirect
 * URI. ExternalLoginCallback checks the client, resolves the tenant from the company code and
 * requires the tenant's AllowUserRegistration setting before filling a registration model from the
 * provider's claims; its failures go through ErrorLoginViewResult.
 */
using NorbeVex.AuthorizationServer.Localization;
using NorbeVex.AuthorizationServer.Models;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Extensions;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Authentication;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.AuthServer.Core.Results.Login;
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Owin.Security;
using NorbeVex.ServiceContracts;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Owin;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web.Http;

namespace NorbeVex.AuthorizationServer.Controllers
{
    #region Authentication Controller

    public partial class AuthenticationController : CelloApiController
    {
        #region Actions

        /// <summary>
        /// Builds the registration view for a user authenticated by an external provider.
        /// </summary>
        /// <returns>The result.</returns>
        private async Task<IHttpActionResult> ExternalLoginCallback(string companyCode, string client_Id, string providerName, string providerid, IEnumerable<Claim> claims, string authTypeId, Dictionary<string, AuthenticationType> authTypes)
        {
            // Get Client for Given Client Id
            var client = await _clientService.GetAsync(client_Id);
            // An unknown client id, or a client with an empty TenantId, ends here before any
            // tenant lookup.
            if (client == null || client.TenantId.IsEmpty())
            {
                return await ErrorLoginViewResult(companyCode, client_Id, AuthenticationResource.msg_AuthProviderLogoutFailed);
            }

            // The tenant is resolved from the company code, not from the client's TenantId, and
            // the two are not compared.
            var tenantId = _tenantService.GetTenantIdFromTenantCode(companyCode);

            if (string.IsNullOrEmpty(tenantId))
            {
                return await ErrorLoginViewResult(companyCode, client_Id, AuthenticationResource.msg_InvalidCompanyCode);
            }

            var consenSetting = _settingsService.Get(tenantId);

            // Registration is refused when the setting is missing or empty, and when it is false.
            // Convert.ToBoolean accepts only "True" or "False" in any letter case, so any other
            // text throws a FormatException instead of reaching the error view.
            if (string.IsNullOrEmpty(consenSetting.GetValue(SettingAttributeConstants.AllowUserRegistration))
                || !Convert.ToBoolean(consenSetting.GetValue(SettingAttributeConstants.AllowUserRegistration)))
            {
                return await ErrorLoginViewResult(companyCode, client_Id, AuthenticationResource.msg_InvalidUser_RequireRegistration);
            }

            // PostbackUrl is the "Register" route, so the form posts back there. The authTypes
            // indexer throws KeyNotFoundException when authTypeId is not a key, so the caller must
            // pass a configured type id.
            var model = new UserRegistrationInfo
            {
                State = this._stateTokenGenerator.GenerateToken(),
                PostbackUrl = this.Request.GetUrlHelper().Route("Register", new { }),
                ClientId = client.Id.ToString(),
                ClientName = client.Name,
                TenantId = tenantId,
                CompanyCode = companyCode,
                ProviderId = providerid,
                ProviderName = providerName,
                AuthenticationTypeId = authTypeId,
                AuthenticationType = authTypes[authTypeId].Name
            };

            // Both the full ClaimTypes.Email URI and the short "email" type count. The first
            // matching claim wins even if later ones differ, and an empty value leaves EmailId
            // unset.
            var emailClaim = claims.FirstOrDefault(x => x.Type == ClaimTypes.Email || x.Type == "email");
            if (emailClaim != null && !string.IsNullOrEmpty(emailClaim.Value))
            {
                model.EmailId = emailClaim.Value;
            }

            var nameClaim = claims.FirstOrDefault(x => x.Type == ClaimTypes.Name || x.Type == "name");
            if (nameClaim != null && !string.IsNullOrEmpty(nameClaim.Value))
            {
                model.UserName = nameClaim.Value;
            }

            // Given name, surname and name identifier are matched only by their full claim URIs,
            // ignoring case, so short claim types for these fields are not picked up.
            var firstNameClaim = claims.FirstOrDefault(c => c.Type.EqualsIgnoreCase("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname"));
            if (firstNameClaim != null && !string.IsNullOrEmpty(firstNameClaim.Value))
            {
                model.FirstName = firstNameClaim.Value;
            }

            var lastNameClaim = claims.FirstOrDefault(c => c.Type.EqualsIgnoreCase("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname"));
            if (lastNameClaim != null && !string.IsNullOrEmpty(lastNameClaim.Value))
            {
                model.LastName = lastNameClaim.Value;
            }

            // The provider's subject id becomes ProviderUserId, which is separate from ProviderId,
            // the identifier of the provider itself.
            var idClaim = claims.FirstOrDefault(c => c.Type.EqualsIgnoreCase("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier"));
            if (idClaim != null && !string.IsNullOrEmpty(idClaim.Value))
            {
                model.ProviderUserId = idClaim.Value;
            }

            return new RegistrationResult(model);
        }

        /// <summary>
        /// Login Endpoint
        /// </summary>
        /// <returns></returns>
        [Route("Login", Name = "LoginPost")]
        [Filters.AuthorizeClientActionFilter]
        [HttpPost]
        public async Task<IHttpActionResult> LoginPost(LoginViewModel loginViewModel, UserStatus status = UserStatus.None, bool isRegistered = false)
        {
            // Only the company code and the user name go into the report, never the password.
            ReportingService.Report(string.Format("logging in user details : {0}-{1}", loginViewModel.CompanyCode, loginViewModel.UserName));
            var context =
                await
                    _userService.AuthenticateUserAsync(loginViewModel.CompanyCode, loginViewModel.UserName,
                        loginViewModel.Password);

            if (!context.IsError)
            {
                // On success the user is signed in at once and no view model is built; the sign-in
                // takes the user's tenant (for its lockout checks) from the company code here.
                context.AuthenticationClaim = new MetaDataAttribute() { Id = Guid.NewGuid().ToString(), UserId = loginViewModel.UserName, Value = ConfigurationManager.AppSettings["AuthTypeId"], Title = "AuthNContext" };
                // The data key is the tenant claim type joined directly to the code claim type,
                // with no separator.
                context.AuthenticationClaim.DataCollection.Add(CelloClaimTypes.Tenant + CelloClaimTypes.Code, loginViewModel.CompanyCode);
                return
                    await
                        SignInAndRedirect(context, "CelloOpenId", "CelloOpenId", loginViewModel.AuthenticationTypeId,
                            loginViewModel.ClientId);
            }

            // The postback target comes from the status argument passed to this action, not from
            // the status the authentication just returned.
            var targetUri = GetStatusBasedTargetUri(status, context.ErrorMessage);

            // A non-None status from authentication takes precedence over the isRegistered branch
            // below.
            if (context.UserAuthenticationStatus != UserStatus.None)
            {
                loginViewModel.Status = context.UserAuthenticationStatus;
                // The "F" format gives the enum member name as the message text, or
                // comma-separated names for combined values.
                loginViewModel.Message = context.UserAuthenticationStatus.ToString("F");
                loginViewModel.State = _stateTokenGenerator.GenerateToken();

                // ProviderId falls back to the CelloAuthProviderId app setting when the form did
                // not supply one.
                var vm = new LoginModel()
                {
                    Message = loginViewModel.Message,
                    ClientId = loginViewModel.ClientId,
                    CompanyCode = loginViewModel.CompanyCode,
                    ProviderId = loginViewModel.ProviderId ?? AppSettingHelpers.GetValue<string>("CelloAuthProviderId"),
                    State = _stateTokenGenerator.GenerateToken(),
                    UserName = loginViewModel.UserName,
                    PostbackUrl = targetUri,
                    AuthenticationTypeId = loginViewModel.AuthenticationTypeId
                };

                vm.Status = loginViewModel.Status;
                // AccessKey mirrors this view's own State token, which is generated separately
                // from the one stored on loginViewModel.State above.
                vm.AccessKey = vm.State;

                return new LoginViewResult<LoginModel>(vm);
            }
            else if (isRegistered)
            {
                //Client with client id, assumed to be registered.
                var client = await _clientService.GetAsync(loginViewModel.ClientId);
                // Only a found client with a non-empty RedirectUris string qualifies; otherwise
                // control falls through to the plain login view.
                if (client != null && !string.IsNullOrEmpty(client.RedirectUris))
                {
                    var serializer = ServiceLocator.Resolve<ISerializer>("JsonStringSerializer");
                    // RedirectUris holds a JSON list of strings, and the first entry is used. An
                    // empty list gives a null redirect target.
                    var redirectUris = serializer.DeserializeFromString<List<string>>(client.RedirectUris);
                    return new RegistrationSuccessResult(redirectUris.FirstOrDefault());
                }
            }

            // Reached on a failed login whose status is None when no registration redirect
            // applied, whether or not isRegistered was set.
            var viewModel = new LoginModel()
            {
                ClientId = loginViewModel.ClientId,
                AccessKey = loginViewModel.AccessKey,
                Status = context.UserAuthenticationStatus,
                Message = context.ErrorMessage,
                CompanyCode = loginViewModel.CompanyCode,
                UserName = loginViewModel.UserName,
                State = _stateTokenGenerator.GenerateToken(),
                ProviderId = loginViewModel.ProviderId ?? AppSettingHelpers.GetValue<string>("CelloAuthProviderId"),
                AuthenticationTypeId = loginViewModel.AuthenticationTypeId,
                PostbackUrl = targetUri
            };

            // The AccessKey copied from the form is overwritten, so the view carries its new state
            // token as its key.
            viewModel.AccessKey = viewModel.State;

            return new LoginViewResult<LoginModel>(viewModel);
        }

        #endregion Actions

        #region Utilities

        /// <summary>
        /// Builds the client specific login view carrying the given error message
        /// </summary>
        /// <param name="companyCode">Company Code</param>
        /// <param name="clientId">Requested clientId</param>
        /// <param name="errorMessage">Message to show</param>
        /// <returns></returns>
        private async Task<IHttpActionResult> ErrorLoginViewResult(string companyCode, string clientId, string errorMessage)
        {
            // The tenancy mode is passed as its enum default, so no specific tenancy mode is
            // chosen for this view.
            var model = await SetClientSpecificLogin(companyCode, clientId, default(TenancyModes), errorMessage);
            // An access key already set by SetClientSpecificLogin is kept; only a null one is
            // replaced with a new token.
            model.AccessKey = model.AccessKey ?? _stateTokenGenerator.GenerateToken();
            return new LoginViewResult<LoginModel>(model);
        }

        /// <summary>
        /// Ensures the provider name has matching name from available authentication types
        /// </summary>
        /// <param name="array">configured authentication types</param>
        /// <param name="authProvider">match entry point</param>
        private static void EnsureAuthenticationType(Dictionary<string, AuthenticationType> array, AuthenticationDescription authProvider)
        {
            // Matches on the type's Name ignoring case. FirstOrDefault on a dictionary yields a
            // default pair whose Key is null when nothing matches, which the next check relies on.
            var atyp = array.FirstOrDefault(at => at.Value.Name.Equals(authProvider.Caption, StringComparison.OrdinalIgnoreCase));
            if (atyp.Key != null)
            {
                // The caption is rewritten to the dictionary key, the authentication type id, so
                // it can later index the same dictionary. With no match the caption is left
                // unchanged.
                authProvider.Caption = atyp.Key;
            }
        }

        #endregion Utilities
    }

    #endregion Authentication Controller
}

using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.Google;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Models.Authentication;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Extensions;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Results.Login;
using NorbeVex.AuthorizationServer.Localization;
using System.Resources;
using NorbeVex.AuthorizationServer.Models;

namespace NorbeVex.AuthorizationServer.Controllers
{
    /// <summary>
    /// Provides user authentication service to the clients.
    /// </summary>
    public partial class AuthenticationController : CelloApiController
    {


        /// <summary>
        /// Displays login page. Supports different tenancy modes.
        /// </summary>
        /// <param name="message">An encrypted login request message from the client application.</param>
        /// <returns>Returns login view result.</returns>
        [HttpGet, Route("Login", Name = "GetLogin")]
        public async Task<IHttpActionResult> Login(string message)
        {
            string clientId;

            //Reads the stored login request message if there is no message.
            var status = !string.IsNullOrEmpty(message) ? this.SaveLoginRequestMessage(message, out clientId) : this.VerifyLoginRequestMessage(out clientId);

            // The company code is set before the checks so that the error redirect and sign-out
            // below can use it.
            this.CompanyCode = status;

            // Either value missing means the login session is unusable, so all login cookies and
            // the stored message are cleared before returning to the client.
            if (string.IsNullOrEmpty(status) || string.IsNullOrEmpty(clientId))
            {
                // Clears the external cookie to sign out the user
                this.Request.GetOwinContext().Authentication.SignOut("cello.ext", "cello");

                //Clears the login cookie
                this.ClearLoginCookie();

                //Clears the request message if exists.
                this.ClearLoginRequestMessage();

                return this.RedirectToClientOnError(Localization.AuthenticationResource.msg_SessionExpiredOrInvalid, true);
            }
            //Handle tenancy specific login initialization.
            var configurationValue = AppSettingHelpers.GetValue<string>("EnabledTenancyMode");
            // An unparsable or missing setting leaves the default TenancyModes value, which takes
            // the default branch below.
            TenancyModes enabledtenancymode = default(TenancyModes);

            Enum.TryParse(configurationValue, true, out enabledtenancymode);

            var loginViewModel = await this.SetClientSpecificLogin(status, clientId, enabledtenancymode);

            // Sets the login model
            var loginModel = loginViewModel;

            if (loginModel != null)
            {
                //Generate random state token.
                loginModel.State = this._stateTokenGenerator.GenerateToken();
            }
            var returnUrl = this.GetClientRegisteredProviders(clientId, status);

            switch (enabledtenancymode)
            {
                case TenancyModes.MultiTenancy:
                    this.InitLocalLogin(loginModel);
                    break;
                default:
                    // loginModel is dereferenced here without a null check, unlike the State
                    // assignment above, so SetClientSpecificLogin must return a model outside
                    // Multiple mode.
                    if (loginModel.Providers != null && loginModel.Providers.Count == 1)
                    {
                        // With a single social or LDAP provider the login page is skipped and the
                        // user goes straight to that provider's challenge.
                        if (returnUrl.EqualsIgnoreCase(AppSettingHelpers.GetValue<string>("SocialLoginsProviderId")) || returnUrl.EqualsIgnoreCase(AppSettingHelpers.GetValue<string>("LDAPAuthProviderId")))
                        {
                            var provider = loginModel.Providers[0];
                            loginModel.Provider = provider.Name;
                            return this.RedirectToRoute("loginexternal", new
                            {
                                provider = provider.ProviderId,
                                providerName = provider.Name,
                                companyCode = loginModel.CompanyCode,
                                client_Id = loginModel.ClientId
                            });
                        }
                    }
                    // && binds tighter than ||, so local login is used either for exactly one
                    // provider matching CelloAuthProviderId or for no providers at all; other
                    // combinations fall through to the view unchanged.
                    if (loginModel.Providers != null && loginModel.Providers.Count == 1 && returnUrl.EqualsIgnoreCase(AppSettingHelpers.GetValue<string>("CelloAuthProviderId"))
                        || (loginModel.Providers == null || loginModel.Providers.Count < 1))
                    {
                        loginModel.AuthenticationTypeId = AppSettingHelpers.GetValue<string>("CelloAuthProviderId");
                        this.InitLocalLogin(loginModel);
                    }
                    break;
            }

            // Shows the login view
            return new LoginViewResult<LoginModel>(loginModel);
        }

        /// <summary>
        /// Challenges an external authentication provider.
        /// </summary>
        /// <param name="provider">The provider name.</param>
        /// <param name="companyCode">The company code.</param>
        /// <param name="client_Id">The client id.</param>
        /// <param name="providerid">The provider id.</param>
        /// <returns>Returns Http status code.</returns>
        [HttpGet, Route("Provider/{provider}", Name = "loginexternal")]
        public async Task<IHttpActionResult> ExternalLogin(string provider, string companyCode, string client_Id, string providerid)
        {
            // Environment.Add throws if the key already exists, so these keys must not be set
            // earlier in the same request.
            this.Request.GetOwinContext().Environment.Add("provider", provider);
            this.Request.GetOwinContext().Environment.Add("providerid", providerid);

            string client = null;

            //Tries to fetch client id value.
            var status = this.VerifyLoginRequestMessage(out client);

            // When no stored login request exists, the user is sent back to the registered client
            // URI instead of being refused outright.
            if (string.IsNullOrEmpty(client) || string.IsNullOrEmpty(status))
            {
                //Gets client detail.
                var clientDetail = await this._clientService.GetAsync(client_Id);
                if (clientDetail != null)
                {
                    if (!string.IsNullOrEmpty(clientDetail.Uri))
                    {
                        return this.Redirect(clientDetail.Uri);
                    }
                }
            }

            // The client id from the query must match the stored login request exactly
            // (case-sensitive), so a link cannot switch clients.
            if (string.IsNullOrEmpty(client) || !client.Equals(client_Id))
            {
                return Unauthorized();
            }

            // Company codes compare without case, unlike the client id above.
            if (!string.Equals(status, companyCode, StringComparison.OrdinalIgnoreCase))
            {
                return Unauthorized();
            }

            this.CompanyCode = companyCode;
            var authProperties = new AuthenticationProperties();
            var owincontext = this.Request.GetOwinContext();

            // These values come back as route values on the callback, so its route template must
            // accept the same names.
            object state = new { companyCode = companyCode, clientId = client_Id, providerName = provider, providerId = providerid, returnUrl = "login" };
            authProperties.RedirectUri = Url.Route("LoginExternalCallback", state);

            // Initiate external Authentication from here
            owincontext.Authentication.Challenge(authProperties, provider);

            // This needs to be here as the aspnet webapi framework throws error if no response gets returned.
            return Unauthorized();
        }


        /// <summary>
        /// Performs form based user authentication. This method is exposed to be called by other applications to perform user authentication with email id and passwords.
        /// </summary>
        /// <param name="loginViewModel">The login information.Login view model.</param>
        /// <returns>Returns Http action result.</returns>
        [HttpPost, Route("locallogin", Name = "locallogin")]
        public async Task<IHttpActionResult> LocalLogin(LoginViewModel loginViewModel)
        {
            //Sanitize inputs.
            InputSanitizer.SanitizeInputs(loginViewModel);
            this.CompanyCode = loginViewModel.CompanyCode;

            //validate inputs
            var result = await this.ValidateLoginInputParameters(loginViewModel);
            if (result != null)
            {
                return result;
            }

            //Validate stale login.
            if (_loginRequestStaleEnabled && !this._stateTokenGenerator.IsValid(loginViewModel.State))
            {
                // A stale form is shown again with a fresh token and the user name kept; the
                // password is not carried over.
                var loginModel = new LoginModel()
                {
                    UserName = loginViewModel.UserName,
                    Message = Localization.AuthenticationResource.msg_RequestStale,
                    State = this._stateTokenGenerator.GenerateToken(),
                    PostbackUrl = Url.Route("locallogin", null),
                    Provider = "local"
                };
                // AccessKey is set to the same value as the new state token.
                loginModel.AccessKey = loginModel.State;
                return new LoginViewResult<LoginModel>(loginModel);
            }
            return await this.AuthenticateAndSignIn(loginViewModel);
        }

        /// <summary>
        /// Updates first time user credentials by invoking password change from the client.
        /// </summary>
        /// <param name="loginViewModel">The login information.</param>
        /// <returns>Returns Http action result.</returns>
        [HttpPost, Route("firsttimeuser", Name = "firsttimeuser")]
        public async Task<IHttpActionResult> UpdateFirstTimeUser(LoginViewModel loginViewModel)
        {
            //Sanitize inputs.
            InputSanitizer.SanitizeInputs(loginViewModel);
            // CompanyCode is read before the null substitution below, so a null body leaves it
            // null.
            this.CompanyCode = loginViewModel != null ? loginViewModel.CompanyCode : null;

            if (loginViewModel == null)
            {
                // A null body is replaced by a model marked for password change, so validation
                // returns a proper error view instead of throwing.
                loginViewModel = new LoginViewModel() { Message = UserStatus.FirstTimeUser.ToString("F") };
            }

            //Validate inputs.
            IHttpActionResult result = await this.ValidateLoginInputParameters(loginViewModel, true, true, false, UserStatus.FirstTimeUser);

            if (result != null)
            {
                return result;
            }

            //Basic form validations.
            result = await this.ValidateFirsttimeInputs(loginViewModel);
            if (result != null)
            {
                return result;
            }
            //Update passwords.
            var accountContext = await this._userService.UpdateFirsttimeUser(loginViewModel);
            if (accountContext != null && accountContext.IsError)
            {
                loginViewModel.Message = accountContext.ErrorMessage;
                // The form is redisplayed with a new token so the next post is not rejected as
                // stale.
                loginViewModel.State = this._stateTokenGenerator.GenerateToken();
                var postback = this.GetStatusBasedTargetUri(UserStatus.FirstTimeUser, string.Empty);
                return new LoginViewResult<LoginModel>(this.GetLoginModelFromViewModel(loginViewModel, accountContext.ErrorMessage, UserStatus.FirstTimeUser, postback));
            }
            // After a successful change the new password is the current one, so sign-in checks it
            // instead of the old password.
            loginViewModel.Password = loginViewModel.NewPassword;
            return await this.AuthenticateAndSignIn(loginViewModel);
        }
    }
}

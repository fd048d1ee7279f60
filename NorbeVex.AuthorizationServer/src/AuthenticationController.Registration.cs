/*
 * Handles user registration for the authentication controller. It covers a posted registration
 * form and two callbacks that build a pre-filled registration form. RegisterUser validates the
 * posted data and registers the user through the user service. On success it signs the user in; on
 * failure it re-renders the form with the error. SSORegisterCallBack and SocialRegisterCallBack
 * resolve the client, tenant and authentication type from their arguments. They return a
 * RegistrationResult carrying either those values or an error message with every identity field
 * empty. Each rendered form gets a fresh state token and a postback URL pointing at the "Register"
 * route.
 */
namespace NorbeVex.AuthorizationServer.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Http;

    using AuthServer.Core.Ancilliary;
    using NorbeVex.AuthServer.Core.Extensions;
    using AuthServer.Core.Models;
    using AuthServer.Core.Models.Authentication;
    using AuthServer.Core.Models.Clients;
    using AuthServer.Core.Models.Consents;
    using AuthServer.Core.Results;
    using AuthServer.Core.Results.Login;
    using Localization;
    using Models;
    using System.Security.Claims;
    using NorbeVex.AuthServer.Core.SettingsManagement.Models;
    using System.Web.Http.Results;
    using NorbeVex.AuthServer.Core.Models.Status;
    using System.Net.Http;
    using System.IdentityModel.Tokens;
    /// <summary>
    /// Authentication Controller
    /// </summary>
    public partial class AuthenticationController : CelloApiController
    {
        /// <summary>
        /// Accepts the posted registration form; an absent body sends the caller back to the Login
        /// route instead of registering.
        /// </summary>
        [Route("Register", Name = "Register")]
        [HttpPost]
        public async Task<IHttpActionResult> RegisterUser(UserRegistrationInfo registrationInfo)
        {
            // Sanitization runs before the null check below, so the sanitizer is handed a null
            // argument when no body was posted.
            InputSanitizer.SanitizeInputs(registrationInfo);
            // The controller-level company code follows the request and is null when no form was
            // posted.
            CompanyCode = registrationInfo != null ? registrationInfo.CompanyCode : null;
           
            if (registrationInfo == null)
            {
                
                // The stored login request cookie value is passed to the Login route as its
                // "message" route value.
                string request = Request.GetOwinContext().Request.Cookies[LoginRequestCookie];
                
               return RedirectToRoute("Login", new Dictionary<string, object> { { "message", request } });
            }
            else
            {
                // Setting the postback URL here means any form re-rendered below posts back to
                // this same action.
                registrationInfo.PostbackUrl = Request.GetUrlHelper().Route("Register", new { });
                IHttpActionResult validationError = null;

                // The flag passed to validation is true only when the provider matches the
                // configured Cello or LDAP provider id, and false for every other provider.
                if (registrationInfo.ProviderId.EqualsIgnoreCase(AppSettingHelpers.GetValue<string>("CelloAuthProviderId")) ||
                    registrationInfo.ProviderId.EqualsIgnoreCase(AppSettingHelpers.GetValue<string>("LDAPAuthProviderId")))
                {
                    validationError = ValidateRegistrationParameters(registrationInfo,true);
                }
                else
                {
                    validationError = ValidateRegistrationParameters(registrationInfo,false);
                }
                // A non-null result is a ready-made response, so registration stops before the
                // user service is called.
                if (validationError != null) { return validationError; }

                var result = await _userService.Register(registrationInfo);

                // On failure the form comes back with the service's error and a newly generated
                // state token, keeping the user's other entries.
                if (result.IsError)
                {
                    registrationInfo.Message = result.ErrorMessage;
                    registrationInfo.State = _stateTokenGenerator.GenerateToken();
                    return new RegistrationResult(registrationInfo);
                }
                else
                {
                    // The sign-in model uses the configured default password rather than anything
                    // the user entered, and the account is signed in with Active status.
                    LoginViewModel model = new LoginViewModel()
                    {
                        CompanyCode = registrationInfo.CompanyCode,
                        UserName = registrationInfo.UserName,
                        EmailId = registrationInfo.EmailId,
                        Password = AppSettingHelpers.GetValue<string>("DefaultUserPassword"),
                        ClientId = registrationInfo.ClientId
                    };

                    return await AuthenticateAndSignIn(model,UserStatus.Active);
                }

            }
        }

        /// <summary>
        /// Builds the registration form for the single sign-on callback, checking the access key
        /// first and then resolving client, tenant, provider and authentication type in turn. Each
        /// failed step returns the form with only its message.
        /// </summary>
        public async Task<IHttpActionResult> SSORegisterCallBack(string client_id, string company_code, string access_key)
        {
            CompanyCode = company_code;

            // All identity fields start null, so every early return below renders a form carrying
            // only a message, state and postback URL.
            UserRegistrationInfo registrationInfo = new UserRegistrationInfo()
            {
                State = _stateTokenGenerator.GenerateToken(),
                PostbackUrl = Request.GetUrlHelper().Route("Register", new { }),

                ClientId = null,
                ClientName = null,
                TenantId = null,
                CompanyCode = null,
                ProviderId = null,
                ProviderName = null,
                AuthenticationTypeId = null,
                AuthenticationType = null,
            };

            // Validate State
            if (!_stateTokenGenerator.IsValid(access_key))
            {
                registrationInfo.Message = "invalid request ";
                return new RegistrationResult(registrationInfo);
            }

            // This check runs after the access key, so an invalid key wins over missing client or
            // company data.
            if (string.IsNullOrEmpty(client_id) || string.IsNullOrEmpty(company_code))
            {
                registrationInfo.Message = AuthenticationResource.msg_ClientInfoMissing;
                return new RegistrationResult(registrationInfo);
            }


            var client = await _clientService.GetAsync(client_id);

            // The client must exist and have a tenant, but its tenant id is not used afterwards;
            // the tenant id stored on the form comes from the company code lookup below.
            if (client == null || client.TenantId.IsEmpty())
            {
                registrationInfo.Message = AuthenticationResource.msg_ClientInfoMissing;
                return new RegistrationResult(registrationInfo);
            }

            var tenantId = _tenantService.GetTenantIdFromTenantCode(company_code);
            if (string.IsNullOrEmpty(tenantId))
            {
                registrationInfo.Message = AuthenticationResource.msg_CompanyCodeInferenceFailed;
                return new RegistrationResult(registrationInfo);
            }

            // The provider is fixed to the configured Cello provider id, whatever the caller's
            // route was.
            registrationInfo.ProviderId = AppSettingHelpers.GetValue<string>("CelloAuthProviderId");
            var authProviders = await _consentService.GetAuthenticationProviders();
            // Indexing authProviders by this id later is only reached when the key is known to be
            // present.
            if (authProviders == null || authProviders.Count < 1 || (!authProviders.ContainsKey(registrationInfo.ProviderId)))
            {
                registrationInfo.Message = AuthenticationResource.msg_AuthProviderInferenceFailed;
                return new RegistrationResult(registrationInfo);
            }


            var authTypes = await _consentService.GetAuthenticationTypesAsync(registrationInfo.ProviderId);
            // Despite its name, authTypeId holds the first authentication type object whose
            // ProviderId equals the provider id converted to a Guid, or null when none matches.
            var authTypeId = authTypes == null ? null : authTypes.Values.Where(at => at.ProviderId.Equals(registrationInfo.ProviderId.ToGuid())).FirstOrDefault();
            if (authTypes == null || authTypes.Count < 1 || authTypeId == null)
            {
                registrationInfo.Message = AuthenticationResource.msg_AuthProviderInferenceFailed;
                return new RegistrationResult(registrationInfo);
            }

            // The form is filled only after every lookup has succeeded, so a partially resolved
            // form is never returned.
            registrationInfo.ClientId = client.Id.ToString();
            registrationInfo.ClientName = client.Name;
            registrationInfo.TenantId = tenantId;
            registrationInfo.CompanyCode = company_code;

            registrationInfo.ProviderName = authProviders[registrationInfo.ProviderId].Name;
            registrationInfo.AuthenticationTypeId = authTypeId.Id.ToString();
            registrationInfo.AuthenticationType = authTypeId.Name;

            return new RegistrationResult(registrationInfo);
        }


        /// <summary>
        /// Builds the registration form for a social login callback from the caller's email,
        /// company code and provider details and the incoming claims.
        /// </summary>
        public async Task<IHttpActionResult> SocialRegisterCallBack(string email, string companyCode, string client_Id, string providerName, string providerid, IEnumerable<Claim> claims)
        {
            // A null claims argument or no claim with the configured auth-type claim type leaves
            // authTypeClaim null, and the form is returned with an error below.
            var authTypeClaim = claims == null ? null : claims.Where(c => c.Type == AppSettingHelpers.GetValue(NorbeVex.AuthServer.Core.Ancilliary.CelloClaimTypes.AuthTypeId, ""))
                                                                                                                                        .FirstOrDefault();
            // The auth-type id placed on the form is this claim's raw value, not the id of the
            // type matched below.
            var authTypeId = authTypeClaim == null ? null : authTypeClaim.Value;

            // A null map or no type matching providerid leaves authType null, and the form is
            // returned with an error below.
            var authTypes = await _consentService.GetAuthenticationTypesAsync(providerid);
            // Matching compares each type's ProviderId with providerid converted to a Guid; the
            // first match supplies the displayed type name.
            var authType = authTypes == null ? null : authTypes.Values.Where(at => ((at.ProviderId) == providerid.ToGuid())).FirstOrDefault();

            var client = await _clientService.GetAsync(client_Id);
            // The client and the auth type are checked here. The provider comes straight from
            // the caller's arguments.
            if (client == null || client.TenantId.IsEmpty() || authTypeClaim == null || authType == null)
            {
                UserRegistrationInfo errorRegistrationInfo = new UserRegistrationInfo()
                {
                    State = _stateTokenGenerator.GenerateToken(),
                    PostbackUrl = Request.GetUrlHelper().Route("Register", new { }),

                    ClientId = null,
                    ClientName = null,
                    TenantId = null,
                    CompanyCode = null,
                    ProviderId = null,
                    ProviderName = null,
                    AuthenticationTypeId = null,
                    AuthenticationType = null,
                };
                // When the client check and the auth-type check both fail, the client message is
                // shown, since it is tested first.
                errorRegistrationInfo.Message = client == null || client.TenantId.IsEmpty() ? AuthenticationResource.msg_ClientInfoMissing : AuthenticationResource.msg_AuthProviderInferenceFailed;
                return new RegistrationResult(errorRegistrationInfo);
            }

          

            // Unlike the SSO callback, the tenant id comes from the client record, and the email
            // from the caller is pre-filled.
            UserRegistrationInfo registrationInfo = new UserRegistrationInfo()
            {
                State = _stateTokenGenerator.GenerateToken(),
                PostbackUrl = Request.GetUrlHelper().Route("Register", new { }),

                ClientId = client.Id.ToString(),
                ClientName = client.Name,
                TenantId = client.TenantId.ToString(),
                EmailId = email,
                CompanyCode = companyCode,
                ProviderId = providerid,
                ProviderName = providerName,
                AuthenticationTypeId = authTypeId,
                AuthenticationType = authType.Name,
            };

            return new RegistrationResult(registrationInfo);
        }
    }
}

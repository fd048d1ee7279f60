/*
 * Serves the login-side actions of the authorization server: forgot-password, first-time-user
 * update, the external-login callback, registration views and logout, plus the shared sign-in
 * path. Posting actions verify the user through the user service and describe the login in a
 * CelloAuthenticationContext. Its AuthenticationClaim data collection carries the subject and
 * tenant into SignInAndRedirect. That method resolves the user name and tenant, applies the
 * tenant's lockout and password-expiry checks, builds the claims and calls DoSignIn, which signs
 * the identity in through OWIN and redirects to the stored request's return URL. Registration
 * actions build view models instead, and logout clears both sign-ins, the cookies and the stored
 * login request before choosing a target.
 */
using NorbeVex.AuthorizationServer.Localization;
using NorbeVex.AuthorizationServer.Models;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Extensions;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Authentication;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.AuthServer.Core.Models.Identity;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.AuthServer.Core.Results;
using NorbeVex.AuthServer.Core.Results.Login;
using NorbeVex.AuthServer.Core.Results.Logout;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using NorbeVex.Configuration;
using NorbeVex.Library;
using NorbeVex.Library.IdentityProviders;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Notification.NotificationEngine;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceProxies.UserManagement;
using Microsoft.Owin.Security;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace NorbeVex.AuthorizationServer.Controllers
{
	[RoutePrefix("Authentication")]
	public partial class AuthenticationController : CelloApiController
	{
		private const string LoginRequestCookie = "cellologinrequest";
		private readonly IUserService _userService;
		private readonly IExternalClaimsFilter _externalClaimsFilter;
		private readonly IClientService _clientService;
		private readonly IConsentService _consentService;
		private readonly IStateTokenGenerator _stateTokenGenerator;
		/// <summary>
		/// Static, so one value is shared by every instance and is overwritten from the
		/// EnableLoginRequestStale app setting each time a controller is constructed.
		/// </summary>
		private static bool _loginRequestStaleEnabled;

		/// <summary>
		/// Resolves the five services this class declares from the service locator each time a
		/// controller is constructed.
		/// </summary>
		public AuthenticationController()
		{
			_userService = ServiceLocator.Resolve<IUserService>();
			_externalClaimsFilter = ServiceLocator.Resolve<IExternalClaimsFilter>();
			_clientService = ServiceLocator.Resolve<IClientService>();
			_consentService = ServiceLocator.Resolve<IConsentService>();
			_stateTokenGenerator = ServiceLocator.Resolve<IStateTokenGenerator>();
			_loginRequestStaleEnabled = AppSettingHelpers.GetValue<bool>("EnableLoginRequestStale");
		}

		[HttpGet]
		public async Task<IHttpActionResult> ForgotPassword(string accessKey, string clientId, string companyCode)
		{
			CompanyCode = companyCode;
			bool validationResult = true;
			var loginModel = new LoginModel
			{
				Status = UserStatus.ForgotPassword,
				State = _stateTokenGenerator.GenerateToken(),
				AccessKey = accessKey,
				PostbackUrl = Url.Route("ForgotPassword", new Dictionary<string, object>()),
				Provider = "local",
				ProviderId = AppSettingHelpers.GetValue<string>("CelloAuthProviderId"),
				ClientId = clientId,
				CompanyCode = companyCode
			};

			// An empty access key is not an error response: the view comes back with a newly
			// generated key and the access-key-empty message.
			if (string.IsNullOrEmpty(accessKey))
			{
				loginModel.AccessKey = _stateTokenGenerator.GenerateToken();
				loginModel.Status = UserStatus.ForgotPassword;
				loginModel.Message = AuthenticationResource.msg_AccessKeyEmpty;
				return new LoginViewResult<LoginModel>(loginModel);
			}
			else
			{
				// A key the state token generator rejects counts as a stale request and is
				// likewise replaced with a new one.
				if (!_stateTokenGenerator.IsValid(accessKey))
				{
					loginModel.AccessKey = _stateTokenGenerator.GenerateToken();
					loginModel.Status = UserStatus.ForgotPassword;
					loginModel.Message = AuthenticationResource.msg_RequestStale;
					return new LoginViewResult<LoginModel>(loginModel);
				}

			}
			// Only a valid key reaches here, and the view keeps the caller's key with no message.
			return new LoginViewResult<LoginModel>(loginModel);
		}


		[HttpPost]
		[Route("ForgotPassword", Name = "ForgotPassword")]
		public async Task<IHttpActionResult> ForgotPassword(LoginViewModel loginViewModel)
		{
			// The reset always signs in as the local provider with the CelloAuthProviderId
			// provider id. The authentication method stays empty, so the method claims built in
			// SignInAndRedirect carry an empty string.
			string idProvider = IdentityProviderConstants.Local;
			var authenticationMethod = string.Empty;
			CompanyCode = loginViewModel.CompanyCode;
			string providerId = AppSettingHelpers.GetValue<string>("CelloAuthProviderId");
			var authNContext = new CelloAuthenticationContext
			{
				Scheme = idProvider,
				Provider = idProvider,
				ProviderId = providerId,
				CompanyCode = loginViewModel.CompanyCode,
				PostbackUrl = loginViewModel.PostbackUrl,
				UserAuthenticationStatus = loginViewModel.Status
			};

			// SignInAndRedirect reads the user name and tenant from this attribute's data
			// collection. Its Value is the AuthTypeId app setting and its Id is a new GUID on
			// every request.
			authNContext.AuthenticationClaim = new MetaDataAttribute() { Id = Guid.NewGuid().ToString(), UserId = loginViewModel.UserName, Value = ConfigurationManager.AppSettings["AuthTypeId"], Title = "AuthNContext" };
			try
			{
				// The user is signed in only after the security question and answer prove who it is
				// (the same check sets the new password); SignInAndRedirect takes the subject from here.
				var verified = await _userService.ChangePasswordWithSecurityCheck(loginViewModel);
				// A service-reported error goes to the login error view with the service's
				// message, and the user is not signed in.
				if (verified.IsError)
					return await ErrorLoginViewResult(loginViewModel.CompanyCode, loginViewModel.ClientId, verified.ErrorMessage);
				authNContext.AuthenticationClaim.DataCollection.Add(CelloClaimTypes.Subject, verified.Subject);
				// The request's context values travel in the same collection as the subject into
				// SignInAndRedirect.
				foreach (var authctxdatum in GetCommonRequestingContextClaims())
					authNContext.AuthenticationClaim.DataCollection.Add(authctxdatum.Key, authctxdatum.Value);
				// Provider id and client id both come from the context; the initializer above sets
				// ProviderId but not ClientId.
				return await SignInAndRedirect(authNContext, authenticationMethod, idProvider, authNContext.ProviderId, authNContext.ClientId);
			}
			catch (Exception ex)
			{
				// Any exception, from the service or from the sign-in, ends in the login error
				// view showing the exception message.
				return await ErrorLoginViewResult(loginViewModel.CompanyCode, loginViewModel.ClientId, ex.Message);
			}
		}

		[Route("UpdateFirsttimeUser", Name = "UpdateFirsttimeUser")]
		[HttpPost]
		public async Task<IHttpActionResult> UpdateFirsttimeUser(LoginViewModel loginViewModel)
		{
			// Follows the normal login path, but the FirstTimeUser status passed here replaces
			// whatever status the user service reports.
			return await AuthenticateAndSignIn(loginViewModel, UserStatus.FirstTimeUser);
		}

		[Route("LoginExternalCallback", Name = "LoginExternalCallback")]
		[HttpGet]
		public async Task<IHttpActionResult> LoginExternalCallback(string companyCode, string client_Id, string providerName, string providerid)
		{
			// Reads the identity stored under the external authentication type; a null result
			// answers 401 Unauthorized.
			var result = await Request.GetOwinContext().Authentication.AuthenticateAsync(CelloAuthConstants.ExternalAuthenticationType);

			if (result == null)
				return Unauthorized();

			var transformedClaims = TransformExternalClaims(result);

			// Claims pass through unchanged. The default authentication type from config is only a
			// fallback, since DoRegistration replaces it with the tenant's setting when one
			// exists.
			return await DoRegistration(companyCode, client_Id, providerName, providerid, transformedClaims, ConfigurationManager.AppSettings[SettingAttributeConstants.DefaultAuthenticationType], null);
		}

		public async Task<IHttpActionResult> Register(UserRegistrationInfo registrationInfo)
		{
			var authTypes = await _consentService.GetAuthenticationTypesAsync();

			// Registers with provider name "Local", the company code in the provider-id slot and
			// no claims. Should that name select the external branch, GetExternalIdentity returns
			// null for null claims and the call ends in the error view.
			return await DoRegistration(registrationInfo.CompanyCode, registrationInfo.ClientId, "Local", registrationInfo.CompanyCode, null, registrationInfo.AuthenticationTypeId, authTypes);
		}

		[Route("RegisterUser", Name = "RegisterUser")]
		[HttpGet]
		public async Task<IHttpActionResult> CelloRegistration(string client_id, string company_code, string access_key)
		{
			var claims = new CelloRegistrationModel();
			claims.ClientId = client_id;
			claims.CompanyCode = company_code;
			claims.AccessKey = access_key;
			var tenantId = _tenantService.GetTenantIdFromTenantCode(company_code);
			var clientsettings = _settingsService.Get(tenantId);
			DefaultAuthenticationType = ConfigurationManager.AppSettings[SettingAttributeConstants.DefaultAuthenticationType];
			if (clientsettings != null && clientsettings.Count > 0 && clientsettings.ContainsKey(SettingAttributeConstants.DefaultAuthenticationType))
			{
				DefaultAuthenticationType = clientsettings[SettingAttributeConstants.DefaultAuthenticationType];
				DefaultAuthenticationType = DefaultAuthenticationType.ToLowerInvariant();
			}
			claims.AuthType = DefaultAuthenticationType;
			claims.IdentityProvider = "local";
			claims.LocationString = "RegisterUser";
			return new RegisterViewResult<CelloRegistrationModel>(claims);
		}

		[HttpGet]
		public IHttpActionResult Logout(string client_id, string redirecturi)
		{
			try
			{
				Request.GetOwinContext().Authentication.SignOut(CelloAuthConstants.ExternalAuthenticationType, CelloAuthConstants.AuthenticationType);
				ClearLoginCookie();
				ClearLoginRequestMessage();

				if (Thread.CurrentPrincipal.Identity.IsAuthenticated)
				{
					var id = Thread.CurrentPrincipal.Identity as ClaimsIdentity;
					// The logout is registered only for a claims identity with more than one
					// claim.
					if (id != null && id.Claims != null && id.Claims.Count() > 1)
					{
						id.RegisterLogOut();
					}
				}
			}
			catch (Exception ex)
			{
				// If any sign-out step throws, the response is the failure message plus the
				// exception text, and no redirect is attempted.
				return new ResponseContentResult<string>((AuthenticationResource.msg_AuthProviderLogoutFailed + ex.Message));
			}

			// With LogOffAutoRedirectionEnabled false the signed-out page is returned whatever
			// redirecturi holds.
			var autoRedirecturi = AppSettingHelpers.GetValue<bool>("LogOffAutoRedirectionEnabled");
			// Only an address on the origin of one of the client's registered redirect addresses is
			// redirected to; any other gets the signed-out page.
			var client = _clientService.GetAsync(client_id).Result;
			Uri target;
			if (autoRedirecturi == true && client != null && !string.IsNullOrEmpty(client.RedirectUris) && Uri.TryCreate(redirecturi, UriKind.Absolute, out target)
				&& AuthServer.Core.Factories.JsonSerializerFactory.DeserializeFromString<List<string>>(client.RedirectUris).Any(uri => ClientRedirectUriValidator.IsUriMatch(target, new Uri(uri))))
			{
				// Adds status=logoutsuccess after ? or &, depending on whether the target already
				// has a query; a target ending in ?a=1 becomes one ending in
				// ?a=1&status=logoutsuccess.
				redirecturi = string.Format(CultureInfo.InvariantCulture, "{0}{1}status=logoutsuccess", redirecturi, redirecturi.Contains("?") ? "&" : "?");
				return Redirect(redirecturi);
			}
			else
			{
				return new LogoutResult(redirecturi);
			}
		}

		/// <summary>
		/// Builds the registration view. Only the external provider name gets an account prefilled
		/// from the external claims; other names get the bare registration model. Any exception,
		/// including a missing external identity, becomes the login error view.
		/// </summary>
		private async Task<IHttpActionResult> DoRegistration(string companyCode, string client_Id, string providerName, string providerid, IEnumerable<Claim> claims, string authTypeId, Dictionary<string, AuthenticationType> authTypes)
		{
			try
			{
				// Called with no message, so this model's Message is the LoginFailure text.
				LoginModel loginModel = await SetClientSpecificLogin(companyCode, client_Id, TenancyModes.TenantCode);
				var status = UserStatus.FirstTimeUser;
				loginModel.Status = status;
				// The tenant's default authentication type, when set, overrides the passed value.
				// That lower-cased id is stored on the registration model and added to the
				// external claims as auth_type_id.
				authTypeId = TryGetAuthenticationTypeId(companyCode, authTypeId);
				var openIDClaims = new CelloRegistrationModel
				{
					CompanyCode = companyCode,
					ClientId = client_Id
				};
				openIDClaims.AuthType = authTypeId;
				openIDClaims.IdentityProvider = "local";
				openIDClaims.LocationString = "Register";
				switch (providerName)
				{
					case IdentityProviderConstants.ExternalIdProvider:
						{
							// The external identity holds every claim except the subject, passed
							// through the claims filter, plus ext_provider_id and auth_type_id;
							// from here on claims means that list.
							var externalIdentity = GetExternalIdentity(claims, providerid, authTypeId);
							if (externalIdentity == null)
								throw new Exception("External Identity claim not found");

							claims = externalIdentity.Claims;
							if (claims != null && claims.ToList().Count() > 0)
							{
								// Naming the user needs an email claim. The security service maps
								// the email to open-id values, and the open-id claim's value picks
								// one as UserName; a provider user-name claim overrides it. The
								// provider user GUID claim sets UserId, also only when an email
								// claim exists.
								var claim = claims.Where(c => c.Type == CelloClaimTypes.Email).FirstOrDefault();
								if (claim != null)
								{
									var openIDValues = CelloApiController._securityService.GetClaimBasedOpenIDUser(claim.Value);
									if (openIDValues != null && openIDValues.Count > 0)
									{
										var openIDClaim = claims.Where(c => c.Type == CelloClaimTypes.OpenIDClaim).FirstOrDefault();
										if (openIDClaim != null)
										{
											if (openIDValues.ContainsKey(openIDClaim.Value))
											{
												openIDClaims.UserName = openIDValues[openIDClaim.Value];
											}
										}
										var openIDIdentityUser = claims.Where(c => c.Type == CelloClaimTypes.OpenIdIdentityProviderUserName).FirstOrDefault();
										if (openIDIdentityUser != null)
										{
											openIDClaims.UserName = openIDIdentityUser.Value;
										}
									}
									var openIDIdentityGUID = claims.Where(c => c.Type == CelloClaimTypes.OpenIdIdentityProviderUserGuid).FirstOrDefault();
									if (openIDIdentityGUID != null)
										openIDClaims.UserId = openIDIdentityGUID.Value;
								}
							}


							var tcid = claims.FirstOrDefault(c => c.Type == string.Concat(CelloClaimTypes.TenantIdClaim));
							// Without a tenant id claim the user is placed in the product admin
							// tenant.
							var tenantId = tcid != null ? tcid.Value : ProductAdminConstants.ProductAdminTenantId;
							var roleIds = new List<string>();
							// Only the first role found for the DefaultRoleName setting in the
							// company is assigned; if none is found the role list stays empty.
							var roleModel = _roleService.SearchRolesInCurrentTenant(Convert.ToString(ConfigurationManager.AppSettings["DefaultRoleName"]), companyCode);
							if (roleModel != null && roleModel.Count > 0)
							{
								roleIds.Add(roleModel.FirstOrDefault().RoleId);
							}
							var userRole = CelloClaimTypes.UserRole;
							var userName = string.Empty;
							var name = string.Empty;

							var email = claims.FirstOrDefault(c => c.Type == CelloClaimTypes.Email);

							// The account's UserName takes the provider GUID resolved above and
							// its Name the resolved user name; either stays unset when its claim
							// was missing.
							userName = openIDClaims.UserId;
							name = openIDClaims.UserName;

							var _executionContext = new NorbeVex.Library.NorbeVexExecutionContext();
							// The execution context records the request URL, empty outside an HTTP
							// context, and every claim type and value; it goes to the security
							// service just before returning.
							_executionContext.RequestUrl = HttpContext.Current != null ? HttpContext.Current.Request.Url.AbsoluteUri : string.Empty;
							if (claims != null)
							{
								foreach (var claim in claims)
								{
									_executionContext.Add(claim.Type, claim.Value);
								}
							}


							var user = new AuthServer.Core.Models.User.User();

							user.TenantId = tenantId;
							user.IsSystemUser = true;
							user.UserName = userName;
							user.Name = name;
							user.Password = "<default-user-password>";
							user.AccessKey = claims.FirstOrDefault(c => c.Type == "accesskey") != null ? claims.FirstOrDefault(c => c.Type == "accesskey").Value : string.Empty;
							// Phone is left empty when the external provider, the subject claim's
							// issuer, is google; otherwise it comes from the home phone claim when
							// present.
							user.Phone = externalIdentity.Provider == "google" ? string.Empty : (claims.FirstOrDefault(c => c.Type == CelloClaimTypes.HomePhone) != null ? claims.FirstOrDefault(c => c.Type == CelloClaimTypes.HomePhone).Value : string.Empty);
							user.Email = email != null ? email.Value : null;
							user.RoleIds = roleIds;

							List<MetaDataAttribute> metadata = new List<MetaDataAttribute>();
							MetaDataAttribute data = new MetaDataAttribute();
							data.Title = ConfigurationManager.AppSettings["UserlinkedinProfileImageUri"];
							// userRole holds the UserRole claim-type constant rather than a value
							// from the user's claims, so the same picture claim is chosen for
							// every user. The metadata title comes from the
							// UserlinkedinProfileImageUri setting.
							if (!IdentityConstants.IsCandidate(userRole))
								data.Value = claims.FirstOrDefault(c => c.Type == "urn:cello:schemas:pictureurl") != null ? claims.FirstOrDefault(c => c.Type == "urn:cello:schemas:pictureurl").Value : string.Empty;
							else if (IdentityConstants.IsCandidate(userRole))
								data.Value = claims.FirstOrDefault(c => c.Type == "picture") != null ? claims.FirstOrDefault(c => c.Type == "picture").Value : string.Empty;
							data.DetailData = null;
							metadata.Add(data);
							user.MetaData = metadata;
							var authPwdInfo = new Models.AuthenticationPasswordInfo();
							authPwdInfo.NotificationEmailMetaInfo = new NotificationEmailMetaInfo();
							_securityService.SetExecutionContext(_executionContext);
							// No save call happens here: the unsaved account, the registration
							// model and empty password info all go to the registration view.
							return new RegisterViewResult<CelloRegistrationInfoModel>(new CelloRegistrationInfoModel { UserRegistrationModel = openIDClaims, UserAccount = user, AuthPasswordInfo = authPwdInfo });

						}

					default:
						// Any other provider name shows the registration form with only company,
						// client, authentication type and the local identity provider filled.
						return new RegisterViewResult<CelloRegistrationModel>(openIDClaims);

				}
			}
			catch (Exception ex)
			{
				return await ErrorLoginViewResult(companyCode, client_Id, ex.Message);
			}

		}

		/// <summary>
		/// Checks credentials with the user service and, on success, signs in as the local
		/// provider. A Locked or AccountDeactivated result is refused even though it is not an
		/// error, and the error and exception paths both return to the login view.
		/// </summary>
		private async Task<IHttpActionResult> AuthenticateAndSignIn(LoginViewModel loginViewModel, UserStatus status = UserStatus.Undefined, bool isRegistered = false)
		{
			string idProvider = IdentityProviderConstants.Local;
			var authenticationMethod = string.Empty;
			string providerId = AppSettingHelpers.GetValue<string>("CelloAuthProviderId");
			string postbackUrl = loginViewModel.PostbackUrl;

			try
			{
				var result = await _userService.AuthenticateUserAsync(loginViewModel.CompanyCode, loginViewModel.UserName, loginViewModel.Password);
				if (!result.IsError)
				{
					if (result.UserAuthenticationStatus == UserStatus.Locked || result.UserAuthenticationStatus == UserStatus.AccountDeactivated)
					{
						// The "F" format gives the status name, such as "Locked", which
						// SetClientSpecificLogin shows as the message unchanged.
						var modelResult = await SetClientSpecificLogin(loginViewModel.CompanyCode, loginViewModel.ClientId, TenancyModes.TenantCode, result.UserAuthenticationStatus.ToString("F"));
						return new LoginViewResult<LoginModel>(modelResult);
					}
					var authNContext = new CelloAuthenticationContext(result.Subject, result.Name)
					{
						Scheme = idProvider,
						Provider = idProvider,
						ProviderId = providerId,
						CompanyCode = loginViewModel.CompanyCode,
						ClientId = loginViewModel.ClientId,
						PostbackUrl = loginViewModel.PostbackUrl,
						UserAuthenticationStatus = loginViewModel.Status
					};

					// The sign-in takes the user's tenant (for its lockout checks) from the company code here.
					authNContext.AuthenticationClaim = new MetaDataAttribute() { Id = Guid.NewGuid().ToString(), UserId = loginViewModel.UserName, Value = ConfigurationManager.AppSettings["AuthTypeId"], Title = "AuthNContext" };
					authNContext.AuthenticationClaim.DataCollection.Add(CelloClaimTypes.Tenant + CelloClaimTypes.Code, loginViewModel.CompanyCode);
					// An explicit status from the caller, such as FirstTimeUser, wins; Undefined
					// keeps the status the service reported.
					authNContext.UserAuthenticationStatus = status != UserStatus.Undefined ? status : result.UserAuthenticationStatus;
					// When the service returns an authorize request, its client id replaces the
					// posted one. The request itself is updated in place with the company code,
					// the postback URL and the final status.
					if (result.CelloAuthorizeRequest != null)
					{
						authNContext.ClientId = result.CelloAuthorizeRequest.ClientId;
						result.CelloAuthorizeRequest.CompanyCode = loginViewModel.CompanyCode;
						result.CelloAuthorizeRequest.PostbackUrl = postbackUrl;
						result.CelloAuthorizeRequest.Status = authNContext.UserAuthenticationStatus;
					}
					return await SignInAndRedirect(authNContext, authenticationMethod, idProvider, authNContext.ProviderId, authNContext.ClientId);
				}
				else
				{
					// Here the status name is the message: InvalidUsernamePassword becomes the
					// LoginFailure text, and other names are shown as they are.
					var modelResult = await SetClientSpecificLogin(loginViewModel.CompanyCode, loginViewModel.ClientId, TenancyModes.TenantCode, result.UserAuthenticationStatus.ToString());
					if (result.UserAuthenticationStatus == UserStatus.InvalidUsernamePassword)
						return new LoginViewResult<LoginModel>(modelResult);
					else
						return new LoginViewResult<LoginModel>(modelResult);
				}
			}
			catch (Exception ex)
			{
				return await ErrorLoginViewResult(loginViewModel.CompanyCode, loginViewModel.ClientId, ex.Message);
			}

		}
		/// <summary>
		/// The error message is checked before the status, so it wins when both match: status
		/// FirstTimeUser with message "PasswordChangeForced" yields the UpdatePassword route.
		/// Undefined and every other status give null.
		/// </summary>
		private string GetStatusBasedTargetUri(UserStatus status, string errorMessage)
		{
			if (!string.IsNullOrEmpty(errorMessage) && errorMessage.EqualsIgnoreCase(UserStatus.FirstTimeUser.ToString("F")))
				return Url.Route("firsttimeuser", new Dictionary<string, object>());
			else if (!string.IsNullOrEmpty(errorMessage) && errorMessage.EqualsIgnoreCase(UserStatus.PasswordChangeForced.ToString("F")))
				return Url.Route("UpdatePassword", new Dictionary<string, object>());
			else if (status != UserStatus.Undefined && status.Equals(UserStatus.FirstTimeUser))
				return Url.Route("firsttimeuser", new Dictionary<string, object>());
			else if (status != UserStatus.Undefined && status.Equals(UserStatus.PasswordChangeForced))
				return Url.Route("UpdatePassword", new Dictionary<string, object>());
			return null;
		} 

		/// <summary>
		/// Returns the external identity's claims unchanged, copied into a list.
		/// </summary>
		private IEnumerable<Claim> TransformExternalClaims(AuthenticateResult externalAuthResult)
		{
			var claims = externalAuthResult.Identity.Claims.ToList();
			return claims;
		}

		/// <summary>
		/// Builds the login page model: the message and return URL, and when a company or client is
		/// given also the logo, the cloud pricing flag and, for a requesting provider, the state.
		/// </summary>
		private async Task<LoginModel> SetClientSpecificLogin(string companyCode, string clientId, TenancyModes tenancyMode, string message = null)
		{
			var loginModel = new LoginModel();

			// Message trace: null or empty becomes LoginFailure, "undefined" becomes empty,
			// "InvalidUsernamePassword" becomes LoginFailure, and any other text is kept.
			loginModel.Message = message == @"undefined" || string.IsNullOrEmpty(message) ? string.Empty : message;
			if (!string.IsNullOrEmpty(message))
			{
				if (message.Equals(UserStatus.InvalidUsernamePassword.ToString()))
					loginModel.Message = AuthenticationResource.LoginFailure;
			}
			else
				loginModel.Message = AuthenticationResource.LoginFailure;

			loginModel.ReturnUrl = AppSettingHelpers.GetValue<string>("LoginPageRedirectionURL");
			// With neither company nor client the model carries only the message and return URL.
			if (string.IsNullOrEmpty(companyCode) && string.IsNullOrEmpty(clientId))
				return loginModel;


			// This setting is read for the company code even when it is empty and only a client id
			// was given.
			var requestingProviderIdString = CelloApiController._securityService.GetCompanyModuleSetting(companyCode, "RequestingProviderId");
			var companyLogoUrl = string.Empty;
			var isCloudPricingEnabledString = string.Empty;
			if (!string.IsNullOrEmpty(companyCode))
			{

				companyLogoUrl = CelloApiController._securityService.GetCompanyModuleSetting(companyCode, "logo");
				isCloudPricingEnabledString = CelloApiController._securityService.GetCompanyModuleSetting(companyCode, "IsCloudPricingEnabled");
			}
			else
			{
				// An empty company code takes the logo from the root company, but cloud pricing is
				// still read for the empty code.
				companyLogoUrl = CelloApiController._securityService.GetCompanyModuleSetting("root", "logo");
				isCloudPricingEnabledString = CelloApiController._securityService.GetCompanyModuleSetting(companyCode, "IsCloudPricingEnabled");
			}

			if (!string.IsNullOrWhiteSpace(companyLogoUrl))
			{
				loginModel.LogoUrl = companyLogoUrl;
			}

			bool isCloudPricingEnabled = false;

			if (!string.IsNullOrWhiteSpace(isCloudPricingEnabledString))
			{
				// A value that doesn't parse leaves cloud pricing off.
				bool.TryParse(isCloudPricingEnabledString, out isCloudPricingEnabled);
			}

			loginModel.IsCloudPricingEnabled = isCloudPricingEnabled;


			var cpUrl = CelloApiController._securityService.GetCompanyModuleSetting(companyCode, "cplogo");
			if (!string.IsNullOrWhiteSpace(cpUrl))
			{
				loginModel.CloudPricingLogoUrl = cpUrl;
			}
			Guid requestingProviderId;
			// Runs only when the RequestingProviderId setting is a GUID. For each linked SAML IdP
			// marked as requesting provider, the requesting client's settings are scanned for that
			// id. A match loads the AuthNContext metadata, and its application URL becomes State.
			if (!string.IsNullOrEmpty(requestingProviderIdString) && Guid.TryParse(requestingProviderIdString, out requestingProviderId))
			{
				var exts = _externalIdentityProviderService.GetIdpByRequestingProviderId(requestingProviderId);
				loginModel.Title = AuthenticationResource.CelloTitle;
				foreach (var ext in exts)
				{
					if (CelloApiController._identityProviderCapabilityMapService.GetIdentityCapability(ext.Id, ext.ProviderId) == IdProviderCapability.SamlIdp && ext.IsRequestingProvider == true)
					{
						var reqniestingClientId = ext.RequestingClientId;
						var requestingProviderClientDetails = _settingsService.Get(reqniestingClientId.ToGuid());
						if (requestingProviderClientDetails != null)
						{
							foreach (var dataRow in requestingProviderClientDetails)
							{
								if (dataRow.Value != null && dataRow.Value.Equals(requestingProviderId.ToString()) == true)
								{
									var metaDataCollection = CelloApiController._metadataService.GetMetaData(requestingProviderId.ToString());
									if (metaDataCollection != null)
									{
										var metaDataCol = metaDataCollection.Where(c => c.Title.Equals("AuthNContext")).FirstOrDefault();
										if (metaDataCol != null && !string.IsNullOrEmpty(metaDataCol.Value))
										{
											var authNContext = AuthServer.Core.Factories.JsonSerializerFactory.DeserializeFromString<CelloAuthenticationContext>(metaDataCol.Value);
											loginModel.State = authNContext.CelloApplicationUrl;
											// With a message, the deserialized context and the
											// message are also attached to the model.
											if (!string.IsNullOrEmpty(message))
											{
												loginModel.AuthenticationContext = authNContext;
												loginModel.ErrorMessage = message;
											}
										}
									}

									// break ends only the settings scan; later providers in the
									// outer loop can still overwrite State.
									if (!string.IsNullOrWhiteSpace(loginModel.State))
									{
										break;
									}
								}
							}
						}
					}
				}
			}


			return loginModel;
		}
		/// <summary>
		/// Appends one login option whose link is the loginexternal route carrying the middleware's
		/// authentication type, company code, client id and provider id. Providers must already be
		/// a list, and callers create it first.
		/// </summary>
		private void AddExternalAuthProvider(string companyCode, string clientId, LoginModel loginModel, AuthenticationDescription authProvider, string providerId)
		{

			loginModel.Providers.Add(new ExternalLoginProviders
			{
				Name = authProvider.Caption,
				ProviderId = providerId,
				Url = Url.Route("loginexternal", new { provider = authProvider.AuthenticationType, companyCode, client_Id = clientId, providerid = providerId })
			});
		}
		/// <summary>
		/// Without a company code the passed id comes back unchanged. Otherwise the tenant's
		/// default authentication type setting, lower-cased, replaces it: a setting of "Forms"
		/// returns "forms" whatever was passed.
		/// </summary>
		private string TryGetAuthenticationTypeId(string companyCode, string configuredAuthTypeId)
		{
			if (string.IsNullOrEmpty(companyCode)) return configuredAuthTypeId;

			var tenantId = _tenantService.GetTenantIdFromTenantCode(companyCode);
			var clientsettings = _settingsService.Get(tenantId);
			if (clientsettings != null && clientsettings.Count > 0 && clientsettings.ContainsKey(SettingAttributeConstants.DefaultAuthenticationType))
			{
				configuredAuthTypeId = clientsettings[SettingAttributeConstants.DefaultAuthenticationType];
				configuredAuthTypeId = configuredAuthTypeId.ToLowerInvariant();
			}
			return configuredAuthTypeId;
		}
		/// <summary>
		/// Expires both cookies twice, once through the System.Web response and once through the
		/// OWIN response, each dated a year in the past so the browser drops them. Secure is set
		/// only on HTTPS requests.
		/// </summary>
		private void ClearLoginCookie()
		{
			var externalCookie = new HttpCookie(".AspNet.cello.ext", ".")
			{
				Expires = DateTime.UtcNow.AddYears(-1),
				HttpOnly = true,
				Secure = Request.RequestUri.Scheme == Uri.UriSchemeHttps,
			};
			var authCookie = new HttpCookie(".AspNet.cello", ".")
			{
				Expires = DateTime.UtcNow.AddYears(-1),
				HttpOnly = true,
				Secure = Request.RequestUri.Scheme == Uri.UriSchemeHttps,
			};
			HttpContext.Current.Response.Cookies.Add(externalCookie);
			HttpContext.Current.Response.Cookies.Add(authCookie);
			var owinctx = Request.GetOwinContext();
			Microsoft.Owin.CookieOptions options = new Microsoft.Owin.CookieOptions
			{
				Expires = DateTime.UtcNow.AddYears(-1),
				HttpOnly = true,
				Secure = Request.RequestUri.Scheme == Uri.UriSchemeHttps,
			};
			owinctx.Response.Cookies.Append(".AspNet.cello.ext", ".", options);
			owinctx.Response.Cookies.Append(".AspNet.cello", ".", options);
		}
		/// <summary>
		/// Resolves the user name and tenant from the AuthenticationClaim data collection and
		/// refuses idle, locked or expired accounts. It then builds the claims and hands a fresh
		/// context to DoSignIn.
		/// </summary>
		private async Task<IHttpActionResult> SignInAndRedirect(CelloAuthenticationContext authNCtx, string authenticationMethod, string idProvider, string providerId, string clientId)
		{
			// The authorization request a login answers is the one the login page stored.
			authNCtx.CelloAuthorizeRequest = authNCtx.CelloAuthorizeRequest ?? LoadLoginRequestMessage();
			// User name order: the context's Subject, replaced by a Subject entry, else by a
			// UserId entry; if still blank, a UserName entry, else a literal "username" entry. A
			// missing key yields a default pair whose Key is null, which the checks test.
			var username = authNCtx.Subject ?? string.Empty;
			Tenant tenant = null;
			if (authNCtx.AuthenticationClaim != null && authNCtx.AuthenticationClaim.DataCollection != null)
			{
				var claimd = authNCtx.AuthenticationClaim.DataCollection.Where(c => c.Key.Equals(CelloClaimTypes.Subject) == true).FirstOrDefault();

				if (claimd.Key != null && claimd.Value != null)
				{
					username = claimd.Value.ToString();
				}
				else
				{
					var claimf = authNCtx.AuthenticationClaim.DataCollection.Where(c => c.Key.Equals(CelloClaimTypes.UserId) == true).FirstOrDefault();
					if (claimf.Key != null && claimf.Value != null)
					{
						username = claimf.Value.ToString();
					}
				}

				if (string.IsNullOrWhiteSpace(username))
				{
					var claimc = authNCtx.AuthenticationClaim.DataCollection.Where(c => c.Key.Equals(CelloClaimTypes.UserName) == true).FirstOrDefault();
					if (claimc.Key != null && claimc.Value != null)
					{
						username = claimc.Value.ToString();
					}
					else
					{
						var claimu = authNCtx.AuthenticationClaim.DataCollection.Where(c => c.Key == "username").FirstOrDefault();
						if (claimu.Key != null && claimu.Value != null)
						{
							username = claimu.Value.ToString();
						}
					}
				}

				// Tenant order: the tenant-id entry, then the tenant-code entry mapped to an id,
				// then the product admin tenant. Without an AuthenticationClaim or collection the
				// tenant stays null and each account check below is skipped.
				var claimtenantId = authNCtx.AuthenticationClaim.DataCollection.FirstOrDefault(c => c.Key == CelloClaimTypes.Tenant + CelloClaimTypes.Id);
				if (claimtenantId.Key != null && claimtenantId.Value != null)
				{
					var tenantId = claimtenantId.Value.ToString();
					tenant = _tenantService.GetTenantDetailsByTenantId(tenantId);
				}
				if (tenant == null)
				{
					claimtenantId = authNCtx.AuthenticationClaim.DataCollection.FirstOrDefault(c => c.Key == CelloClaimTypes.Tenant + CelloClaimTypes.Code);
					if (claimtenantId.Key != null && claimtenantId.Value != null)
					{
						var tenantCode = claimtenantId.Value.ToString();
						tenant = _tenantService.GetTenantDetailsByTenantId(_tenantService.GetTenantIdFromTenantCode(tenantCode));
					}
				}
				if (tenant == null)
				{
					var tenantId = ProductAdminConstants.ProductAdminTenantId;
					tenant = _tenantService.GetTenantDetailsByTenantId(tenantId);
				}

			}
			var tenantSettings = tenant != null ? _settingsService.Get(tenant.Identifier) : null;
			if (tenant != null && tenantSettings != null)
			{

				// When MaximumLoginAttempts is not set, 0 is passed to IsIdleUser.
				var maxCount = tenantSettings.GetValue(SettingAttributeConstants.MaximumLoginAttempts) != null ? tenantSettings.GetValue(SettingAttributeConstants.MaximumLoginAttempts) : "0";

				UserStatus status;
				// A true result ends sign-in with the status it reports; otherwise that status
				// still drives the locked and expired checks.
				if (IsIdleUser(username, out status, Convert.ToInt32(maxCount)))
				{
					return await ErrorLoginViewResult(authNCtx.CompanyCode, clientId, status.ToString());
				}
				// A locked account is reset to Active with zero failures but refused now, and its
				// next login is accepted after the wait. RetryWaitingPeriod 30 puts that 30
				// minutes from now; when GetValue finds no setting the wait is 15 minutes.
				if (status == UserStatus.Locked)
				{
					var tenantsettings = _settingsService.Get(tenant.Identifier);
					var timeperiod = tenantSettings.GetValue("RetryWaitingPeriod") != null ? Convert.ToInt32(tenantsettings[SettingAttributeConstants.RetryWaitingPeriod]) : 15;
					UpdateUserStatus(username, UserStatus.Active);
					UpdateLoginFailureCount(username, 0);
					UpdateNextLoginAcceptTime(username, DateTime.UtcNow.ToUniversalTime().AddMinutes(timeperiod));
					return await ErrorLoginViewResult(authNCtx.CompanyCode, clientId, UserStatus.Locked.ToString());
				}
				if (status == UserStatus.PasswordExpired)
				{
					return await ErrorLoginViewResult(authNCtx.CompanyCode, clientId, UserStatus.PasswordExpired.ToString());
				}
			}
			// idProvider doubles as the issuer under which DoSignIn signs out and signs in. The
			// status code claim holds the numeric enum value of the login status.
			var claims = new List<Claim>
			{
				new Claim(CelloClaimTypes.IdpClaim, idProvider),
				new Claim("cello.auth.type", authenticationMethod),
				new Claim(CelloClaimTypes.IdpClaim, idProvider),
				new Claim(CelloClaimTypes.Subject, username),
				new Claim(ClaimTypes.AuthenticationMethod, authenticationMethod),
				new Claim(CelloClaimTypes.AuthIdentityProviderClaim, idProvider),
				new Claim(CelloClaimTypes.AuthIdentityProviderClientClaim, clientId),
				new Claim(CelloClaimTypes.AuthIdentityProviderIdClaim, providerId),
				new Claim(CelloClaimTypes.AuthIdentityProviderStatus, authNCtx.ErrorMessage ?? string.Empty),
				new Claim(CelloClaimTypes.AuthIdentityProviderStatusCode, ((int)authNCtx.UserAuthenticationStatus).ToString())
			};
			// With an error message, a first-time-user or forced-password-change case sends the
			// postback to that route, and the changed PostbackUrl feeds the message and context
			// built below.
			if (!string.IsNullOrEmpty(authNCtx.ErrorMessage))
			{
				var url = GetStatusBasedTargetUri(authNCtx.UserAuthenticationStatus, authNCtx.ErrorMessage);
				if (!string.IsNullOrEmpty(url))
					authNCtx.PostbackUrl = url;
			}
			var message = new CelloAuthorizationContext();
			// With no stored request a new one is built; its request and postback URIs are the
			// context's postback URL, or the application URL when that is empty.
			if (authNCtx.CelloAuthorizeRequest == null)
			{
				var postbackUrl = !string.IsNullOrEmpty((authNCtx as CelloAuthenticationContext).PostbackUrl) ? (authNCtx as CelloAuthenticationContext).PostbackUrl : authNCtx.CelloApplicationUrl;
				message = new CelloAuthorizationContext
				{
					ButtonKind = GetButtonKind(),
					ClientId = clientId,
					RequestUri = postbackUrl,
					PostbackUrl = postbackUrl,
				};
			}
			else
			{
				message = authNCtx.CelloAuthorizeRequest;
			}
			// The context passed on uses the stored request's client id and status when a request
			// exists and the caller's values otherwise; its PostbackUrl is the caller's only when
			// no request is stored.
			var authNContext = new CelloAuthenticationContext
			{
				PostbackUrl = (authNCtx.CelloAuthorizeRequest == null && !string.IsNullOrEmpty((authNCtx as CelloAuthenticationContext).PostbackUrl)) ? (authNCtx as CelloAuthenticationContext).PostbackUrl : authNCtx.CelloApplicationUrl,
				Title = authNCtx.Title,
				ClientId = authNCtx.CelloAuthorizeRequest != null ? authNCtx.CelloAuthorizeRequest.ClientId : authNCtx.ClientId,
				CompanyCode = authNCtx.CompanyCode,
				UserAuthenticationStatus = (authNCtx.CelloAuthorizeRequest != null) ? authNCtx.CelloAuthorizeRequest.Status : authNCtx.UserAuthenticationStatus,
				AuthenticationClaim = authNCtx.AuthenticationClaim
			};
			// DoSignIn appends the provider, client and company claims to this list and redirects
			// using the message built above.
			return await DoSignIn(authNContext, providerId, clientId, message, idProvider, claims);

		}

		/// <summary>
		/// Publishes a login event for the user in the sub claim, which must be present since
		/// FindFirst returns null otherwise. The tenant is the tenant-id claim, else the
		/// company_code claim mapped to an id; with neither, nothing is published.
		/// </summary>
		private void RecordLoginEvent(ClaimsIdentity id)
		{

			var userId = id.FindFirst("sub").Value;

			Claim tenantIdClaim = id.FindFirst("http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid");
			string tenantId = null;
			if (tenantIdClaim == null)
			{
				tenantIdClaim = id.FindFirst("company_code");

				if (tenantIdClaim != null)
				{
					tenantId = CelloApiController._tenantService.GetTenantIdFromTenantCode(tenantIdClaim.Value);
				}
			}
			else
			{
				tenantId = tenantIdClaim.Value;
			}


			if (!string.IsNullOrEmpty(tenantId))
			{
				// The event carries a fixed event id and names the user as both actor and subject,
				// with the user's details serialized to XML.
				var evnt = new NorbeVex.EventScheduler.EventPublishingEngine.Event
				{
					EventId = "12cda0b9-4d87-e011-a964-6c626d6bbc12",
					TenantId = tenantId,
					UserId = userId,
					SubjectId = userId,
					SubjectType = "User",
					SubjectXmlValue = ServiceProxies.UserManagement.UserDetailsProxy.GetUserDetailsByUserId(userId, tenantId).SerializeToXml()
				};
				NorbeVex.EventScheduler.ServiceProxies.EventRegisterProxy.RegisterEvent(evnt);
			}
		}

		private ExternalIdentity GetExternalIdentity(IEnumerable<Claim> claims, string providerid, string authTypeId)
		{

			// Returns null for no claims or no subject; the subject is the first sub claim, else
			// the first name-identifier claim.
			if (claims == null || !claims.Any()) return null;
			var subclaim = claims.FirstOrDefault(x => x.Type == "sub") ?? claims.FirstOrDefault(x => x.Type == ClaimTypes.NameIdentifier);
			if (subclaim == null) return null;

			// Except compares Claim instances by reference, so only the chosen subject claim is
			// removed. The filter then works on the rest, keyed by the subject's issuer, and a
			// null result becomes empty.
			claims = claims.Except(new[] { subclaim }).ToList();
			if (_externalClaimsFilter != null)
			{
				claims = _externalClaimsFilter.Filter(subclaim.Issuer, claims);
			}
			claims = claims ?? Enumerable.Empty<Claim>();
			// providerid and authTypeId must not be null here, since the Claim constructor rejects
			// a null value.
			claims = claims.Concat(new[] { new Claim("ext_provider_id", providerid), new Claim("auth_type_id", authTypeId) });
			var ext = new ExternalIdentity
			{
				Provider = subclaim.Issuer,
				ProviderId = subclaim.Value,
				Claims = claims
			};
			// A sub claim still in the list, such as a second sub or one added by the filter,
			// replaces the subject value as ProviderId; with a single sub the subject value stays.
			var pidclaim = claims.FirstOrDefault(c => c.Type.EqualsIgnoreCase("sub"));
			if (pidclaim != null && !string.IsNullOrEmpty(pidclaim.Value))
				ext.ProviderId = pidclaim.Value;
			return ext;
		}
	}
}

/*
 * Validates the parameters of an OAuth2/OpenID Connect authorize request and builds a
 * ValidatedAuthorizeRequest from them in the public authorizeRequest property. ValidateRequest
 * runs a fixed chain of private steps: redirect URI, client lookup and redirect check, scopes,
 * response type, company and tenant resolution, response type against scopes, state and nonce,
 * response mode, prompt and locales, and max age. It stops at the first step that returns a
 * non-null ValidationResult. The steps share state only through authorizeRequest, so later steps
 * read fields that earlier ones set, and changing their order changes the outcome.
 * ValidateClientAsync is a separate asynchronous pass over a request that already holds those
 * fields; it re-fetches the client, checks its redirect URI and scopes for the tenant, and ends
 * with the custom validator.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Authorization;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
using NorbeVex.AuthServer.Core.Validators;
using NorbeVex.Library;
using ApplicationTypes = NorbeVex.AuthServer.Core.Models.ApplicationTypes;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Services.Validators
{
    /// <summary>
    /// Validator for authorize endpoint.
    /// </summary>
    public class AuthorizeRequestValidator : IAuthorizeRequestValidator
    {
        /// <summary>
        /// Gets or sets the authorize request.
        /// </summary>
        /// <value>
        /// The authorize request.
        /// </value>
        public ValidatedAuthorizeRequest authorizeRequest { get; set; }
        /// <summary>
        /// Gets the custom validator.
        /// </summary>
        /// <value>
        /// The custom validator.
        /// </value>
        private readonly ICustomRequestValidator _customValidator;
        /// <summary>
        /// Gets the user service.
        /// </summary>
        /// <value>
        /// The user service.
        /// </value>
        private readonly IUserService _userService;
        /// <summary>
        /// Gets the client service.
        /// </summary>
        /// <value>
        /// The client service.
        /// </value>
        private readonly IClientService _clientService;
        /// <summary>
        /// Gets the scope service.
        /// </summary>
        /// <value>
        /// The scope service.
        /// </value>
        private readonly IScopeService _scopeService;
        /// <summary>
        /// Gets the tenant validator.
        /// </summary>
        /// <value>
        /// The tenant validator.
        /// </value>
        private readonly ITenantValidator _tenantValidator;
        /// <summary>
        /// Gets the tenant service.
        /// </summary>
        /// <value>
        /// The tenant service.
        /// </value>
        private readonly ITenantService _tenantService;
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizeRequestValidator"/> class.
        /// </summary>
        public AuthorizeRequestValidator()
        {
            // authorizeRequest is instance state that each ValidateRequest call replaces, so one
            // validator instance holds the result of only its most recent request.
            authorizeRequest = new ValidatedAuthorizeRequest();
            // Every dependency is resolved once from the ServiceLocator at construction, so each
            // service must already be registered before an instance is created.
            _customValidator = ServiceLocator.Resolve<ICustomRequestValidator>();
            _userService = ServiceLocator.Resolve<IUserService>();
            _clientService = ServiceLocator.Resolve<IClientService>();
            _scopeService = ServiceLocator.Resolve<IScopeService>();
            _tenantValidator = ServiceLocator.Resolve<ITenantValidator>();
            _tenantService = ServiceLocator.Resolve<ITenantService>();
        }
        /// <summary>
        /// Validates the request.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">parameters</exception>
        public async Task<ValidationResult> ValidateRequest(NameValueCollection parameters)
        {
            ValidationResult result;

            // An empty collection is rejected the same way as null, with an ArgumentNullException
            // rather than a ValidationResult.
            if ((parameters == null) || (parameters.Count < 1))
            {
                throw new ArgumentNullException("parameters");
            }

            // A fresh request object keeps values from a previous call from leaking into this one;
            // Raw keeps the untouched parameters.
            authorizeRequest = new ValidatedAuthorizeRequest { Raw = parameters };

            #region Get State Value
            // Preserving passed on State to be validated on the response authorize request 
            // at WebClient(CLOUD WebApp) might initiate requests in which CSRF protection is needed
            string state = parameters[OpenIdConnectConstants.AuthorizeRequest.State];
            // A missing or empty state leaves State unset; ValidateStateAndNonce later reads the
            // parameter again and applies the same rule.
            if (!string.IsNullOrEmpty(state))
            {
                authorizeRequest.State = state;
            }
            #endregion

            #region Get Redirect Uri
            string redirectUri = parameters[OpenIdConnectConstants.AuthorizeRequest.RedirectUri];

            if (string.IsNullOrEmpty(redirectUri))
            {
                return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_InvalidRedirectUri));
            }
            Uri returnUri;
            // Only absolute URIs pass; a relative value such as "/callback" fails TryCreate with
            // UriKind.Absolute and returns the invalid redirect error.
            if (!Uri.TryCreate(redirectUri, UriKind.Absolute, out returnUri))
            {
                return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_InvalidRedirectUri));
            }

            #endregion

            // RedirectUri must be set before CheckTenancyMode, which compares it with the client's
            // registered redirect URIs.
            authorizeRequest.RedirectUri = new Uri(redirectUri);

            #region Get and Validate Client

            ClientDetail client = null;

            // ValidateClient returns a result only when client_id is missing, so an unknown
            // client_id reaches the null check below with client still null.
            result = ValidateClient(parameters, out client);
            if (result != null)
            {
                return result;
            }

            // Validating Client TenantId

            if ((client == null) || client.TenantId.IsEmpty())
            {
                return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString("Exception_ClientFetchFailed"));
            }

            // CheckTenancyMode performs the redirect URI match for this client on every request.
            result = CheckTenancyMode(parameters, client);
            if (result != null)
            {
                return result;
            }
            #endregion

            #region Validate Scopes

            // ManageScopes sets IsOpenIdRequest and RequestedScopes, which ValidateResponseTypes
            // and ValidateStateAndNonce read later.
            result = ManageScopes(parameters);
            if (result != null)
            {
                return result;
            }
            #endregion

            #region Common Validations

            // ValidateResponseType sets ResponseType, Flow and a default ResponseMode;
            // ValidateReponseMode may later replace that default.
            result = ValidateResponseType(parameters);
            if (result != null)
            {
                return result;
            }

            // ClientId is taken from the loaded client's Id, not from the raw client_id parameter.
            string clientId = client.Id.ToString();
            authorizeRequest.ClientId = clientId;
            authorizeRequest.Client = client;
            #endregion

            #region Common Validations - Part 2
            string companyCode = null;

            // Along with the out value, this step writes TenantId and CompanyCode on
            // authorizeRequest.
            result = ManageCompanyIdentification(parameters, client, out companyCode);
            if (result != null)
            {
                return result;
            }

            if (string.IsNullOrEmpty(companyCode))
            {
                return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));
            }
            #endregion

            // This check runs only after both the scopes and the response type have been stored,
            // because it compares them.
            result = ValidateResponseTypes();
            if (result != null)
            {
                return result;
            }

            result = ValidateStateAndNonce(parameters);
            if (result != null)
            {
                return result;
            }

            result = ValidateReponseMode(parameters);
            if (result != null)
            {
                return result;
            }

            // This step cannot fail; it only copies values that are present and supported.
            ManagePromptAndLocale(parameters);

            result = ValidateRequestTTL(parameters);
            if (result != null)
            {
                return result;
            }

            // A result built with no arguments is returned only when every step has passed.
            return new ValidationResult();
        }
        /// <summary>
        /// Validates the client asynchronous.
        /// </summary>
        /// <param name="authRequest">The authorize endpoint.</param>
        /// <returns></returns>
        public async Task<ValidationResult> ValidateClientAsync(ValidatedAuthorizeRequest authRequest)
        {
            // The local variable hides the authorizeRequest property, so this method reads and
            // updates only the object passed in, not the validator's own request.
            ValidatedAuthorizeRequest authorizeRequest = authRequest;
            if (string.IsNullOrEmpty(authRequest.ClientId))
            {
                // A missing ClientId throws instead of returning a result, so callers must pass a
                // request that already carries one.
                throw new ArgumentException(AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_ClientIdMissing));
            }

            ClientDetail client = await this._clientService.GetAsync(authorizeRequest.ClientId);

            // An unknown client, an empty Id or an empty TenantId all produce the same
            // unauthorized_client result with the User error type.
            if ((client == null) || (client.Id.IsEmpty()) || client.TenantId.IsEmpty())
            {
                return new ValidationResult(ErrorTypes.User, OpenIdConnectConstants.Errors.UnauthorizedClient);
            }
            authorizeRequest.Client = client;

            TenancyModes tenancyMode = TenancyModes.MultiTenancy;
            // An absent or empty EnabledTenancyMode setting keeps MultiTenancy; the parse ignores
            // case.
            string tenancyModeString = AppSettingHelpers.GetValue<string>("EnabledTenancyMode");

            if (!string.IsNullOrEmpty(tenancyModeString))
            {
                Enum.TryParse<TenancyModes>(tenancyModeString, true, out tenancyMode);
            }

            // Unlike CheckTenancyMode, this method checks the redirect URI only when the
            // configured mode is MultiTenancy.
            if (tenancyMode.Equals(TenancyModes.MultiTenancy))
            {
                bool tenancyStatus = ClientRedirectUriValidator.Validate(authorizeRequest.Client, authorizeRequest.RedirectUri);
                if (!tenancyStatus)
                {
                    return new ValidationResult(ErrorTypes.User, OpenIdConnectConstants.Errors.UnauthorizedClient);
                }
            }

            // One ScopeValidator instance runs both scope checks; its ContainsOpenIdScopes and
            // ContainsResourceScopes flags are read after those checks and the instance is kept as
            // ValidatedScopes.
            var clientAuth = new ScopeValidator();
            // First check: every requested scope must be permitted for the client; a failure is
            // reported as unauthorized_client rather than invalid_scope.
            if (!clientAuth.AreScopesAllowed(authorizeRequest.Client, authorizeRequest.RequestedScopes))
            {
                return new ValidationResult(ErrorTypes.User, OpenIdConnectConstants.Errors.UnauthorizedClient);
            }

            // TenantId is looked up from the company code only when it is empty and a code is
            // present, so a TenantId set by ManageCompanyIdentification is kept.
            if (string.IsNullOrEmpty(authorizeRequest.TenantId) && !string.IsNullOrEmpty(authorizeRequest.CompanyCode))
            {
                authorizeRequest.TenantId = _tenantService.GetTenantIdFromTenantCode(authorizeRequest.CompanyCode);
            }

            // Second check: the requested scopes are compared with the client's scopes for this
            // tenant, so the same client can pass for one tenant and fail for another.
            if (!clientAuth.AreScopesValid(authorizeRequest.RequestedScopes, await _scopeService.GetClientScopesAsync(client.Id.ToString(), authorizeRequest.TenantId)))
            {
                return new ValidationResult(ErrorTypes.Client, OpenIdConnectConstants.Errors.InvalidScope);
            }

            // OpenID scopes are accepted only when the raw scope string marked the request as
            // OpenID in ManageScopes.
            if (clientAuth.ContainsOpenIdScopes && !authorizeRequest.IsOpenIdRequest)
            {
                return new ValidationResult(ErrorTypes.Client, OpenIdConnectConstants.Errors.InvalidScope);
            }

            if (clientAuth.ContainsResourceScopes)
            {
                authorizeRequest.IsResourceRequest = true;
            }
            authorizeRequest.ValidatedScopes = clientAuth;

            // The custom validator has the last word; its result, success or failure, is returned
            // unchanged.
            var result = await _customValidator.ValidateAuthorizeRequestAsync(authorizeRequest, _userService);

            return result;
        }
        /// <summary>
        /// Validates the client routine.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="client">The client specified by the endpoint.</param>
        /// <returns></returns>
        private ValidationResult ValidateClient(NameValueCollection parameters, out ClientDetail client)
        {
            // client is cleared first so that it is null on the early return for a missing
            // client_id.
            client = null;

            // client_id must always be present on authorize requests
            string clientId = parameters[OpenIdConnectConstants.AuthorizeRequest.ClientId];

            if (string.IsNullOrEmpty(clientId))
            {
                return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_ClientIdMissing));
            }
            // The lookup blocks on the async call; a client that is not found comes back as null
            // with a null result, and the caller rejects it.
            client = this._clientService.GetAsync(clientId).Result;

            return null;
        }
        /// <summary>
        /// Validates if the response type is as per the scopes.
        /// </summary>
        /// <returns></returns>
        private ValidationResult ValidateResponseTypes()
        {
            // A plain code response type passes whatever the scopes are.
            if (authorizeRequest.ResponseType == OpenIdConnectConstants.ResponseType.Code)
            {
                return null;
            }

            if (authorizeRequest.IsOpenIdRequest)
            {
                // For OpenID requests this is a substring test: any response type string
                // containing the IdToken value passes, otherwise the scope/response type mismatch
                // error is returned.
                if (!authorizeRequest.ResponseType.Contains(OpenIdConnectConstants.ResponseType.IdToken))
                {
                    return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_ScopeResponseTypeMismatch));
                }
            }
            else
            {
                // Without the OpenID scope, only an exact Token response type is accepted here.
                if (authorizeRequest.ResponseType != OpenIdConnectConstants.ResponseType.Token)
                {
                    return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_ScopeResponseTypeMismatch));
                }
            }

            return null;
        }
        /// <summary>
        /// Manages the company identification from request.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="client">The client.</param>
        /// <param name="companyCode">The company code.</param>
        /// <returns></returns>
        private ValidationResult ManageCompanyIdentification(NameValueCollection parameters, ClientDetail client, out string companyCode)
        {
            // Reads the company_code parameter; a missing parameter gives null.
            companyCode = parameters["company_code"];

            // Any client that is not InternalWeb and sends no company_code stops here with a
            // PublicClient error type and no message text.
            if (!(client.ApplicationTypes.EqualsIgnoreCase(ApplicationTypes.InternalWeb.ToString("F"))) && string.IsNullOrEmpty(companyCode))
            {
                return new ValidationResult(false, ErrorTypes.PublicClient, (string)null);
            }

            // case of Internal Web, Tenant Id should be present so Client's Tenant Id will be taken

            TenantDetails tenantDetails = null;

            // Clients other than MultiTenantAccess may fall back to their own tenant when no
            // company code is sent; MultiTenantAccess clients must always send one.
            if (!(client.ApplicationTypes.EqualsIgnoreCase(ApplicationTypes.MultiTenantAccess.ToString("F"))))
            {
                if (string.IsNullOrEmpty(companyCode))
                {
                    // With no company code, the client's own tenant supplies both the code and the
                    // TenantId; a tenant with no details or an empty code is rejected.
                    Tenant tenant = _tenantValidator.ValidateTenantId(client.TenantId.ToString()).Result;

                    if ((tenant == null) || (tenant.TenantDetails == null) || (string.IsNullOrEmpty(tenant.TenantDetails.TenantCodeString)))
                    {
                        return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_ClientsTenantFetchFailed));
                    }

                    tenantDetails = tenant.TenantDetails;

                    companyCode = tenantDetails.TenantCodeString;

                    authorizeRequest.TenantId = tenant.TenantDetails.Identifier;
                }
                else
                {
                    // A supplied code is replaced by the tenant's stored TenantCodeString, so the
                    // code used from here on is the one the tenant record holds.
                    tenantDetails = _tenantValidator.ValidateTenantFromCode(companyCode).Result;

                    if ((tenantDetails == null) || (string.IsNullOrEmpty(tenantDetails.TenantCodeString)))
                    {
                        return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_ClientsTenantFetchFailed));
                    }

                    companyCode = tenantDetails.TenantCodeString;

                    authorizeRequest.TenantId = tenantDetails.Identifier;
                }
            }
            else
            {
                // Multi Tenent Access requires Company Code from request
                if (string.IsNullOrEmpty(companyCode))
                {
                    return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString("Exception_CompanyCodeInvalid"));
                }
            }

            // CompanyCode is set before the final check below, so it holds the code as resolved
            // above, while the out parameter receives the value re-read below.
            authorizeRequest.CompanyCode = companyCode;

            // Validating Company Code

            tenantDetails = _tenantValidator.ValidateTenantFromCode(companyCode).Result;

            if ((tenantDetails == null) || (string.IsNullOrEmpty(tenantDetails.TenantCodeString)))
            {
                return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_ClientsTenantFetchFailed));
            }

            companyCode = tenantDetails.TenantCodeString;
            authorizeRequest.TenantId = tenantDetails.Identifier;

            return null;
        }
        /// <summary>
        /// Manages the scopes.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private ValidationResult ManageScopes(NameValueCollection parameters)
        {
            string scopeString = parameters[OpenIdConnectConstants.AuthorizeRequest.Scope];

            // A missing or empty scope parameter is rejected, so RequestedScopes is never empty
            // after this step succeeds.
            if (string.IsNullOrEmpty(scopeString))
            {
                return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_NoScopes));
            }

            scopeString = scopeString.Trim();

            // This is a substring test on the whole trimmed string, not a comparison of individual
            // scope tokens.
            if (scopeString.Contains(AuthServerConstants.StandardScopes.OpenId))
            {
                authorizeRequest.IsOpenIdRequest = true;
            }

            // Splitting on single spaces while dropping empty entries and then applying Distinct
            // turns "a  b b" into ["a", "b"], keeping first-seen order.
            authorizeRequest.RequestedScopes = scopeString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();

            return null;
        }
        /// <summary>
        /// Validates the response mode.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private ValidationResult ValidateReponseMode(NameValueCollection parameters)
        {
            string responseMode = parameters[OpenIdConnectConstants.AuthorizeRequest.ResponseMode];
            // With no response_mode, the default chosen by ValidateResponseType stays: Query for
            // code, Fragment for the implicit types.
            if (string.IsNullOrEmpty(responseMode))
            {
                return null;
            }

            // An unsupported response_mode is ignored without error and the default mode is kept.
            if (AuthServerConstants.SupportedResponseModes.Contains(responseMode))
            {
                // check if flow is compatible with response mode
                if (responseMode == OpenIdConnectConstants.ResponseModes.FormPost)
                {
                    // Form post is accepted only with the IdToken or IdTokenToken response types;
                    // with code or token it returns unsupported_response_type.
                    if (authorizeRequest.ResponseType != OpenIdConnectConstants.ResponseType.IdToken && authorizeRequest.ResponseType != OpenIdConnectConstants.ResponseType.IdTokenToken)
                    {
                        return new ValidationResult(true, ErrorTypes.Client, OpenIdConnectConstants.Errors.UnsupportedResponseType);
                    }
                }

                authorizeRequest.ResponseMode = responseMode;
            }

            return null;
        }
        /// <summary>
        /// Manages the prompt mode and UI locales.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        private void ManagePromptAndLocale(NameValueCollection parameters)
        {
            // The prompt parameter is considered only when the current thread principal is not
            // authenticated; for an authenticated principal PromptMode is left unset.
            if (!Thread.CurrentPrincipal.Identity.IsAuthenticated)
            {
                string promptMode = parameters[OpenIdConnectConstants.AuthorizeRequest.Prompt];
                if (!string.IsNullOrEmpty(promptMode))
                {
                    // Unsupported prompt values are dropped without error.
                    if (AuthServerConstants.SupportedPromptModes.Contains(promptMode))
                    {
                        authorizeRequest.PromptMode = promptMode;
                    }
                }
            }

            string uiLocales = parameters[OpenIdConnectConstants.AuthorizeRequest.UiLocales];
            if (!string.IsNullOrEmpty(uiLocales))
            {
                authorizeRequest.UiLocales = uiLocales;
            }
        }
        /// <summary>
        /// Validates the request TTL.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private ValidationResult ValidateRequestTTL(NameValueCollection parameters)
        {
            string requestTTL = parameters[OpenIdConnectConstants.AuthorizeRequest.MaxAge];
            // A missing max_age means no limit is recorded and the request passes.
            if (string.IsNullOrEmpty(requestTTL))
            {
                return null;
            }

            int timeSpan;
            // "0" gives MaxAge 0, "-5" parses but is negative and "abc" does not parse; both of
            // the last two return the stale request error.
            if (int.TryParse(requestTTL, out timeSpan))
            {
                if (timeSpan >= 0)
                {
                    authorizeRequest.MaxAge = timeSpan;
                }
                else
                {
                    return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_RequestStale));
                }
            }
            else
            {
                return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_RequestStale));
            }

            return null;
        }
        /// <summary>
        /// Validates the state and nonce.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private ValidationResult ValidateStateAndNonce(NameValueCollection parameters)
        {
            string state = parameters[OpenIdConnectConstants.AuthorizeRequest.State];
            if (!string.IsNullOrEmpty(state))
            {
                authorizeRequest.State = state;
            }

            string nonce = parameters[OpenIdConnectConstants.AuthorizeRequest.Nonce];
            // A nonce is stored whenever present; its absence is an error only for implicit-flow
            // OpenID requests, which depends on Flow from ValidateResponseType and IsOpenIdRequest
            // from ManageScopes.
            if (!string.IsNullOrEmpty(nonce))
            {
                authorizeRequest.Nonce = nonce;
            }
            else
            {
                if (authorizeRequest.Flow == Flows.Implicit && authorizeRequest.IsOpenIdRequest)
                {
                    return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_NonceMissing));
                }
            }

            return null;
        }
        /// <summary>
        /// Validates the type of the response.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        private ValidationResult ValidateResponseType(NameValueCollection parameters)
        {
            string responseType = parameters[OpenIdConnectConstants.AuthorizeRequest.ResponseType];
            // This result is built without the leading boolean that most other failures here pass,
            // unlike those errors.
            if (string.IsNullOrEmpty(responseType))
            {
                // forcing error response to go to the client
                return new ValidationResult(ErrorTypes.Client, OpenIdConnectConstants.Errors.UnsupportedResponseType);
            }

            if (!AuthServerConstants.SupportedResponseTypes.Contains(responseType))
            {
                // forcing error response to go to the client
                return new ValidationResult(ErrorTypes.Client, OpenIdConnectConstants.Errors.UnsupportedResponseType);
            }
            else
            {
                // ResponseType is stored only once it matches a supported value, and Flow and
                // ResponseMode follow from it.
                authorizeRequest.ResponseType = responseType;
                // code maps to the Code flow with query responses; Token, IdToken and IdTokenToken
                // map to the Implicit flow with fragment responses. Any other supported type
                // leaves Flow and ResponseMode unchanged.
                if (authorizeRequest.ResponseType == OpenIdConnectConstants.ResponseType.Code)
                {
                    authorizeRequest.Flow = Flows.Code;
                    authorizeRequest.ResponseMode = OpenIdConnectConstants.ResponseModes.Query;
                }
                else if (authorizeRequest.ResponseType == OpenIdConnectConstants.ResponseType.Token 
                    || authorizeRequest.ResponseType == OpenIdConnectConstants.ResponseType.IdToken 
                    || authorizeRequest.ResponseType == OpenIdConnectConstants.ResponseType.IdTokenToken)
                {
                    authorizeRequest.Flow = Flows.Implicit;
                    authorizeRequest.ResponseMode = OpenIdConnectConstants.ResponseModes.Fragment;
                }
            }

            return null;
        }
        /// <summary>
        /// Checks the tenancy mode setting.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="client">The client.</param>
        /// <returns></returns>
        private ValidationResult CheckTenancyMode(NameValueCollection parameters, ClientDetail client)
        {
            TenancyModes tenancyMode = TenancyModes.MultiTenancy;
            string tenancyModeString = AppSettingHelpers.GetValue<string>("EnabledTenancyMode");

            if (!string.IsNullOrEmpty(tenancyModeString))
            {
                Enum.TryParse<TenancyModes>(tenancyModeString, true, out tenancyMode);
            }

            // The redirect URI is matched against the client here whatever the tenancy setting,
            // and a mismatch returns the redirect mismatch error.
            bool tenancyStatus = ClientRedirectUriValidator.Validate(client, authorizeRequest.RedirectUri);
            if (!tenancyStatus)
            {
                return new ValidationResult(true, ErrorTypes.Client, AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_RedirectUriMismatch));
            }

            return null;
        }
    }
}

using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;

using Microsoft.Owin;

using NorbeVex.AuthorizationServer.Localization;
using NorbeVex.AuthServer.Core;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Authorization;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Extensions;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Authentication;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.AuthServer.Core.Models.Response;
using NorbeVex.AuthServer.Core.Response.Authorization;
using NorbeVex.AuthServer.Core.Results;
using NorbeVex.AuthServer.Core.Results.Errors;
using NorbeVex.AuthServer.Core.Results.Login;
using NorbeVex.AuthServer.Core.Results.Tokens;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;

using NorbeVex.Library;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.AuthorizationServer.Controllers
{
    /// <summary>
    /// Class AuthorizeController.
    /// </summary>
    /// <seealso cref="NorbeVex.AuthServer.Core.Extensions.CelloApiController" />
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class AuthorizeController : CelloApiController
    {
        /// <summary>
        /// The company code request cookie
        /// </summary>
        private const string CompanyCodeRequestCookie = "CID";

        /// <summary>
        /// The authentication request validator
        /// </summary>
        private readonly IAuthorizeRequestValidator _authReqValidator;
        /// <summary>
        /// The authorization response processor
        /// </summary>
        private readonly AuthorizeInteractionProcessor _interactionResponseProcessor;
        /// <summary>
        /// The authorization code service
        /// </summary>
        private readonly IAuthorizationCodeService _authCodeService;
        /// <summary>
        /// The client service
        /// </summary>
        private readonly IClientService _clientService;
        /// <summary>
        /// The serializer
        /// </summary>
        private readonly ISerializer _serializer;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizeController"/> class.
        /// </summary>
        public AuthorizeController()
        {
            _authReqValidator = ServiceLocator.Resolve<IAuthorizeRequestValidator>();
            _interactionResponseProcessor = ServiceLocator.Resolve<AuthorizeInteractionProcessor>();
            _authCodeService = ServiceLocator.Resolve<IAuthorizationCodeService>();
            _clientService = ServiceLocator.Resolve<IClientService>();
            // The serializer is resolved by name. Its string format is what the CID cookie holds,
            // so SetCidCookie and GetCidCookie must use the same one.
            _serializer = ServiceLocator.Resolve<ISerializer>("JsonStringSerializer");
        }


        /// <summary>
        /// Entry action method for the OpenID Connect endpoint.
        /// </summary>
        /// <param name="request">HttpRequestMessage.</param>
        /// <returns>IHttpActionResult.</returns>
        /// <exception cref="System.Security.SecurityException">Thrown when the user is not authenticated.</exception>
        [HttpGet]
        [Route("authorize", Name = "authorize")]
        public async Task<IHttpActionResult> Get(HttpRequestMessage request)
        {
            // The GET entry passes no consent, so a consent prompt can still be raised.
            return await ProcessRequestAsync(request);
        }

        /// <summary>
        /// Post action method for consent.
        /// </summary>
        /// <param name="request">The HTTP request message.</param>
        /// <param name="consent">The consent.</param>
        /// <returns>IHttpActionResult.</returns>
        /// <exception cref="System.ArgumentException">Thrown when the query parameters are missing.</exception>
        [HttpPost]
        [Route("authorize/postconsent", Name = "postconsent")]
        public async Task<IHttpActionResult> PostConsent(HttpRequestMessage request, ConsentViewModel consent)
        {
            // The consent post relies on the query string copied from the authorize request, so an
            // empty query is rejected outright.
            NameValueCollection authRequest = request.RequestUri.ParseQueryString();
            if (authRequest == null || authRequest.Count < 1)
                throw new ArgumentException(AuthorizeResource.msg_ParametersNull);

            string state = authRequest.Get("state");
            string redirectUri = authRequest.Get("redirect_uri");

            // For embedded login situations, we don't redirect to a page - the request flows through here. So, extract the company code from the posted values which are already
            // hidden fields in the consent view. We do not care to inspect the hidden fields direct from the browser because, we know if the posted values are missing the HF or invalid, 
            // the process will fail.
            string companyCode = authRequest.Get("company_code");

            // The company code will not send in query parameters for embedded login flows. So bypass.
            if (!string.IsNullOrEmpty(consent.CompanyCode))
                companyCode = consent.CompanyCode;

            // A company code posted in the consent model overrides the query value. This covers
            // embedded login, where the query has none.
            if (string.IsNullOrEmpty(companyCode))
            {
                var nullCodeResultx = new AuthorizeError
                {
                    Error = AuthorizeResource.msg_CompanyCodeInferenceFailed,
                    ErrorType = ErrorTypes.Client,
                    State = state,
                    ErrorUri = new Uri(redirectUri)
                };

                return new AuthorizeErrorResult(nullCodeResultx);
            }

            // The tenant is inferred from the company code. An unknown code yields an empty id and
            // a client error.
            string tenantIdx = ServiceLocator.Resolve<ITenantService>().GetTenantIdFromTenantCode(companyCode);

            if (string.IsNullOrEmpty(tenantIdx))
            {
                var errKey = new AuthorizeError()
                {
                    Error = AuthorizeResource.msg_TenantIdInferenceFailed,
                    ErrorType = ErrorTypes.Client,
                    State = state,
                    ErrorUri = new Uri(redirectUri)
                };

                return new AuthorizeErrorResult(errKey);
            }

            // If the postback response has no consented scopes, raise an appropriate error.
            if (string.IsNullOrEmpty(consent.IdScopes) && string.IsNullOrEmpty(consent.AppScopes))
            {
                var error = new AuthorizeError();
                error.Error = AuthorizeResource.msg_ConsentNotReceived;
                error.ErrorType = ErrorTypes.User;
                error.State = state;
                error.ErrorUri = new Uri(redirectUri);
                return new AuthorizeErrorResult(error);
            }

            // The client is checked only when the model names one. Note that the tenant id written
            // back comes from the company code, not from the client record.
            if (!string.IsNullOrEmpty(consent.ClientId))
            {
                ClientDetail clientDetail = await _clientService.GetAsync(consent.ClientId);

                // if the client or one of its ids is empty, the request is unauthorized
                if (clientDetail == null || clientDetail.Id.IsEmpty() || clientDetail.TenantId.IsEmpty())
                    return Unauthorized();

                // Set the Tenant id back into the model ... since we inferred it.
                consent.TenantId = tenantIdx.ToGuid();
            }

            // Assemble the data and submit into the ProcessRequestAsync method
            UserConsent userConsent = consent.Transform();

            // The whole authorize pipeline is rerun against the same query, this time with the
            // user's consent.
            IHttpActionResult result = await ProcessRequestAsync(request, userConsent);

            return result;
        }

        /// <summary>
        /// Posts the company code information. Call this method to set a company code to facilitate redirection to the tenant login screen
        /// </summary>
        /// <param name="companyCodeResult">The company code result.</param>
        /// <returns>
        /// IHttpActionResult.
        /// </returns>
        [Route("authorize/setcompanycontext", Name = "setcompanycontext")]
        [HttpPost]
        public async Task<IHttpActionResult> PostCompanyCodeInfo(CompanyCodeResultModel companyCodeResult)
        {
            // Only non-empty alphanumeric codes get past here. Because of this, the code can be
            // appended to the rebuilt query string without escaping.
            if (companyCodeResult == null || string.IsNullOrEmpty(companyCodeResult.CompanyCode) || !Library.Util.ValidateAlphaNumeric(companyCodeResult.CompanyCode))
            {
                // The view is shown again with no code echoed back. The client id is passed on
                // when a model was posted.
                return new CompanyCodeViewResult(null, AuthorizeResource.msg_CompanyCodeInferenceFailed, Url.Route("setcompanycontext", null), companyCodeResult == null ? null : companyCodeResult.ClientId);
            }

            string query, clientId;

            ITenantValidator tenantValidator = ServiceLocator.Resolve<ITenantValidator>();

            bool isValid = await tenantValidator.IsCompanyCodeValid(companyCodeResult.CompanyCode);

            if (!isValid)
            {
                // The entered code is echoed back so the user can correct it.
                return new CompanyCodeViewResult(companyCodeResult.CompanyCode, AuthorizeResource.msg_CompanyCodeInferenceFailed, Url.Route("setcompanycontext", null), companyCodeResult.ClientId);
            }

            // Without the CID cookie there is no parked authorize request to resume. When it is
            // present, its query is replayed to the authorize route with the code appended, e.g.
            // "?client_id=a&state=x" and "ACME" give "client_id=a&state=x&company_code=ACME".
            if (this.GetCidCookie(out query, out clientId) == false)
            {
                return this.RedirectToClientOnError(AuthorizeResource.msg_CompanyCodeInferenceFailed);
            }

            // Clear the cookie and redirect to the authenticate endpoint
            ClearCidCookie();

            // Now - recreate the same request using the query string from the cookie and inject the company code
            UriBuilder url = new UriBuilder()
            {
                Scheme = Request.RequestUri.Scheme,
                Host = Request.RequestUri.Host,
                Port = Request.RequestUri.Port,
                Path = Url.Route("authorize", null),
                Query = (query.TrimStart('?') + "&company_code=" + companyCodeResult.CompanyCode)
            };

            // Redirect.
            return Redirect(url.ToString());
        }

        /// <summary>
        /// Processes the request asynchronous.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="consent">The consent.</param>
        /// <returns>Task&lt;IHttpActionResult&gt;.</returns>
        private async Task<IHttpActionResult> ProcessRequestAsync(HttpRequestMessage request, UserConsent consent = null)
        {
            NameValueCollection authRequest = request.RequestUri.ParseQueryString();

            // ValidateRequest fills _authReqValidator.authorizeRequest, so that property must be
            // read only after this await.
            ValidationResult validatedResult = await _authReqValidator.ValidateRequest(authRequest);
            var validatedRequest = _authReqValidator.authorizeRequest;
            string companyCode = authRequest.Get("company_code");

            // The query's company_code wins. The authenticated user's company_code claim is used
            // only when the query has none.
            if (Thread.CurrentPrincipal.Identity.IsAuthenticated && string.IsNullOrEmpty(companyCode))
            {
                companyCode = (Thread.CurrentPrincipal.Identity as ClaimsIdentity).FindFirst(c => c.Type.EqualsIgnoreCase("company_code")).Value;
            }

            // A company code already set by the validator is kept. The query or claim value only
            // fills an empty one.
            if (string.IsNullOrEmpty(validatedRequest.CompanyCode))
            {
                validatedRequest.CompanyCode = companyCode;
            }

            // A company code problem with no code available is handled before the general error
            // check below. Instead of failing, the user gets the company code entry view, and the
            // pending request is parked in the CID cookie.
            if (validatedResult.ErrorType == ErrorTypes.CompanyCodeProblem && string.IsNullOrEmpty(companyCode))
            {
                // The cookie keeps the raw query (with its leading '?') and the client id so
                // PostCompanyCodeInfo can replay this request. Its lifetime follows the client's
                // access token lifetime. A null lifetime becomes 0, which makes a session cookie.
                this.SetCidCookie(request.RequestUri.Query, validatedRequest.ClientId, validatedRequest.Client.AccessTokenLifetime.GetValueOrDefault());
                return new CompanyCodeViewResult(null, null, Url.Route("setcompanycontext", null), validatedRequest.ClientId);
            }

            if (validatedResult.IsError)
            {
                string error = validatedResult.Error;
                ErrorTypes errorType = validatedResult.ErrorType;

                return Invalid(validatedRequest, error, errorType);
            }

            // Process for interaction response (i.e. for user login or consent)
            // Use the login processor and the consent processor below
            var responseProcessor = _interactionResponseProcessor.ProcessLogin(validatedRequest, User as ClaimsPrincipal);

            if (responseProcessor != null && responseProcessor.IsError)
            {
                // Show error and stop the flow
                return Invalid(validatedRequest, responseProcessor.Error.Error, responseProcessor.Error.ErrorType);
            }

            if (responseProcessor != null && responseProcessor.IsLogin)
            {
                return LoginResult(request, validatedRequest, responseProcessor);
            }

            // Reaching here means the login processor asked for no login. An anonymous user at
            // this point is treated as an exception, not as an authorize error.
            if (!User.Identity.IsAuthenticated)
            {
                throw new SecurityException(AuthorizeResource.msg_UserNotAuthenticated);
            }

            // The subject must be set before ValidateClientAsync, which validates the request
            // against the signed-in user.
            validatedRequest.Subject = User as ClaimsPrincipal;
            validatedResult = await _authReqValidator.ValidateClientAsync(validatedRequest);

            if (validatedResult.IsError)
            {
                return Invalid(validatedRequest, validatedResult.Error, validatedResult.ErrorType);
            }

            // Consent is null on the GET path. On the postconsent path it carries the scopes the
            // user accepted.
            responseProcessor = await _interactionResponseProcessor.ProcessConsentAsync(validatedRequest, consent);

            if (responseProcessor != null && responseProcessor.IsError)
            {
                // Show error and stop the flow
                return Invalid(validatedRequest, responseProcessor.Error.Error, responseProcessor.Error.ErrorType);
            }

            if (responseProcessor.IsConsent)
            {
                var model = new ConsentViewModel(validatedRequest, User.Identity.Name);
                string virtualDirectoryPath = NorbeVex.AuthServer.Core.Ancilliary.AppSettingHelpers.GetValue<string>("VirtualDirectoryPath");

                // The consent form posts back with the original query intact, so PostConsent can
                // read state, redirect_uri and company_code from it. The path is prefixed with the
                // VirtualDirectoryPath setting.
                var postUrl = new UriBuilder()
                {
                    Host = request.RequestUri.Host,
                    Port = request.RequestUri.Port,
                    Scheme = request.RequestUri.Scheme,
                    Path = virtualDirectoryPath + "/authorize/postconsent",
                    Query = request.RequestUri.Query.TrimStart('?')
                };

                model.PostUrl = postUrl.ToString();
                return new ConsentResult(model);
            }

            AuthorizeResponse response = null;
            // The implicit flow returns its tokens in a fragment. Every other flow falls through
            // to the code flow below.
            if (validatedRequest.Flow == Flows.Implicit)
            {

                validatedRequest.Subject = User as ClaimsPrincipal;
                if (!string.IsNullOrEmpty(validatedRequest.Nonce))
                {
                    // The nonce is added as a claim on the first identity so the implicit response
                    // can carry it.
                    validatedRequest.Subject.Identities.FirstOrDefault().AddClaim(new Claim("nonce", validatedRequest.Nonce));
                }

                AuthorizationResponse authResponse = new AuthorizationResponse(_authCodeService, null);

                response = await authResponse.CreateImplicitFlowResponseAsync(validatedRequest);

                // implicit hybrid flow
                return new ImplicitFragmentResult(response);
            }


            AuthorizationResponse codeResponse = new AuthorizationResponse(_authCodeService, null);
            response = await codeResponse.CreateCodeFlowResponseAsync(validatedRequest, User as ClaimsPrincipal, validatedRequest.CompanyCode, null);

            // The company code is passed with the code result as well as into the code response.
            return new AuthorizeCodeResult(response, validatedRequest.CompanyCode);
        }

        /// <summary>
        /// Clears the cid cookie.
        /// </summary>
        private void ClearCidCookie()
        {
            // The cookie is removed by sending it with an expiry a year in the past and the same
            // HttpOnly and Secure flags used when it was set.
            CookieOptions cookieOptions = new CookieOptions()
            {
                HttpOnly = true,
                Secure = Request.RequestUri.Scheme == Uri.UriSchemeHttps,
                Expires = DateTime.UtcNow.AddYears(-1)
            };

            Request.GetOwinContext().Response.Cookies.Append(CompanyCodeRequestCookie, null, cookieOptions);
        }

        /// <summary>
        /// Gets the cid cookie.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="clientId">The client id.</param>
        /// <returns><c>true</c> if the cookie was found; otherwise <c>false</c>.</returns>
        private bool GetCidCookie(out string query, out string clientId)
        {
            clientId = null;
            query = null;

            var context = Request.GetOwinContext();

            // Any request with no CID cookie, compared case-insensitively, yields false with both
            // outputs null.
            if (context.Request.Cookies.Count() < 1 || !context.Request.Cookies.Any(cook => cook.Key.EqualsIgnoreCase(CompanyCodeRequestCookie)))
            {
                return false;
            }

            string cookieValue = context.Request.Cookies[CompanyCodeRequestCookie];

            CompanyCodeResultModel companyCodeResultModel = _serializer.DeserializeFromString<CompanyCodeResultModel>(cookieValue);

            clientId = companyCodeResultModel.ClientId; 
            query = companyCodeResultModel.QueryParameters;

            return true;
        }

        /// <summary>
        /// Sets the cid cookie.
        /// </summary>
        /// <param name="authRequestQuery">The authentication request query.</param>
        /// <param name="clientId">The client id.</param>
        /// <param name="timeOutSeconds">The cookie lifetime in seconds.</param>
        private void SetCidCookie(string authRequestQuery, string clientId, long timeOutSeconds)
        {
            var context = Request.GetOwinContext();
            // The Secure flag is set only when this request came over HTTPS.
            CookieOptions cookieOptions = new CookieOptions() { HttpOnly = true, Secure = Request.RequestUri.Scheme == Uri.UriSchemeHttps };
            // A lifetime of zero or less leaves Expires unset, so the browser drops the cookie
            // when the session ends.
            if (timeOutSeconds > 0)
            {
                cookieOptions.Expires = DateTime.UtcNow.AddSeconds(timeOutSeconds);
            }

            CompanyCodeResultModel companyCodeResultModel = new CompanyCodeResultModel() { QueryParameters = authRequestQuery, ClientId = clientId };

            string cookieValue = _serializer.SerializeToString(companyCodeResultModel);
            context.Response.Cookies.Append(CompanyCodeRequestCookie, cookieValue, cookieOptions);
        }


        /// <summary>
        /// Invalids the specified authentication request.
        /// </summary>
        /// <param name="authRequest">The authentication request.</param>
        /// <param name="error">The error.</param>
        /// <param name="errorType">Type of the error.</param>
        /// <returns>IHttpActionResult.</returns>
        private static IHttpActionResult Invalid(ValidatedAuthorizeRequest authRequest, string error, ErrorTypes errorType)
        {
            // The response mode, state and redirect URI are copied from the validated request so
            // the error goes back to the client the way it asked for responses.
            AuthorizeError result = new AuthorizeError();
            result.Error = error;
            result.ErrorType = errorType;
            result.ResponseMode = authRequest.ResponseMode;
            result.State = authRequest.State;
            result.ErrorUri = authRequest.RedirectUri;
            return new AuthorizeErrorResult(result);
        }

        /// <summary>
        /// Logins the result.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="authRequest">The authentication request.</param>
        /// <param name="interactionResponse">The interaction response.</param>
        /// <returns>IHttpActionResult.</returns>
        private IHttpActionResult LoginResult(HttpRequestMessage request, ValidatedAuthorizeRequest authRequest, InteractionResponse interactionResponse)
        {
            // The login result needs the original request as well as the validated one.
            CelloAuthorizationContext authContext = interactionResponse.AuthContext;
            return new LoginResult(authContext, interactionResponse, authRequest, request);
        }
    }
}

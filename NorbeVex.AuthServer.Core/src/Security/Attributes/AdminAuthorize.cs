/*
 * An attribute that authorizes a Web API class or action only when the request's Authorization
 * header carries credentials that pass a fixed series of checks. IsAuthorized parses the header
 * parameter through the header parser. It then checks, in order, that the credentials are present
 * and well formed, an optional client id and secret, that tenant, user name and secret are all
 * present, the ISV tenant rule, and finally the user through the user details service. The first
 * failing check sets a 401 error response with a resource message and returns false.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.ServiceContracts.Validation;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
using NorbeVex.AuthServer.Core.Services.Validation;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
namespace NorbeVex.AuthServer.Core.Security.Attributes
{
    /// <summary>
    /// Admin access token results
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class AdminAuthorize : AuthorizeAttribute
    {
        /// <summary>
        /// Invalid scenario
        /// </summary>
        private Func<bool, AdminCredentials> Invalid = (isMalFormed) => new AdminCredentials { IsPresent = false, IsMalformed = isMalFormed };

        /// <summary>
        /// The _user service
        /// </summary>
        private readonly IUserDetailsService _userService;

        /// <summary>
        /// The _tenant validator
        /// </summary>
        private readonly IAuthenticationValidator _tenantValidator;

        /// <summary>
        /// The _client validator
        /// </summary>
        private readonly IAuthenticationValidator _clientValidator;

        /// <summary>
        /// The _authentication header processor
        /// </summary>
        private readonly IAuthenticationHeaderParser _authHeaderProcessor;

        /// <summary>
        /// Gets or sets a value indicating whether [require isv authentication].
        /// </summary>
        public bool RequireISVAuthentication { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminAuthorize" /> class.
        /// </summary>
        public AdminAuthorize()
        {
            // The services are resolved once, when the attribute is constructed, and not on each
            // request.
            _userService = ServiceLocator.Resolve<IUserDetailsService>();
            _clientValidator = new ClientDetailsValidator();
            _authHeaderProcessor = ServiceLocator.Resolve<IAuthenticationHeaderParser>();
        }

        /// <summary>
        /// When overridden in a derived class, indicates whether the specified control is authorized.
        /// </summary>
        /// <param name="actionContext">The context.</param>
        /// <returns>
        /// true if the control is authorized; otherwise, false.
        /// </returns>
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            AdminCredentials credentials = null;
            // A request with no Authorization header is rejected before any parsing; Parameter is
            // read only after this check.
            if (actionContext.Request.Headers == null || actionContext.Request.Headers.Authorization == null)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, AuthServerResourceManager.GetResourceString("Exception_AuthHeaderNullOrEmpty"));
                return false;
            }

            try
            {
                // Parameter is the header text after the scheme name; the parser decides whether
                // that text is valid.
                credentials = ParseBasicAuthenticationScheme(actionContext.Request.Headers.Authorization.Parameter);
            }
            catch (ArgumentNullException argsNull)
            {
                // Logging runs on a separate task that is not awaited, so the request does not
                // wait for it. This path returns false without setting its own response.
                Task.Run(() => { return ExceptionService.HandleException(argsNull, "AuthServerLogger"); });
                credentials = new AdminCredentials { IsPresent = false };
                return false;
            }

            // A parse failure returns Invalid(true), so malformed headers are rejected here.
            if (!credentials.IsPresent || credentials.IsMalformed)
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, AuthServerResourceManager.GetResourceString("Exception_AuthHeaderNullOrEmpty"));
                return false;
            }

            // The client check runs only when the credentials carry a client id; otherwise it is
            // skipped.
            if (!string.IsNullOrEmpty(credentials.ClientId))
            {
                // Result blocks this call until the asynchronous validation finishes. The ISV flag
                // is passed on to the validator.
                var valid = _clientValidator.Validate(credentials.ClientId, credentials.Secret, RequireISVAuthentication).Result;

                if (!valid)
                {
                    actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"));
                    return false;
                }
            }

            // Tenant, user name and secret are required even after a client check has passed.
            if (string.IsNullOrEmpty(credentials.TenantId) || string.IsNullOrEmpty(credentials.UserName) || string.IsNullOrEmpty(credentials.Secret))
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, AuthServerResourceManager.GetResourceString(Ancilliary.ResourceManagement.ResourceConstants.Exception_AuthHeaderParamertersNullOrEmpty));
                return false;
            }

            // When ISV authentication is required, the tenant must equal the product admin tenant
            // id. The comparison ignores case, so ids that differ only in letter case still match.
            if (RequireISVAuthentication && !credentials.TenantId.Equals(ProductAdminConstants.ProductAdminTenantId, StringComparison.OrdinalIgnoreCase))
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"));
                return false;
            }

            // The tenant is already known to be non-empty here, so this check comes down to
            // whether the service accepts the user name, secret and tenant.
            if (!string.IsNullOrEmpty(credentials.TenantId) && !_userService.ValidateWCFUser(credentials.UserName, credentials.Secret, credentials.TenantId))
            {
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized, AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses the basic authentication scheme.
        /// </summary>
        /// <param name="headerParameter">The header parameter.</param>
        /// <returns>AdminCredentials.</returns>
        private AdminCredentials ParseBasicAuthenticationScheme(string headerParameter)
        {
            var headerTokens = new System.Collections.Generic.Dictionary<string, string> { };
            // On success, TryParse fills the dictionary with the tokens of the "basic" scheme; the
            // empty dictionary created above is replaced by the out value.
            if (!_authHeaderProcessor.TryParse(headerParameter, "basic", out headerTokens))
            {
                return Invalid(true);
            }

            // The three keys are read by indexer, so the parser must supply all of them; a missing
            // key throws KeyNotFoundException.
            return new AdminCredentials
            {
                TenantId = headerTokens["Identifier"],
                Secret = headerTokens["Secret"],
                IsPresent = true,
                IsMalformed = false,
                Type = @"Basic",
                UserName = headerTokens["UserName"]
            };
        }
    }
}

/*
 * Redirects an unauthenticated authorization request to the login page. The constructor fills in
 * the company code, and ExecuteAsync sets the return URL, serializes the authorization context to
 * JSON, encrypts it and puts it in the login URL's message parameter. The login page decrypts that
 * context and later returns the browser to ReturnUrl.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Authorization;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.Response;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;

namespace NorbeVex.AuthorizationServer
{
    /// <summary>
    /// Sends the user of an authorization request to the login screen. The sign-in request goes
    /// along as the encrypted message the login screen reads; it returns to this authorization
    /// request once the user is signed in.
    /// </summary>
    public class LoginResult : IHttpActionResult
    {
        /// <summary>
        /// This context is the caller's object, and the constructor and ExecuteAsync modify it in
        /// place.
        /// </summary>
        private readonly CelloAuthorizationContext _authContext;
        private readonly HttpRequestMessage _request;

        public LoginResult(CelloAuthorizationContext authContext, InteractionResponse interactionResponse, ValidatedAuthorizeRequest authRequest, HttpRequestMessage request)
        {
            _authContext = authContext;
            _request = request;
            // A company code the context already carries takes precedence over the request's.
            if (string.IsNullOrEmpty(_authContext.CompanyCode))
            {
                _authContext.CompanyCode = authRequest.CompanyCode;
            }
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(_authContext.ReturnUrl))
            {
                // With no return URL given, the login page sends the user back to this same
                // authorization request, including its query.
                _authContext.ReturnUrl = _request.RequestUri.AbsoluteUri;
            }

            var payload = ServiceLocator.Resolve<ISerializer>("JsonStringSerializer").SerializeToString(_authContext);
            // The payload is encrypted under the product admin tenant, so the login page must
            // decrypt it with that same tenant.
            var message = ServiceLocator.Resolve<IPasswordEncrptionService>().EncryptPassword(ProductAdminConstants.ProductAdminTenantId, payload);
            // The host and port are kept from the request, and the original query is replaced; for
            // example, a VirtualDirectoryPath of "/auth/" gives "/auth/Authentication/Login", and
            // no setting gives "/Authentication/Login".
            var login = new UriBuilder(_request.RequestUri)
            {
                Path = (AppSettingHelpers.GetValue<string>("VirtualDirectoryPath") ?? string.Empty).TrimEnd('/') + "/Authentication/Login",
                Query = "message=" + Uri.EscapeDataString(message)
            };

            // A 302 Found response makes the browser issue a GET request to the login page.
            var response = new HttpResponseMessage(HttpStatusCode.Found);
            response.Headers.Location = login.Uri;
            return Task.FromResult(response);
        }
    }
}

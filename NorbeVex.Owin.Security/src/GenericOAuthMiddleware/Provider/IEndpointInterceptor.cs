using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Provider
{
    /// <summary>
    /// Tells a shared hook which of the three endpoints the current call concerns, so one delegate
    /// can serve all of them.
    /// </summary>
    public enum EndpointUriTypes
    {
        AuthorizeEndpointUri,
        TokenEndpointUri,
        UserInfoEndpointUri,

        // The names the endpoint resolvers and the authorization server's start use.
        Authorization = AuthorizeEndpointUri, AuthorizationEndpoint = AuthorizeEndpointUri,
        AccessToken = TokenEndpointUri, TokenEndpoint = TokenEndpointUri,
        UserInfo = UserInfoEndpointUri, UserInfoEndpoint = UserInfoEndpointUri
    }

    /// <summary>
    /// Hooks that let the endpoint addresses and the requests to them be chosen or inspected per
    /// client at run time, instead of coming only from fixed options. The string parameter in these
    /// delegates carries the client id in the provider's defaults.
    /// </summary>
    public interface IEndpointInterceptor
    {
        /// <summary>
        /// Gets or sets the function that intercepts end point URL generation.
        /// </summary>
        /// <value>
        /// The on on demand endpoints.
        /// </value>
        Func<string, EndpointUriTypes, Task<Uri>> OnDemandEndpoints { get; set; }

        /// <summary>
        /// This method intercepts the request to authorize endpoint, invoked before the security data is sent.
        /// </summary>
        /// <value>
        /// The on before authorize request.
        /// </value>
        Func<string, EndpointUriTypes, Task> OnBeforeAuthorizeRequest { get; set; }

        /// <summary>
        /// Initializes the request from authentication properties.
        /// </summary>
        /// <value>
        /// The initialize request from authentication properties.
        /// </value>
        Func<EndpointUriTypes, bool> InitRequestFromAuthenticationProperties { get; set; }

        /// <summary>
        /// Gets the function that intercepts the request to token endpoint.
        /// </summary>
        /// <value>
        /// The on before token request.
        /// </value>
        Func<string, EndpointUriTypes, Task> OnBeforeTokenRequest { get; set; }

        /// <summary>
        /// Gets or sets the function that intercepts the request to user info endpoint.
        /// </summary>
        /// <value>
        /// The on before user information request.
        /// </value>
        Func<HttpRequestMessage, EndpointUriTypes, Task> OnBeforeUserInfoRequest { get; set; }

        /// <summary>
        /// Called when a request, that has been intercepted, finished.
        /// </summary>
        /// <value>
        /// The on request completed.
        /// </value>
        Func<string, EndpointUriTypes, Task> OnRequestCompleted { get; set; }
    }
}

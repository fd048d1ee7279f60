using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using NorbeVex.Owin.Security.GenericOAuth2Authentication.Context;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Provider;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication.Provider
{
    /// <summary>
    /// Adds sign-in lifecycle hooks to the endpoint interception hooks.
    /// </summary>
    public partial interface IGenericOAuth2AuthenticationProvider : IEndpointInterceptor
    {
        Task Authenticated(GenericOAuth2AuthenticatedContext context);
        Task ReturnEndpoint(GenericOAuth2ReturnEndpointContext context);
        void ApplyRedirect(GenericOAuth2ApplyRedirectContext context);
        /// <summary>
        /// Maps the context returned by the auth provider to claims and properties and adds them to the
        /// <name value="TokenRequestContext"/>. Default =null.
        /// </summary>
        /// <value>
        /// The on map context to claims.
        /// </value>
        Func<GenericOAuth2AuthenticatedContext, Task<List<Claim>>> OnMapContextToClaims { get; set; }
    }

    /// <summary>
    /// Each interface method forwards to a settable delegate, so behaviour can be changed by
    /// assigning delegates rather than by subclassing.
    /// </summary>
    public partial class GenericOAuth2AuthenticationProvider : IGenericOAuth2AuthenticationProvider
    {
        public GenericOAuth2AuthenticationProvider()
        {
            // Both defaults finish at once with no effect.
            OnAuthenticated = context => Task.FromResult<object>(null);
            OnReturnEndpoint = context => Task.FromResult<object>(null);
            // By default the browser is sent straight to the authorization address the handler
            // built.
            OnApplyRedirect = context => context.Response.Redirect(context.RedirectUri);
            // This default and the ones below return null instead of a Task. Code that invokes
            // them has to treat null as "nothing to do" before awaiting.
            OnDemandEndpoints = (clientid, EndpointUriTypes) => null;
            OnBeforeAuthorizeRequest = (clientId, EndpointUriTypes) => null;
            OnBeforeTokenRequest = (clientId, EndpointUriTypes) => null;
            OnBeforeUserInfoRequest = (request, EndpointUriTyes) => null;
            OnRequestCompleted = (responseContent, EndpointUriTypes) => null;
            // A null result means the hook supplies no claims of its own.
            OnMapContextToClaims = (authenticatedContext) => null;
        }
        public Func<GenericOAuth2AuthenticatedContext, Task> OnAuthenticated { get; set; }
        public Func<GenericOAuth2ReturnEndpointContext, Task> OnReturnEndpoint { get; set; }
        public Action<GenericOAuth2ApplyRedirectContext> OnApplyRedirect { get; set; }
        /// <summary>
        /// Virtual, so a subclass can override the behaviour; an override that does not call the
        /// base skips OnAuthenticated.
        /// </summary>
        public virtual Task Authenticated(GenericOAuth2AuthenticatedContext context)
        {
            return OnAuthenticated(context);
        }

        public virtual Task ReturnEndpoint(GenericOAuth2ReturnEndpointContext context)
        {
            return OnReturnEndpoint(context);
        }

        /// <summary>
        /// Synchronous. Whatever OnApplyRedirect does must be finished before it returns.
        /// </summary>
        public virtual void ApplyRedirect(GenericOAuth2ApplyRedirectContext context)
        {
            OnApplyRedirect(context);
        }
        /// <summary>
        /// Maps the context returned by the auth provider to claims and properties and adds them to the
        /// <name value="TokenRequestContext"/>. Default =null.
        /// </summary>
        /// <value>
        /// The on map context to claims.
        /// </value>
        public Func<GenericOAuth2AuthenticatedContext, Task<List<Claim>>> OnMapContextToClaims
        {
            get; set;
        }
        /// <summary>
        /// Gets or sets the function that intercepts end point URL generation.
        /// </summary>
        /// <value>
        /// The on on demand endpoints.
        /// </value>
        public Func<string, EndpointUriTypes, Task<Uri>> OnDemandEndpoints { get; set; }

        /// <summary>
        /// This method intercepts the request to authorize endpoint, invoked before the security data is sent.
        /// </summary>
        /// <value>
        /// The on before authorize request.
        /// </value>
        public Func<string, EndpointUriTypes, Task> OnBeforeAuthorizeRequest { get; set; }

        /// <summary>
        /// Gets the function that intercepts the request to token endpoint.
        /// </summary>
        /// <value>
        /// The on before token request.
        /// </value>
        public Func<string, EndpointUriTypes, Task> OnBeforeTokenRequest { get; set; }
        /// <summary>
        /// Gets or sets the function that intercepts the request to user info endpoint.
        /// </summary>
        /// <value>
        /// The on before user information request.
        /// </value>
        public Func<HttpRequestMessage, EndpointUriTypes, Task> OnBeforeUserInfoRequest { get; set; }

        /// <summary>
        /// Called when a request, that has been intercepted, finished.
        /// </summary>
        /// <value>
        /// The on request completed.
        /// </value>
        public Func<string, EndpointUriTypes, Task> OnRequestCompleted { get; set; }

        /// <summary>
        /// Initializes the request from authentication properties.
        /// </summary>
        /// <value>
        /// The initialize request from authentication properties.
        /// </value>
        public Func<EndpointUriTypes, bool> InitRequestFromAuthenticationProperties { get; set; }
    }

 
}

// Stand-in shared by the Google, Facebook and Twitter sign-in stand-ins (compiled into each): these
// sign-in services can't be had here, so a challenge goes to a local URL (the app setting
// "<type>.AuthorizationEndpoint", else the middleware's own callback path) and the callback signs
// no one in: it checks the protected state and correlation cookie and returns to the redirect URI.
using System;
using System.Configuration;
using System.Threading.Tasks;
using Microsoft.Owin.Security.DataHandler;
using Microsoft.Owin.Security.Infrastructure;

namespace Microsoft.Owin.Security.ExternalSignIn
{
    internal interface IExternalSignInOptions
    {
        PathString CallbackPath { get; set; }

        string SignInAsAuthenticationType { get; set; }

        ISecureDataFormat<AuthenticationProperties> StateDataFormat { get; set; }
    }

    internal class ExternalSignInMiddleware<TOptions> : AuthenticationMiddleware<TOptions>
        where TOptions : AuthenticationOptions, IExternalSignInOptions
    {
        public ExternalSignInMiddleware(OwinMiddleware next, global::Owin.IAppBuilder app, TOptions options)
            : base(next, options)
        {
            if (Options.StateDataFormat == null)
            {
                var protector = global::Owin.AppBuilderExtensions.CreateDataProtector(app, GetType().FullName, Options.AuthenticationType, "v1");
                Options.StateDataFormat = new PropertiesDataFormat(protector);
            }
            if (string.IsNullOrEmpty(Options.SignInAsAuthenticationType))
            {
                Options.SignInAsAuthenticationType = global::Owin.AppBuilderSecurityExtensions.GetDefaultSignInAsAuthenticationType(app);
            }
        }

        protected override AuthenticationHandler<TOptions> CreateHandler()
        {
            return new ExternalSignInHandler<TOptions>();
        }
    }

    internal class ExternalSignInHandler<TOptions> : AuthenticationHandler<TOptions>
        where TOptions : AuthenticationOptions, IExternalSignInOptions
    {
        protected override Task<AuthenticationTicket> AuthenticateCoreAsync()
        {
            // Always null, whereas the Google, Facebook and Twitter handlers turn the provider's
            // callback into an authenticated identity.
            return Task.FromResult<AuthenticationTicket>(null);
        }

        protected override Task ApplyResponseChallengeAsync()
        {
            if (Response.StatusCode != 401 || Helper.LookupChallenge(Options.AuthenticationType, Options.AuthenticationMode) == null)
            {
                return Task.FromResult(0);
            }
            var properties = Helper.LookupChallenge(Options.AuthenticationType, Options.AuthenticationMode).Properties ?? new AuthenticationProperties();
            var baseUri = Request.Scheme + "://" + Request.Host + Request.PathBase;
            if (string.IsNullOrEmpty(properties.RedirectUri))
            {
                properties.RedirectUri = baseUri + Request.Path + Request.QueryString;
            }
            GenerateCorrelationId(properties);
            var callback = baseUri + Options.CallbackPath;
            var endpoint = ConfigurationManager.AppSettings[Options.AuthenticationType + ".AuthorizationEndpoint"] ?? callback;
            // The real handlers also send the provider's authorization URL a client id and scope;
            // only the redirect URI and the protected state go here.
            Response.Redirect(endpoint + (endpoint.Contains("?") ? "&" : "?")
                + "redirect_uri=" + Uri.EscapeDataString(callback)
                + "&state=" + Uri.EscapeDataString(Options.StateDataFormat.Protect(properties)));
            return Task.FromResult(0);
        }

        public override Task<bool> InvokeAsync()
        {
            if (!Options.CallbackPath.HasValue || Options.CallbackPath != Request.Path)
            {
                return Task.FromResult(false);
            }
            var properties = Options.StateDataFormat.Unprotect(Request.Query.Get("state"));
            if (properties != null && ValidateCorrelationId(properties, null) && !string.IsNullOrEmpty(properties.RedirectUri))
            {
                Response.Redirect(properties.RedirectUri);
            }
            else
            {
                Response.StatusCode = 400;
            }
            return Task.FromResult(true);
        }
    }
}

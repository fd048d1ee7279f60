// Stand-in for Microsoft.Owin.Security.OAuth's bearer authentication: an access token is an
// authentication ticket protected by AccessTokenFormat (Protect issues one); a request carrying
// "Authorization: Bearer <token>" is authenticated when the token reads back and has not expired.
using System;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.DataHandler;
using Microsoft.Owin.Security.Infrastructure;
using Microsoft.Owin.Security.OAuth;

namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthBearerAuthenticationOptions : AuthenticationOptions
    {
        public OAuthBearerAuthenticationOptions()
            : base("Bearer")
        {
            SystemClock = new SystemClock();
        }

        public ISecureDataFormat<AuthenticationTicket> AccessTokenFormat { get; set; }

        public ISystemClock SystemClock { get; set; }
    }

    public class OAuthBearerAuthenticationMiddleware : AuthenticationMiddleware<OAuthBearerAuthenticationOptions>
    {
        public OAuthBearerAuthenticationMiddleware(OwinMiddleware next, global::Owin.IAppBuilder app, OAuthBearerAuthenticationOptions options)
            : base(next, options)
        {
            if (Options.AccessTokenFormat == null)
            {
                // the purposes under which an OAuth authorization server protects its access tokens
                var protector = global::Owin.AppBuilderExtensions.CreateDataProtector(app,
                    "Microsoft.Owin.Security.OAuth.OAuthAuthorizationServerMiddleware", "Access_Token", "v1");
                Options.AccessTokenFormat = new TicketDataFormat(protector);
            }
        }

        protected override AuthenticationHandler<OAuthBearerAuthenticationOptions> CreateHandler()
        {
            return new OAuthBearerAuthenticationHandler();
        }
    }

    internal class OAuthBearerAuthenticationHandler : AuthenticationHandler<OAuthBearerAuthenticationOptions>
    {
        /// <summary>
        /// Unlike the public handler, no provider is asked for the token or to validate the
        /// identity, and no AccessTokenProvider is consulted: only the header and AccessTokenFormat
        /// decide.
        /// </summary>
        protected override Task<AuthenticationTicket> AuthenticateCoreAsync()
        {
            var header = Request.Headers.Get("Authorization");
            if (string.IsNullOrEmpty(header) || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return Task.FromResult<AuthenticationTicket>(null);
            }
            var ticket = Options.AccessTokenFormat.Unprotect(header.Substring("Bearer ".Length).Trim());
            if (ticket == null || ticket.Identity == null
                || (ticket.Properties.ExpiresUtc != null && ticket.Properties.ExpiresUtc.Value < Options.SystemClock.UtcNow))
            {
                return Task.FromResult<AuthenticationTicket>(null);
            }
            return Task.FromResult(ticket);
        }

        protected override Task ApplyResponseChallengeAsync()
        {
            if (Response.StatusCode == 401 && Helper.LookupChallenge(Options.AuthenticationType, Options.AuthenticationMode) != null)
            {
                // The challenge here is always a bare "Bearer"; the public handler adds a realm
                // when Options.Realm is set.
                Response.Headers.AppendValues("WWW-Authenticate", "Bearer");
            }
            return Task.FromResult(0);
        }
    }
}

namespace Owin
{
    public static class OAuthBearerAuthenticationExtensions
    {
        public static IAppBuilder UseOAuthBearerAuthentication(this IAppBuilder app, OAuthBearerAuthenticationOptions options)
        {
            return app.Use(typeof(OAuthBearerAuthenticationMiddleware), app, options);
        }
    }
}

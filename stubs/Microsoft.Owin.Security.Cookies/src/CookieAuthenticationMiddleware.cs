// Stand-in for Microsoft.Owin.Security.Cookies' middleware, handler and UseCookieAuthentication:
// a sign-in writes the identity as a protected ticket into a cookie, later requests read it back,
// a sign-out deletes it, and a 401 is redirected to the login path.
using System;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.DataHandler;
using Microsoft.Owin.Security.Infrastructure;

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationMiddleware : AuthenticationMiddleware<CookieAuthenticationOptions>
    {
        public CookieAuthenticationMiddleware(OwinMiddleware next, global::Owin.IAppBuilder app, CookieAuthenticationOptions options)
            : base(next, options)
        {
            if (Options.TicketDataFormat == null)
            {
                var protector = global::Owin.AppBuilderExtensions.CreateDataProtector(app, typeof(CookieAuthenticationMiddleware).FullName, Options.AuthenticationType, "v1");
                Options.TicketDataFormat = new TicketDataFormat(protector);
            }
        }

        protected override AuthenticationHandler<CookieAuthenticationOptions> CreateHandler()
        {
            return new CookieAuthenticationHandler();
        }
    }

    internal class CookieAuthenticationHandler : AuthenticationHandler<CookieAuthenticationOptions>
    {
        private AuthenticationTicket _renew;

        /// <summary>
        /// Unlike the public handler, no provider's ValidateIdentity runs here: a ticket that
        /// unprotects and has not expired is returned as it stands.
        /// </summary>
        protected override Task<AuthenticationTicket> AuthenticateCoreAsync()
        {
            var ticket = Options.TicketDataFormat.Unprotect(Request.Cookies[Options.CookieName]);
            if (ticket == null)
            {
                return Task.FromResult<AuthenticationTicket>(null);
            }
            var now = Options.SystemClock.UtcNow;
            var issued = ticket.Properties.IssuedUtc;
            var expires = ticket.Properties.ExpiresUtc;
            if (expires != null && expires.Value < now)
            {
                return Task.FromResult<AuthenticationTicket>(null);
            }
            // past half its life a sliding ticket is issued anew on the way out
            if (Options.SlidingExpiration && issued != null && expires != null && now - issued.Value > expires.Value - now)
            {
                _renew = ticket;
            }
            return Task.FromResult(ticket);
        }

        protected override Task ApplyResponseGrantAsync()
        {
            var signIn = Helper.LookupSignIn(Options.AuthenticationType);
            var signOut = Helper.LookupSignOut(Options.AuthenticationType, Options.AuthenticationMode);
            // Unlike the public handler, a sign-in made on LoginPath is not followed by a redirect
            // to the ReturnUrl query value.
            if (signIn != null)
            {
                var properties = signIn.Properties;
                var now = Options.SystemClock.UtcNow;
                properties.IssuedUtc = properties.IssuedUtc ?? now;
                properties.ExpiresUtc = properties.ExpiresUtc ?? now.Add(Options.ExpireTimeSpan);
                WriteCookie(new AuthenticationTicket(signIn.Identity, properties));
            }
            else if (signOut != null)
            {
                Response.Cookies.Delete(Options.CookieName, CookieOptions(null));
            }
            else if (_renew != null)
            {
                var properties = _renew.Properties;
                var lifetime = properties.ExpiresUtc.Value - properties.IssuedUtc.Value;
                properties.IssuedUtc = Options.SystemClock.UtcNow;
                properties.ExpiresUtc = properties.IssuedUtc.Value.Add(lifetime);
                WriteCookie(_renew);
            }
            return Task.FromResult(0);
        }

        protected override Task ApplyResponseChallengeAsync()
        {
            if (Response.StatusCode == 401 && Options.LoginPath.HasValue
                && Helper.LookupChallenge(Options.AuthenticationType, Options.AuthenticationMode) != null)
            {
                var current = Request.PathBase + Request.Path + Request.QueryString;
                var login = Request.Scheme + "://" + Request.Host + Request.PathBase + Options.LoginPath
                    + new QueryString(Options.ReturnUrlParameter, current);
                Response.Redirect(login);
            }
            return Task.FromResult(0);
        }

        private void WriteCookie(AuthenticationTicket ticket)
        {
            var expires = ticket.Properties.IsPersistent && ticket.Properties.ExpiresUtc != null
                ? ticket.Properties.ExpiresUtc.Value.UtcDateTime : (DateTime?)null;
            Response.Cookies.Append(Options.CookieName, Options.TicketDataFormat.Protect(ticket), CookieOptions(expires));
        }

        private CookieOptions CookieOptions(DateTime? expires)
        {
            // Here Secure always follows the request; the public class lets CookieSecure choose,
            // with SameAsRequest only as its default.
            return new CookieOptions
            {
                Domain = Options.CookieDomain,
                Path = Options.CookiePath,
                HttpOnly = Options.CookieHttpOnly,
                Secure = Request.IsSecure,
                Expires = expires
            };
        }
    }
}

namespace Owin
{
    public static class CookieAuthenticationExtensions
    {
        public static IAppBuilder UseCookieAuthentication(this IAppBuilder app, CookieAuthenticationOptions options)
        {
            return app.Use(typeof(CookieAuthenticationMiddleware), app, options);
        }
    }
}

// Stand-in for Microsoft.Owin.Security.Infrastructure.SecurityHelper and ISystemClock: finds the
// sign-in, sign-out and challenge meant for one authentication type, and adds identities to the user.
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace Microsoft.Owin.Security.Infrastructure
{
    public struct SecurityHelper
    {
        private readonly IOwinContext _context;

        public SecurityHelper(IOwinContext context)
        {
            _context = context;
        }

        /// <summary>The new identity comes first; authenticated identities already on the user stay.</summary>
        public void AddUserIdentity(IIdentity identity)
        {
            var principal = new ClaimsPrincipal(identity);
            // A user that is not a ClaimsPrincipal is dropped here, even when its identity is
            // authenticated. Katana keeps that identity, wrapping it in a ClaimsIdentity when
            // needed.
            var current = _context.Request.User as ClaimsPrincipal;
            if (current != null)
            {
                principal.AddIdentities(current.Identities.Where(i => i.IsAuthenticated));
            }
            _context.Request.User = principal;
        }

        public AuthenticationResponseChallenge LookupChallenge(string authenticationType, AuthenticationMode authenticationMode)
        {
            var challenge = _context.Authentication.AuthenticationResponseChallenge;
            if (challenge == null || challenge.AuthenticationTypes == null || challenge.AuthenticationTypes.Length == 0)
            {
                return authenticationMode == AuthenticationMode.Active ? (challenge ?? new AuthenticationResponseChallenge(null, null)) : null;
            }
            return challenge.AuthenticationTypes.Contains(authenticationType, StringComparer.Ordinal) ? challenge : null;
        }

        public AuthenticationResponseGrant LookupSignIn(string authenticationType)
        {
            var grant = _context.Authentication.AuthenticationResponseGrant;
            if (grant == null)
            {
                return null;
            }
            var identity = grant.Principal.Identities.FirstOrDefault(i => string.Equals(authenticationType, i.AuthenticationType, StringComparison.Ordinal));
            return identity == null ? null : new AuthenticationResponseGrant(identity, grant.Properties ?? new AuthenticationProperties());
        }

        public AuthenticationResponseRevoke LookupSignOut(string authenticationType, AuthenticationMode authenticationMode)
        {
            var revoke = _context.Authentication.AuthenticationResponseRevoke;
            if (revoke == null)
            {
                return null;
            }
            if (revoke.AuthenticationTypes == null || revoke.AuthenticationTypes.Length == 0)
            {
                return authenticationMode == AuthenticationMode.Active ? revoke : null;
            }
            return revoke.AuthenticationTypes.Contains(authenticationType, StringComparer.Ordinal) ? revoke : null;
        }
    }

    public interface ISystemClock
    {
        DateTimeOffset UtcNow { get; }
    }

    public class SystemClock : ISystemClock
    {
        public DateTimeOffset UtcNow
        {
            get
            {
                // This stub cuts the time down to whole seconds. Katana's SystemClock removes only
                // the milliseconds and keeps any finer ticks.
                var now = DateTime.UtcNow;
                return new DateTimeOffset(now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)));
            }
        }
    }
}

/*
 * Reads the "auth_time" claim of a principal as a long. A null principal gives -1, and a missing
 * or non-numeric claim gives 0, so callers can tell "no principal" apart from "no auth time".
 */
using System.Diagnostics;
using System.Security.Claims;
using System.Security.Principal;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class IdentityExtensions
    {
        /// <summary>
        /// Gets the Authentication Time.
        /// </summary>
        /// <param name="claimsPrincipal"></param>
        /// <returns></returns>
        public static long GetAuthenticationTime(this IPrincipal claimsPrincipal)
        {
            if (claimsPrincipal == null)
            {
                return -1;
            }

            // The direct cast throws InvalidCastException when the IPrincipal is not a
            // ClaimsPrincipal.
            var identity = (ClaimsPrincipal)claimsPrincipal;

            string authTimeClaim = identity.FindFirst("auth_time")?.Value;

            long authTime = 0;

            long.TryParse(authTimeClaim, out authTime);

            return authTime;
        }
    }
}

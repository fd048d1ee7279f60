using System.Security.Claims;

namespace NorbeVex.AuthServer.Extensions.Helpers
{
    public static class ClaimExtensions
    {
        /// <summary>
        /// Returns the claim value if claim is present otherwise returns null.
        /// </summary>
        /// <param name="principal"></param>
        /// <param name="claimType"></param>
        /// <returns></returns>
        public static string TryGetClaimValue(this ClaimsPrincipal principal, string claimType)
        {
            var claim = principal.FindFirst(claimType);
            // An empty claim value counts as absent, so callers need only a null check. Only the
            // first matching claim is read; a null principal throws.
            if (claim == null || string.IsNullOrEmpty(claim.Value))
            {
                return null;
            }
            return claim.Value;
        }
    }
}

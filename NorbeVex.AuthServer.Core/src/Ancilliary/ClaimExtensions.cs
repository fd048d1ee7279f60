/*
 * Reads the first claim of a given type from a principal, and returns null both when no such claim
 * exists and when its value is empty.
 */
using System.Security.Claims;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    public static class ClaimExtensions
    {
        /// <summary>
        /// Non null claim retriever.
        /// </summary>
        /// <param name="principal"></param>
        /// <param name="claimType"></param>
        /// <returns></returns>
        public static string TryGetClaimValue(this ClaimsPrincipal principal, string claimType)
        {
            var claim = principal.FindFirst(claimType);
            // An empty value is folded into null, so callers need only one null check.
            if (claim == null || string.IsNullOrEmpty(claim.Value)) return null;

            return claim.Value;
        }
    }
}

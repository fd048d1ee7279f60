/*
 * Reads the current user from the thread's principal when it is a ClaimsPrincipal, filling every
 * property once in the constructor. Single values take the first claim of a type, while roles and
 * privileges gather all claims of their type and split them on commas. Anything the claims lack
 * stays null, and WCFSharedKey, TenantSettings and AdditionalProperties are never set here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;

namespace NorbeVex.Library.IdentityProviders
{
    /// <summary>
    /// Reads the current user from the claims of the thread's claims principal, as the cookie and
    /// bearer sign-in set them: roles and privileges come as comma-separated values or as one
    /// claim each. Values the claims don't carry stay null.
    /// </summary>
    public class CelloClaimsHelper
    {
        private const string ClaimPrefix = "http://schemas.microsoft.com/ws/2008/06/identity/claims/";

        public CelloClaimsHelper()
        {
            var principal = Thread.CurrentPrincipal as ClaimsPrincipal;
            // Without a claims principal, every property is left null.
            if (principal == null)
            {
                return;
            }

            // The claims are copied once so each lookup scans the same list.
            List<Claim> claims = principal.Claims.ToList();
            this.UserId = Value(claims, ClaimPrefix + "userid");
            this.TenantId = Value(claims, ClaimPrefix + "tenantid");
            // The standard name claim takes precedence over the prefixed one.
            this.Name = Value(claims, ClaimTypes.Name) ?? Value(claims, ClaimPrefix + "name");
            this.Roles = Values(claims, ClaimPrefix + "role");
            this.Privileges = Values(claims, ClaimPrefix + "privileges");
            this.SessionTenantId = Value(claims, ClaimPrefix + "sessiontenantid");
            // Two claim types are accepted for this value, and the first one wins.
            this.LoggedInUserTenantId = Value(claims, ClaimPrefix + "loggedintenantid") ?? Value(claims, ClaimPrefix + "loggedinusertenantid");
        }

        public string UserId { get; private set; }

        public string TenantId { get; private set; }

        public string Name { get; private set; }

        public string[] Roles { get; private set; }

        public string[] Privileges { get; private set; }

        public string SessionTenantId { get; private set; }

        public string LoggedInUserTenantId { get; private set; }

        public string WCFSharedKey { get; private set; }

        public Dictionary<string, string> TenantSettings { get; private set; }

        public Dictionary<string, string> AdditionalProperties { get; private set; }

        private static string Value(List<Claim> claims, string type)
        {
            Claim claim = claims.FirstOrDefault(c => c.Type == type);
            return claim == null ? null : claim.Value;
        }

        private static string[] Values(List<Claim> claims, string type)
        {
            // Claims "Admin,Editor" and "Viewer" give [Admin, Editor, Viewer]. "a,,b" gives [a,
            // b], and "a, b" keeps " b" with its space.
            string[] values = claims.Where(c => c.Type == type)
                .SelectMany(c => c.Value.Split(','))
                .Where(v => v.Length > 0)
                .ToArray();
            // Returns null rather than an empty array, so callers must check for null.
            return values.Length == 0 ? null : values;
        }
    }
}

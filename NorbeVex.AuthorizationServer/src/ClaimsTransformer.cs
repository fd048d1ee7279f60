/*
 * Adds the user's id, e-mail and name to the identity an external sign-in produced.
 * TransformClaims finds the context's Identity by reflection and merges in what
 * GetAdditionalClaimsFromContext reads from the context's string properties. It then tags the
 * identity with the provider's authentication type as idp. Claims are only added, never removed or
 * replaced.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Provider;
using NorbeVex.AuthServer.Core.Contracts.Claims;

namespace NorbeVex.AuthorizationServer
{
    /// <summary>
    /// Maps what an external sign-in provider answered to the claims the authorization server
    /// reads: the user's id, e-mail and name from the provider's context, and the provider that
    /// signed the user in (idp), added to the external identity.
    /// </summary>
    public class ClaimsTransformer : IClaimsTransformer
    {
        /// <summary>
        /// Keys are context property names and values are claim types; three keys share the Name
        /// type, so at most one of them yields a claim.
        /// </summary>
        private static readonly Dictionary<string, string> ContextClaims = new Dictionary<string, string>
        {
            { "Id", ClaimTypes.NameIdentifier },
            { "Email", ClaimTypes.Email },
            { "Name", ClaimTypes.Name },
            { "UserName", ClaimTypes.Name },
            { "ScreenName", ClaimTypes.Name }
        };

        public void TransformClaims<T, U>(T baseContext, U authenticationOptions) where T : BaseContext where U : AuthenticationOptions
        {
            var identityProperty = baseContext.GetType().GetProperty("Identity");
            // If the context has no Identity property, or it is null or not a ClaimsIdentity, the
            // sign-in is left unchanged.
            var identity = identityProperty == null ? null : identityProperty.GetValue(baseContext) as ClaimsIdentity;
            if (identity == null)
            {
                return;
            }

            // A claim is skipped only when the identity already holds the same type with the same
            // value, so a different value is added beside the existing claim.
            foreach (var claim in GetAdditionalClaimsFromContext(baseContext).Where(c => !identity.HasClaim(c.Type, c.Value)))
            {
                identity.AddClaim(claim);
            }

            // Any idp claim already present is kept, whatever its value.
            if (!identity.HasClaim(c => c.Type == "idp"))
            {
                identity.AddClaim(new Claim("idp", authenticationOptions.AuthenticationType));
            }
        }

        public List<Claim> GetAdditionalClaimsFromContext<T>(T baseContext) where T : BaseContext
        {
            var claims = new List<Claim>();
            foreach (var map in ContextClaims)
            {
                var property = baseContext.GetType().GetProperty(map.Key);
                // A missing property or one not of type string gives no value; for example, an
                // empty Name and a UserName of "ann" produce a single Name claim "ann".
                var value = property == null || property.PropertyType != typeof(string) ? null : (string)property.GetValue(baseContext);
                if (!string.IsNullOrEmpty(value) && !claims.Any(c => c.Type == map.Value))
                {
                    claims.Add(new Claim(map.Value, value));
                }
            }

            return claims;
        }
    }
}

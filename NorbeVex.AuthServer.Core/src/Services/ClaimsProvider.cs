using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.Models;
using System.Security.Claims;
using System.Collections;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Services.TenantManagement;
using NorbeVex.AuthServer.Core.Services.User;
using NorbeVex.AuthServer.Core.Factories;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// ClaimsProvider default implementation.
    /// </summary>
    public class ClaimsProvider : IClaimsProvider
    {
        /// <summary>
        /// Gets the identity token claims.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <param name="scopes">The scopes.</param>
        /// <param name="includeAllIdentityClaims">if set to <c>true</c> [include all identity claims].</param>
        /// <param name="users">The users.</param>
        /// <returns></returns>
        public async Task<IEnumerable<Claim>> GetIdentityTokenClaimsAsync(ClaimsPrincipal subject, ClientDetail client, IEnumerable<Scope> scopes, bool includeAllIdentityClaims, IUserService users)
        {
            // The standard subject claims always come first and are returned even when no profile
            // claims are fetched.
            List<Claim> claims = new List<Claim>(GetStandardSubjectClaims(subject));

            //Handle the claim handling based on the requested scope
            List<string> requestedClaimTypes = new List<string>();
            // Only OpenID scopes contribute claim types. With includeAllIdentityClaims every claim
            // of those scopes is requested, otherwise only those marked AlwaysIncludeInIdToken.
            foreach (var scope in scopes)
            {
                if (scope.IsOpenIdScope)
                {
                    foreach (var claim in scope.Claims)
                    {
                        // In case of Third party login token creation, we need all Identity claims pragmatically.
                        if (includeAllIdentityClaims || claim.AlwaysIncludeInIdToken)
                        {
                            // A claim type named by two scopes is added twice, because this is a
                            // plain list.
                            requestedClaimTypes.Add(claim.Name);
                        }
                    }
                }
            }

            // With no requested claim types, no user or tenant lookup is made.
            if (requestedClaimTypes.Count() > 0)
            {
                var userId = subject.Identities.FirstOrDefault().FindFirst("sub").Value;

                if (!string.IsNullOrEmpty(userId))
                {
                    CelloUserService celloUserService = new CelloUserService();

                    var usersTenantData = await celloUserService.GetUserTenantAsync(userId);

                    // A user with no tenant data gets the standard claims only.
                    if (usersTenantData == null || usersTenantData.Count < 1)
                    {
                        return claims;
                    }

                    // The tenant map is indexed by this user's id, so it must hold an entry for
                    // that id.
                    var fetchedClaims = await users.GetProfileDataAsync(usersTenantData[userId], userId, requestedClaimTypes);

                    if (fetchedClaims != null)
                    {
                        // Profile claims are appended after the standard ones, and a null result
                        // leaves the standard claims alone.
                        claims.AddRange(fetchedClaims);
                    }                   
                }                
            }

            return claims;
        }

        /// <summary>
        /// Gets the claims from the access token.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <param name="client">The client.</param>
        /// <param name="scopes">The scopes.</param>
        /// <param name="users">The users.</param>
        /// <returns></returns>
        public async Task<IEnumerable<Claim>> GetAccessTokenClaimsAsync(ClaimsPrincipal subject, ClientDetail client, IEnumerable<Scope> scopes, IUserService users)
        {
            // The scope claim holds the scope names joined by commas, so scopes openid and profile
            // give "openid,profile".
            var claims = new List<Claim>
            {
                new Claim("client_id", client.Id.ToString()),
                new Claim("scope", string.Join(",", scopes.Select(sc => sc.Name)))
            };

            // add subject for non-client credential grants
            if (subject != null)
            {
                claims.AddRange(GetStandardSubjectClaims(subject));
            }

            // Only the subject's first role claim is copied. A null subject, as in client
            // credential grants, leaves just client_id and scope.
            var issuerClaim = subject != null ? subject.FindFirst(ClaimTypes.Role) : null;
            if (issuerClaim != null)
            {
                claims.Add(issuerClaim);
            }

            return claims;
        }

        /// <summary>
        /// Gets the standard subject claims
        /// Subject.sub
        /// </summary>
        /// <param name="subject">The subject</param>
        /// <returns></returns>
        protected virtual IEnumerable<Claim> GetStandardSubjectClaims(ClaimsPrincipal subject)
        {
            var claims = new List<Claim>
            {
                subject.FindFirst("sub"),
                subject.FindFirst("amr"),
                subject.FindFirst("auth_time"),
                subject.FindFirst("idp"),
                subject.FindFirst("name"),
                subject.FindFirst("email"),
            };

            claims.RemoveAll(c => c == null);

            // The upn claim repeats the value of the name claim.
            var nameClaim = subject.FindFirst("name");
            if (nameClaim != null)
            {
                claims.Add(new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn", nameClaim.Value));
            }

            return claims;
        }
    }
}

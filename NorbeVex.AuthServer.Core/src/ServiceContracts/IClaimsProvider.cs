/*
 * Declares building the claims for identity and access tokens. The inputs are a subject principal,
 * the client, the requested scopes, and an IUserService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security.Claims;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    public interface IClaimsProvider
    {
        /// <summary>
        /// Only the identity-token method takes includeAllIdentityClaims; the access-token method
        /// has no such switch.
        /// </summary>
        Task<IEnumerable<Claim>> GetIdentityTokenClaimsAsync(ClaimsPrincipal subject, ClientDetail client, IEnumerable<Scope> scopes, bool includeAllIdentityClaims, IUserService profile);
        Task<IEnumerable<Claim>> GetAccessTokenClaimsAsync(ClaimsPrincipal subject, ClientDetail client, IEnumerable<Scope> scopes, IUserService _profile);
    }
}

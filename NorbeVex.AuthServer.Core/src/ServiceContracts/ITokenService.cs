/*
 * Builds identity and access tokens from a subject, client, scopes and nonce, then serializes a
 * Token to a string through CreateSecurityTokenAsync.
 */
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Tokens;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    public interface ITokenService
    {
        /// <summary>
        /// accessTokenToHash defaults to null, so callers may leave it out.
        /// </summary>
        Task<Token> CreateIdentityTokenAsync(ClaimsPrincipal subject,ClientDetail client,IEnumerable<Scope> scopes, bool includeAllIdentityClaims,string nonce, string accessTokenToHash = null);
        Task<Token> CreateAccessTokenAsync(ClaimsPrincipal subject,ClientDetail client,IEnumerable<Scope> scopes, string nonce);
        Task<string> CreateSecurityTokenAsync(Token token);
    }
}

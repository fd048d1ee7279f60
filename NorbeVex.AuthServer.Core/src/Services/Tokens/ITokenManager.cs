using System.Security.Claims;
using System.IdentityModel.Tokens;
using NorbeVex.AuthServer.Core.Authorization;

namespace NorbeVex.AuthServer.Core.Services.Tokens
{
    /// <summary>
    /// Generic token manager to manage generation and validation of JWTs
    /// </summary>
    public interface ITokenManager
    {
        /// <summary>
        /// Builds a signed JWT from the given properties.
        /// </summary>
        SecurityToken IssueToken(TokenProperties properties);
        ClaimsPrincipal ValidateToken(string token, TokenValidationParameters validationParameters);
        /// <summary>
        /// Validation parameters are worked out from the client id instead of being passed in.
        /// </summary>
        ClaimsPrincipal ValidateToken(string token, string clientId);
        /// <summary>
        /// Validates within the tenant given by the company code as well as for the client.
        /// </summary>
        ClaimsPrincipal ValidateOpenIdConnectToken(string token, string companyCode,string clientId );
    }
}

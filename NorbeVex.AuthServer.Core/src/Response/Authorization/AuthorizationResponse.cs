/*
 * Builds authorize-endpoint responses for the code flow and the implicit flow from a validated
 * request. The code flow packs the client, subject, company code, redirect URI and granted scopes
 * into an authorization code record and stores it through the code service. It then returns
 * whatever code that store call yields, together with the state. The implicit flow asks the token
 * service for an access token, an identity token or both, and returns them directly.
 */
using System.Linq;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.Tokens;
using NorbeVex.Library;
using NorbeVex.AuthServer.Core.Authorization;
using NorbeVex.AuthServer.Core.ServiceContracts;

namespace NorbeVex.AuthServer.Core.Response.Authorization
{
    using System;
    using System.Security.Claims;

    public class AuthorizationResponse
    {
        private IAuthorizationCodeService _authCodeService;
        private ITokenService _tokenService;

        public AuthorizationResponse(IAuthorizationCodeService authCodeService, ITokenService tokenService = null)
        {
            _authCodeService = authCodeService;
            // When no token service is passed in, one is resolved from the service locator once,
            // at construction.
            _tokenService = tokenService ??ServiceLocator.Resolve<ITokenService>();
        }

        public async Task<AuthorizeResponse> CreateCodeFlowResponseAsync(ValidatedAuthorizeRequest request, ClaimsPrincipal subject, string companyCode, string userId = null)
        {
            var code = new AuthorizationCodeDetail
            {
                Client = request.Client,
                Subject = subject,
                CompanyCode = companyCode,
                IsOpenId = request.IsOpenIdRequest,
                RedirectUri = request.RedirectUri,
            };

            // RequestedScopes is set only when there is at least one granted scope; otherwise it
            // keeps its default.
            if (request.ValidatedScopes != null && request.ValidatedScopes.GrantedScopes != null && request.ValidatedScopes.GrantedScopes.Any())
            {
                code.RequestedScopes = request.ValidatedScopes.GrantedScopes;
            }

            if (!string.IsNullOrEmpty(userId))
            {
                // Guid.Parse throws on a value that is not a GUID. A null or empty userId leaves
                // SubjectId unset.
                code.SubjectId = Guid.Parse(userId);
            }
            
            var uniqueAuthCode = Guid.NewGuid().ToString();
            // The response carries the value returned by StoreAsync, not the locally generated
            // GUID.
            var authorizationCode = await _authCodeService.StoreAsync(uniqueAuthCode, code);

            return new AuthorizeResponse
            {
                client_id = code.ClientId.ToString(),
                RedirectUri = request.RedirectUri,
                Code = authorizationCode,
                State = request.State
            };
        }

        public async Task<AuthorizeResponse> CreateImplicitFlowResponseAsync(ValidatedAuthorizeRequest request)
        {
            string accessToken = null;
            long lifetime = 0;

            // access token
            if (request.IsResourceRequest)
            {
                var at = await _tokenService.CreateAccessTokenAsync(
                    request.Subject,
                    request.Client,
                    request.ValidatedScopes.GrantedScopes,
                    request.Nonce);

                lifetime = at.Lifetime;
                accessToken = await _tokenService.CreateSecurityTokenAsync(at);
            }

            // id token
            string idToken = null;
            if (request.IsOpenIdRequest)
            {
                // The identity token receives the access token string (null if none was made),
                // plus a flag that is true when no access token was requested.
                var it = await _tokenService.CreateIdentityTokenAsync(
                    request.Subject,
                    request.Client,
                    request.ValidatedScopes.GrantedScopes,
                    !request.AccessTokenRequested,
                    request.Nonce,
                    accessToken);

                idToken = await _tokenService.CreateSecurityTokenAsync(it);
            }

            return new AuthorizeResponse
            {
                RedirectUri = request.RedirectUri,
                AccessToken = accessToken,
                AccessTokenLifetime = lifetime,
                IdentityToken = idToken,
                State = request.State,
                Scope = request.RequestedScopes.Contains("all") ? "all" : string.Join(" ", request.ValidatedScopes.GrantedScopes.Select(x => x.Name))
            };
        }
    }
}

/*
 * Builds the access and identity tokens of an authorization and turns a built token into a signed
 * JWT string. The two Create*TokenAsync methods only assemble a Token in memory through NewToken
 * and AddSubject and return it as an already completed task. CreateSecurityTokenAsync is the later
 * step: it loads the server certificate, hands the token's issuer, audience, claims and lifetime
 * to the token manager, and writes the result. An identity token's at_hash is taken from an access
 * token string, so that string has to exist before the identity token is built.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Tokens;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.Services.Tokens;
using NorbeVex.Library;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// The tokens an authorization answers with: the access token (the user, the client and the
    /// granted scopes) and the identity token (the user, the nonce, the access token's hash and,
    /// when asked, the user's claims the OpenID scopes name), each living as long as the client's
    /// lifetime for it says, issued by the server (AuthIssuer) to the client's audience and signed
    /// as JWT with the server's certificate.
    /// </summary>
    public class TokenService : ITokenService
    {
        public const string AccessToken = "access_token";
        public const string IdentityToken = "id_token";

        public Task<Token> CreateAccessTokenAsync(ClaimsPrincipal subject, ClientDetail client, IEnumerable<Scope> scopes, string nonce)
        {
            // The lifetime is in seconds, as CreateSecurityTokenAsync adds it with AddSeconds; an
            // unset lifetime becomes 0, so the token expires at its creation time.
            var token = NewToken(AccessToken, client, client.AccessTokenLifetime, nonce);
            token.Claims.Add(new Claim("client_id", client.Id.ToString()));
            AddSubject(token, subject);
            // A null scope list counts as empty, and with no scopes the scope claim is left out
            // rather than added empty; e.g. scopes read and write become "read write".
            var scopeNames = (scopes ?? Enumerable.Empty<Scope>()).Select(s => s.Name).ToList();
            if (scopeNames.Count > 0)
            {
                token.Claims.Add(new Claim("scope", string.Join(" ", scopeNames)));
            }

            return Task.FromResult(token);
        }

        public Task<Token> CreateIdentityTokenAsync(ClaimsPrincipal subject, ClientDetail client, IEnumerable<Scope> scopes, bool includeAllIdentityClaims, string nonce, string accessTokenToHash = null)
        {
            var token = NewToken(IdentityToken, client, client.IdentityTokenLifetime, nonce);
            AddSubject(token, subject);
            if (!string.IsNullOrEmpty(nonce))
            {
                token.Claims.Add(new Claim("nonce", nonce));
            }

            if (!string.IsNullOrEmpty(accessTokenToHash))
            {
                token.Claims.Add(new Claim("at_hash", HashLeftHalf(accessTokenToHash)));
            }

            // Only claim types named in the OpenID scopes' claim lists are copied from the
            // subject, and a type already on the token is not added again; e.g. a subject's sub
            // claim is skipped because AddSubject put one there.
            if (includeAllIdentityClaims && subject != null)
            {
                var claimTypes = new HashSet<string>((scopes ?? Enumerable.Empty<Scope>())
                    .Where(s => s.IsOpenIdScope && s.Claims != null)
                    .SelectMany(s => s.Claims.Select(c => c.Name)));
                token.Claims.AddRange(subject.Claims.Where(c => claimTypes.Contains(c.Type) && !token.Claims.Any(t => t.Type == c.Type)));
            }

            return Task.FromResult(token);
        }

        public async Task<string> CreateSecurityTokenAsync(Token token)
        {
            // Signing needs the private key, so a certificate without one fails here before any
            // token is issued.
            var certificate = await ServiceLocator.Resolve<IClientCertificateStore>().GetAuthServerCertificate();
            if (certificate == null || !certificate.HasPrivateKey)
            {
                throw new InvalidOperationException("The authorization server's signing certificate (PrivateCertificateName) is not available.");
            }

            // The token is valid from its creation time for Lifetime seconds; e.g. a Lifetime of
            // 3600 makes it valid for one hour.
            var jwt = ServiceLocator.Resolve<ITokenManager>().IssueToken(new TokenProperties
            {
                issuer = token.Issuer,
                audience = token.Audience,
                subject = new ClaimsIdentity(token.Claims),
                notBefore = token.CreationTime,
                expires = token.CreationTime.AddSeconds(token.Lifetime),
                signingCredentials = new X509SigningCredentials(certificate),
                nonce = token.Nonce
            });

            return new JwtSecurityTokenHandler().WriteToken(jwt);
        }

        private static Token NewToken(string type, ClientDetail client, long? lifetime, string nonce)
        {
            // Issuer comes from the AuthIssuer application setting, so every token names the same
            // issuer; the claims list starts empty for the callers to fill.
            return new Token(type)
            {
                Issuer = AppSettingHelpers.GetValue<string>("AuthIssuer"),
                Client = client,
                Lifetime = lifetime.GetValueOrDefault(),
                Nonce = nonce,
                Claims = new List<Claim>()
            };
        }

        private static void AddSubject(Token token, ClaimsPrincipal subject)
        {
            // A sub claim is preferred over NameIdentifier, and either one goes on the token as
            // sub; with neither, or no subject, the token carries no subject claim.
            var sub = subject == null ? null : subject.FindFirst("sub") ?? subject.FindFirst(ClaimTypes.NameIdentifier);
            if (sub != null)
            {
                token.Claims.Add(new Claim("sub", sub.Value));
            }
        }

        /// <summary>
        /// The OpenID Connect hash of a token: the left half of its SHA-256, base64url-encoded.
        /// </summary>
        private static string HashLeftHalf(string value)
        {
            using (var sha = SHA256.Create())
            {
                // Compact JWT strings are ASCII, so ASCII encoding loses nothing; of the 32-byte
                // SHA-256 digest the first 16 bytes are encoded.
                var hash = sha.ComputeHash(Encoding.ASCII.GetBytes(value));
                return Base64Url.Encode(hash.Take(hash.Length / 2).ToArray());
            }
        }
    }
}

/*
 * Tests how the token manager validates tokens and how the two state-token generators accept or
 * refuse tokens. One certificate file, opened with its private key, signs every token issued here.
 * The manager checks signatures with a public-only copy that a faked certificate store hands back.
 * Issue builds the audience by joining client id, client type and application types with "~",
 * while ValidateToken gets the client id alone. Clients come from AuthServerFixture, whose Init
 * runs in the constructor before each test.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.IO;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Text;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Contracts.Metadata;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Metadata;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.Services;
using NorbeVex.AuthServer.Core.Services.Metadata;
using NorbeVex.AuthServer.Core.Services.Tokens;
using Xunit;

namespace NorbeVex.Tests.AuthServerCore
{
    /// <summary>
    /// The token rules of the token manager: a token is good for the client it was issued to
    /// (audience "client id~client type~application types"), from this server's issuer, signed with
    /// its certificate, and within its lifetime; and the login forms' state tokens.
    /// </summary>
    [Collection("AuthServer")]
    public class JwtTokenManagerTests
    {
        /// <summary>
        /// Static, so the pfx is read once and shared by every test in the class; the password
        /// opens it together with its private key.
        /// </summary>
        private static readonly X509Certificate2 Signing = new X509Certificate2(
            File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorbeVex.AuthServer.Core", "authserver-test.pfx")), "test", X509KeyStorageFlags.Exportable);

        private readonly JwtTokenManager _manager;

        public JwtTokenManagerTests()
        {
            AuthServerFixture.Init();
            // Exporting as Cert keeps only the public part, so validation can check signatures
            // without holding the signing key.
            var publicOnly = new X509Certificate2(Signing.Export(X509ContentType.Cert));
            // Fake.With takes a map from method name to a function of the call's arguments;
            // GetPublicSigningCertificate answers with an already completed task.
            var store = Fake<IClientCertificateStore>.With(new Dictionary<string, Func<object[], object>>
            {
                { "GetPublicSigningCertificate", a => Task.FromResult(publicOnly) }
            });
            // The third constructor argument is null; the manager calls made here are IssueToken
            // and ValidateToken.
            _manager = new JwtTokenManager(AuthServerFixture.ClientService, store, null);
        }

        private string Issue(ClientDetail client, DateTime expires, string issuer = "http://127.0.0.1:8081/")
        {
            // The default issuer is the one ValidateToken accepts, and the audience string is what
            // ties the token to one client.
            var token = _manager.IssueToken(new TokenProperties
            {
                issuer = issuer,
                audience = client.Id + "~" + client.ClientType + "~" + client.ApplicationTypes,
                subject = new ClaimsIdentity(new[] { new Claim("sub", "ann") }),
                expires = expires,
                signingCredentials = new X509SigningCredentials(Signing)
            });
            // Serializes to the compact header.payload.signature form, which
            // AChangedTokenIsRefused splits on dots.
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        [Fact]
        public void ATokenIsGoodForItsOwnClient()
        {
            var client = AuthServerFixture.AddClient();
            // Validation gets only the client id and must match it against the audience that Issue
            // built from the same client.
            var principal = _manager.ValidateToken(Issue(client, DateTime.UtcNow.AddMinutes(5)), client.Id.ToString());

            Assert.Equal("ann", principal.FindFirst("sub").Value);
        }

        [Fact]
        public void TokensOfOtherClientsIssuersOrPastTheirLifetimeAreRefused()
        {
            var client = AuthServerFixture.AddClient();
            var other = AuthServerFixture.AddClient();

            // Each of the three refusals changes one thing: another client's audience, a foreign
            // issuer, then an expiry one hour in the past.
            Assert.Throws<SecurityTokenValidationException>(() => _manager.ValidateToken(Issue(other, DateTime.UtcNow.AddMinutes(5)), client.Id.ToString()));
            Assert.Throws<SecurityTokenValidationException>(() => _manager.ValidateToken(Issue(client, DateTime.UtcNow.AddMinutes(5), "http://elsewhere/"), client.Id.ToString()));
            Assert.Throws<SecurityTokenExpiredException>(() => _manager.ValidateToken(Issue(client, DateTime.UtcNow.AddHours(-1)), client.Id.ToString()));
        }

        [Fact]
        public void AChangedTokenIsRefused()
        {
            var client = AuthServerFixture.AddClient();
            var parts = Issue(client, DateTime.UtcNow.AddMinutes(5)).Split('.');
            // The header and signature are kept and the payload is replaced, so only the signature
            // check can catch it. The Base64 padding is trimmed to fit the segment form.
            var forged = parts[0] + "." + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("{\"sub\":\"admin\"}")).TrimEnd('=') + "." + parts[2];

            Assert.Throws<SecurityTokenValidationException>(() => _manager.ValidateToken(forged, client.Id.ToString()));
            // An empty token string gives null, not an exception.
            Assert.Null(_manager.ValidateToken(string.Empty, client.Id.ToString()));
        }

        [Fact]
        public void StoredIssuerKeysPastTheirExpiryAreFetchedAgainFromTheirAddress()
        {
            // A certificate valid from 1 to 2 January 2020 only.
            var expired = new X509Certificate2(Convert.FromBase64String("MIIBCDCBr6ADAgECAgEBMAoGCCqGSM49BAMCMA4xDDAKBgNVBAMMA29sZDAeFw0yMDAxMDEwMDAwMDBaFw0yMDAxMDIwMDAwMDBaMA4xDDAKBgNVBAMMA29sZDBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABPUCiewL+Vv64S7EsddytBWGWUBSj6I3fla0+IBD2p+SPn2IugkuKdheqwimOHz55+LGJYzLzXa1COtnrLLEjRUwCgYIKoZIzj0EAwIDSAAwRQIgcoGLHnzlUjVgxPNKgU/koMN50SxWDkJrFelssh1h8wcCIQDll6pQXeqiB+AJ+c/grFInj6m95GypvRT18ILmLHK0Yg=="));
            // The stored record has RequiresRefresh set and holds only the expired certificate, so
            // the expected "new" issuer can come only from the retriever.
            var dal = Fake<IFederationMetadataDAL>.With(new Dictionary<string, Func<object[], object>>
            {
                { "Get", a => new FedMetaData { Id = "1", TenantId = "t", Issuer = "old", MetadataUrl = "u", RequiresRefresh = true, Tokens = new List<X509SecurityToken> { new X509SecurityToken(expired) } } }
            });
            var retriever = Fake<IFedMetadataRetreiver>.With(new Dictionary<string, Func<object[], object>>
            {
                { "GetSigningKeys", a => new IssuerSigningKeys { Issuer = "new", Tokens = new List<X509SecurityToken> { new X509SecurityToken(Signing) } } }
            });

            // Get is called with the fixture's company code and must return the issuer from the
            // fetched keys.
            Assert.Equal("new", new FederationMetadataService(dal, retriever).Get(new FedMetadataSearchCondition { CompanyCode = AuthServerFixture.CompanyCode }).Issuer);
        }

        [Fact]
        public void AStateTokenIsGoodOnlyAsTheServerIssuedIt()
        {
            // A future expiry in ticks, used below to build tokens by hand; their refusal shows
            // that IsValid needs more than an expiry that is still in the future.
            var expiry = DateTime.UtcNow.AddMinutes(5).Ticks.ToString();
            var timestamp = new TimestampStateTokenGenerator();
            var client = new ClientTimestampTokenGenerator { ClientId = "app" };

            Assert.True(timestamp.IsValid(timestamp.GenerateToken()));
            Assert.True(client.IsValid(client.GenerateToken()));
            Assert.False(timestamp.IsValid(Base64Url.Encode(Encoding.UTF8.GetBytes(expiry))));
            // Adding the absolute hash of the client id beside the expiry is still refused,
            // because only tokens from GenerateToken pass.
            Assert.False(client.IsValid(Base64Url.Encode(Encoding.UTF8.GetBytes(expiry + ":" + Math.Abs("app".GetHashCode())))));
        }
    }
}

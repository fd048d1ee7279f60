/*
 * Exercises TokenRequestValidator's authorization_code grant against the fixture's code service.
 * IssueCode stores a code record for a client under a new Guid string, carrying the fixture
 * company code and the registered redirect address. Validator builds a fresh validator over the
 * fixture CodeService, with null as its second argument and a new CustomRequestValidator. Each
 * test first reads its client back through ClientService, so the objects given to IssueCode and to
 * the validator are the copies the service produces.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Services;
using NorbeVex.AuthServer.Core.Services.Validators;
using Xunit;

namespace NorbeVex.Tests.AuthServerCore
{
    /// <summary>
    /// The code exchange rules: a stored authorization code is good once, for its client and
    /// redirect address, within the client's code lifetime.
    /// </summary>
    [Collection("AuthServer")]
    public class TokenRequestValidatorTests
    {
        /// <summary>
        /// The same address AddClient registers by default. IssueCode records it on every code.
        /// </summary>
        private const string Redirect = "https://app.example/callback";

        public TokenRequestValidatorTests()
        {
            AuthServerFixture.Init();
        }

        private static async Task<string> IssueCode(ClientDetail client)
        {
            // Each code key is a new Guid string, so codes from different tests never collide in
            // the shared store.
            var id = Guid.NewGuid().ToString();
            await AuthServerFixture.CodeService.StoreAsync(id, new AuthorizationCodeDetail
            {
                Client = client,
                CompanyCode = AuthServerFixture.CompanyCode,
                RedirectUri = new Uri(Redirect)
            });
            return id;
        }

        private static TokenRequestValidator Validator()
        {
            return new TokenRequestValidator(AuthServerFixture.CodeService, null, new CustomRequestValidator());
        }

        [Fact]
        public async Task ACodeIsExchangedOnceByItsClient()
        {
            var client = await AuthServerFixture.ClientService.GetAsync(AuthServerFixture.AddClient().Id.ToString());
            var code = await IssueCode(client);

            var first = await Validator().ValidateTokenRequestAsync("authorization_code", code, Redirect, client);
            // The same code presented a second time is refused with invalid_grant, so a successful
            // exchange uses the code up.
            var again = await Validator().ValidateTokenRequestAsync("authorization_code", code, Redirect, client);

            Assert.False(first.IsError, first.Error);
            Assert.Equal("invalid_grant", again.Error);
        }

        [Fact]
        public async Task CodesOfOtherClientsAndOtherRedirectAddressesAreRefused()
        {
            var client = await AuthServerFixture.ClientService.GetAsync(AuthServerFixture.AddClient().Id.ToString());
            var other = await AuthServerFixture.ClientService.GetAsync(AuthServerFixture.AddClient().Id.ToString());

            // The code was issued to client but is presented by other. The next call presents the
            // right client with an unregistered redirect address, and the last sends no code at
            // all.
            var stolen = await Validator().ValidateTokenRequestAsync("authorization_code", await IssueCode(client), Redirect, other);
            var elsewhere = await Validator().ValidateTokenRequestAsync("authorization_code", await IssueCode(client), "https://evil.example/callback", client);
            var noCode = await Validator().ValidateTokenRequestAsync("authorization_code", null, Redirect, client);

            // A code presented by another client and a missing code both give invalid_grant. The
            // wrong redirect address gives unauthorized_client.
            Assert.Equal("invalid_grant", stolen.Error);
            Assert.Equal("unauthorized_client", elsewhere.Error);
            Assert.Equal("invalid_grant", noCode.Error);
        }

        [Fact]
        public async Task GrantsTheClientMayNotUseAreRefused()
        {
            var implicitClient = await AuthServerFixture.ClientService.GetAsync(AuthServerFixture.AddClient(c => c.Flows = "Implicit").Id.ToString());
            var client = await AuthServerFixture.ClientService.GetAsync(AuthServerFixture.AddClient().Id.ToString());

            // The code "x" was never stored, yet the error is unauthorized_client: a client
            // limited to the Implicit flow is refused for this grant whatever the code.
            Assert.Equal("unauthorized_client", (await Validator().ValidateTokenRequestAsync("authorization_code", "x", Redirect, implicitClient)).Error);
            // A "password" grant and a null grant type are both refused as unsupported for a
            // code-flow client.
            Assert.Equal("unsupported_grant_type", (await Validator().ValidateTokenRequestAsync("password", null, Redirect, client)).Error);
            Assert.Equal("unsupported_grant_type", (await Validator().ValidateTokenRequestAsync(null, null, Redirect, client)).Error);
        }

        [Fact]
        public async Task AnExpiredCodeIsRefused()
        {
            // A lifetime of -1 makes each code issued for this client already expired when it is
            // stored.
            var client = await AuthServerFixture.ClientService.GetAsync(AuthServerFixture.AddClient(c => c.AuthorizationCodeLifetime = -1).Id.ToString());
            var code = await IssueCode(client);

            // Expiry surfaces as a thrown SecurityException rather than as an error result.
            await Assert.ThrowsAsync<SecurityException>(() => Validator().ValidateTokenRequestAsync("authorization_code", code, Redirect, client));
        }
    }
}

/*
 * Checks AuthorizeRequestValidator against the fixture's tenant, scopes and in-memory clients.
 * Each test adds its own client, builds a query with Request, and inspects IsError, Error and
 * ErrorType on the result, along with the parsed authorizeRequest that the validator keeps. Scope
 * permission is checked in a second step: ValidateClientAsync is called on the same validator with
 * the authorizeRequest that ValidateRequest filled.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Services.Validators;
using Xunit;

namespace NorbeVex.Tests.AuthServerCore
{
    /// <summary>
    /// The authorize request rules: client, redirect address, response type, company and scopes.
    /// </summary>
    [Collection("AuthServer")]
    public class AuthorizeRequestValidatorTests
    {
        /// <summary>
        /// Init does nothing after its first success, so every test instance can call it. The
        /// shared "AuthServer" collection stops xUnit from running these classes in parallel over
        /// the same static registrations.
        /// </summary>
        public AuthorizeRequestValidatorTests()
        {
            AuthServerFixture.Init();
        }

        /// <summary>
        /// By default this builds a request that passes: the client's Id, response type "code", the
        /// given scope, a state and the fixture's company code. A null redirectUri leaves the
        /// parameter out entirely rather than sending it empty.
        /// </summary>
        private static NameValueCollection Request(ClientDetail client, string redirectUri = "https://app.example/callback", string scope = "openid api")
        {
            var query = new NameValueCollection
            {
                { "client_id", client.Id.ToString() },
                { "response_type", "code" },
                { "scope", scope },
                { "state", "xyz" },
                { "company_code", AuthServerFixture.CompanyCode }
            };
            if (redirectUri != null) query.Add("redirect_uri", redirectUri);
            return query;
        }

        [Fact]
        public async Task ACodeRequestOfAKnownClientToItsRedirectAddressIsValid()
        {
            var validator = new AuthorizeRequestValidator();
            var result = await validator.ValidateRequest(Request(AuthServerFixture.AddClient()));

            Assert.False(result.IsError, result.Error);
            // With no response_mode in the query, a code request is expected to resolve to the
            // query mode. The tenant comes from the company code, and "openid" in the scope makes
            // it an OpenID request.
            Assert.Equal(Flows.Code, validator.authorizeRequest.Flow);
            Assert.Equal("query", validator.authorizeRequest.ResponseMode);
            Assert.Equal(AuthServerFixture.TenantId.ToString(), validator.authorizeRequest.TenantId);
            Assert.True(validator.authorizeRequest.IsOpenIdRequest);
        }

        [Fact]
        public async Task RequestsWithBadRedirectAddressesAreRefused()
        {
            var client = AuthServerFixture.AddClient();

            // Four refusals: no address, a relative address, a host not registered, and the
            // registered host with another path.
            var missing = await new AuthorizeRequestValidator().ValidateRequest(Request(client, redirectUri: null));
            var relative = await new AuthorizeRequestValidator().ValidateRequest(Request(client, redirectUri: "/callback"));
            var unregistered = await new AuthorizeRequestValidator().ValidateRequest(Request(client, redirectUri: "https://evil.example/callback"));
            var otherPath = await new AuthorizeRequestValidator().ValidateRequest(Request(client, redirectUri: "https://app.example/other"));

            Assert.True(missing.IsError);
            Assert.True(relative.IsError);
            Assert.True(unregistered.IsError);
            Assert.True(otherPath.IsError);
            // A wrong host and a wrong path give the same error, so only the whole registered
            // address is accepted. A missing address gets a different error than an unregistered
            // one.
            Assert.Equal(unregistered.Error, otherPath.Error);
            Assert.NotEqual(missing.Error, unregistered.Error);
        }

        [Fact]
        public async Task UnknownClientsAreRefused()
        {
            // The first query's client_id is not a Guid. The second is a Guid with no entry in
            // Clients, for which the faked GetAsync returns null.
            var notAnId = Request(AuthServerFixture.AddClient());
            notAnId["client_id"] = "not-a-client";
            var unregistered = Request(AuthServerFixture.AddClient());
            unregistered["client_id"] = Guid.NewGuid().ToString();

            var result = await new AuthorizeRequestValidator().ValidateRequest(notAnId);
            Assert.True(result.IsError);
            // A malformed client_id comes back as an error result of type Client.
            Assert.Equal(ErrorTypes.Client, result.ErrorType);

            // An unknown client Guid does not give an error result. ValidateRequest throws, and
            // the test expects an AggregateException whose inner exception is
            // ClientDetailException.
            var error = await Assert.ThrowsAsync<AggregateException>(() => new AuthorizeRequestValidator().ValidateRequest(unregistered));
            Assert.IsType<ClientDetailException>(error.InnerException);
        }

        [Fact]
        public async Task ResponseTypeScopeAndCompanyMustBeThere()
        {
            var client = AuthServerFixture.AddClient();
            var badType = Request(client);
            // Three response types at once are refused with unsupported_response_type.
            badType["response_type"] = "code token id_token";
            var noScope = Request(client, scope: "");
            var unknownCompany = Request(client);
            // The tenant fake answers null for every company code except "acme".
            unknownCompany["company_code"] = "nobody";

            var type = await new AuthorizeRequestValidator().ValidateRequest(badType);
            Assert.Equal("unsupported_response_type", type.Error);
            Assert.True((await new AuthorizeRequestValidator().ValidateRequest(noScope)).IsError);
            Assert.True((await new AuthorizeRequestValidator().ValidateRequest(unknownCompany)).IsError);
        }

        [Fact]
        public async Task ScopesMustBeKnownAndAllowedForTheClient()
        {
            // ScopeRestrictions is a JSON array string that allows only "openid".
            var restricted = AuthServerFixture.AddClient(c => c.ScopeRestrictions = "[\"openid\"]");

            var allowed = new AuthorizeRequestValidator();
            await allowed.ValidateRequest(Request(restricted, scope: "openid"));
            // ValidateClientAsync runs on the validator whose authorizeRequest ValidateRequest has
            // already filled.
            var ok = await allowed.ValidateClientAsync(allowed.authorizeRequest);

            var outside = new AuthorizeRequestValidator();
            await outside.ValidateRequest(Request(restricted, scope: "openid api"));
            var notAllowed = await outside.ValidateClientAsync(outside.authorizeRequest);

            var unknown = new AuthorizeRequestValidator();
            await unknown.ValidateRequest(Request(AuthServerFixture.AddClient(), scope: "openid payroll"));
            var notKnown = await unknown.ValidateClientAsync(unknown.authorizeRequest);

            Assert.False(ok.IsError, ok.Error);
            // Only "openid" was requested and allowed, so exactly one scope is granted.
            Assert.Single(allowed.authorizeRequest.ValidatedScopes.GrantedScopes);
            // A known scope outside the client's restriction gives unauthorized_client. A scope
            // the scope service does not know ("payroll") gives invalid_scope, even for an
            // unrestricted client.
            Assert.Equal("unauthorized_client", notAllowed.Error);
            Assert.Equal("invalid_scope", notKnown.Error);
        }
    }
}

/*
 * Checks the consent rules against the consent database. Each test registers a fresh client
 * through AuthServerFixture, has Consent store a remembered consent for a new random user id, and
 * then asks RequiresConsentAsync or AddAsync about it. Service builds new objects on every call,
 * so the steps share nothing but the stored rows. The user is matched only through the "sub" claim
 * that User puts on the principal. Fresh Guids for clients and users keep the tests apart in the
 * shared store.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.AuthServer.Core.Models.Context;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.Services;
using NorbeVex.AuthServer.Core.SqlDAL;
using NorbeVex.Library;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.AuthServerCore
{
    /// <summary>
    /// The consent rules over the consent store in the SQL Server stand-in: a remembered consent
    /// spares the prompt only for the scopes it covers, and a user has one consent per client.
    /// </summary>
    [Collection("AuthServer")]
    public class ConsentServiceTests
    {
        public ConsentServiceTests()
        {
            // xUnit builds a new instance for every test, so this runs before each one; the
            // assertion fails early when the database has no connection string.
            AuthServerFixture.Init();
            Assert.NotNull(SqlServerStandIn.ConnectionString);
        }

        private static IConsentService Service()
        {
            // Each call wires a new ConsentService from a new ConsentsDAL, the scope service
            // resolved from ServiceLocator, and the fixture's client service.
            return new ConsentService(new ConsentsDAL(), ServiceLocator.Resolve<IScopeService>(), AuthServerFixture.ClientService);
        }

        private static async Task<Guid> Consent(ClientDetail client, string scopes)
        {
            // A new user id for every stored consent keeps it clear of the one-consent-per-client
            // rule that the last test relies on.
            var userId = Guid.NewGuid();
            await Service().AddAsync(new UserConsent
            {
                ClientId = client.Id,
                TenantId = client.TenantId,
                ConsentedScopes = scopes,
                RememberConsent = true,
                IsConsentStorageAllowed = true,
                WasConsentGranted = true,
                CreatedOn = DateTime.UtcNow,
                Status = true,
                SubjectDetail = new SubjectDetail { UserId = userId, ClientId = client.Id, TenantId = client.TenantId, ProviderId = "local", Name = "ann", Status = true }
            });
            return userId;
        }

        private static ClaimsPrincipal User(Guid userId)
        {
            // The Guid goes in the "sub" claim, which is how the user is expected to be found. A
            // non-null authentication type ("test") makes the identity authenticated.
            return new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("sub", userId.ToString()) }, "test"));
        }

        [Fact]
        public async Task ARememberedConsentCoversOnlyItsScopes()
        {
            var client = AuthServerFixture.AddClient(c => c.RequireConsent = true);
            var user = await Consent(client, "openid,api");
            var tenant = client.TenantId.ToString();

            // The stored "openid,api" also covers "API", so the expected match ignores case.
            // "profile" is expected to need no consent here, while "email" on the next line does.
            Assert.False(await Service().RequiresConsentAsync(client, tenant, User(user), new[] { "openid", "API", "profile" }));
            Assert.True(await Service().RequiresConsentAsync(client, tenant, User(user), new[] { "openid", "email" }));
            Assert.True(await Service().RequiresConsentAsync(client, tenant, User(Guid.NewGuid()), new[] { "openid" }));
            // A client added without RequireConsent is expected to ask no consent, even from a
            // user with nothing stored.
            Assert.False(await Service().RequiresConsentAsync(AuthServerFixture.AddClient(), tenant, User(Guid.NewGuid()), new[] { "openid" }));

            // Consent to a further scope is remembered beside the earlier ones.
            client.AllowRememberConsent = true;
            // AllowRememberConsent is only set on the object passed in here, not saved first. Only
            // "email" is sent, so the next check passes only if openid and api are still stored.
            await Service().UpdateAsync(client, User(user), new[] { "email" });
            Assert.False(await Service().RequiresConsentAsync(client, tenant, User(user), new[] { "openid", "api", "email" }));
        }

        [Fact]
        public async Task TheConsentStoreOpensAsATypedContextByItsConnectionName()
        {
            var user = await Consent(AuthServerFixture.AddClient(), "openid");

            // The typed context is opened by connection-string name. It must see the SubjectDetail
            // that AddAsync wrote for the fresh user.
            using (var ctx = AuthServerDbContext.GetContext<ConsentManagementEntities>("ConsentManagementEntities"))
            {
                Assert.True(ctx.SubjectDetails.Any(s => s.UserId == user));
            }
        }

        [Fact]
        public async Task AUserConsentsOncePerClient()
        {
            var client = AuthServerFixture.AddClient();
            var user = await Consent(client, "openid");

            var again = new UserConsent
            {
                ClientId = client.Id,
                TenantId = client.TenantId,
                Status = true,
                SubjectDetail = new SubjectDetail { UserId = user, ProviderId = "local", Status = true }
            };

            // The same user already has a subject for this client, so the second AddAsync must
            // throw SubjectDetailException.
            await Assert.ThrowsAsync<SubjectDetailException>(() => Service().AddAsync(again));
            // A consent with no SubjectDetail is expected to fail with ArgumentNullException.
            await Assert.ThrowsAsync<ArgumentNullException>(() => Service().AddAsync(new UserConsent { ClientId = client.Id }));
        }
    }
}

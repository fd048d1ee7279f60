/*
 * Tests three web-client pieces of the TormeLia assembly against working collaborators.
 * AuthenticationService reads providers and login types from the SQL Server database that
 * SqlServerStandIn starts, with rows inserted here through Provider and Type.
 * ClientRegistrationPostProcessor is driven with tenants directly and through tenant services put
 * in the ServiceLocator by RecordingService or by ThrowingService's proxy. ConsentsService is
 * called while its server cannot be reached, after the test configuration has been restored.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Tests.ServiceProxies;
using NorbeVex.Tests.SqlServer;
using NorbeVexWebClient.Services;
using Xunit;

namespace NorbeVex.Tests.WebClientServices
{
    /// <summary>
    /// The web client's sign-in choices (AuthenticationService, as the TormeLia assembly holds it):
    /// the authorization server's active providers and their login types, read from the SQL Server
    /// stand-in, for the tenant screens.
    /// </summary>
    public class AuthenticationServiceTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the configuration restore and the
        /// database check run before every test; the Lazy in SqlServerStandIn still starts the
        /// database only once.
        /// </summary>
        public AuthenticationServiceTests()
        {
            // Loading the web application's assembly touches System.Web, whose configuration
            // Mono then puts in place of the tests' own.
            Assert.True(NorbeVex.Tests.DataBackup.ExeConfiguration.Restore());
            // Reading the property starts the database on first use, so a start-up failure shows
            // up here instead of deep inside a service call.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
        }

        /// <summary>
        /// Inserts one row into AuthenticationProviders or AuthenticationTypes: a providerId marks
        /// a type row and adds the ProviderId column. CreatedBy reuses the row's own id, and Status
        /// is 1 when active and 0 otherwise.
        /// </summary>
        private static void Insert(string table, Guid id, Guid? providerId, string name, bool active)
        {
            string columns = providerId.HasValue ? "Id, ProviderId, Name, CreatedBy, CreatedOn, Status" : "Id, Name, CreatedBy, CreatedOn, Status";
            string values = providerId.HasValue ? "@id, @providerId, @name, @id, GETDATE(), @status" : "@id, @name, @id, GETDATE(), @status";
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            using (var command = new SqlCommand("INSERT INTO " + table + " (" + columns + ") VALUES (" + values + ")", connection))
            {
                command.Parameters.AddWithValue("@id", id);
                if (providerId.HasValue) command.Parameters.AddWithValue("@providerId", providerId.Value);
                command.Parameters.AddWithValue("@name", name);
                command.Parameters.AddWithValue("@status", active ? 1 : 0);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each provider gets a new id, and that id is returned, so a test can pick out its own
        /// rows among those that earlier tests left in the shared database.
        /// </summary>
        private static Guid Provider(string name, bool active = true)
        {
            var id = Guid.NewGuid();
            Insert("AuthenticationProviders", id, null, name, active);
            return id;
        }

        private static Guid Type(Guid providerId, string name, bool active = true)
        {
            var id = Guid.NewGuid();
            Insert("AuthenticationTypes", id, providerId, name, active);
            return id;
        }

        [Fact]
        public void ProvidersAreTheActiveOnesByNameKeptOnceFound()
        {
            var zeta = Provider("Zeta");
            var alpha = Provider("Alpha");
            var off = Provider("Beta", active: false);
            var providers = AuthenticationService.GetAuthenticationProviders();

            var keys = providers.Keys.ToList();
            // Alpha was inserted after Zeta yet comes first, so the providers are ordered by name
            // and not by insertion.
            Assert.True(keys.IndexOf(alpha.ToString()) >= 0 && keys.IndexOf(alpha.ToString()) < keys.IndexOf(zeta.ToString()));
            Assert.DoesNotContain(off.ToString(), keys);
            Assert.Equal("Alpha", providers[alpha.ToString()]);

            Provider("Later");
            // The provider named Later, added after the first read, does not appear and the key
            // order stays the same, so the first result is kept and reused.
            Assert.Equal(keys, AuthenticationService.GetAuthenticationProviders().Keys.ToList());
        }

        [Fact]
        public void TypesAreGroupedUnderTheirProviderAndFilteredByIt()
        {
            // At this point there are no active type rows and the answer is null; that null is not
            // kept, because the same call returns data after the inserts below.
            Assert.Null(AuthenticationService.GetAuthenticationTypes(null));

            var social = Provider("Social");
            var federation = Provider("Federation");
            var google = Type(social, "Google");
            var facebook = Type(social, "Facebook");
            Type(social, "Twitter", active: false);
            var saml = Type(federation, "Saml");

            var all = AuthenticationService.GetAuthenticationTypes(null);
            // The filter is given in upper case, yet the single key in the result is the
            // lower-case id, so matching on the filter ignores case.
            var socialOnly = AuthenticationService.GetAuthenticationTypes(social.ToString().ToUpperInvariant());

            Assert.Equal(2, all.Count);
            // The outer key is looked up in upper case here and in lower case below, so the
            // grouped dictionary compares provider ids without regard to case.
            Assert.Equal("Saml", all[federation.ToString().ToUpperInvariant()][saml.ToString()]);
            // The two active types come back ordered by name whatever their insertion order, and
            // the inactive third one is left out.
            Assert.Equal(new[] { facebook.ToString(), google.ToString() }, all[social.ToString()].Keys.ToArray());
            Assert.Equal(social.ToString(), Assert.Single(socialOnly).Key);
            Assert.Equal("Google", socialOnly[social.ToString()][google.ToString().ToUpperInvariant()]);
        }
    }

    /// <summary>
    /// The tenant post-process step that checks a tenant is complete before clients are registered
    /// for it (ClientRegistrationPostProcessor, as the TormeLia assembly holds it).
    /// </summary>
    public class ClientRegistrationPostProcessorTests
    {
        /// <summary>
        /// A bare DbException subclass, so the test can check that this very instance comes back as
        /// the inner exception.
        /// </summary>
        [Serializable]
        private class FailingDatabase : DbException
        {
        }

        /// <summary>A tenant service whose calls all throw the given exception.</summary>
        private class ThrowingService<T> : RealProxy where T : class
        {
            private readonly Exception exception;

            public ThrowingService(Exception exception) : base(typeof(T))
            {
                this.exception = exception;
                // Registering in the constructor means creating the object is enough to put it in
                // place; the second ThrowingService in the test is expected to take over from the
                // first.
                ServiceLocator.RegisterInstance(typeof(T), GetTransparentProxy(), typeof(T).Name);
            }

            public override IMessage Invoke(IMessage msg)
            {
                // Every intercepted call, whatever its method or arguments, ends by throwing the
                // stored exception at the caller.
                return new ReturnMessage(exception, (IMethodCallMessage)msg);
            }
        }

        [Fact]
        public void ATenantWithoutDetailsOrCodeIsRefused()
        {
            var processor = new ClientRegistrationPostProcessor();

            // A null tenant, a tenant without details, and details without a code are each refused
            // with a TenantException of their own, with no inner exception.
            foreach (var tenant in new[] { null, new Tenant(), new Tenant { TenantDetails = new TenantDetails() } })
            {
                var refused = Assert.Throws<TenantException>(() => processor.RegisterClients(tenant));
                Assert.Null(refused.InnerException);
            }

            // A tenant code alone is enough; no exception is expected.
            processor.RegisterClients(new Tenant { TenantDetails = new TenantDetails { TenantCode = "acme" } });
        }

        [Fact]
        public void ExecuteChecksTheTenantFetchedInTheUsersTenantContext()
        {
            var tenants = new RecordingService<ITenantService>();
            // The recording service answers this method name with a complete tenant, so the check
            // passes and only the recorded call remains to be inspected.
            tenants.Results["GetTenantDetailsByTenantId"] = new Tenant { TenantDetails = new TenantDetails { TenantCode = "acme" } };

            new ClientRegistrationPostProcessor().Execute("acme");

            var call = Assert.Single(tenants.Calls);
            // Execute passes the given tenant id together with the current user's TenantID, so the
            // lookup runs in the user's tenant context.
            Assert.Equal(new object[] { "acme", UserIdentity.TenantID }, call.Args);
        }

        [Fact]
        public void DatabaseErrorsOfTheLookupAreWrappedOthersPassThrough()
        {
            var database = new FailingDatabase();
            new ThrowingService<ITenantService>(database);
            var wrapped = Assert.Throws<TenantException>(() => new ClientRegistrationPostProcessor().Execute("acme"));
            // A database exception is wrapped in TenantException with the original kept as the
            // inner exception; the non-database exception below passes through unwrapped.
            Assert.Same(database, wrapped.InnerException);

            new ThrowingService<ITenantService>(new InvalidOperationException("down"));
            Assert.Throws<InvalidOperationException>(() => new ClientRegistrationPostProcessor().Execute("acme"));
        }
    }

    /// <summary>
    /// The web client's call that registers consent subjects with the authorization server
    /// (ConsentsService), while that server is down (App.config's AuthServerURI).
    /// </summary>
    public class ConsentsServiceTests
    {
        [Fact]
        public async Task AFailedCallReachesTheCaller()
        {
            // Restored here because this class has no constructor that does it, and the service
            // address comes from App.config.
            Assert.True(NorbeVex.Tests.DataBackup.ExeConfiguration.Restore());
            // With an empty subject list, the HTTP failure is not caught inside AddSubjects and
            // reaches the awaiting caller as HttpRequestException.
            await Assert.ThrowsAsync<HttpRequestException>(() => ConsentsService.AddSubjects(new List<object>()));
        }
    }
}

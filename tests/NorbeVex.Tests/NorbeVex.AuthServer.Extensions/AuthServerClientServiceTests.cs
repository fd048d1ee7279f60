/*
 * Tests AuthServerClientService against the ClientDetails table in SQL Server, inserting rows
 * directly with SqlCommand. Each row's secret is encrypted by the password service the container
 * provides, and an AES service is registered when none is. Before encrypting, KeyTenant stores a
 * tenant key when the service is AES or triple DES. Each test uses new Guids for its tenants and
 * clients, so rows left by earlier runs do not match.
 */
using System;
using System.Data.SqlClient;
using NorbeVex.AuthServer.Core.Models;
using ClientSearchCondition = NorbeVex.AuthServer.Core.Models.Clients.ClientSearchCondition;
using ApplicationTypes = NorbeVex.AuthServer.Core.Models.ApplicationTypes;
using NorbeVex.AuthServer.Extensions.Services;
using NorbeVex.EncryptionProvider;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.AuthServerExtensions
{
    /// <summary>
    /// The client lookups the web application makes, over ClientDetails in the SQL Server
    /// stand-in: secrets come back decrypted, lifetimes defaulted, a tenant without its own client
    /// gets the product admin's multi-tenant one, and unknown or broken clients are refused.
    /// </summary>
    public class AuthServerClientServiceTests
    {
        /// <summary>
        /// Resolved once, in the static initializer, so every test in the class uses the same
        /// service instance.
        /// </summary>
        private static readonly IPasswordEncrptionService Encryption = PasswordService();

        /// <summary>The password service the tests' container hands out (AES when it names none).</summary>
        private static IPasswordEncrptionService PasswordService()
        {
            // Any exception from Resolve is taken to mean no service is registered. The new AES
            // service is then registered, so later resolutions of the interface get this same
            // instance.
            try
            {
                return ServiceLocator.Resolve<IPasswordEncrptionService>();
            }
            catch (Exception)
            {
                var service = new AESPasswordEncryptionService();
                ServiceLocator.RegisterInstance(typeof(IPasswordEncrptionService), service, typeof(IPasswordEncrptionService).Name);
                return service;
            }
        }

        /// <summary>Gives the tenant its own key when the password service encrypts with tenant keys.</summary>
        private static void KeyTenant(Guid tenantId)
        {
            // Services other than AES and triple DES get no tenant key.
            bool aes = Encryption is AESPasswordEncryptionService;
            if (!aes && !(Encryption is TripleDESPasswordEncryptionService)) return;

            var store = new EncryptionKeyStore();
            // The key text is encrypted with the key store's crypt key and the sample vector of
            // the algorithm in use. The result is stored as the tenant's PublicKey through
            // ITenantKeyStoreService.
            string stored = aes
                ? AESCryptoService.EncryptValue(store.GetCryptKey(), store.GetAESSampleVector(), "auth server test key of 32 chars")
                : TripleDESCryptoService.EncryptValue(store.GetCryptKey(), store.Get3DESSampleVector(), "auth server test key 24!");
            ServiceLocator.Resolve<ITenantKeyStoreService>().StoreTenantKey(tenantId.ToString(), new TenantCryptKey { TenantId = tenantId.ToString(), PublicKey = stored });
        }

        private static Guid AddClient(Guid tenantId, string applicationType, string redirectUris = "[\"https://app.example/callback\"]")
        {
            var id = Guid.NewGuid();
            // The key is stored first because EncryptPassword below is called with the tenant id.
            KeyTenant(tenantId);
            // The row stores 0 for the identity, access and refresh token lifetimes and 120 for
            // the code lifetime. The tests expect the stored 0 access lifetime to come back as a
            // default.
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            using (var command = new SqlCommand("INSERT INTO ClientDetails (Id, TenantId, Name, Secret, Uri, ApplicationTypes, ClientType, Flows, RedirectUris, RequireConsent, AllowRememberConsent, PublicAccessAllowed, IdentityTokenLifetime, AccessTokenLifetime, RefreshTokenLifetime, AuthorizationCodeLifetime, CreatedBy, CreatedOn, Status) " +
                "VALUES (@id, @tenantId, @name, @secret, @uri, @appType, 'Web', 'Code', @redirect, 1, 1, 0, 0, 0, 0, 120, @tenantId, GETDATE(), 1)", connection))
            {
                command.Parameters.AddWithValue("@id", id);
                command.Parameters.AddWithValue("@tenantId", tenantId);
                command.Parameters.AddWithValue("@name", "App " + id);
                command.Parameters.AddWithValue("@secret", Encryption.EncryptPassword(tenantId.ToString(), "s3cret"));
                // The address contains the client id, so lookups by the full address or by part of
                // it find just this row.
                command.Parameters.AddWithValue("@uri", "https://app.example/" + id);
                command.Parameters.AddWithValue("@appType", applicationType);
                // A null redirect list is written as DBNull, which gives the broken client in the
                // refusal test.
                command.Parameters.AddWithValue("@redirect", (object)redirectUris ?? DBNull.Value);
                connection.Open();
                command.ExecuteNonQuery();
            }
            return id;
        }

        [Fact]
        public void AClientIsFoundByIdAndAddressWithItsSecretAndDefaults()
        {
            var id = AddClient(Guid.NewGuid(), "ExternalTenant");

            var byId = new AuthServerClientService().Get(id.ToString());
            var byUri = new AuthServerClientService().GetClientByUri("https://app.example/" + id);

            // The secret comes back decrypted and the stored code lifetime of 120 is kept. The
            // access lifetime stored as 0 comes back as 3600.
            Assert.Equal("s3cret", byId.Secret);
            Assert.Equal(120, byId.AuthorizationCodeLifetime);
            Assert.Equal(3600, byId.AccessTokenLifetime);
            Assert.Equal(id, byUri.Id);
        }

        [Fact]
        public void ATenantWithoutItsOwnClientGetsTheProductAdminsMultiTenantClient()
        {
            // A client of the product admin tenant, with application type MultiTenantAccess.
            var shared = AddClient(Guid.Parse(ProductAdminConstants.ProductAdminTenantId), "MultiTenantAccess");

            // The new tenant has no client of its own, so the lookup returns the product admin's
            // shared client.
            var client = new AuthServerClientService().GetTenantClient(new ClientSearchCondition { TenantId = Guid.NewGuid(), ApplicationTypes = ApplicationTypes.ExternalTenant, Flows = "Code" });

            Assert.Equal(shared, client.Id);
            // A condition with only a tenant id, and no application type or flow, gets null
            // instead of the shared client.
            Assert.Null(new AuthServerClientService().GetTenantClient(new ClientSearchCondition { TenantId = Guid.NewGuid() }));
        }

        [Fact]
        public void UnknownClientsAndClientsWithoutRedirectAddressesAreRefused()
        {
            var broken = AddClient(Guid.NewGuid(), "ExternalTenant", redirectUris: null);

            // An unknown Guid and a row without redirect addresses both throw
            // ClientDetailException. An id that is not a Guid returns null instead of throwing.
            Assert.Throws<ClientDetailException>(() => new AuthServerClientService().Get(Guid.NewGuid().ToString()));
            Assert.Throws<ClientDetailException>(() => new AuthServerClientService().Get(broken.ToString()));
            Assert.Null(new AuthServerClientService().Get("not-a-client"));
            // An empty search condition returns null rather than an empty result.
            Assert.Null(new AuthServerClientService().GetClients(new ClientSearchCondition()));
        }

        [Fact]
        public void ClientsAreSearchedByPartOfTheirAddress()
        {
            var tenant = Guid.NewGuid();
            var id = AddClient(tenant, "ExternalTenant");

            // Uri holds only the id, a part of the stored address. The result is keyed by the
            // client id's string.
            var found = new AuthServerClientService().GetClients(new ClientSearchCondition { Uri = id.ToString(), TenantId = tenant, ClientType = ClientTypes.Web, ApplicationTypes = ApplicationTypes.ExternalTenant });

            Assert.True(found.ContainsKey(id.ToString()));
        }
    }
}

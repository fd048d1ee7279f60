/*
 * The tests round-trip passwords through the AES and TripleDES password services, with tenant keys
 * held in an in-memory store. Each test first encrypts a tenant's private key with the key store's
 * crypt key and the matching sample vector, then stores the result as that tenant's key. The
 * service must therefore fetch that stored key and decrypt it before it can encrypt or decrypt a
 * password.
 */
using System.Collections.Generic;
using NorbeVex.EncryptionProvider;
using NorbeVex.Library.Encryption;
using Xunit;

namespace NorbeVex.Tests.EncryptionProvider
{
    /// <summary>The tenant key store the tests' unity configuration names: keys kept in memory.</summary>
    public class MemoryTenantKeyStore : ITenantKeyStoreService
    {
        /// <summary>
        /// The dictionary is static, so every MemoryTenantKeyStore instance, including any that the
        /// services resolve, sees the same keys. Storing again replaces the old key, and
        /// GetTenantKey throws KeyNotFoundException for an unknown tenant.
        /// </summary>
        internal static readonly Dictionary<string, TenantCryptKey> Keys = new Dictionary<string, TenantCryptKey>();

        public bool StoreTenantKey(string tenantId, TenantCryptKey tenantCryptKey)
        {
            Keys[tenantId] = tenantCryptKey;
            return true;
        }

        public TenantCryptKey GetTenantKey(string tenantId)
        {
            return Keys[tenantId];
        }
    }

    /// <summary>Passwords encrypted with the tenant's own key, which is itself kept encrypted under the store's key.</summary>
    public class PasswordEncryptionTests
    {
        private static void StoreTenantKey(string tenantId, string privateKey, bool aes)
        {
            var store = new EncryptionKeyStore();
            // The key is encrypted with the same algorithm as the service under test: AES with the
            // AES vector, or TripleDES with the TripleDES vector.
            string stored = aes
                ? AESCryptoService.EncryptValue(store.GetCryptKey(), store.GetAESSampleVector(), privateKey)
                : TripleDESCryptoService.EncryptValue(store.GetCryptKey(), store.Get3DESSampleVector(), privateKey);
            new MemoryTenantKeyStore().StoreTenantKey(tenantId, new TenantCryptKey { TenantId = tenantId, PublicKey = stored });
        }

        [Fact]
        public void AesPasswordsRoundTripPerTenant()
        {
            StoreTenantKey("tenant-a", "tenant-a private key 32 chars!!", true);
            StoreTenantKey("tenant-b", "tenant-b private key 32 chars!!", true);
            var service = new AESPasswordEncryptionService();

            string cipher = service.EncryptPassword("tenant-a", "P@ssw0rd");

            Assert.Equal("P@ssw0rd", service.DecryptPassword("tenant-a", cipher));
            // The same password encrypted under another tenant's key must give a different cipher.
            Assert.NotEqual(cipher, service.EncryptPassword("tenant-b", "P@ssw0rd"));
        }

        [Fact]
        public void TripleDesPasswordsRoundTrip()
        {
            StoreTenantKey("tenant-c", "tenant-c private key 24!", false);
            var service = new TripleDESPasswordEncryptionService();

            Assert.Equal("P@ssw0rd", service.DecryptPassword("tenant-c", service.EncryptPassword("tenant-c", "P@ssw0rd")));
        }
    }
}

/*
 * TenantKeyStoreFactory.GetKeyStore must return the store type named in the test configuration.
 * MemoryKeyStore reports success on every store and returns null on every lookup.
 */
using NorbeVex.Model.Encryption;
using NorbeVex.ServiceContracts.Encryption;
using Xunit;

namespace NorbeVex.Tests.ServiceContracts
{
    /// <summary>The key store that the tests' appSettings name ("TypeName, AssemblyName").</summary>
    public class MemoryKeyStore : ITenantKeyStore
    {
        public bool StoreTenantKey(string tenantID, TenantKey tenantKey)
        {
            return true;
        }

        public TenantKey GetTenantKey(string tenantID)
        {
            return null;
        }
    }

    public class TenantKeyStoreFactoryTests
    {
        [Fact]
        public void CreatesTheKeyStoreNamedInAppSettings()
        {
            Assert.IsType<MemoryKeyStore>(TenantKeyStoreFactory.GetKeyStore());
        }
    }
}

/*
 * Checks that the settings metadata service gives callers an object they can change without
 * changing what later calls return. The test clears the cache entry, loads the metadata, adds a
 * key to the returned dictionary, and then expects a second load not to contain that key.
 */
using NorbeVex.Library;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Services.SettingsManagement;
using NorbeVex.Tests.SqlServer;
using Xunit;

namespace NorbeVex.Tests.Services
{
    /// <summary>The settings metadata the service loads and caches for all tenants, on the SQL Server stand-in.</summary>
    public class SettingsMetaDataTests
    {
        [Fact]
        public void ACallerChangingTheLoadedMetadataLeavesTheCachedCopyAsItWas()
        {
            // The test stops here when SqlServerStandIn has no connection string.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // Removing this key first means the first call below cannot return an object left in
            // the cache by another test.
            CelloCacheManager.RemoveFromCache("SETTINGSMETADATACACHEKEY");
            var service = new SettingsMetaDataService();

            SettingsMetaData loaded = service.GetSettingsMetaData();
            loaded.AttributeMetaData.Add("Trimmed", new AttributeMetaData { AttributeId = "Trimmed" });

            Assert.False(service.GetSettingsMetaData().AttributeMetaData.ContainsKey("Trimmed"));
        }
    }
}

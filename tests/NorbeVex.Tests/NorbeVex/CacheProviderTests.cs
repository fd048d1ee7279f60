/*
 * Exercises the application cache two ways: the static CacheManager facade, whose state is shared
 * by the whole test process, and a fresh InMemoryCacheManager whose entries are addressed by key
 * and region. The static test cleans up its own key.
 */
using NorbeVex.Library;
using NorbeVex.Runtime.Caching.CacheManagers;
using Xunit;

namespace NorbeVex.Tests.CacheProviders
{
    /// <summary>The application cache (CacheManager over the configured in-memory provider): regions keep their entries apart.</summary>
    public class CacheProviderTests
    {
        [Fact]
        public void CacheManagerStoresReadsAndRemovesThroughTheConfiguredProvider()
        {
            CacheManager.AddToCache("cache-test-key", "value");

            Assert.True(CacheManager.ContainsKey("cache-test-key"));
            Assert.Equal("value", CacheManager.GetData("cache-test-key"));
            CacheManager.RemoveFromCache("cache-test-key");
            Assert.False(CacheManager.ContainsKey("cache-test-key"));
            // After removal a read yields null rather than throwing.
            Assert.Null(CacheManager.GetData("cache-test-key"));
        }

        [Fact]
        public void RegionsKeepTheirEntriesApart()
        {
            var cache = new InMemoryCacheManager();
            cache.AddToCache("key", "in a", "region-a");
            // Stored through the auto-refresh variant but read back with the plain GetData, so
            // both ways of adding must land in the same regioned store.
            cache.AddToCacheWithAutoRefresh<string>("key", "in b", "region-b");

            Assert.Equal("in a", cache.GetData<string>("key", "region-a"));
            Assert.Equal("in b", cache.GetData<string>("key", "region-b"));
            // Without a region argument the lookup misses: entries held under region-a or region-b
            // do not count for the unregioned key.
            Assert.False(cache.ContainsKey("key"));

            // Removing from region-a must leave the same key in region-b untouched.
            cache.RemoveFromCache("key", "region-a");
            Assert.False(cache.ContainsKey("key", "region-a"));
            Assert.True(cache.ContainsKey("key", "region-b"));
        }

        [Fact]
        public void AnAbsentKeyReadsAsTheDefaultOfAValueType()
        {
            // A miss on GetData<int> gives default(int), which is 0, instead of throwing or
            // returning null.
            Assert.Equal(0, new InMemoryCacheManager().GetData<int>("absent-key", "region-a"));
        }
    }
}

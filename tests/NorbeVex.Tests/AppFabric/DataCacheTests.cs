/*
 * Checks the behaviour the cache managers depend on, making a fresh DataCacheFactory for each
 * cache it needs. A cache named "tenants" is shared by separate factories, and adding a key twice
 * throws. The default cache does not see the named cache's keys. An item added with a timeout is
 * gone once the timeout passes, and after that the same key can be added again.
 */
using System;
using System.Threading;
using Microsoft.ApplicationServer.Caching;
using Xunit;

namespace NorbeVex.Tests.AppFabric
{
    /// <summary>What the AppFabric cache managers rest on: add, get and remove on a cache that every factory shares.</summary>
    public class DataCacheTests
    {
        [Fact]
        public void ItemsAddedThroughOneFactoryAreReadAndRemovedThroughAnother()
        {
            // A new Guid key stops runs and tests from colliding in a cache that every factory
            // shares.
            var key = Guid.NewGuid().ToString();
            var writer = new DataCacheFactory(new DataCacheFactoryConfiguration()).GetCache("tenants");
            var reader = new DataCacheFactory(new DataCacheFactoryConfiguration()).GetCache("tenants");

            writer.Add(key, "value");
            Assert.Throws<InvalidOperationException>(() => writer.Add(key, "other"));
            Assert.Equal("value", reader.Get(key));
            // The default cache is separate from "tenants", so the key written there is absent.
            Assert.Null(new DataCacheFactory(new DataCacheFactoryConfiguration()).GetDefaultCache().Get(key));

            reader.Remove(key);
            Assert.Null(writer.Get(key));
        }

        [Fact]
        public void ItemExpiresAfterItsTimeout()
        {
            var cache = new DataCacheFactory(new DataCacheFactoryConfiguration()).GetDefaultCache();
            var key = Guid.NewGuid().ToString();

            cache.Add(key, 1, TimeSpan.FromMilliseconds(50));
            // The sleep is three times the 50 ms timeout, which leaves room for expiry before the
            // read.
            Thread.Sleep(150);

            Assert.Null(cache.Get(key));
            // The expired key no longer blocks Add, which on a live key would throw as shown
            // above.
            cache.Add(key, 2, TimeSpan.FromMinutes(1));
            Assert.Equal(2, cache.Get(key));
        }
    }
}

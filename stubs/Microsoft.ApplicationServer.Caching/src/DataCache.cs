// Stand-in for the AppFabric caching client (Microsoft.ApplicationServer.Caching): DataCacheFactory
// and DataCache over a plain in-process cache that takes the place of the cache server. Named caches
// are shared by every factory of the process, as the server's caches are by its clients.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.ApplicationServer.Caching
{
    public class DataCacheFactory
    {
        private const string DefaultCacheName = "default";

        private static readonly ConcurrentDictionary<string, DataCache> Caches = new ConcurrentDictionary<string, DataCache>();

        /// <summary>The settings are kept; the in-process cache needs none of them.</summary>
        public DataCacheFactory(DataCacheFactoryConfiguration configuration)
        {
            Configuration = configuration;
        }

        internal DataCacheFactoryConfiguration Configuration { get; private set; }

        public DataCache GetCache(string cacheName)
        {
            return Caches.GetOrAdd(cacheName, n => new DataCache());
        }

        public DataCache GetDefaultCache()
        {
            return GetCache(DefaultCacheName);
        }
    }

    public class DataCache
    {
        /// <summary>Items added without a region live in this system region.</summary>
        private const string SystemRegion = "Default_Region_0000";

        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, Entry>> regions = new ConcurrentDictionary<string, ConcurrentDictionary<string, Entry>>();

        internal DataCache()
        {
        }

        public void Add(string key, object value)
        {
            Add(key, value, TimeSpan.Zero);
        }

        /// <summary>Adds an item that expires after the timeout (never for a zero timeout); fails if the key exists.</summary>
        public void Add(string key, object value, TimeSpan timeout)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            var items = Region(SystemRegion);
            var entry = new Entry(value, timeout > TimeSpan.Zero ? DateTime.UtcNow + timeout : DateTime.MaxValue);
            if (!items.TryAdd(key, entry))
            {
                Entry old;
                if (!items.TryGetValue(key, out old) || !old.Expired || !items.TryUpdate(key, entry, old))
                    throw new InvalidOperationException("The cache already holds an item with key " + key + ".");
            }
        }

        public void Put(string key, object value)
        {
            Put(key, value, TimeSpan.Zero);
        }

        /// <summary>Stores an item that expires after the timeout (never for a zero timeout), replacing one under the key.</summary>
        public void Put(string key, object value, TimeSpan timeout)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            Region(SystemRegion)[key] = new Entry(value, timeout > TimeSpan.Zero ? DateTime.UtcNow + timeout : DateTime.MaxValue);
        }

        public object Get(string key)
        {
            Entry entry;
            var items = Region(SystemRegion);
            if (!items.TryGetValue(key, out entry))
                return null;
            if (entry.Expired)
            {
                ((ICollection<KeyValuePair<string, Entry>>)items).Remove(new KeyValuePair<string, Entry>(key, entry));
                return null;
            }

            return entry.Value;
        }

        public bool Remove(string key)
        {
            Entry entry;
            return Region(SystemRegion).TryRemove(key, out entry) && !entry.Expired;
        }

        public IEnumerable<string> GetSystemRegions()
        {
            return new[] { SystemRegion };
        }

        public IEnumerable<KeyValuePair<string, object>> GetObjectsInRegion(string region)
        {
            return Region(region).Where(i => !i.Value.Expired).Select(i => new KeyValuePair<string, object>(i.Key, i.Value.Value)).ToList();
        }

        public void ClearRegion(string region)
        {
            Region(region).Clear();
        }

        private ConcurrentDictionary<string, Entry> Region(string region)
        {
            return regions.GetOrAdd(region, r => new ConcurrentDictionary<string, Entry>());
        }

        private class Entry
        {
            public Entry(object value, DateTime expires)
            {
                Value = value;
                Expires = expires;
            }

            public object Value { get; private set; }

            public DateTime Expires { get; private set; }

            public bool Expired
            {
                get { return DateTime.UtcNow >= Expires; }
            }
        }
    }
}

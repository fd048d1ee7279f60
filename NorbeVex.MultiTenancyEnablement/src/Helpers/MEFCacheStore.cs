/*
 * Keeps a process-wide map from session key to the connection settings last stored for it, so
 * later calls that carry only the key can reconnect. The static constructor creates the map before
 * first use; Add overwrites any earlier entry for a key, Get returns null for an unknown key, and
 * Flush drops every entry by swapping in a new empty map.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using NorbeVex.MultiTenancyEnablement.Models;

namespace NorbeVex.MultiTenancyEnablement.Helpers
{
    [DebuggerStepThrough]
    public static class MEFCacheStore
    {
        static ConcurrentDictionary<string, ConnectionStrings> _connStore;

        static MEFCacheStore()
        {
            Init();
        }

        internal static void Init()
        {
            _connStore = new ConcurrentDictionary<string, ConnectionStrings>();
        }

        internal static void Add(string cacheKey, ConnectionStrings connectionStringBuilder)
        {
            // Insert-then-assign makes Add an upsert: a repeated key keeps only the newest
            // settings.
            if (!_connStore.ContainsKey(cacheKey))
                _connStore.TryAdd(cacheKey, null);

            _connStore[cacheKey] = connectionStringBuilder;
        }

        internal static ConnectionStrings Get(string cacheKey)
        {
            if (_connStore == null || !_connStore.ContainsKey(cacheKey))
                return null;

            return _connStore[cacheKey];
        }

        public static void Flush()
        {
            Init();
        }
    }
}

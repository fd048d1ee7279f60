/*
 * Wraps MemoryCache.Default as a static store used as the process-local copy of Redis entries. It
 * adds items with absolute expiry, checks, reads, removes and flushes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;


namespace NorbeVex.CacheProviders.RedisCacheProvider
{
    public static class MemoryCacheProvider
    {
        private static MemoryCache _cache;

        static MemoryCacheProvider()
        {
            _cache = MemoryCache.Default;

           _cache = MemoryCache.Default;
        }
        /// <summary>
        /// Any existing entry is removed first, so the new value and its new expiry replace it.
        /// </summary>
        public static void AddToCache(string key, object value, DateTimeOffset offset)
        {
            if (_cache.Contains(key))
                _cache.Remove(key);

            _cache.Add(key, value, new CacheItemPolicy { AbsoluteExpiration = offset });
        }
        public static bool Contains(string key)
        {
            return _cache.Contains(key);
        }
        
        /// <summary>
        /// Keys are first copied into a list and then removed one by one, which empties the shared
        /// default cache entirely.
        /// </summary>
        public static void Flush()
        {
            foreach (var key in _cache.Select(kvp => kvp.Key).ToList())
            {
                _cache.Remove(key);
            }
        }

        public static object GetData(string key)
        {
            return _cache.Get(key);
        }
        public static void Remove(string key)
        {
            if (_cache.Contains(key)) _cache.Remove(key);
        }
    }
}

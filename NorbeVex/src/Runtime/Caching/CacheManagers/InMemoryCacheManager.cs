using System;
using System.Configuration;
using System.Runtime.Caching;
using System.Collections.Generic;
using NorbeVex.Library;

namespace NorbeVex.Runtime.Caching.CacheManagers
{
    /// <summary>
    /// Class for handling MemoryCache
    /// Cache Manager for holding instant data for application during request time.
    /// This is built on top of .Net's MemoryCache.
    /// 
    /// Only for faster caching and accessing support.
    /// </summary>
    public class InMemoryCacheManager : INorbeVexCacheManager
    {
        //Cache timeout minutes
        private static int _defaultTimeOutInMinutes = 20;

        /// <summary>
        /// Memory caches by region name
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<string, MemoryCache> _cacheStore = new System.Collections.Concurrent.ConcurrentDictionary<string, MemoryCache>();

        private static MemoryCache cache = null;
        private static string _regionName = null;

        static InMemoryCacheManager()
        {
            _regionName = ConfigurationManager.AppSettings["NorbeVexCacheRegionName"] ?? "NorbeVex";
            cache = new MemoryCache(_regionName);
            _defaultTimeOutInMinutes =
                Convert.ToInt32(ConfigurationManager.AppSettings["DefaultTimeoutForMemoryCacheInMinutes"] ?? "20");
        }

        /// <summary>
        /// Function to initialize cache based on region name
        /// </summary>
        /// <param name="name"></param>
        private static void Initialize(string name)
        {
            if (!_cacheStore.ContainsKey(name))
                _cacheStore.TryAdd(name, new MemoryCache(name));
        }

        /// <summary>
        /// Implement Add To Cache Method
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void AddToCache(string key, object value)
        {
            Add(key, value, _regionName);
        }

        /// <summary>
        /// Implement Add To Cache Method
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        /// <param name="region">Region</param>
        public void AddToCache(string key, object value, string region)
        {
            Add(key, value, region);
        }

        /// <summary>
        /// Function to add an item to the cache provider
        /// </summary>
        /// <param name="key">Unique key</param>
        /// <param name="value">Value to be stored</param>
        /// <param name="region">Region</param>
        private static void Add(string key, object value, string region)
        {
            Initialize(region);
            MemoryCache cache = _cacheStore[region];

            if (cache.Contains(key))
                cache.Remove(key);

            cache.Add(key, value, new CacheItemPolicy());
        }

        /// <summary>
        /// Function to add an item to the cache provider
        /// </summary>
        /// <typeparam name="T">Generic Type parameter</typeparam>
        /// <param name="key">Unique Key</param>
        /// <param name="value">Value</param>
        /// <param name="region">Region</param>
        public void AddToCache<T>(string key, T value, string region)
        {
            Add(key, value, region);
        }

        /// <summary>
        /// Function to add an item to the cache provider with auto refresh
        /// </summary>
        /// <param name="key">Unique Key</param>
        /// <param name="value">Value</param>
        public void AddToCacheWithAutoRefresh(string key, object value)
        {
            Add(key, value, _regionName);
        }

        public void AddToCacheWithAutoRefresh(string key, object value, string region)
        {
            Add(key, value, region);
        }

        /// <summary>
        /// Function to add an item to the cache provider with auto refresh
        /// </summary>
        /// <param name="key">Unique Key</param>
        /// <param name="value">Value</param>
        /// <param name="region">Region</param>
        public void AddToCacheWithAutoRefresh<T>(string key, T value, string region)
        {
            Add(key, value, region);
        }

        /// <summary>
        /// Function to remove an item from the cache
        /// </summary>
        /// <param name="key">Key</param>
        public void RemoveFromCache(string key)
        {
            Initialize(_regionName);
            MemoryCache cache = _cacheStore[_regionName];

            if (cache.Contains(key))
                cache.Remove(key);
        }

        /// <summary>
        /// Function to remove an item from the cache
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="region">Region</param>
        public void RemoveFromCache(string key, string region)
        {
            Initialize(region);
            MemoryCache cache = _cacheStore[region];

            if (cache.Contains(key))
                cache.Remove(key);
        }

        /// <summary>
        /// Gets cache value for the given key
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>object</returns>
        public object GetData(string key)
        {
            Initialize(_regionName);
            MemoryCache cache = _cacheStore[_regionName];
            return LogNReturn<object>(key, cache);
        }

        /// <summary>
        /// Function to LogNReturn
        /// </summary>
        /// <typeparam name="T">generic type</typeparam>
        /// <param name="key">key</param>
        /// <param name="cache">cache</param>
        /// <returns>generic type</returns>
        private static T LogNReturn<T>(string key, MemoryCache cache)
        {
            object result = null;
            if (cache.Contains(key))
                result = cache.Get(key);

            return result == null ? default(T) : (T)result;
        }

        /// <summary>
        /// Function to get cache value for the given key
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="region">Region</param>
        /// <returns>object</returns>
        public object GetData(string key, string region)
        {
            Initialize(region);
            MemoryCache cache = _cacheStore[region];
            return LogNReturn<object>(key, cache);
        }

        public T GetData<T>(string key, string region)
        {
            Initialize(region);
            MemoryCache cache = _cacheStore[region];
            return LogNReturn<T>(key, cache);
        }

        /// <summary>
        /// Function to check key is available in the cache or not
        /// </summary>
        /// <param name="key"><paramref name="key"/></param>
        /// <returns>True or False</returns>
        public bool ContainsKey(string key)
        {
            Initialize(_regionName);

            return _cacheStore[_regionName].Contains(key);
        }

        /// <summary>
        /// Function to check key is available in the cache or not
        /// </summary>
        /// <param name="key"><paramref name="key"/></param>
        /// <returns>True or False</returns>
        public bool ContainsKey(string key, string region)
        {
            Initialize(region);

            return _cacheStore[region].Contains(key);
        }

        /// <summary>
        /// Function to flush(clear) cache
        /// </summary>
        public void Flush()
        {
            Flush(_regionName);
        }

        /// <summary>
        /// Function to Flush
        /// </summary>
        /// <param name="region">region</param>
        public void Flush(string region)
        {
            Initialize(region);
            _cacheStore[region].Trim(100);
        }

    }
}

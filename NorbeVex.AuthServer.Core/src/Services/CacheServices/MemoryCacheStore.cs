using System;
using System.Runtime.Caching;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Contracts;

namespace NorbeVex.AuthServer.Core.Services.CacheServices
{
    /// <summary>
    /// The expiry is stored next to the value so that Update can put it back with the same absolute
    /// expiry.
    /// </summary>
    public class CacheItemValue
    {
        public DateTime ExpiryTime { get; set; }
        public object Value { get; set; }
    }

    public class MemoryCacheStore : ICacheStore
    {
        /// <summary>
        /// This is static and shares MemoryCache.Default, so every instance and any other user of
        /// the default cache share one key space.
        /// </summary>
        static MemoryCache _store;

        public MemoryCacheStore()
        {
            _store = MemoryCache.Default;

            // Read default keep-alive timeout. 
            long keepAiveTimeout = AppSettingHelpers.GetValue<long>("MemoryCacheExpiryTimeDefault");

            if (keepAiveTimeout > 0)
            {
                _defaultExpiryInSeconds = keepAiveTimeout;
            }
        }

        /// <summary>
        /// Static, so the last constructed instance sets the default for all instances.
        /// </summary>
        static long _defaultExpiryInSeconds;

        /// <summary>
        /// Insert Item into MemoryCache, if cache key does not exist
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add<T>(string key, T value)
        {
            // DateTime.MaxValue is MemoryCache's marker for no absolute expiry.
            DateTime expiryTime = DateTime.SpecifyKind(DateTime.MaxValue, DateTimeKind.Utc);
            if (_defaultExpiryInSeconds > 0)
            {
                // For example, a setting of 300 makes an item added at 10:00:00 expire at 10:05:00
                // local time.
                expiryTime = DateTime.Now.AddSeconds(_defaultExpiryInSeconds);
            }

            // MemoryCache.Add does nothing if the key already exists, so an existing entry keeps
            // its value and expiry.
            _store.Add(key, new CacheItemValue { Value = value, ExpiryTime = expiryTime }, expiryTime);
        }

        /// <summary>
        /// Insert Item into MemoryCache, if cache key does not exist
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add<T>(string key, T value, DateTime expiryTime)
        {
            _store.Add(key, new CacheItemValue { Value = value, ExpiryTime = expiryTime }, expiryTime);
        }

        /// <summary>
        /// Get cached item with specified key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T Get<T>(string key)
        {
            object data = _store.Get(key);

            if (data == null)
            {
                return default(T);
            }

            // The stored object is always a CacheItemValue wrapper. The cast to T throws if the
            // caller asks for a type other than the one stored.
            return (T)((CacheItemValue)data).Value;
        }

        /// <summary>
        /// Remove item from memory cache
        /// </summary>
        /// <param name="key"></param>
        public void Remove(string key)
        {
            _store.Remove(key);
        }

        /// <summary>
        /// Check whether the item exists in memory cache or not
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Contains(string key)
        {
            return _store.Contains(key);
        }

        /// <summary>
        /// Update the cache item value, keeping its expiry
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Update<T>(string key, T value)
        {
            // A missing key falls back to a normal add with the default expiry.
            var cachedValueNew = _store.GetCacheItem(key);

            if (cachedValueNew == null)
            {
                Add(key, value);

                return;
            }

            // The entry is removed first because Add would not replace an existing key.
            _store.Remove(key);

            var actualValue = (CacheItemValue)cachedValueNew.Value;
            actualValue.Value = value;

            // The original absolute expiry is used again, so an update never extends an item's
            // lifetime.
            Add(key, (T)actualValue.Value, actualValue.ExpiryTime);
        }

        /// <summary>
        /// Flush Cached items
        /// </summary>
        public void Flush()
        {
            // no action
        }
    }
}

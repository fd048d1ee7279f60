/*
 * Stores objects in Redis through one shared StackExchange.Redis connection and, when
 * UseLocalCache is on, mirrors them in a process-local MemoryCache. The constructor picks a
 * cache-manager entry into a static field and then forces the lazy connection, which reads that
 * field, so the connection is built from whichever entry was set first. Each local-cache write
 * also stores a UTC tick stamp under the key plus "_Time", in both Redis and local memory. GetData
 * compares the Redis stamp with the local one to decide whether the local copy can be returned or
 * must be reloaded. Values travel as BinaryFormatter bytes, and the region overloads forward to
 * the region-less methods.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Library.Provider;
using System.Runtime.Caching;
using System.Runtime.Serialization.Formatters.Binary;
using StackExchange.Redis;
using NorbeVex.CacheProviders.RedisCacheProvider.Config.Xml;
using System.Collections.Concurrent;
using NorbeVex.CacheProviders.RedisCacheProvider;
using NorbeVex.CacheProviders.RedisCacheProvider.Config;

namespace NorbeVex.CacheProviders.Redis
{
    public class RedisCacheManager : INorbeVexCacheManager
    {
        private static ConnectionMultiplexer _connectionMultiplexer;

        private readonly IDatabase _cache;
        /// <summary>
        /// Built on the first Value access and shared by every instance. Zero or negative Port,
        /// ConnectRetry, ConnectTimeout and SyncTimeout keep the library defaults, and an empty
        /// AccessKey sets no password.
        /// </summary>
        private static Lazy<ConnectionMultiplexer> lazyConnectionLong = new Lazy<ConnectionMultiplexer>(() =>
        {
            ConfigurationOptions configuration = new ConfigurationOptions
            {
                
                AllowAdmin = _configuration.AllowAdmin,
                
                Ssl = _configuration.Ssl
            };
            if (!string.IsNullOrEmpty(_configuration.AccessKey))
                configuration.Password = _configuration.AccessKey;
            

            if (_configuration.Port > 0)
                configuration.EndPoints.Add(_configuration.HostName,
                    _configuration.Port);
            else
                configuration.EndPoints.Add(_configuration.HostName);

            if (_configuration.ConnectRetry > 0)
                configuration.ConnectRetry = _configuration.ConnectRetry;

            if (_configuration.ConnectTimeout > 0)
                configuration.ConnectTimeout = _configuration.ConnectTimeout;

            if (_configuration.SyncTimeout > 0)
                configuration.SyncTimeout = _configuration.SyncTimeout;

            return ConnectionMultiplexer.Connect(configuration);
        });


        /// <summary>
        /// Serializes this instance's paired local/Redis writes, removals and flushes, so that a
        /// stamp and its value change together.
        /// </summary>
        public object O = new object();

        /// <summary>
        /// Static, so each constructor overwrites it for all instances, although the connection
        /// keeps the settings read on its first build.
        /// </summary>
        private static cachingConfigurationAdd _configuration = null;

        private const string _localCacheTimeConstant = "_Time";

        public RedisCacheManager(cachingConfiguration configuration)
        {
             // A null configuration, or one without cacheManagers, is replaced by the one resolved
             // from the service locator.
             if (configuration == null || configuration.cacheManagers == null)
            {

                configuration = ServiceLocator.Resolve<ICelloConfig<cachingConfiguration>>().Get();
            }
            _cacheConfig = configuration;
            foreach (cachingConfigurationAdd c in configuration.cacheManagers)
            {
                if (c.name.Equals(_cacheConfig.defaultCacheManager, StringComparison.OrdinalIgnoreCase))
                {
                    _configuration = c;
                    break;
                }
            }

            // When no entry's name matches defaultCacheManager (compared case-insensitively), the
            // first entry is used and the fallback is logged.
            if (_configuration == null)
            {
                LogService.Write("Falling back to the default configuration against the missing default cache manager");
                _configuration = configuration.cacheManagers.FirstOrDefault();
            }

            // Must come after _configuration is set, because the lazy factory reads it on this
            // first access.
            _connectionMultiplexer = lazyConnectionLong.Value;
            _cache = _connectionMultiplexer.GetDatabase();
        }
        private static cachingConfiguration _cacheConfig = null;

        /// <summary>
        /// Returns the entry whose name matches regionName, ignoring case; an empty name or no
        /// match gives the first entry.
        /// </summary>
        private cachingConfigurationAdd GetRegionCache(string regionName)
        {
            if (string.IsNullOrEmpty(regionName))
                return _cacheConfig.cacheManagers.FirstOrDefault();

            foreach (cachingConfigurationAdd c in _cacheConfig.cacheManagers)
            {
                if (c.name.Equals(regionName, StringComparison.OrdinalIgnoreCase))
                {
                    return c;
                }
            }
            return _cacheConfig.cacheManagers.FirstOrDefault();
        }
        
        /// <summary>
        /// A null TimeSpan means the Redis keys get no expiry.
        /// </summary>
        public void Add(string key, object value)
        {
            TimeSpan? ts = null;

            AddToCaches(key, value, ts, null);
        }

        private void AddToCacheWithRegion(string key, object value, cachingConfigurationAdd regionCache)
        {
           

            // Reuses ConnectTimeout, which is in milliseconds, as the expiry; for example, 5000
            // gives keys that live 5 seconds.
            TimeSpan? ts = null;
            if (_configuration.ConnectTimeout > 0)
                ts = TimeSpan.FromMilliseconds(_configuration.ConnectTimeout);

            AddToCaches(key, value, ts, regionCache);
        }

        private void AddToCaches(string key, object value, TimeSpan? ts, cachingConfigurationAdd regionCache = null)
        {
            if (regionCache == null)
            {
                if (_configuration.UseLocalCache)
                {
                    lock (O)
                    {
                        string localKey = key + _localCacheTimeConstant;
                        DateTime dt = DateTime.UtcNow;
                        string localValue = dt.Ticks.ToString();
                        // Local entries expire after this many seconds, and 1440 is used when the
                        // setting is zero or negative.
                        int ttl = _configuration.LocalCacheTtl <= 0 ? 1440 : _configuration.LocalCacheTtl;

                        MemoryCacheProvider.AddToCache(localKey, localValue, new DateTimeOffset(DateTime.Now.AddSeconds(ttl)));
                        // The same stamp goes to Redis, so a reader in another process sees this
                        // write as newer than its own local copy.
                        _cache.StringSet(localKey, localValue, ts, When.Always);
                        MemoryCacheProvider.AddToCache(key, value, new DateTimeOffset(DateTime.Now.AddSeconds(ttl)));
                    }
                }

                // Redis always gets the serialized value, whether or not the local cache is in
                // use.
                _cache.StringSet(key,
                    Serialize(value), ts, When.Always);
            }
        }
       

        /// <summary>
        /// Stores the stamp as a long, while AddToCaches stores it as a string; GetData reads
        /// either form through Convert.ToInt64.
        /// </summary>
        private void RefreshLocalCache(string key, object value, long serverTime)
        {
            if (!_configuration.UseLocalCache)
            {
                return;
            }

            lock (O)
            {
                string keyTime = key + _localCacheTimeConstant;
                int ttl = _configuration.LocalCacheTtl <= 0 ? 1440 : _configuration.LocalCacheTtl;

                MemoryCacheProvider.AddToCache(keyTime, serverTime, new DateTimeOffset(DateTime.Now.AddSeconds(ttl)));
                MemoryCacheProvider.AddToCache(key, value, new DateTimeOffset(DateTime.Now.AddSeconds(ttl)));
            }
        }
        
        public bool Contains(string key)
        {
            return _cache.KeyExists(key);
        }

        public int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// FlushAllDatabases is an admin command in StackExchange.Redis and needs AllowAdmin.
        /// MemoryCacheProvider.Flush then clears every entry in MemoryCache.Default, not only those
        /// written here.
        /// </summary>
        public void Flush()
        {
            lock (O)
            {
                foreach (var endpoint in _connectionMultiplexer.GetEndPoints(true))
                {
                    var server = _connectionMultiplexer.GetServer(endpoint);
                    server.FlushAllDatabases();
                }

                MemoryCacheProvider.Flush();
            }
        }

        public object GetData(string key)
        {
            try
            {
    
                if (!_configuration.UseLocalCache)
                {
                    return Deserialize<object>((byte[])_cache.StringGet(key));
                }

                string localKey = key + _localCacheTimeConstant;
                long serverTime = 0,
                    cacheTime = 0;
                // The Redis stamp is the authority on when the key was last written.
                var localTime = _cache.StringGet(localKey).ToString();

                // If there is no stamp in Redis, the entry counts as absent, and the local stamp
                // is dropped so it can't match later.
                if (string.IsNullOrEmpty(localTime))
                {
                    MemoryCacheProvider.Remove(localKey);
                    return null;
                }
                serverTime = Convert.ToInt64(localTime);
                if (MemoryCacheProvider.Contains(localKey))
                {
                    cacheTime = Convert.ToInt64(MemoryCacheProvider.GetData(localKey));
                }

                // Example: this process wrote at tick 100, so both stamps read 100 and the local
                // copy is returned. Another process then writes at tick 250, so Redis reads 250
                // while local still reads 100, and the value is reloaded from Redis and re-stamped
                // with 250.
                if (serverTime <= cacheTime)
                {
                    return MemoryCacheProvider.GetData(key);
                }

                var result = Deserialize<object>((byte[])_cache.StringGet(key));
                RefreshLocalCache(key, result, serverTime);
                return result;
            }
            catch (Exception exception)
            {
                throw new Exception("key : " + key + " blah blah error : \n: " + exception.ToString() + " data : " + _cache.StringGet(key + _localCacheTimeConstant).ToString());
            }
        }

       
        public void Remove(string key)
        {
            lock (O)
            {
                MemoryCacheProvider.Remove(key);
                _cache.KeyDelete(key);
                // Both the value and its "_Time" stamp are removed from both stores, so no stale
                // stamp can validate a later local lookup.
                MemoryCacheProvider.Remove(key + _localCacheTimeConstant);
                _cache.KeyDelete(key + _localCacheTimeConstant);
            }
        }

        /// <summary>
        /// A null object is returned as null, without calling the formatter.
        /// </summary>
        private static byte[] Serialize(object obj)
        {
            if (obj == null)
                return null;

            var bf = new BinaryFormatter();
            
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, obj);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// A null byte array gives default(T); otherwise the bytes are deserialized and cast to T.
        /// </summary>
        private static T Deserialize<T>(byte[] stream)
        {
            var bf = new BinaryFormatter();
            if (stream == null)
                return default(T);

            using (var ms = new MemoryStream(stream))
            {
                return (T) bf.Deserialize(ms);
            }
        }

        public object this[string key]
        {
            get
            { return this.GetData(key); }
        }

        public void AddToCache(string key, object value)
        {
            this.Add(key, value);
        }

        /// <summary>
        /// The region argument is not used, so these overloads store with no expiry, just like Add.
        /// </summary>
        public void AddToCache(string key, object value, string region)
        {
            this.Add( key, value);
        }

        public void AddToCache<T>(string key, T value, string region)
        {
            this.Add(key, value as object);
        }

        public void AddToCacheWithAutoRefresh(string key, object value)
        {
            this.Add( key, value);
        }

        public void AddToCacheWithAutoRefresh(string key, object value, string region)
        {
            this.Add(key, value);
        }

        public void AddToCacheWithAutoRefresh<T>(string key, T value, string region)
        {
            this.Add(key, value as object);
        }

        public void RemoveFromCache(string key)
        {
            this.Remove(key);
        }

        public void RemoveFromCache(string key, string region)
        {
            this.Remove(key);
        }
        public object GetData(string key, string region)
        {
            return this.GetData(key);
        }
        /// <summary>
        /// A missing value gives default(T); a stored object of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public T GetData<T>(string key, string region)
        {
            object result = this.GetData(key);
            if (result == null)
            {
                return default(T);
            }
            return (T)result;
        }

        public bool ContainsKey(string key)
        {
            return this.Contains(key);
        }

        public bool ContainsKey(string key, string region)
        {
            return this.Contains(key);
        }

        public void Flush(string region)
        {
            this.Flush();
        }

    }
}

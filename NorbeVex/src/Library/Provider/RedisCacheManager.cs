/*
 * Implements the Enterprise Library ICacheManager contract on top of Redis, with an optional
 * in-process memory layer in front of it. Every write stores the binary-serialized value in Redis.
 * When the local cache is on, a write also stores the value and a UTC tick stamp in memory, and
 * puts that stamp in Redis under the key plus "_Time". Reads compare the Redis stamp with the
 * memory stamp to decide whether the memory copy is current or must be reloaded from Redis. All
 * instances share one static Redis connection, built lazily from configuration, and an instance
 * lock guards multi-step updates that touch both stores.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using StackExchange.Redis;
using NorbeVex.CacheProviders.RedisCacheProvider;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Links this manager to RedisCacheManagerData, whose own attribute names the assembler that
    /// constructs it.
    /// </summary>
    [ConfigurationElementType(typeof(RedisCacheManagerData))]
    public class RedisCacheManager : ICacheManager
    {
        /// <summary>
        /// Suffix that forms the companion key holding a key's write stamp in both stores; for
        /// example, key "User" pairs with "User_Time".
        /// </summary>
        private const string _localCacheTimeConstant = "_Time";
        private readonly IDatabase _cache;
        /// <summary>
        /// Static, so every instance shares it; the lazy factory creates it once per process.
        /// </summary>
        private static ConnectionMultiplexer _connectionMultiplexer;
        /// <summary>
        /// Static and overwritten by each constructor, so the latest instance's settings drive
        /// UseLocalCache and LocalCacheTtl for all instances.
        /// </summary>
        private static RedisCacheManagerData _configuration;
        /// <summary>
        /// Lock per instance: only calls made through the same instance are serialized by it.
        /// </summary>
        public Object O = new Object();

       

        /// <summary>
        /// The configuration must be stored before lazyConnectionLong.Value is read, because the
        /// factory reads the static _configuration. Only the first read builds the connection, and
        /// later instances reuse it whatever their settings.
        /// </summary>
        public RedisCacheManager(
            RedisCacheManagerData configuration)
        {
            _configuration = configuration;
            _connectionMultiplexer = lazyConnectionLong.Value;
            _cache = _connectionMultiplexer.GetDatabase();
        }

        /// <summary>
        /// Only SlidingTime expirations are used. Each non-null one overwrites ts, so the last in
        /// the array wins, and its span becomes a plain Redis key expiry. Other expiration types,
        /// the priority and the refresh action are ignored, and with none the key never expires.
        /// </summary>
        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            TimeSpan? ts = null;

            if (expirations != null)
            {
                foreach (ICacheItemExpiration expiration in expirations)
                {
                    if (expiration != null)
                    {
                        if (expiration is SlidingTime)
                        {
                            ts = ((SlidingTime)expiration).ItemSlidingExpiration;
                        }
                    }
                }
            }
            AddToCaches(key, value, ts);
        }


        /// <summary>
        /// Stores the value with no Redis expiry.
        /// </summary>
        public void Add(string key, object value)
        {
             
            TimeSpan? ts=null;
            AddToCaches(key, value, ts);
        }

        /// <summary>
        /// With the local cache on, writes the memory stamp, the Redis stamp and the memory value
        /// under the lock. The serialized value then always goes to Redis, outside the lock.
        /// </summary>
        private void AddToCaches(string key, object value, TimeSpan? ts)
        {
            if (_configuration.UseLocalCache)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(O, ref lockTaken);
                    var local_key = key + _localCacheTimeConstant;
                    DateTime time = DateTime.UtcNow;
                    // Ticks of UtcNow as text, which GetData parses back with Convert.ToInt64.
                    string timeTicks = time.Ticks.ToString();
                    // The configured TTL is read as whole seconds and bounds only the memory
                    // entries; the Redis entries use ts.
                    int expiryTime = Convert.ToInt32(_configuration.LocalCacheTtl ?? "1440");
                    //Storing the time in Memory for quick retrieval for comparing later
                    MemoryCacheProvider.AddToCache(local_key, timeTicks, new DateTimeOffset(System.DateTime.Now.AddSeconds(expiryTime)));

                    //Storing the time in Redis for comparing for chnages across server. Time will be updated if any changes to any other instances.
                    _cache.StringSet(local_key, timeTicks, ts);

                    //Storing the respective Keys value in Memory. 
                    MemoryCacheProvider.AddToCache(key, value, new DateTimeOffset(System.DateTime.Now.AddSeconds(expiryTime)));
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(O);
                    }
                }
            }

            //If other instance has updated then it will also updated in that instance Redis, which sync up all servers
            _cache.StringSet(key, Serialize(value), ts);
        }

        /// <summary>
        /// Called by GetData after it loads a newer value from Redis. Storing the Redis stamp in
        /// memory makes later reads treat memory as current until another write raises the Redis
        /// stamp.
        /// </summary>
        private void RefreshLocalCache(string key, object value, long serverTime)
        {
            if (!_configuration.UseLocalCache)
                return;
            bool lockTaken = false;

            try
            {
                Monitor.Enter(O, ref lockTaken);
                var local_key = key + _localCacheTimeConstant;
                int expiryTime = Convert.ToInt32(_configuration.LocalCacheTtl ?? "1440");;
                
                //Update the server time in memory again for comparing later
                MemoryCacheProvider.AddToCache(local_key, serverTime, new DateTimeOffset(System.DateTime.Now.AddSeconds(expiryTime)));

                //Update the KeyValue in memory again as a local cache.
                MemoryCacheProvider.AddToCache(key, value, new DateTimeOffset(System.DateTime.Now.AddSeconds(expiryTime)));
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(O);
                }
            }
        }

        /// <summary>
        /// Only Redis is asked, so a value still held in memory whose Redis key is gone reports
        /// false.
        /// </summary>
        public bool Contains(string key)
        {
            return _cache.KeyExists(key);
        }

        public int Count
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// FlushAllDatabases is an admin command, which StackExchange.Redis allows only with
        /// AllowAdmin. It clears every database on each configured endpoint, not just this
        /// manager's keys, and then empties the memory cache.
        /// </summary>
        public void Flush()
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(O, ref lockTaken);
                // true limits the list to endpoints named in the configuration.
                var endpoints = _connectionMultiplexer.GetEndPoints(true);

                foreach (var endpoint in endpoints)
                {
                    var server = _connectionMultiplexer.GetServer(endpoint);
                    server.FlushAllDatabases();
                }

                MemoryCacheProvider.Flush();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(O);
                }
            }
        }

        public object GetData(string key)
        {
            try
            {
                // Without the local cache, only Redis is read, and a missing key deserializes to
                // null.
                if (!_configuration.UseLocalCache)
                {
                    return Deserialize<object>(_cache.StringGet(key));
                    

                }
                var time = key + _localCacheTimeConstant;

                //Check if CacheTime value is null infer that value doesn't exists in Cache anymore hence clear in local 
                // cache and get new from server cache.
                long serverTime = 0;
                long memoryTime = 0;
                var redisTime = (string)_cache.StringGet(time);

                // A missing Redis stamp means the entry expired or was removed. The memory stamp
                // is dropped and null is returned, even if memory still holds the value.
                if (string.IsNullOrEmpty(redisTime))
                {
                    MemoryCacheProvider.Remove(time);
                    return null;
                }

                serverTime = Convert.ToInt64(redisTime);

                //Getting the server cache time associated with the Key
                //from local cache to compare if updated.

                if (MemoryCacheProvider.Contains(time))
                {
                    // The memory stamp may be text (from AddToCaches) or a long (from
                    // RefreshLocalCache), and Convert.ToInt64 accepts both. With no memory stamp,
                    // memoryTime stays 0, which forces a reload from Redis.
                    memoryTime = Convert.ToInt64(MemoryCacheProvider.GetData(time));
                }

                //If servertime is same as the localtime then the server has updated else any other instance hence refresh
                //the local
                if ((serverTime <= memoryTime))
                {
                    return MemoryCacheProvider.GetData(key);
                }
                object value = Deserialize<object>(_cache.StringGet(key));
                //Copy the server cache value to local cache.
                RefreshLocalCache(key, value, serverTime);
                return value;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying the key, the inner
                // exception text and the Redis stamp, which costs one more Redis read.
                throw new Exception("key : "+key+" blah blah error : \n: "+ex+" data : "+_cache.StringGet(key + _localCacheTimeConstant)+"");
            }
            
        }

        /// <summary>
        /// Deletes the value and the stamp in both stores. Once the Redis stamp is gone, GetData on
        /// any instance with the local cache on returns null for this key.
        /// </summary>
        public void Remove(string key)
        {
            bool lockTaken = false;

            try
            {
                Monitor.Enter(O, ref lockTaken);
                MemoryCacheProvider.Remove(key);
                _cache.KeyDelete(key);
                MemoryCacheProvider.Remove(key + _localCacheTimeConstant);
                _cache.KeyDelete(key + _localCacheTimeConstant);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(O);
                }
            }
        }
          

        public object this[string key]
        {
            get
            {
                return GetData(key);
            }
        }
        /// <summary>
        /// BinaryFormatter needs every object in the graph to be serializable; a null value yields
        /// a null array.
        /// </summary>
        private static byte[] Serialize(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            BinaryFormatter bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, obj);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// A missing Redis key converts to a null byte array, which gives default(T), or null for
        /// object.
        /// </summary>
        private static T Deserialize<T>(byte[] stream)
        {
            BinaryFormatter bf = new BinaryFormatter();

            if (stream == null)
                return default(T);
            using (var ms = new MemoryStream(stream))
            {
                var result = (T)bf.Deserialize(ms);
                return result;
            }
        }

        /// <summary>
        /// Lazy's default mode runs the factory once even under concurrent first use. If Connect
        /// throws, that exception is cached and rethrown on every later read of Value.
        /// </summary>
        private static Lazy<ConnectionMultiplexer> lazyConnectionLong = new Lazy<ConnectionMultiplexer>(() =>
        {
            var options = new ConfigurationOptions()
            {
                AllowAdmin = _configuration.AllowAdmin,
                Ssl = _configuration.Ssl
            };
            if (!string.IsNullOrEmpty(_configuration.AccessKey))
            {
                options.Password = _configuration.AccessKey;
            }
            // A port of 0 adds the host alone, leaving the port to the library's default.
            if (_configuration.Port > 0)
            {
                options.EndPoints.Add(_configuration.HostName, _configuration.Port);
            }
            else
            {
                options.EndPoints.Add(_configuration.HostName);
            }
            // Only positive values override; 0 keeps the StackExchange.Redis defaults.
            if (_configuration.ConnectRetry > 0)
            {
                options.ConnectRetry = _configuration.ConnectRetry;
            }
            if (_configuration.ConnectTimeout > 0)
            {
                options.ConnectTimeout = _configuration.ConnectTimeout;
            }
            if (_configuration.SyncTimeout > 0)
            {
                options.SyncTimeout = _configuration.SyncTimeout;
            }
            return ConnectionMultiplexer.Connect(options);
        });
    }
}

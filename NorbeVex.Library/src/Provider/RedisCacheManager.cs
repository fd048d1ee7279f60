using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using StackExchange.Redis;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Redis Cache Manager class
    /// </summary>
    [ConfigurationElementType(typeof(RedisCacheManagerData))]
    public class RedisCacheManager : ICacheManager
    {
        private readonly IDatabase _cache;
       
        private static ConnectionMultiplexer _connectionMultiplexer;
        private static RedisCacheManagerData _configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="RedisCacheManager"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public RedisCacheManager(RedisCacheManagerData configuration)
        {
            _configuration = configuration;
            
            _connectionMultiplexer = lazyConnectionLong.Value;
            _cache =_connectionMultiplexer.GetDatabase();
           
        }
      

        /// <summary>
        /// Lazy Connection long.
        /// </summary>
        private static readonly Lazy<ConnectionMultiplexer> lazyConnectionLong = new Lazy<ConnectionMultiplexer>(() =>
        {
            ConfigurationOptions options = new ConfigurationOptions
            {
               
                AllowAdmin =_configuration.AllowAdmin,
                Ssl = _configuration.Ssl
            };

            if (!string.IsNullOrEmpty(_configuration.AccessKey))
            {
                options.Password = _configuration.AccessKey;
            }

            if (_configuration.Port > 0)
            {
                options.EndPoints.Add(_configuration.HostName, _configuration.Port);
            }
            else
            {
                options.EndPoints.Add(_configuration.HostName);
            }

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

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="scavengingPriority">The scavenging priority.</param>
        /// <param name="refreshAction">The refresh action.</param>
        /// <param name="expirations">The expirations.</param>
        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            TimeSpan? expiration = null;
            if ((expirations != null))
            {
                foreach (ICacheItemExpiration expiry in expirations)
                {
                    if ((expiry != null) && expiry is SlidingTime)
                        expiration = ((SlidingTime)expiry).ItemSlidingExpiration;
                }
            }


            _cache.StringSet(key, Serialize(value), expiration);
        }

        /// <summary>
        /// Adds the specified key without expiration.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, object value)
        {
            TimeSpan? expiration = null;
            _cache.StringSet(key, Serialize(value), expiration);
        }

        /// <summary>
        /// Determines if a key is present in the cache or not.
        /// </summary>
        /// <param name="key">The key to be used from the cache.</param>
        /// <returns>
        /// True if the key is present in the cache otherwise false.
        /// </returns>
        public bool Contains(string key)
        {
            return _cache.KeyExists(key);
        }

        /// <summary>
        /// Gets the number of items currently being managed by the cache.
        /// </summary>
        /// <value></value>
        public int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// Flushes this instance.
        /// </summary>
        public void Flush()
        {
            EndPoint[] endpoints = _connectionMultiplexer.GetEndPoints(true);

            foreach (EndPoint endpoint in endpoints)
            {
                IServer server = _connectionMultiplexer.GetServer(endpoint);
                server.FlushAllDatabases();
            }
        }

       
        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public object GetData(string key)
        {
            return Deserialize<object>(_cache.StringGet(key));
        }

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public void Remove(string key)
        {
            _cache.KeyDelete(key);
        }

        /// <summary>
        /// Returns the <see cref="T:Object"/> with the specified key.
        /// </summary>
        /// <param name="key">The key value.</param>
        /// <value></value>
        /// <returns>
        /// An <see cref="T:Object"/> that associated with the key. If data is not present then null is returned.
        /// </returns>
        public object this[string key]
        {
            get
            {
                return Deserialize<object>(_cache.StringGet(key));
            }
        }



        private static byte[] Serialize(object obj)
        {
            if (obj == null)
                return null;
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            using (MemoryStream memoryStream = new MemoryStream())
            {
                binaryFormatter.Serialize(memoryStream, obj);
                byte[] objectDataAsStream = memoryStream.ToArray();
                return objectDataAsStream;
            }
        }

        private static T Deserialize<T>(byte[] stream)
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();

            if (stream == null)
                return default(T);

            using (MemoryStream memoryStream = new MemoryStream(stream))
            {
                T result = (T)binaryFormatter.Deserialize(memoryStream);
                return result;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationServer.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.Globalization;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Implements the <see cref="ICacheManager"/> interface by utilizing the Windows Azure AppFabric Cache.
    /// </summary>
    /// <seealso cref="Cache"/>
    [ConfigurationElementType(typeof(AppFabricCacheManagerData))]
    public class AppFabricCacheManager : ICacheManager
    {
        private DataCache _realCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppFabricCacheManager" /> class.
        /// </summary>
        public AppFabricCacheManager(AppFabricCacheManagerData configuration)
        {
            // Checks the configuration argument before any of its settings are read.
            Guard.Null("configuration", configuration, false);

            // Only one server endpoint is built, from HostName and CachePort.
            DataCacheServerEndpoint[] cacheEndpoints = CreateCacheEndpoints(configuration);
            DataCacheFactoryConfiguration factoryConfiguration =
                new DataCacheFactoryConfiguration();

            // Client timeouts are set first; these values are required, since Convert.ToInt32 on a
            // null string gives zero and on bad text throws FormatException.
            FillCacheClientSettings(factoryConfiguration, configuration);

            factoryConfiguration.Servers = cacheEndpoints;

            // The local cache is used only when enabled; DefaultTimeOut is read as whole seconds,
            // so "300" gives a five minute local lifetime.
            if (configuration.LocalCache)
            {
                factoryConfiguration.LocalCacheProperties = new DataCacheLocalCacheProperties(
                    configuration.ObjectCount,
                    new TimeSpan(0, 0, Convert.ToInt32(configuration.DefaultTimeOut, CultureInfo.InvariantCulture)),
                    configuration.InvalidationPolicy);
            }

            // Notification settings are always applied; PollInterval is whole seconds, so "30"
            // polls every 30 seconds.
            factoryConfiguration.NotificationProperties = new DataCacheNotificationProperties(configuration.MaxQueueLength,
                new TimeSpan(0, 0, Convert.ToInt32(configuration.PollInterval, CultureInfo.InvariantCulture)));

            FillSecuritySettings(factoryConfiguration, configuration);
            FillTransportSettings(factoryConfiguration, configuration);

            // The factory is created only after every setting is filled in, since it takes the
            // configuration as it stands at construction.
            DataCacheFactory cacheFacory = new DataCacheFactory(factoryConfiguration);

            // An empty NamedCache selects the cluster's default cache.
            if (!string.IsNullOrEmpty(configuration.NamedCache))
                _realCache = cacheFacory.GetCache(configuration.NamedCache);
            else
                _realCache = cacheFacory.GetDefaultCache();
        }

        private static void FillSecuritySettings(DataCacheFactoryConfiguration factoryConfiguration, AppFabricCacheManagerData configuration)
        {
            // The setting reads a defined mode name, or None, and selects that mode.
            DataCacheSecurityMode securityMode = (DataCacheSecurityMode)Enum.Parse(typeof(DataCacheSecurityMode), configuration.SecurityMode);

            // Only the exact names "EncryptAndSign" and "Sign" are recognised; anything else gives
            // no protection.
            DataCacheProtectionLevel protectionLevel = configuration.ProtectionLevel.Equals(DataCacheProtectionLevel.EncryptAndSign.ToString()) ? DataCacheProtectionLevel.EncryptAndSign : configuration.ProtectionLevel.Equals(DataCacheProtectionLevel.Sign.ToString()) ? DataCacheProtectionLevel.Sign : DataCacheProtectionLevel.None;

            factoryConfiguration.SecurityProperties = new DataCacheSecurity(securityMode, protectionLevel);
        }

        /// <summary>
        /// Each transport setting is optional and an empty string keeps the client default; time
        /// values are whole seconds.
        /// </summary>
        private static void FillTransportSettings(DataCacheFactoryConfiguration factoryConfiguration, AppFabricCacheManagerData configuration)
        {
            if (!string.IsNullOrEmpty(configuration.ConnectionBufferSize))
            {
                factoryConfiguration.TransportProperties.ConnectionBufferSize = Convert.ToInt32(configuration.ConnectionBufferSize, CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(configuration.MaxBufferPoolSize))
            {
                // Read as Int64, unlike the other buffer sizes which are Int32.
                factoryConfiguration.TransportProperties.MaxBufferPoolSize =
                    Convert.ToInt64(configuration.MaxBufferPoolSize, CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(configuration.MaxBufferSize))
            {
                factoryConfiguration.TransportProperties.MaxBufferSize =
                    Convert.ToInt32(configuration.MaxBufferSize, CultureInfo.InvariantCulture);
            }

            if (!string.IsNullOrEmpty(configuration.MaxOutputDelay))
            {
                factoryConfiguration.TransportProperties.MaxOutputDelay = new TimeSpan(
                    0, 0, Convert.ToInt32(configuration.MaxOutputDelay, CultureInfo.InvariantCulture));
            }

            if (!string.IsNullOrEmpty(configuration.ChannelInitializationTimeout))
            {
                factoryConfiguration.TransportProperties.ChannelInitializationTimeout =
                    new TimeSpan(0, 0, Convert.ToInt32(configuration.ChannelInitializationTimeout, CultureInfo.InvariantCulture));
            }

            if (!string.IsNullOrEmpty(configuration.ReceiveTimeout))
            {
                factoryConfiguration.TransportProperties.ReceiveTimeout = new TimeSpan(0, 0,
                    Convert.ToInt32(configuration.ReceiveTimeout, CultureInfo.InvariantCulture));
            }
        }

        private static void FillCacheClientSettings(DataCacheFactoryConfiguration factoryConfiguration, AppFabricCacheManagerData configuration)
        {
            // Both timeouts are whole seconds; "15" gives fifteen seconds.
            factoryConfiguration.RequestTimeout =
                new TimeSpan(0, 0, Convert.ToInt32(configuration.RequestTimeout, CultureInfo.InvariantCulture));

            factoryConfiguration.ChannelOpenTimeout =
                new TimeSpan(0, 0, Convert.ToInt32(configuration.ChannelOpenTimeout, CultureInfo.InvariantCulture));

            factoryConfiguration.MaxConnectionsToServer = configuration.MaxConnectionsToServer;
        }

        private static DataCacheServerEndpoint[] CreateCacheEndpoints(AppFabricCacheManagerData configuration)
        {
            return new[] { new DataCacheServerEndpoint(configuration.HostName, configuration.CachePort) };
        }

        #region ICacheManager Members

        /// <summary>
        /// Adds the specified value to the cache and associates it with the specified key.
        /// </summary>
        /// <param name="key">A key used to reference the cached item.</param>
        /// <param name="value">The item to cache.</param>
        /// <param name="scavengingPriority">Unused.</param>
        /// <param name="refreshAction">Unused.</param>
        /// <param name="expirations">A list of expiration policies; the last sliding expiration found is applied.</param>
        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            // Zero is passed when no sliding expiration is supplied.
            TimeSpan expiration = TimeSpan.Zero;
            if (expirations != null)
            {
                foreach (ICacheItemExpiration expire in expirations)
                {
                    // Absolute and other expiration kinds are ignored; when several sliding times
                    // are given, the last one wins.
                    if (expire != null && expire is SlidingTime)
                    {
                        expiration = ((SlidingTime)expire).ItemSlidingExpiration;
                    }
                }
            }

            // DataCache.Put replaces any item already stored under the key.
            _realCache.Put(key, value, expiration);
        }

        /// <summary>
        /// Adds the specified value to the cache and associates it with the specified key.
        /// </summary>
        /// <param name="key">A key used to reference the cached item.</param>
        /// <param name="value">The item to cache.</param>
        public void Add(string key, object value)
        {
            _realCache.Put(key, value);
        }

        /// <summary>
        /// Determines whether the cache holds an item for the given key.
        /// </summary>
        /// <param name="key">The <see langword="string"/> used to refer to the value when it was added to the cache.</param>
        /// <returns><see langword="true"/> if an item is found for the key; otherwise <see langword="false"/>.</returns>
        public bool Contains(string key)
        {
            // An item stored with a null value cannot be stored, so a null result here means the
            // key is absent.
            var item = _realCache.Get(key);
            return item != null;
        }

        /// <summary>
        /// Gets the number of key/value pairs contained in the system regions of the cache.
        /// </summary>
        /// <value>The current number of key/value pairs in the cache.</value>
        public int Count
        {
            // This enumerates every object in each system region, so it costs a full scan of the
            // cache each time it is read.
            get
            {
                int countAcrossRegions = 0;

                var systemRegions = _realCache.GetSystemRegions();

                foreach (var systemRegion in systemRegions)
                {
                    countAcrossRegions = countAcrossRegions + _realCache.GetObjectsInRegion(systemRegion).Count();
                }

                return countAcrossRegions;
            }
        }

        /// <summary>
        /// Not supported; does nothing.
        /// </summary>
        public void Flush()
        {
        }

        /// <summary>
        /// Retrieves an object from the cache based on the value of the given <paramref name="key"/>.
        /// </summary>
        /// <param name="key">The <see langword="string"/> used to refer to the value when it was added to the cache.</param>
        /// <returns>The item from the cache, or <see langword="null"/> if the key is not found.</returns>
        public object GetData(string key)
        {
            return _realCache.Get(key);
        }

        /// <summary>
        /// Deletes a given item from the cache.
        /// </summary>
        /// <param name="key">The <see langword="string"/> used to refer to the value when it was added to the cache.</param>
        /// <remarks>
        /// Nothing will be done if the <paramref name="key"/> is not in the cache.
        /// </remarks>
        public void Remove(string key)
        {
            // The lookup before removal makes a missing key a no-op, but it costs an extra round
            // trip, and the item can still vanish between the two calls.
            if (_realCache.Get(key) != null)
            {
                _realCache.Remove(key);
            }
        }
        #endregion

        /// <summary>
        /// Returns the object in the <see cref="Cache"/> with the specified <paramref name="key"/>.
        /// </summary>
        public object this[string key]
        {
            get
            {
                var item = _realCache.Get(key);
                return item;
            }
        }
    }
}

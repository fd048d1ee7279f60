using System;
using System.Globalization;
using System.Linq;
using Microsoft.ApplicationServer.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Class that interacts with Windows Azure Shared Caching.
    /// </summary>
    [ConfigurationElementTypeAttribute(typeof(AzureCacheManagerData))]
    public class AzureCacheManager : ICacheManager
    {
        // cache region where items will be cached
        private const string DefaultRegionName = "default";

        // The actual cache client
        private DataCache _realCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureCacheManager"/> class from the cache configuration.
        /// </summary>
        /// <param name="configuration">Cache configuration instance.</param>
        public AzureCacheManager(AzureCacheManagerData configuration)
        {
            // Configuration must not be null. It is checked before any of its properties are read.
            Guard.Null("configuration", configuration, false);

            DataCacheFactoryConfiguration factoryConfiguration = new DataCacheFactoryConfiguration();

            // MaxConnectionsToServer is set again without this check in FillCacheClientSettings.
            if (configuration.MaxConnectionsToServer > 0)
            {
                factoryConfiguration.MaxConnectionsToServer = configuration.MaxConnectionsToServer;
            }

            if (configuration.AutoDiscoverEnabled && !String.IsNullOrEmpty(configuration.Identifier))
            {
                factoryConfiguration.AutoDiscoverProperty = new DataCacheAutoDiscoverProperty(true, configuration.Identifier);
            }

            if (configuration.LocalCache)
            {
                // DefaultTimeOut is whole seconds, for example "60" gives a one-minute local
                // timeout. An empty or non-numeric value throws here, but only when the local
                // cache is on.
                factoryConfiguration.LocalCacheProperties = new DataCacheLocalCacheProperties(configuration.ObjectCount, new TimeSpan(0, 0, Convert.ToInt32(configuration.DefaultTimeOut, CultureInfo.InvariantCulture)), configuration.InvalidationPolicy);
            }

            // This is always applied. PollInterval "300" gives a five-minute poll.
            factoryConfiguration.NotificationProperties = new DataCacheNotificationProperties(configuration.MaxQueueLength, new TimeSpan(0, 0, Convert.ToInt32(configuration.PollInterval, CultureInfo.InvariantCulture)));

            // Set up security mode and protection level
            FillSecuritySettings(factoryConfiguration, configuration);

            // Set up transport properties
            FillTransportSettings(factoryConfiguration, configuration);
            
            // Set up cache client settings
            FillCacheClientSettings(factoryConfiguration, configuration);

                   
            // ObjectSerializer names a custom serializer as "type, assembly". Only then is the
            // value split on ',' into two parts, the second passed to Activator.CreateInstance as
            // the assembly name and the first as the type name.
            if (!String.IsNullOrEmpty(configuration.ObjectSerializer))
            {
                string[] serializationConfig = configuration.ObjectSerializer.Split(',');

                if (serializationConfig != null && serializationConfig.Count() == 2)
                {
                    IDataCacheObjectSerializer serializer = (IDataCacheObjectSerializer)Activator.CreateInstance(serializationConfig[1].Trim(), serializationConfig[0].Trim()).Unwrap();
                    factoryConfiguration.SerializationProperties = new DataCacheSerializationProperties(DataCacheObjectSerializerType.CustomSerializer, (IDataCacheObjectSerializer)serializer);
                }
            }

            if (!String.IsNullOrEmpty(configuration.MaximumRetryInterval))
            {
                factoryConfiguration.CacheReadyRetryPolicy.MaximumRetryIntervalInSeconds = Convert.ToInt32(configuration.MaximumRetryInterval);
            }

            if (!String.IsNullOrEmpty(configuration.RetryCount))
            {
                factoryConfiguration.CacheReadyRetryPolicy.RetryCount = Convert.ToInt32(configuration.RetryCount);
            }

            DataCacheFactory factory = new DataCacheFactory(factoryConfiguration);

            this._realCache = String.IsNullOrEmpty(configuration.Name) ? this._realCache = factory.GetDefaultCache() : factory.GetCache(configuration.Name);

        }

        private static void FillSecuritySettings(DataCacheFactoryConfiguration factoryConfiguration, AzureCacheManagerData configuration)
        {
            // The setting reads Transport or None, and selects that mode.
            DataCacheSecurityMode securityMode = configuration.SecurityMode.Equals(DataCacheSecurityMode.Transport.ToString()) ? DataCacheSecurityMode.Transport : DataCacheSecurityMode.None;
            // Protection falls through None, then Sign, and otherwise EncryptAndSign.
            DataCacheProtectionLevel protectionLevel = configuration.ProtectionLevel.Equals(DataCacheProtectionLevel.None.ToString()) ? DataCacheProtectionLevel.None : configuration.ProtectionLevel.Equals(DataCacheProtectionLevel.Sign.ToString()) ? DataCacheProtectionLevel.Sign : DataCacheProtectionLevel.EncryptAndSign;

            //SECURITY: Obtain the authorization token and initialize the "SecurityProperties"
            //The following code can be used for the access control enabled Velocity Caching Service offered by Windows Azure AppFabric. 
            if (!String.IsNullOrEmpty(configuration.AuthorizationToken))
            {
                // The token is copied into a SecureString and made read-only before the cache
                // security object is built from it.
                var authorizationToken = new System.Security.SecureString();
                foreach (char c in configuration.AuthorizationToken)
                {
                    authorizationToken.AppendChar(c);
                }
                authorizationToken.MakeReadOnly();

                // When a token is present, the token-based security is used and the mode and
                // protection level worked out above are ignored.
                factoryConfiguration.SecurityProperties = new DataCacheSecurity(authorizationToken, configuration.SslEnabled);
            }
            else
            {
                factoryConfiguration.SecurityProperties = new DataCacheSecurity(securityMode, protectionLevel);
            }
        }

        private static void FillTransportSettings(DataCacheFactoryConfiguration factoryConfiguration, AzureCacheManagerData configuration)
        {
            if (!String.IsNullOrEmpty(configuration.ConnectionBufferSize))
            {
                factoryConfiguration.TransportProperties.ConnectionBufferSize = Convert.ToInt32(configuration.ConnectionBufferSize, CultureInfo.InvariantCulture);
            }

            if (!String.IsNullOrEmpty(configuration.MaxBufferPoolSize))
            {
                factoryConfiguration.TransportProperties.MaxBufferPoolSize = Convert.ToInt64(configuration.MaxBufferPoolSize, CultureInfo.InvariantCulture);
            }

            if (!String.IsNullOrEmpty(configuration.MaxBufferSize))
            {
                factoryConfiguration.TransportProperties.MaxBufferSize = Convert.ToInt32(configuration.MaxBufferSize, CultureInfo.InvariantCulture);
            }

            if (!String.IsNullOrEmpty(configuration.MaxOutputDelay))
            {
                factoryConfiguration.TransportProperties.MaxOutputDelay = new TimeSpan(0, 0, Convert.ToInt32(configuration.MaxOutputDelay, CultureInfo.InvariantCulture));
            }

            if (!String.IsNullOrEmpty(configuration.ChannelInitializationTimeout))
            {
                factoryConfiguration.TransportProperties.ChannelInitializationTimeout = new TimeSpan(0, 0, Convert.ToInt32(configuration.ChannelInitializationTimeout, CultureInfo.InvariantCulture)); 
            }

            if (!String.IsNullOrEmpty(configuration.ReceiveTimeout))
            {
                factoryConfiguration.TransportProperties.ReceiveTimeout = new TimeSpan(0, 0, Convert.ToInt32(configuration.ReceiveTimeout, CultureInfo.InvariantCulture));
            }
        }

        private static void FillCacheClientSettings(DataCacheFactoryConfiguration factoryConfiguration, AzureCacheManagerData configuration)
        {
            // These TimeSpans take whole seconds, so "15" gives 00:00:15. A non-numeric value
            // throws FormatException.
            factoryConfiguration.RequestTimeout = new TimeSpan(0, 0, Convert.ToInt32(configuration.RequestTimeout, CultureInfo.InvariantCulture));
            factoryConfiguration.ChannelOpenTimeout = new TimeSpan(0, 0, Convert.ToInt32(configuration.ChannelOpenTimeout, CultureInfo.InvariantCulture));
            factoryConfiguration.MaxConnectionsToServer = configuration.MaxConnectionsToServer;

            if (!String.IsNullOrEmpty(configuration.ServiceAccountType))
            {
                // The comparison ignores case. Any value other than SystemAccount gives
                // DomainAccount.
                factoryConfiguration.DataCacheServiceAccountType = configuration.ServiceAccountType.Equals(DataCacheServiceAccountType.SystemAccount.ToString(), StringComparison.OrdinalIgnoreCase) ? DataCacheServiceAccountType.SystemAccount : DataCacheServiceAccountType.DomainAccount;
            }
            factoryConfiguration.IsCompressionEnabled = configuration.IsCompressionEnabled;
        }

        /// <summary>
        /// Adds a value to the cache.
        /// </summary>
        /// <param name="key">Key for cache item.</param>
        /// <param name="value">Value of the item to add to cache.</param>
        /// <param name="scavengingPriority">The <see cref="CacheItemPriority"/> to control item expiration order if cache runs out of space. Default is Normal.</param>
        /// <param name="refreshAction">The <see cref="ICacheItemRefreshAction"/> specify the method to execute when when the item has been removed from the cache.  Default is <see langword="null"/> (<see langword="Nothing" /> in Visual Basic).</param>
        /// <param name="expirations">Expiration policy for the item. Default is null. </param>
        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            // With no SlidingTime given, the item is stored without a timeout. If several are given,
            // the last one wins, and other expiration kinds, the priority and the refresh action
            // are not applied.
            TimeSpan timeSpan = TimeSpan.Zero;
            if (expirations != null)
            {
                foreach (ICacheItemExpiration expiration in expirations)
                {
                    if (expiration != null && expiration is SlidingTime)
                    {
                        timeSpan = ((SlidingTime)expiration).ItemSlidingExpiration;
                    }
                }
            }
            if (timeSpan > TimeSpan.Zero)
            {
                this._realCache.Put(key, value, timeSpan);
            }
            else
            {
                this._realCache.Put(key, value);
            }
        }

        /// <summary>
        /// Adds a value to the cache using default scavenging priority and no expiration.
        /// </summary>
        /// <param name="key">Key for cache item.</param>
        /// <param name="value">Value of the item to add to cache.</param>
        public void Add(string key, object value)
        {
            this._realCache.Put(key, value);
        }

        /// <summary>
        /// Checks whether a value is contained in the cache.
        /// </summary>
        /// <param name="key">Key for cache item.</param>
        /// <returns>true if the cache contains the item, false otherwise.</returns>
        public bool Contains(string key)
        {
            // An item stored with a null value cannot be told apart from a missing one here.
            object item = this._realCache.Get(key);
            return (item != null);
        }

        /// <summary>
        /// Returns the number of items currently in the cache.
        /// </summary>
        /// <value>An <see cref="int"/> representing the number of items currently in the cache.</value>
        public int Count
        {
            get
            {
                // This counts and clears the system regions, where items added without a
                // region are kept.
                return this._realCache.GetSystemRegions().Sum(region => this._realCache.GetObjectsInRegion(region).Count());
            }
        }

        /// <summary>
        /// Flushes all the items in the cache.
        /// </summary>
        public void Flush()
        {
            foreach (string region in this._realCache.GetSystemRegions())
            {
                this._realCache.ClearRegion(region);
            }
        }

        /// <summary>
        /// Retrieves an item from the cache.
        /// </summary>
        /// <param name="key">Key for cache item.</param>
        /// <returns>Item from the cache. If the item is not found, returns null.</returns>
        public object GetData(string key)
        {
            return this._realCache.Get(key);
        }

        /// <summary>
        /// Removes an item from the cache.
        /// </summary>
        /// <param name="key">Key for cache item.</param>
        public void Remove(string key)
        {
            // This reads the item first, so a missing key makes no Remove call. The read and the
            // remove are two separate calls.
            if (this._realCache.Get(key) != null)
            {
                this._realCache.Remove(key);
            }
        }

        /// <summary>
        /// Implementation of the this[] operator of <see cref="AzureCacheManager"/>. Retrieves an item from the cache.
        /// </summary>
        /// <param name="key">Key for cache item.</param>
        /// <returns>Item from the cache. If the item is not found, returns null.</returns>
        public object this[string key]
        {
            get
            {
                return this._realCache.Get(key);
            }
        }

    }
}

/*
 * Exposes a distributed cache from Microsoft.Data.Caching through the Enterprise Library
 * ICacheManager interface. VelocityCacheManagerData is the configuration element that carries the
 * connection settings, and VelocityCacheManagerAssembler turns that element into a
 * VelocityCacheManager. The manager's constructor builds a single server endpoint, creates a
 * DataCacheFactory and opens the named cache once. Every ICacheManager member then forwards to
 * that one DataCache instance. Count and Flush work on the cache's system regions, not on any
 * named region.
 */
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using System;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.ObjectBuilder;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using Microsoft.Practices.ObjectBuilder2;
using System.Linq;
using Microsoft.Data.Caching;

namespace NorbeVex.Library.Provider
{

    /// <summary>
    /// Links this manager to its configuration type, so Enterprise Library can find the data class
    /// and, through it, the assembler.
    /// </summary>
    [ConfigurationElementType(typeof(VelocityCacheManagerData))]
    public class VelocityCacheManager : ICacheManager
    {
        private const string DefaultRegionName = "default";
        /// <summary>
        /// Set only in the constructor. Every member reads and writes through this one handle.
        /// </summary>
        private DataCache _realCache;

        /// <summary>
        /// Connects at construction time. Endpoint, routing and local-cache settings all come from
        /// configuration, and the cache is looked up by the NamedCache name.
        /// </summary>
        public VelocityCacheManager(VelocityCacheManagerData configuration)
        {
            DataCacheServerEndpoint[] endpoints = CreateCacheEndpoints(configuration);

            var factory = new DataCacheFactory(endpoints,
                configuration.RoutingClient,
                configuration.LocalCache);

            _realCache = factory.GetCache(configuration.NamedCache);
        }

        /// <summary>
        /// The result always holds exactly one endpoint. With the default settings it is host
        /// "localhost", port 22233 and cache host name "DistributedCacheService".
        /// </summary>
        private static DataCacheServerEndpoint[] CreateCacheEndpoints(VelocityCacheManagerData configuration)
        {
            var endpoints = new DataCacheServerEndpoint[] {
                new DataCacheServerEndpoint(configuration.HostName, 
                    configuration.CachePort, 
                    configuration.CacheHostName) };
            return endpoints;
        }

        /// <summary>
        /// Only the sliding timeout is taken from the arguments. For example, a SlidingTime of five
        /// minutes leads to a Put with a five-minute timeout. Absolute or other expiration types
        /// leave the item untimed.
        /// </summary>
        public void Add(
          string key,
          object value,
          CacheItemPriority scavengingPriority,
          ICacheItemRefreshAction refreshAction,
            params ICacheItemExpiration[] expirations)
        {
            TimeSpan expiration = TimeSpan.Zero;
            if (expirations != null)
            {
                // If several SlidingTime entries are given, the last one wins. With none, or a
                // null array, the item is added without a timeout.
                foreach (var item in expirations)
                {
                    if (item != null && item is SlidingTime)
                        expiration = ((SlidingTime) item).ItemSlidingExpiration; 
                }
            }

            // TimeSpan.Zero means "no sliding timeout" here. A SlidingTime whose interval is zero
            // therefore also takes the untimed Put.
            if (expiration == TimeSpan.Zero)
                this._realCache.Put(key, value);
            else
                this._realCache.Put(key, value, expiration);
        }

        /// <summary>
        /// Put adds the item or replaces any existing value under the same key.
        /// </summary>
        public void Add(string key, object value)
        {
            this._realCache.Put(key, value);
        }

        /// <summary>
        /// Fetches the whole value just to test whether the key exists. A key counts as present
        /// only when Get returns a non-null object.
        /// </summary>
        public bool Contains(string key)
        {
            var t = _realCache.Get(key);
            return (t != null);
        }

        public int Count
        {
            // This counts the system regions, where items added without a region are kept. It
            // enumerates every object in them, so the cost grows with the cache's size.
            get { return _realCache.GetSystemRegions().Sum(region => _realCache.GetObjectsInRegion(region).Count()); }
        }

        public void Flush()
        {
            // Like Count, this clears the system regions, where items added without a region are
            // kept.
            foreach (string region in this._realCache.GetSystemRegions())
            {
                this._realCache.ClearRegion(region);
            }
        }

        /// <summary>
        /// Returns null for a key that isn't in the cache. The indexer below behaves the same way.
        /// </summary>
        public object GetData(string key)
        {
            return this._realCache.Get(key);
        }

        /// <summary>
        /// Removal happens only after a successful Get. For a key that is absent, only the lookup
        /// is made.
        /// </summary>
        public void Remove(string key)
        {
            if (_realCache.Get(key) != null)
                this._realCache.Remove(key);
        }

        public object this[string key]
        {
            get { return this._realCache.Get(key); }
        }
    }

    /// <summary>
    /// Tells Enterprise Library to build the manager with VelocityCacheManagerAssembler instead of
    /// the default custom-manager path.
    /// </summary>
    [AssemblerAttribute(typeof(VelocityCacheManagerAssembler))]
    public class VelocityCacheManagerData : CustomCacheManagerData 
    {
        private const string RoutingClientString = "RoutingClient";
        private const string LocalCacheString = "LocalCache";
        private const string HostNameString = "HostName";
        private const string CachePortString = "CachePort";
        private const string CacheHostNameString = "CacheHostName";
        private const string NamedCacheString = "NamedCache";

        /// <summary>
        /// Registers the element under the name "VelocityCacheManager" and fills every setting with
        /// a local default.
        /// </summary>
        public VelocityCacheManagerData()
            : base("VelocityCacheManager", typeof(VelocityCacheManager))
        {
            RoutingClient = false;
            LocalCache = false;
            HostName = "localhost";
            CachePort = 22233;
            CacheHostName = "DistributedCacheService";
            NamedCache = "default";
        }

        public VelocityCacheManagerData(
            string name, 
            bool routingClient, 
            bool localCache, 
            string hostName, 
            int cachePort, 
            string cacheHostName, 
            string namedCache)
            : base(name, typeof(VelocityCacheManager))
        {
            RoutingClient = routingClient;
            LocalCache = localCache;
            HostName = hostName;
            CachePort = cachePort;
            CacheHostName = cacheHostName;
            NamedCache = namedCache;
        }

        /// <summary>
        /// Each property reads and writes the element's indexer under its string constant. That
        /// constant is also the attribute name in the configuration file, and the getter casts the
        /// stored value to the property's type.
        /// </summary>
        [ConfigurationProperty(RoutingClientString, IsRequired = true)]
        public bool RoutingClient
        {
            get { return (bool)this[RoutingClientString]; }
            set { this[RoutingClientString] = value; }
        }

        [ConfigurationProperty(LocalCacheString, IsRequired = true)]
        public bool LocalCache
        {
            get { return (bool)this[LocalCacheString]; }
            set { this[LocalCacheString] = value; }
        }

        [ConfigurationProperty(HostNameString, IsRequired = true)]
        public string HostName
        {
            get { return (string)this[HostNameString]; }
            set { this[HostNameString] = value; }
        }

        [ConfigurationProperty(CachePortString, IsRequired = true)]
        public int CachePort
        {
            get { return (int)this[CachePortString]; }
            set { this[CachePortString] = value; }
        }

        [ConfigurationProperty(CacheHostNameString, IsRequired = true)]
        public string CacheHostName
        {
            get { return (string)this[CacheHostNameString]; }
            set { this[CacheHostNameString] = value; }
        }

        [ConfigurationProperty(NamedCacheString, IsRequired = true)]
        public string NamedCache
        {
            get { return (string)this[NamedCacheString]; }
            set { this[NamedCacheString] = value; }
        }

    }

    public class VelocityCacheManagerAssembler : IAssembler<ICacheManager, CacheManagerDataBase>
    {
        /// <summary>
        /// The cast assumes the configuration is a VelocityCacheManagerData. Any other
        /// CacheManagerDataBase throws an InvalidCastException here.
        /// </summary>
        public ICacheManager Assemble(IBuilderContext context, CacheManagerDataBase objectConfiguration, IConfigurationSource configurationSource, ConfigurationReflectionCache reflectionCache)
        {
            var customConfig = (VelocityCacheManagerData)objectConfiguration;
            return new VelocityCacheManager(customConfig);
        }
    }
}

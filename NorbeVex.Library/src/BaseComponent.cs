using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.ServiceModel;
using System.Diagnostics;
using System.Transactions;
using NorbeVex.EL.Common;
using NorbeVex.Library.Exceptions;
using Microsoft.Practices.Unity;

namespace NorbeVex.Library
{
    /// <summary>
    /// Application level cache manager
    /// </summary>
    public static class CacheManager
    {
        #region Cache Sync Delegates
        private delegate void UpdateCacheSyncDelegate(string key, object value, string cacheManagerName);
        private delegate void RemoveCacheSyncDelegate(string key, string cacheManagerName);

        #endregion

        #region Private Variables

        private static INorbeVexCacheManager cacheManager;

        public const string RefreshTimeKey = "CacheRefreshTime";
        public const string IsCacheEnabledKey = "IsCacheEnabled";

        #region Cloud Sync Variables
        private static Caching.ICacheSyncManager syncManager;
        private static UpdateCacheSyncDelegate UpdateCacheSync;
        private static RemoveCacheSyncDelegate RemoveCacheSync;

        private static string[] cacheSyncNames = new[] { "NorbeVex" };

        private static readonly string cachesToSync;

        #endregion

        /// <summary>
        /// It holds whether the cache manager enabled or not.
        /// </summary>
        public static bool IsCacheEnabled { get; private set; }

        #endregion

        #region .ctor

        /// <summary>
        /// Reads settings and resolves services once per AppDomain; any failure here surfaces as
        /// TypeInitializationException on every later use of CacheManager.
        /// </summary>
        static CacheManager()
        {
            bool isCacheEnabled;
            // A missing or unparsable IsCacheEnabled setting leaves the cache on, so only an
            // explicit "false" disables it.
            CacheManager.IsCacheEnabled = bool.TryParse(ConfigurationManager.AppSettings.Get(IsCacheEnabledKey), out isCacheEnabled) ? isCacheEnabled : true;

            // cachesToSync is readonly and has no initializer, so it is always empty at this point
            // and is loaded from CacheSyncNames.
            if (string.IsNullOrEmpty(cachesToSync))
            {
                cachesToSync = ConfigurationManager.AppSettings["CacheSyncNames"];
            }

            // Without a CacheSyncNames setting, only "NorbeVex" is synced. The setting is split on
            // commas with no trimming, so "A, B" yields " B", which will not match "B".
            if (false == string.IsNullOrEmpty(cachesToSync))
            {
                cacheSyncNames = cachesToSync.Split(',');
            }

            //Resolve it from Unity container

            //from dependancy container to resolve the object details.
            syncManager = ServiceLocator.Resolve<Caching.ICacheSyncManager>();

            // Bound to delegates so sync can run through BeginInvoke without blocking the caller.
            UpdateCacheSync = syncManager.Update;
            RemoveCacheSync = syncManager.Remove;

            cacheManager = ServiceLocator.Resolve<INorbeVexCacheManager>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the data to cache system
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddToCache(string key, object value)
        {

            // With the cache disabled, adds, removes, flushes and reads all become no-ops, and
            // reads return null, default or false.
            if (IsCacheEnabled == true)
            {
                // The lock serialises writes through this class only; reads and removes here take
                // no lock.
                lock (cacheManager)
                {
                    cacheManager.AddToCache(key, value);
                }

                // Sync is fire-and-forget: the empty callback never calls EndInvoke, so exceptions
                // from the sync manager are not observed by the caller.
                UpdateCacheSync.BeginInvoke(key, value, string.Empty, (ar) => { }, null);
            }
        }

        /// <summary>
        /// Add To Cache
        /// </summary>
        /// <param name="cacheManagerName"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddToCache(string cacheManagerName, string key, object value)
        {

            if (IsCacheEnabled == true)
            {
                lock (cacheManager)
                {
                    cacheManager.AddToCache(key, value, cacheManagerName);
                }

                // Only named caches listed in cacheSyncNames are pushed to other servers; all
                // other named caches stay local.
                if (cacheSyncNames.Contains(cacheManagerName))
                {
                    UpdateCacheSync.BeginInvoke(key, value, cacheManagerName, (ar) => { }, null);
                }
            }
        }

        /// <summary>
        /// Add To Cache
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="region"></param>
        public static void AddToCache<T>(string key, T value, string region)
        {
            // Region-based entries are never passed to the sync manager, so they stay local to
            // this server.
            if (IsCacheEnabled == true)
            {
                lock (cacheManager)
                {
                    cacheManager.AddToCache<T>(key, value, region);
                }
            }
        }

        /// <summary>
        /// Adds To Cache With AutoRefresh
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="region"></param>
        public static void AddToCacheWithAutoRefresh<T>(string key, T value, string region)
        {
            if (CacheManager.IsCacheEnabled == true)
            {
                lock (cacheManager)
                {
                    cacheManager.AddToCacheWithAutoRefresh<T>(key, value, region);
                }
            }
        }

        /// <summary>
        /// addtocachewithautorefresh
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddToCacheWithAutoRefresh(string key, object value)
        {
            // The key and value form does not auto-refresh; it is a plain add and sync.
            AddToCache(key, value);
        }

        /// <summary>
        /// Adds To Cache With Auto Refresh
        /// </summary>
        /// <param name="cacheManagerName"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddToCacheWithAutoRefresh(string cacheManagerName, string key, object value)
        {
            AddToCache(cacheManagerName, key, value);
        }

        /// <summary>
        /// Remove From Cache
        /// </summary>
        /// <param name="key"></param>
        public static void RemoveFromCache(string key)
        {
            if (IsCacheEnabled == true)
            {
                cacheManager.RemoveFromCache(key);

                // The removal is sent to other servers even though the local remove has no lock.
                RemoveCacheSync.BeginInvoke(key, string.Empty, (ar) => { }, null);
            }
        }

        /// <summary>
        /// Remove From Cache
        /// </summary>
        /// <param name="cacheManagerName"></param>
        /// <param name="key"></param>
        public static void RemoveFromCache(string cacheManagerName, string key)
        {

            if (IsCacheEnabled == true)
            {
                cacheManager.RemoveFromCache(key, cacheManagerName);

                if (cacheSyncNames.Contains(cacheManagerName))
                {
                    RemoveCacheSync.BeginInvoke(key, cacheManagerName, (ar) => { }, null);
                }
            }
        }

        /// <summary>
        /// Get Data
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetData(string key)
        {
            // Returns null both when caching is disabled and when the key is missing, so callers
            // cannot tell the two apart.
            if (IsCacheEnabled == true)
                return cacheManager.GetData(key);
            return null;
        }

        /// <summary>
        /// Get Data
        /// </summary>
        /// <param name="cacheManagerName"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetData(string cacheManagerName, string key)
        {
            if (IsCacheEnabled == true)
                return cacheManager.GetData(key, cacheManagerName);
            return null;
        }

        /// <summary>
        /// Get Data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="region"></param>
        /// <returns></returns>
        public static T GetData<T>(string key, string region)
        {
            if (CacheManager.IsCacheEnabled == true)
                return cacheManager.GetData<T>(key, region);
            return default(T);
        }

        /// <summary>
        /// Contains Key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool ContainsKey(string key)
        {
            return IsCacheEnabled == true ? cacheManager.ContainsKey(key) : false;
        }

        /// <summary>
        /// Contains Key
        /// </summary>
        /// <param name="cacheManagerName"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool ContainsKey(string cacheManagerName, string key)
        {
            return IsCacheEnabled == true ? cacheManager.ContainsKey(key, cacheManagerName) : false;
        }      

        /// <summary>
        /// Flush the cahce data
        /// </summary>
        public static void Flush()
        {
            if (IsCacheEnabled == true)
                cacheManager.Flush();
        }

        /// <summary>
        /// Flush the cache data
        /// </summary>
        /// <param name="cacheManagerName"></param>
        public static void Flush(string cacheManagerName)
        {
            if (IsCacheEnabled == true)
                cacheManager.Flush(cacheManagerName);
        }
        #endregion
    }

    /// <summary>
    /// Application caching class
    /// </summary>
    public static class CelloCacheManager
    {
        #region Private Variables

        private static string Region;

        private static INorbeVexCacheManager cacheManager;

        #endregion

        #region Cache methods

        static CelloCacheManager()
        {
            // Cache region defaults to "NorbeVex" when the NorbeVexCacheRegionName setting is
            // absent.
            Region = ConfigurationManager.AppSettings["NorbeVexCacheRegionName"] ?? "NorbeVex";
            cacheManager = null;


            //Resolve it from Unity container
            cacheManager = ServiceLocator.Resolve<INorbeVexCacheManager>();
        }

        /// <summary>
        /// Adds the data to cache system
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddToCache(string key, object value)
        {
            cacheManager.AddToCache(key, value);
        }

        /// <summary>
        /// Adds the data to cache system and refreshes automatically after specifed time interval
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddToCacheWithAutoRefresh(string key, object value)
        {
            cacheManager.AddToCacheWithAutoRefresh(key, value);
        }

        /// <summary>
        /// Removes the specified key from cache
        /// </summary>
        /// <param name="key"></param>
        public static void RemoveFromCache(string key)
        {
            cacheManager.RemoveFromCache(key);
        }

        /// <summary>
        /// Retrieves the data for a given key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetData(string key)
        {
            return cacheManager.GetData(key);
        }

        /// <summary>
        /// Flushes the cache entries
        /// </summary>
        public static void Flush()
        {
            // Flushes only the configured region, through CacheManager, so Flush does nothing
            // while IsCacheEnabled is false.
            CacheManager.Flush(Region);
        }

        #endregion Cache methods
    }

    /// <summary>
    /// Service locator class to get specific service implementation
    /// </summary>
    [DebuggerStepThrough]
    public static class ServiceLocator
    {
        private const string ContainerName = "Services";

        private static NorbeVex.Library.Containers.IServiceContainer DefaultServiceContainer { get; set; }

        /// <summary>
        /// Needs a "unity" config section with a "Services" container; if either is missing, the
        /// cast or indexer fails and the type initializer throws.
        /// </summary>
        static ServiceLocator()
        {
            var container = new Microsoft.Practices.Unity.UnityContainer();
            var section = (Microsoft.Practices.Unity.Configuration.UnityConfigurationSection)System.Configuration.ConfigurationManager.GetSection("unity");
            section.Containers[ContainerName].Configure(container);

            var t = typeof(NorbeVex.Library.Containers.IServiceContainer);
            // The container is used only when IServiceContainer is registered under its own type
            // name; otherwise a SingletonServiceContainer is used.
            if (container.IsRegistered(t, t.Name))
            {
                DefaultServiceContainer = container.Resolve<NorbeVex.Library.Containers.IServiceContainer>(t.Name);
            }
            else
            {
                DefaultServiceContainer = new NorbeVex.Library.Containers.SingletonServiceContainer();
            }
        }

        /// <summary>
        /// Resolves the binding for a given TFrom and registration name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="registrationName"></param>
        /// <returns></returns>
        public static T Resolve<T>(string registrationName = null) where T : class
        {
            // A call with no arguments binds to the parameterless overload below, not to this one
            // with null.
            return DefaultServiceContainer.Resolve<T>(registrationName);
        }

        /// <summary>
        /// Resolves the binding for a given TFrom
        /// </summary>
        /// <typeparam name="T"></typeparam>        
        /// <returns></returns>
        public static T Resolve<T>() where T : class
        {
            return DefaultServiceContainer.Resolve<T>();
        }

        /// <summary>
        /// Registers a mapping between the given type parameters
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public static void RegisterType<TFrom, TTo>(string name, Microsoft.Practices.Unity.LifetimeManager lifetimeManager = null) where TTo : TFrom
        {
            DefaultServiceContainer.RegisterType<TFrom, TTo>(name, lifetimeManager);
        }

        /// <summary>
        /// Registers specific object instance to a type
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public static void RegisterType(Type from, Type to, string name, Microsoft.Practices.Unity.LifetimeManager lifetimeManager = null)
        {
            DefaultServiceContainer.RegisterType(from, to, name, lifetimeManager);
        }

        /// <summary>
        /// Registers a custom service with the given definitions
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>

        public static void RegisterType<T>(string name, Microsoft.Practices.Unity.LifetimeManager lifetimeManager = null)
        {
            DefaultServiceContainer.RegisterType<T>(name, lifetimeManager);
        }

        /// <summary>
        /// Registers a custom service with the given definitions
        /// </summary>
        /// <param name="t"></param>
        /// <param name="name"></param>
        /// <param name="lifetimeManager"></param>
        public static void RegisterType(System.Type t, string name, Microsoft.Practices.Unity.LifetimeManager lifetimeManager = null)
        {
            DefaultServiceContainer.RegisterType(t, name, lifetimeManager);
        }

        /// <summary>
        /// To find the implementation for the service.
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <param name="registrationName"></param>
        /// <returns></returns>
        public static object GetServiceImplementation(Type interfaceType, string registrationName)
        {
            return DefaultServiceContainer.Resolve(interfaceType, registrationName);
        }

        /// <summary>
        /// To find the implementation for the service.
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <returns></returns>
        public static object GetServiceImplementation(Type interfaceType)
        {
            return DefaultServiceContainer.Resolve(interfaceType);
        }

        /// <summary>
        /// To find the implementation for the service.
        /// </summary>
        public static T GetServiceImplementation<T>() where T : class
        {
            return DefaultServiceContainer.Resolve<T>();
        }

        /// <summary>
        /// Registers a class(type t) with an object
        /// </summary>
        /// <param name="t"></param>
        /// <param name="instance"></param>
        /// <param name="name"></param>
        /// <param name="lifetime"></param>
        public static void RegisterInstance(System.Type t, object instance, string name = null, Microsoft.Practices.Unity.LifetimeManager lifetime = null)
        {
            DefaultServiceContainer.RegisterInstance(t, instance, name, lifetime);
        }

        /// <typeparam name="TInterface"></typeparam>
        /// <param name="name"></param>
        /// <param name="instance"></param>
        /// <param name="lifetimeManager"></param>
        public static void RegisterInstance<TInterface>(string name, TInterface instance, Microsoft.Practices.Unity.LifetimeManager lifetimeManager = null)
        {
            DefaultServiceContainer.RegisterInstance<TInterface>(name, instance, lifetimeManager);
        }

        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="instance"></param>
        public static void RegisterInstance<T>(System.Type t, object instance)
        {
            DefaultServiceContainer.RegisterInstance<T>(t, instance);
        }

        /// <summary>
        ///  Registers a custom service with the given definitions
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        /// <param name="interfaceType"></param>
        /// <param name="implementation"></param>
        public static void RegisterType<TFrom, TTo>(TFrom interfaceType, TTo implementation) where TFrom : Type where TTo : Type, TFrom
        {
            DefaultServiceContainer.RegisterType<TFrom, TTo>(interfaceType, implementation);
        }


        /// <returns></returns>
        public static NorbeVex.Library.Containers.IServiceContainer CreateNewServiceContainer()
        {
            // Builds a new Unity container each call, so registrations on the default container
            // are not visible in the result.
            var container = new Microsoft.Practices.Unity.UnityContainer();
            var section = (Microsoft.Practices.Unity.Configuration.UnityConfigurationSection)System.Configuration.ConfigurationManager.GetSection("unity");
            section.Containers[ContainerName].Configure(container);

            // Resolves IServiceContainer under its type name, as the static constructor does.
            return container.Resolve<NorbeVex.Library.Containers.IServiceContainer>(typeof(NorbeVex.Library.Containers.IServiceContainer).Name);
        }

        /// <summary>
        /// To find the implementation for the service. (deprecated)
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <param name="containerName"></param>
        /// <returns></returns>
        [Obsolete]
        public static object LocateService(Type interfaceType, string containerName)
        {
            // containerName is ignored; resolution always uses the default container.
            return GetServiceImplementation(interfaceType);
        }
    }
}

#region Namespace
using System.IO;
using System.Configuration;
using NorbeVex.CacheProviders.RedisCacheProvider.Config.Xml;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.Provider;
#endregion

namespace NorbeVex.CacheProviders.RedisCacheProvider.Config
    {
        /// <summary>
        /// Implements ICelloConfig
        /// </summary>
        public class RedisCacheConfiguration : ICelloConfig<cachingConfiguration>
        {
            /// <summary>
            /// Gets the cache configuration from the configured file
            /// </summary>
            /// <returns>cachingConfiguration</returns>
            public cachingConfiguration Get()
            {
                // Path.Combine throws ArgumentNullException when the RedisCacheConfigFileName app
                // setting is absent.
                return RedisCacheConfigurationFactory.Get(Path.Combine(ConfigHelper.ConfigFolderPath, ConfigurationManager.AppSettings["RedisCacheConfigFileName"]));
            }

            /// <summary>
            /// Function to get the value based on passed config file as argument
            /// </summary>
            /// <param name="path">Cache configuration file path</param>
            /// <returns>cachingConfiguration value</returns>
            public cachingConfiguration Get(string path)
            {
                // A null or empty path falls back to the default file. Once any load succeeds,
                // every later path is ignored and the cached object is returned.
                return RedisCacheConfigurationFactory.Get(path);
            }
        }
    }

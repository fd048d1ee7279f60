/*
 * Loads the Redis cache configuration once from an XML file and caches the parsed result in a
 * static field for every later call. The file comes from the given path, or from the
 * app-setting-based default path when the path is empty.
 */
#region Namespace

using System;
using System.Xml.Serialization;
using System.IO;
using System.Configuration;
using NorbeVex.CacheProviders.RedisCacheProvider.Config.Xml;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;

#endregion

namespace NorbeVex.CacheProviders.RedisCacheProvider.Config
    {
        internal static class RedisCacheConfigurationFactory
        {
           
            /// <summary>
            /// Resolved once, when the type initializes, from the configured folder and the
            /// RedisCacheConfigFileName app setting.
            /// </summary>
            private static readonly string configFilePath
                = Path.Combine(ConfigHelper.ConfigFolderPath, ConfigurationManager.AppSettings["RedisCacheConfigFileName"]);

            static private cachingConfiguration config;
       
            public static cachingConfiguration Get(string path)
            {
                // After the first successful load, the cached result is returned no matter which
                // path is passed.
                if (config != null)
                    return config;

                FileStream fs = null;
                try
                {
                    // An empty path falls back to the default file, and a missing file makes
                    // FileStream throw.
                    if (string.IsNullOrEmpty(path))
                        fs = new FileStream(configFilePath, FileMode.Open, FileAccess.Read);
                 
                    else
                        fs = new FileStream(path, FileMode.Open, FileAccess.Read);
               
                    XmlSerializer serializer = new XmlSerializer(typeof(cachingConfiguration));
                    if (serializer == null)
                    {
                        throw new InvalidOperationException("Unable to obtain the serializer for Redis Cache Config");
                    }
                config = (cachingConfiguration) serializer.Deserialize(fs);
                    if (config == null)
                    {
                        throw new InvalidOperationException("Invalid or unparseable redis cache Configuration");
                    }
                
                    if (config != null)
                    {
                        return config;
                    }
                    else
                    {
                        LogService.Write("Redis Cache Configuration is null");
                        throw new ArgumentException("Redis Configuration is null");
                    }
                }
                finally
                {
                    // The stream is closed on both success and exception.
                    if (fs != null)
                        fs.Close();
                }
            }
  
        }
    }

/*
 * Loads throttling rules from a JSON file and caches them in static fields shared by all
 * instances. The constructor reads the file name and folder from appSettings, builds the full path
 * and calls Init to deserialize the file into a list of ThrottleConfiguration when none is cached
 * yet. GetThrottlingConfiguration returns that cached list, calling Init again while it is still
 * null.
 */
using System;
using System.IO;
using System.Configuration;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Contracts.Throttling;
using NorbeVex.AuthServer.Core.Factories;
using System.Collections.Generic;
using System.Web.Hosting;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;

namespace NorbeVex.AuthServer.Core.Services.Throttling
{
    /// <summary>
    /// Throttling configuration provider - reads the configuration from a JSON file.
    /// The file name and path can be configured in the appSettings.
    /// </summary>
    public class FilePersistedThrottlingConfigurationProvider : IThrottlingConfigurationProvider
    {
        private static string fullFilePath = null;
        /// <summary>
        /// Default name, replaced by the ThrottleConfigFileName setting when that setting is
        /// non-empty.
        /// </summary>
        private static string fileName = "throttleConfig.json";
        private static string configFileName = null;
        private static string configFilePath = null;
        private static List<ThrottleConfiguration> _throttlingConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilePersistedThrottlingConfigurationProvider"/> class.
        /// </summary>
        public FilePersistedThrottlingConfigurationProvider()
        {
            // Set the configFileName and configFilePath variables
            ConfigurationInit();

            // Initiating the fileName
            if (!string.IsNullOrEmpty(configFileName))
            {
                // With ThrottlingConfigFilePath set to "conf/" and the default name, the path
                // becomes "conf/throttleConfig.json"; when the setting is unset, the file is
                // mapped under the site's ~/Config/ folder.
                fileName = configFileName;
            }

            // Setting the full file path
            fullFilePath = string.IsNullOrEmpty(configFilePath) ?
                HostingEnvironment.MapPath("~/Config/") + fileName :
                configFilePath.TrimEnd('/') + "/" + fileName;

            // Initiation
            if (_throttlingConfiguration == null)
            {
                // Reads the file only while nothing is cached, so later instances reuse the first
                // load.
                Init();
            }
        }

        /// <summary>
        /// Gets the throttling configuration.
        /// </summary>
        /// <returns></returns>
        public List<ThrottleConfiguration> GetThrottlingConfiguration()
        {
            if (string.IsNullOrEmpty(fullFilePath))
            {
                throw new ArgumentException(AuthServerResourceManager.GetResourceString
                    (ResourceConstants.Exception_ThrottleConfigNotFound));
            }

            // An empty file leaves the list null, so each call rereads the file and may still
            // return null.
            if (_throttlingConfiguration == null)
            {
                Init();
            }

            return _throttlingConfiguration;
        }

        /// <summary>
        /// Configuration initialization
        /// </summary>
        private static void ConfigurationInit()
        {
            // Each setting is read only while its field is empty, so later constructions reuse the
            // first values.
            if (string.IsNullOrEmpty(configFileName))
            {
                configFileName = ConfigurationManager.AppSettings["ThrottleConfigFileName"];
            }

            if (string.IsNullOrEmpty(configFilePath))
            {
                configFilePath = ConfigurationManager.AppSettings["ThrottlingConfigFilePath"];
            }
        }

        private static void Init()
        {
            // FileMode.Open throws when the file is missing, and that exception surfaces from the
            // constructor.
            using (FileStream fs = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read))
            {
                StreamReader sr = new StreamReader(fs);
                string fileInput = sr.ReadToEnd();

                if (!string.IsNullOrEmpty(fileInput))
                {
                    _throttlingConfiguration = JsonSerializerFactory.DeserializeFromString<List<ThrottleConfiguration>>(fileInput);
                }
            }
        }
    }
}

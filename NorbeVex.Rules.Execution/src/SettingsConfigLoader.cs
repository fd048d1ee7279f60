using System.Collections.Generic;
using NorbeVex.Rules.Core;

using NorbeVex.Rules.Utils;
namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// SettingsConfigLoader
    /// </summary>
    public class SettingsConfigLoader
    {
        private IConfigStore configRepo;
        private ISettingsRegistry SettingsConfigs;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsConfigLoader"/> class.
        /// </summary>
        /// <param name="cs">The cs.</param>
        /// <param name="cr">The cr.</param>
        public SettingsConfigLoader(IConfigStore cs, ISettingsRegistry cr)
        {
            configRepo = cs;
            SettingsConfigs = cr;
        }

        /// <summary>
        /// Loads the configs.
        /// </summary>
        public void LoadConfigs()
        {
            // Every settings file in the store is merged into one list before it is registered.
            ConfigFileList lytConfigFiles = configRepo.GetConfigFiles<SettingsConfigFile>();
            SettingsConfigList retVal = new SettingsConfigList();

            foreach (SettingsConfigFile item in lytConfigFiles)
            {
                retVal.AddRange(item.GetConfigs());
            }

            // Registration happens in one call, so a failure while reading any file leaves the
            // registry unchanged.
            SettingsConfigs.Add(retVal);
        }
    }
}

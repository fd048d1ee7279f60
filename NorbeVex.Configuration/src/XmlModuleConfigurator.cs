/*
 * Loads module configuration by passing each file that the helper finds for the pattern
 * "*module.xml" to the given ModuleConfig, one at a time, in the order the helper returns them.
 */
using System;
using NorbeVex.Library.Helpers;
using System.Linq;
using NorbeVex.Configuration.Helper;

namespace NorbeVex.Configuration
{
    public class XmlModuleConfigurator : IModuleConfigurator
    {
        private const string searchModuleString = "*module.xml";

        public void Configure(ModuleConfig moduleConfiguration)
        {
            ReadFromXML(moduleConfiguration);
        }

        public void ReadFromXML(ModuleConfig moduleConfiguration)
        {
            var files = CelloConfigurationHelper.GetFiles(searchModuleString);

            // A null or empty file list skips the loop and leaves the configuration unchanged.
            if (files != null && files.Count() > 0)
            {
                foreach (var file in files)
                {
                    moduleConfiguration.ReadFromXml(file);
                }
            }
        }
    }
}

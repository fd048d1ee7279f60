/*
 * Loads entity configuration by passing each file that the helper finds for the pattern
 * "*entity.xml" to the given EntityConfig, one at a time, in the order the helper returns them.
 */
using System;
using NorbeVex.Library.Helpers;
using System.Linq;
using NorbeVex.Configuration.Helper;

namespace NorbeVex.Configuration
{
    public class XmlEntityConfigurator : IEntityConfigurator
    {
        private const string searchEntityString = "*entity.xml";

        public void Configure(EntityConfig entityConfiguration)
        {
            ReadFromXML(entityConfiguration);
        }

        public void ReadFromXML(EntityConfig entityConfiguration)
        {
            var files = CelloConfigurationHelper.GetFiles(searchEntityString);

            // A null or empty file list skips the loop and leaves the configuration unchanged.
            if (files != null && files.Count() > 0)
            {
                foreach (var file in files)
                {
                    entityConfiguration.ReadFromXml(file);
                }
            }
        }
    }
}

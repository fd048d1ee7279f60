/*
 * Loads data view configuration by passing each file that the helper finds for the pattern
 * "*dataview.xml" to the given DataViewConfigExpression, one at a time, in the order the helper
 * returns them.
 */
using System;
using NorbeVex.Library.Helpers;
using System.Linq;
using NorbeVex.Configuration.Helper;

namespace NorbeVex.Configuration
{
    public class XmlDataViewConfigurator : IDataViewConfigurator
    {
        private const string searchDataViewString = "*dataview.xml";

        public void Configure(DataViewConfigExpression dataViewConfiguration)
        {
            ReadFromXML(dataViewConfiguration);
        }

        public void ReadFromXML(DataViewConfigExpression dataViewConfiguration)
        {
            var files = CelloConfigurationHelper.GetFiles(searchDataViewString);

            // A null or empty file list skips the loop and leaves the configuration unchanged.
            if (files != null && files.Count() > 0)
            {
                foreach (var file in files)
                {
                    dataViewConfiguration.ReadFromXml(file);
                }
            }
        }
    }
}

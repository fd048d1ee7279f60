/*
 * Creates a data-source object from a type name by looking the name up in the report builder XML
 * configuration. The configuration comes from the cache entry "ReportConfiguration" when it is
 * present; otherwise it is loaded from the config file under the application directory. The
 * matched element's typeName attribute is resolved with Type.GetType, and the type is built
 * through a compiled parameterless-constructor expression.
 */
using System;
using System.Xml;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;

namespace NorbeVex.Reporting.DataSources.Helpers
{
    /// <summary>
    /// Helper class to instantiate source type object
    /// </summary>    
    public static class ObjectHelpers
    {
        private const string ReportConfigFile = @"\Config\ReportBuilder.config";

        internal static string GetReportConfigFilePath()
        {
            // The stored path uses backslashes, which are swapped for the platform separator, so
            // on Linux the directory path gets /Config/ReportBuilder.config appended.
            return ConfigHelper.GetApplicationDirectoryPath() + ReportConfigFile.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Gets the configuration from cache.
        /// </summary>
        /// <returns></returns>
        private static XmlDocument ResolveConfigFromCache()
        {
            XmlDocument configXml = (XmlDocument)CacheManager.GetData("ReportConfiguration");

            // On a cache miss the file is read from disk; the document is not stored in the cache
            // here, so every miss reads the file again.
            if (configXml == null)
            {
                configXml = new XmlDocument();
                configXml.Load(GetReportConfigFilePath());
            }

            return configXml;
        }

        /// <summary>
        /// Gets Type Object based on it's name
        /// </summary>
        /// <param name="sourceTypeName">Name of the Type</param>
        /// <returns>Type Object</returns>
        public static object GetTypeObject(string sourceTypeName)
        {
            XmlDocument configXml = ResolveConfigFromCache();

            // The name is placed between single quotes, so "Table" gives
            // Report/TypeSourceMap/type[@name='Table'].
            string xpath = "Report/TypeSourceMap/type[@name='" + sourceTypeName + "']";

            XmlElement targetElement = configXml.SelectSingleNode(xpath) as XmlElement;

            // An unknown name gives null instead of an exception.
            if (targetElement == null)
            {
                return null;
            }

            Type newType = Type.GetType(targetElement.GetAttribute("typeName"));

            var newObject = System.Linq.Expressions.Expression.New(newType);
            var newLambda = System.Linq.Expressions.Expression.Lambda(newObject);

            // The result is cast to IDataSource, so a mapped type that does not implement it
            // throws InvalidCastException.
            return (IDataSource)newLambda.Compile().DynamicInvoke();
        }
    }
}

#region

using System;
using System.Xml;
using NorbeVex.Library.Helpers;

#endregion

namespace NorbeVex.QueryBuilderLibrary.Services
{
    /// <summary>
    /// Caches the Query XMl Configuration.
    /// XMLDocument is not thread safe. Hence it is managed in thread safe manner.
    /// </summary>
    internal static class QueryXMLConfigurationManager
    {
        // Locks the operations
        private static Object lockObject = new Object();

        // QueryBuilder Xml file name
        private const string queryXmlFile = "\\Config\\QueryBuilderConfiguration.config";

        // Holds the XML Document
        private static XmlDocument document = new XmlDocument();

        /// <summary>
        /// Static constructor
        /// </summary>
        static QueryXMLConfigurationManager()
        {
            // Load the XML File
            document.Load(QueryXMLConfigurationManager.GetQueryXMLConfigFilePath());
        }

        /// <summary>
        /// Method to get the query xml document
        /// </summary>
        /// <returns></returns>
        public static XmlDocument GetQueryXMLDocument()
        {
            XmlDocument doc = null;

            // To avoid Concurrent Access
            lock (lockObject)
            {
                // A deep clone is handed out so callers can read or edit their copy without the
                // lock; the cached document is only touched inside the lock.
                doc = document.CloneNode(true) as XmlDocument;
            }

            return doc;
        }

        /// <summary>
        /// Gives the absolute path of the QueryBuilder Configuration file
        /// </summary>
        /// <returns></returns>
        private static string GetQueryXMLConfigFilePath()
        {
            // The relative path starts with a backslash, so the application directory path is
            // expected without a trailing separator.
            return ConfigHelper.GetApplicationDirectoryPath() + QueryXMLConfigurationManager.queryXmlFile;
        }
    }
}

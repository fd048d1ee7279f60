using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using NorbeVex.ExpressionBuilder.Functions;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.Reporting.ExpressionBuilder;
using Expression = System.Linq.Expressions.Expression;

namespace NorbeVex.ExpressionBuilder.Helpers
{
    /// <summary>
    /// Summary description for ExpressionConfigHelper
    /// </summary>
    public static class ExpressionConfigHelper
    {
        #region private properties
        /// <summary>
        /// Gets the report config file.
        /// </summary>
        /// <returns>ReportConfigFile</returns>
        private static string ReportConfigFile
        {
            // Backslashes are swapped for the platform separator, so on a '/' system this yields
            // "/Config/ExpressionBuilder.config". The leading separator lets it be appended
            // straight to the application directory.
            get { return @"\Config\ExpressionBuilder.config".Replace('\\', System.IO.Path.DirectorySeparatorChar); }
        }

        /// <summary>
        /// Gets the reporting config key.
        /// </summary>
        /// <value>The reporting config key.</value>
        private static string ReportConfigCacheKey
        {
            get { return "ReportConfigurationDocument"; }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Gets the report config file path.
        /// </summary>
        /// <returns>System.String.</returns>
        internal static string GetReportConfigFilePath()
        {
            // This is plain concatenation, so the application directory path must not end in a
            // separator.
            return ConfigHelper.GetApplicationDirectoryPath() + ReportConfigFile;
        }

        /// <summary>
        /// Resolves the config from cache.
        /// </summary>
        /// <returns>XmlDocument.</returns>
        private static XmlDocument ResolveConfigFromCache()
        {
            // An entry under this key must be an XmlDocument or the cast throws. A miss falls
            // through to loading the file.
            XmlDocument xmlDoc = (XmlDocument)CacheManager.GetData(ReportConfigCacheKey);
            if (xmlDoc == null)
            {
                xmlDoc = new XmlDocument();
                // With no resolver, external resources such as DTDs or entities that the config
                // references are not fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(GetReportConfigFilePath());
            }
            return xmlDoc;
        }

        #endregion

        /// <summary>
        /// Gets the type object.
        /// </summary>
        /// <param name="sourceTypeName">Name of the source type.</param>
        /// <returns>IFunction.</returns>
        public static IFunction GetTypeObject(string sourceTypeName)
        {
            XmlDocument xmlDoc = ResolveConfigFromCache();
            string xpath = "ExpressionBuilder/FunctionMap/type[@name='" + sourceTypeName + "']";
            var functionMap = xmlDoc.SelectSingleNode(xpath) as XmlElement;
            // Builds the type named by the entry's typeName attribute through its parameterless
            // constructor. Type.GetType needs an assembly-qualified name for types outside the
            // calling assembly and mscorlib. Returns null when no entry matches.
            return functionMap != null ? (IFunction)Expression.Lambda(Expression.New(Type.GetType(functionMap.GetAttribute("typeName")))).Compile().DynamicInvoke() : null;
        }

        /// <summary>
        /// Gets the function names.
        /// </summary>
        /// <returns>List&lt;System.String&gt;.</returns>
        /// <exception cref="NorbeVex.Model.Reporting.ExpressionBuilder.ExpressionException">
        /// No Functions are registered
        /// or
        /// No Functions are registered
        /// </exception>
        public static List<string> GetFunctionNames()
        {
            XmlDocument xmlDoc = ResolveConfigFromCache();
            // An empty document and a document with no type entries both raise the same exception.
            if (xmlDoc == null || xmlDoc.ChildNodes.Count < 1)
            {
                throw new ExpressionException("No Functions are registered");
            }
            XmlNodeList functionNodeList = xmlDoc.SelectNodes("/ExpressionBuilder/FunctionMap/type");
            if (functionNodeList == null || functionNodeList.Count < 1)
            {
                throw new ExpressionException("No Functions are registered");
            }
            // An entry without a name attribute contributes an empty string, because GetAttribute
            // returns empty for a missing attribute.
            return functionNodeList.Cast<XmlElement>().Select(functionMap => functionMap.GetAttribute("name")).ToList();
        }
    }
}

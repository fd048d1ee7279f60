using System.Collections.Generic;

namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    /// <summary>
    /// Class containing all Data Source specific constants.
    /// </summary>
    public static class Constants
    {
        //DataSource Cache Tag for all DataSources.
        public const string DataSourceCacheTag = "DataSources";

        /// <summary>
        /// Unique Identifier for BuiltInQuery
        /// </summary>
        public const string BuiltInQuerySource = "35782E2D-8FE9-4444-8C8D-D5F77855BE29";

        /// <summary>
        /// Unique Identifier to TableSource
        /// </summary>
        public const string TableSource = "2C5A8CAB-F040-4711-9930-B8282E075F57";

        /// <summary>
        /// Unique Identifier to TableQuery
        /// </summary>
        public const string TableQuerySource = "424C3B87-C787-4A34-8E00-2DBE1A1505CF";

        /// <summary>
        /// Unique Identifier to TextQuery
        /// </summary>
        public const string TextQuerySource = "295CE098-8B9B-454C-B65C-1FEC6F7B69EA";

        /// <summary>
        /// Unique Identifier to StoredProcedure
        /// </summary>
        public const string StoredProcedureSource = "56B8A747-C55D-42A8-A801-2C66E9EC2AAC";

        /// <summary>
        /// Gets all object sources.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetAllTableSources()
        {
            // Unlike DataSourceConstants.GetAllBuiltInSources, this map covers all five source
            // types. The identifier strings must match SourceTypeId values stored in RPT_Source. A
            // new dictionary is built on each call.
            return new Dictionary<string, string>
                   {   
                       {    TableSource,            "Table"},
                       {    TableQuerySource,       "TableQuery"},
                       {    BuiltInQuerySource,     "BuiltInQuery"},
                       {    TextQuerySource,        "Text"},
                       {    StoredProcedureSource,  "StoredProcedure"}
                   };
        }
    }
}

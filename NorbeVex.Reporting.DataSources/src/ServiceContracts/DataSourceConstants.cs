namespace NorbeVex.Reporting.DataSources.ServiceContracts
{
    using System.Collections.Generic;

    /// <summary>
    /// Class containing all DataSource specific constants.
    /// </summary>
    public static class DataSourceConstants
    {
        /// <summary>
        /// Unique Identifier for BuiltInQuery
        /// </summary>
        public const string BuiltInQuerySource = "35782E2D-8FE9-4444-8C8D-D5F77855BE29";

        /// <summary>
        /// Unique Identifier to TextQuery
        /// </summary>
        public const string TextQuerySource = "295CE098-8B9B-454C-B65C-1FEC6F7B69EA";

        /// <summary>
        /// Unique Identifier to StoredProcedure
        /// </summary>
        public const string StoredProcedureSource = "56B8A747-C55D-42A8-A801-2C66E9EC2AAC";

        /// <summary>
        /// Gets all built in sources.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetAllBuiltInSources()
        {
            // Only Text and StoredProcedure are listed here; BuiltInQuerySource is declared above
            // but left out of this map. A new dictionary is built on each call, so callers may
            // change it freely.
            return new Dictionary<string, string>
                   {   
                       {    TextQuerySource,        "Text"},
                       {    StoredProcedureSource,  "StoredProcedure"}
                   };
        }
    }
}

namespace NorbeVex.Reporting.DataSources.Helpers
{
    /// <summary> 
    /// Regex Helper Class 
    /// </summary>
    public static class RegexHelper
    {
        /// <summary>
        /// Pattern to discover the parameters of a query
        /// </summary>
        public const string QueryParametersPattern = @"@[\w]+";

        /// <summary>
        /// Pattern to discover a url
        /// </summary>
        public const string UrlPattern = @"http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?";

        /// <summary>
        /// Pattern to discover a where clause
        /// </summary>
        public const string WhereClausePattern = @"(where).+";
    }
}

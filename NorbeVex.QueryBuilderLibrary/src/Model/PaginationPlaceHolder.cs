#region Using Directives


#endregion

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// Tokens placed in query text for ordering, the record range of a page and an inner query;
    /// they look like SQL parameter names.
    /// </summary>
    public static class PaginationPlaceholder
    {
        /// <summary>
        /// The order by.
        /// </summary>
        public const string OrderBy = "@orderBy";

        /// <summary>
        /// The record start.
        /// </summary>
        public const string RecordStart = "@recordStart";

        /// <summary>
        /// The record end.
        /// </summary>
        public const string RecordEnd = "@recordEnd";

        /// <summary>
        /// The sub query.
        /// </summary>
        public const string SubQuery = "@subQuery";
    }
}

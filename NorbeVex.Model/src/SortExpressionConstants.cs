namespace NorbeVex.Model
{
    /// <summary>
    /// Constant for Sort expression
    /// </summary>
    public static class SortExpressionConstants
    {
        /// <summary>
        /// ASC constant
        /// </summary>
        public const string Ascending = "ASC";

        /// <summary>
        /// DESC constant
        /// </summary>
        public const string Decending = "DESC";
    }
}

namespace NorbeVex.DAL
{
    /// <summary>
    /// Result of a query validation
    /// </summary>
    public enum QueryValidateResult
    {
        /// <summary>
        /// SUCCESS
        /// </summary>
        SUCCESS,
        /// <summary>
        /// ERROR
        /// </summary>
        ERROR,
        /// <summary>
        /// INVALID_TABLENAME
        /// </summary>
        INVALID_TABLENAME,
        /// <summary>
        /// INVALID_VIEWNAME
        /// </summary>
        INVALID_VIEWNAME
    }
}

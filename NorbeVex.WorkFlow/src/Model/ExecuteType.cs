namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The enum the defines how a command is executed
    /// </summary>
    public enum ExecuteType
    {
        /// <summary>
        /// Returns a single value
        /// </summary>
        ExecuteScalar,
        /// <summary>
        /// Returns a reader
        /// </summary>
        ExecuteReader,
        /// <summary>
        /// Returns no result set
        /// </summary>
        ExecuteNonQuery
    }
}

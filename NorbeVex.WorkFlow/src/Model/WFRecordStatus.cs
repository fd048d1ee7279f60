namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// The workflow request status
    /// </summary>
    public enum WFRecordStatus
    {
        /// <summary>
        /// The new workflow request
        /// </summary>
        New,
        /// <summary>
        /// The Queued workflow request
        /// </summary>
        Queued,
        /// <summary>
        /// The Completed workflow request
        /// </summary>
        Completed,
        /// <summary>
        /// The Failure workflow request
        /// </summary>
        Failure
    }
}

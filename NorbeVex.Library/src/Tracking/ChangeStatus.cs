namespace NorbeVex.Library.Tracking
{
    /// <summary>
    /// PossibleValues for ChangesStatus
    /// </summary>
    public enum ChangeStatus
    {
        /// <summary>
        /// No change made
        /// </summary>
        None,
        /// <summary>
        /// Inserted values
        /// </summary>
        Inserted,
        /// <summary>
        /// Deleted values
        /// </summary>
        Deleted,
        /// <summary>
        /// Changed values
        /// </summary>
        Changed,
    }
}

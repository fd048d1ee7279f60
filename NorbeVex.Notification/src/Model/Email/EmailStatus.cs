namespace NorbeVex.Notification.Model.Email
{
    /// <summary>
    /// Defines Email status.
    /// </summary>
    public enum EmailStatus
    {
        /// <summary>
        /// Open.
        /// </summary>
        Open,

        /// <summary>
        /// Queued.
        /// </summary>
        Queued,

        /// <summary>
        /// In Progress.
        /// </summary>
        InProgress,

        /// <summary>
        /// Success.
        /// </summary>
        Success,

        /// <summary>
        /// Failure.
        /// </summary>
        Failure
    }
}

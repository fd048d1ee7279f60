namespace NorbeVex.Notification.Model.Ftp
{
    /// <summary>
    /// Defines Ftp status.
    /// </summary>
    public enum FtpStatus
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

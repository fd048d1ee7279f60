namespace NorbeVex.Notification.Model.SystemNotification
{
    /// <summary>
    /// Defines the System Notification Status.
    /// </summary>
    public enum SystemNotificationStatus
    {
        /// <summary>
        /// Open Status
        /// </summary>
        Open,
        /// <summary>
        /// Queued Status
        /// </summary>
        Queued,
        /// <summary>
        /// InProgress Status
        /// </summary>
        InProgress,
        /// <summary>
        /// Success Status.
        /// </summary>
        Success,
        /// <summary>
        /// Failure
        /// </summary>
        Failure
    }
}

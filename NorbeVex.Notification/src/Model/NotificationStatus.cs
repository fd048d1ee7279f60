namespace NorbeVex.Notification.Model
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines the NotificationStatus.
    /// </summary>
    [DataContract]
    public enum NotificationStatus
    {
        /// <summary>
        /// Open
        /// </summary>
        [EnumMember]
        Open,

        /// <summary>
        /// InProgress
        /// </summary>
        [EnumMember]
        InProgress,

        /// <summary>
        /// Success
        /// </summary>
        [EnumMember]
        Success,

        /// <summary>
        /// Failure
        /// </summary>
        [EnumMember]
        Failure
    }
}

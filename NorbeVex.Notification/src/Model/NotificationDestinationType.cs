namespace NorbeVex.Notification.Model
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines the NotificationDestinationType.
    /// </summary>
    [DataContract]
    public enum NotificationDestinationType
    {
        /// <summary>
        /// Email
        /// </summary>
        [EnumMember]
        Email,

        /// <summary>
        /// Batch Email
        /// </summary>
        [EnumMember]
        BatchEmail,

        /// <summary>
        /// FTP
        /// </summary>
        [EnumMember]
        Ftp,

        /// <summary>
        /// Batch FTP
        /// </summary>
        [EnumMember]
        BatchFtp,

        /// <summary>
        /// SFTP
        /// </summary>
        [EnumMember]
        Sftp,

        /// <summary>
        /// Batch SFTP
        /// </summary>
        [EnumMember]
        BatchSftp,

        /// <summary>
        /// Fax
        /// </summary>
        [EnumMember]
        Fax,

        /// <summary>
        /// System Notification
        /// </summary>
        [EnumMember]
        SystemNotification,

        /// <summary>
        /// Batch System Notification
        /// </summary>
        [EnumMember]
        BatchSystemNotification
    }
}

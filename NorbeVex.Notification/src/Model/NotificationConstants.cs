/*
 * Declares two enums. NotificationContentType is a DataContract whose seven members all carry
 * EnumMember, so data-contract serialization carries each of them; EmailQueueService writes
 * DispatchStatus.Completed onto finished batches.
 */
#region Headers

using System.Runtime.Serialization;

#endregion

namespace NorbeVex.Notification.Model
{
    #region Enums

    /// <summary>
    /// NotificationContentType : Represents the Content types of the Notification.
    /// </summary>
    [DataContract]
    public enum NotificationContentType
    {
        [EnumMember]
        Text,
        [EnumMember]
        BatchText,
        [EnumMember]
        File,
        [EnumMember]
        BatchFile,
        [EnumMember]
        Report,
        [EnumMember]
        SystemNotification,
        [EnumMember]
        BatchSystemNotification,

    }

    public enum DispatchStatus
    {
        /// <summary>
        /// Open has the value zero, so it is the value of any unset DispatchStatus.
        /// </summary>
        Open,
        InProgress, 
        Completed,
        Failure
    }

    #endregion
}

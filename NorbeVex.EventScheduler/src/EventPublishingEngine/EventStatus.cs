using System.Runtime.Serialization;

namespace NorbeVex.EventScheduler.EventPublishingEngine
{
    /// <summary>
    /// Event statuses
    /// </summary>
    [DataContract]
    public enum EventStatus
    {
        /// <summary>
        /// New
        /// </summary>
        [EnumMember]
        New = 0,

        /// <summary>
        /// Queued
        /// </summary>
        [EnumMember]
        Queued = 1,

        /// <summary>
        /// In progress
        /// </summary>
        [EnumMember]
        InProgress = 2,

        /// <summary>
        /// Success
        /// </summary>
        [EnumMember]
        Success = 3,

        /// <summary>
        /// Failure
        /// </summary>
        [EnumMember]
        Failure = 4
    }
}

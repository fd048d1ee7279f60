using System.Runtime.Serialization;

namespace NorbeVex.EventScheduler.EventPublishingEngine
{
    /// <summary>
    /// Event priority
    /// </summary>
    [DataContract]
    public enum EventPriority
    {
        /// <summary>
        /// Low priority event
        /// </summary>
        [EnumMember]
        Low = 0,

        /// <summary>
        /// Medium priority event
        /// </summary>
        [EnumMember]
        Medium = 1,

        /// <summary>
        /// High priority event
        /// </summary>
        [EnumMember]
        High = 2,

        /// <summary>
        /// Critical priority event
        /// </summary>
        [EnumMember]
        Critical = 3
    }
}

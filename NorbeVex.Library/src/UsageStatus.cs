using System.Runtime.Serialization;

namespace NorbeVex.Library
{
    /// <summary>
    /// Defines the status of a usage against its limit.
    /// </summary>
    [DataContract]
    public enum UsageStatus
    {
        /// <summary>
        /// Values are set explicitly; WithinLimit = 0 is the default for an unassigned status.
        /// </summary>
        [EnumMember]
        WithinLimit = 0,

        [EnumMember]
        CrossedLimit = 1,

        [EnumMember]
        OverUsageAllowed = 2,

        [EnumMember]
        Ok = 3,

        [EnumMember]
        Fail = 4
    }
}

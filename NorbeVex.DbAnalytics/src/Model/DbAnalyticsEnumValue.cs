/*
 * Defines the serializable enums for analytics queries: which metric to measure, how to compare
 * it, and which time span to cover. Explicit numbers keep each member's value fixed.
 */
using System.Runtime.Serialization;

namespace NorbeVex.DbAnalytics.Model
{
    [DataContract]
    public enum DbAnalyticsMetrics
    {
        [EnumMember]
        CpuTime = 0,
        [EnumMember]
        MemoryUsage = 1,
        [EnumMember]
        Reads = 2,
        [EnumMember]
        Writes = 3,
        [EnumMember]
        LogicalReads = 4,
        [EnumMember]
        TotalConnection = 5,
        [EnumMember]
        NewConnection = 6,
    }

    [DataContract]
    public enum DbAnalyticsOperands
    {
        [EnumMember]
        Equal = 0,
        [EnumMember]
        GreaterThan = 1,
        [EnumMember]
        LesserThan = 2,
        [EnumMember]
        GreaterThanorEqual = 3,
        [EnumMember]
        LesserThanorEqual = 4,
    }

    /// <summary>
    /// Picks the time span passed to the server-name and database-name lookups.
    /// </summary>
    public enum DbAnalyticsFilter
    {
        [EnumMember]
        Weeks = 0,
        [EnumMember]
        Days = 1,
        [EnumMember]
        Hours = 2,
    }
}

using System.Runtime.Serialization;

namespace NorbeVex.Library
{
    /// <summary>
    /// Defines how a usage value is applied.
    /// </summary>
    [DataContract]
    public enum UsageMode
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        Increment = 1,

        [EnumMember]
        Decrement = 2
    }
}

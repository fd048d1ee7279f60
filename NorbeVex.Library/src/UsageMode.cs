using System.Runtime.Serialization;

namespace NorbeVex.Library
{
    /// <summary>
    /// Defines how a usage value is applied.
    /// </summary>
    [DataContract]
    public enum UsageMode
    {
        /// <summary>
        /// The aliases below share these values, so a switch can't list both names, and ToString of
        /// 1 or 2 may not return Increment or Decrement.
        /// </summary>
        [EnumMember]
        None = 0,

        [EnumMember]
        Increment = 1,

        [EnumMember]
        Decrement = 2,

        // The names below are the other names the metering handlers and the "EntityPermission"
        // section use; they are no data members, a value travels under its name above.

        /// <summary>A call consumes one unit (the call handler's name of Increment).</summary>
        Consume = Increment,

        /// <summary>A call releases one unit (the call handler's name of Decrement).</summary>
        Release = Decrement,

        /// <summary>A call increases the usage by one (the WCF inspector's name of Increment).</summary>
        Increase = Increment,

        /// <summary>A call takes one unit back (the WCF inspector's name of Decrement).</summary>
        Reset = Decrement
    }
}

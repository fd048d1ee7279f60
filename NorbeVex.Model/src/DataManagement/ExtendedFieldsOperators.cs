using System.Runtime.Serialization;

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// Represents the operations on extended fields
    /// </summary>
    [DataContract]
    public enum ExtendedFieldsOperators
    {
        /// <summary>
        /// Represents And operation
        /// </summary>
        [EnumMember]
        And,

        /// <summary>
        /// Represents Or operation
        /// </summary>
        [EnumMember]
        Or,

        /// <summary>
        /// Represents Equals operation
        /// </summary>
        [EnumMember]
        Equals,

        /// <summary>
        /// Represents Not Equals
        /// </summary>
        [EnumMember]
        NotEquals,

        /// <summary>
        /// Represents GreaterThan operation
        /// </summary>
        [EnumMember]
        GreaterThan,

        /// <summary>
        /// Represents LesserThan operation
        /// </summary>
        [EnumMember]
        LesserThan,

        /// <summary>
        /// Represents GreaterThanAndEqualTo operation
        /// </summary>
        [EnumMember]
        GreaterThanAndEqualTo,

        /// <summary>
        /// Represents LesserThanAndEqualTo operation
        /// </summary>
        [EnumMember]
        LesserThanAndEqualTo,

        /// <summary>
        /// Represents Like operation
        /// </summary>
        [EnumMember]
        Like,

        /// <summary>
        /// Represents In operation
        /// </summary>
        [EnumMember]
        In,

        /// <summary>
        /// Represents Between operation
        /// </summary>
        [EnumMember]
        Between,

        // Other names the DALs use for the same operations.
        NotEqual = NotEquals,
        Contains = Like,
        BetweenInclusive = Between
    }

    /// <summary>
    /// Represents a condition.
    /// </summary>
    public interface ICondition
    {

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [DataMember]
        string Value { get; set; }
    }
}

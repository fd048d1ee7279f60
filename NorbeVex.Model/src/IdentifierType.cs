using System;
using System.Runtime.Serialization;
namespace NorbeVex.Model
{
    /// <summary>
    /// Enum to store different data types of Identifier
    /// </summary>
    [DataContract]
    [Serializable]
    public enum IdentifierType
    {
        /// <summary>
        /// String identifier constant
        /// </summary>
        [EnumMember]
        StringType,

        /// <summary>
        /// Int identifier constant
        /// </summary>
        [EnumMember]
        IntegerType,

        /// <summary>
        /// Guid identifier constant
        /// </summary>
        [EnumMember]
        GuidType
    }
}

using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// Represents the Data Type of a field in Extended Schema
    /// </summary>
    [DataContract]
    public enum ExtendedFieldDataType
    {
        /// <summary>
        /// Represents Varchar
        /// </summary>
        [EnumMember]
        Varchar,

        /// <summary>
        /// Represents Integer
        /// </summary>
        [EnumMember]
        Int,

        /// <summary>
        /// Represents Floats
        /// </summary>
        [EnumMember]
        Float,

        /// <summary>
        /// Represents Boolean 
        /// </summary>
        [EnumMember]
        Boolean,

        /// <summary>
        /// Represents Date
        /// </summary>
        [EnumMember]
        Date
    }
}

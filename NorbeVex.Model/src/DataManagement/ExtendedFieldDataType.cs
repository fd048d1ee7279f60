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
        Date,

        // Other names the DALs use for the same types.
        String = Varchar,
        VARCHAR = Varchar,
        NVARCHAR = Varchar,
        Integer = Int,
        Numeric = Float,
        DateTime = Date,
        DATE = Date
    }
}

using System.Runtime.Serialization;

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// Represents the Sorting order in Extended Schema
    /// </summary>
    [DataContract]
    public enum ExtendedFieldSorting
    {
        /// <summary>
        /// Ascending order
        /// </summary>
        [EnumMember]
        ASC,

        /// <summary>
        /// Descending order
        /// </summary>
        [EnumMember]
        DESC
    }
}

using System;
using System.Runtime.Serialization;
namespace NorbeVex.Model
{
    /// <summary>
    /// Enum for Entity Operation.
    /// </summary>
    [DataContract]
    [Serializable]
    public enum EntityOperation
    {
        /// <summary>
        /// Create entity
        /// </summary>
        [EnumMember]
        Create,

        /// <summary>
        /// Read entity
        /// </summary>
        [EnumMember]
        Read,

        /// <summary>
        /// Update entity
        /// </summary>
        [EnumMember]
        Update,

        /// <summary>
        /// Delete entity
        /// </summary>
        [EnumMember]
        Delete,

        // Names the permission checks use for Create, Read and Update.
        Add = Create,
        View = Read,
        Edit = Update
    }
}

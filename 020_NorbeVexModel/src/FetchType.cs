using System;
using System.Runtime.Serialization;

namespace NorbeVex.Model
{
    /// <summary>
    /// Fetch mode for a read; members carry implicit values 0 to 2, so reordering changes stored
    /// numbers.
    /// </summary>
    [DataContract]
    [Serializable]
    public enum FetchType
    {
        [EnumMember]
        View,
        [EnumMember]
        Edit,
        [EnumMember]
        Delete
    }
}

/*
 * Access kinds as a serializable data contract enum; Read is set to 0, so Update, Create and
 * Delete take 1, 2 and 3.
 */
using System;

namespace NorbeVex.Model.DataManagement
{
    using System.Runtime.Serialization;
    [DataContract]
    [Serializable]
    public enum AccessMode
    {
        [EnumMember]
        Read = 0,
        [EnumMember]
        Update,
        [EnumMember]
        Create,
        [EnumMember]
        Delete
    }
}

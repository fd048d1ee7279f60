using System;
using System.Runtime.Serialization;

namespace NorbeVex.Model
{
    /// <summary>
    /// Fetch mode for a read; members carry implicit values in declaration order, so reordering
    /// changes stored numbers.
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
        Delete,
        // Further modes the tenant access checks and queries name; the tenant scope filter of a
        // fetch query applies to View, Edit and Delete only.
        [EnumMember] Static, [EnumMember] Fetch, [EnumMember] Access, [EnumMember] Manage, [EnumMember] Self,
        [EnumMember] Assigning, [EnumMember] AdditionalEntityAccess, [EnumMember] FetchAccessableTenants
    }
}

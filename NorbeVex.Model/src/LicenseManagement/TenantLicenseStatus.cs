/*
 * License states of a tenant as a serializable data contract; members take implicit values 0 to 6
 * in order, so reordering changes their numbers.
 */
namespace NorbeVex.Model.LicenseManagement
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [Serializable]
    public enum TenantLicenseStatus
    {
        [EnumMember]
        Active,
        [EnumMember]
        Deactivated,
        [EnumMember]
        Trial,
        [EnumMember]
        Expired,
        [EnumMember]
        TrialExpire,
        [EnumMember]
        Valid,
        [EnumMember]
        Invalid
    }
}

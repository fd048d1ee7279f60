/*
 * Outcomes of tenant provisioning as a data contract enum, each member with an explicit number.
 */
using System.Runtime.Serialization;
namespace NorbeVex.Model.TenantManagement
{
    [DataContract]
    public enum TenantProvisionStatus
    {
        [EnumMember]
        Success = 0,
        [EnumMember]
        DuplicateUserName = 1,
        /// <summary>
        /// No member takes 2, so a cast of 2 yields an unnamed value.
        /// </summary>
        [EnumMember]
        DuplicateEmail = 3,
        [EnumMember]
        DuplicateTenantName = 4,
        [EnumMember]
        Error = 5,
        [EnumMember]
        DuplicateURL = 6,
        [EnumMember]
        DuplicateWebsite = 7,
        [EnumMember]
        DuplicateTenantCode = 8
    }
}

/*
 * Request states as a data contract enum with implicit values 0 to 10 in declaration order;
 * inserting or reordering members shifts those numbers.
 */
namespace NorbeVex.Model.UserManagement
{
    using System.Runtime.Serialization;
    [DataContract]
    public enum RequestStatus
    {
        [EnumMember]
        Open,
        [EnumMember]
        WaitingForTenantApproval,
        [EnumMember]
        WaitingForUserApproval,
        [EnumMember]
        Approved,
        [EnumMember]
        Rejected,
        [EnumMember]
        Requested,
        [EnumMember]
        Accepted,
        [EnumMember]
        Denied,
        [EnumMember]
        Cancelled,
        [EnumMember]
        UnLinked,
        /// <summary>
        /// All is last and takes 10, the highest value.
        /// </summary>
        [EnumMember]
        All
    }
}

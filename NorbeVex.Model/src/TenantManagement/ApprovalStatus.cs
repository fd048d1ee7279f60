using System.Runtime.Serialization;

namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Approval state of a tenant; its name is the value stored in the tenant's approval status
    /// (see TenantApprovalStatus).
    /// </summary>
    [DataContract]
    public enum ApprovalStatus
    {
        /// <summary>
        /// Approved
        /// </summary>
        [EnumMember]
        Approved
    }
}

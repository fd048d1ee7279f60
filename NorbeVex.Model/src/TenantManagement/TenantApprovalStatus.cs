namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// Provides some specific statuses while verification and approval process are on.
    /// </summary>
    public static class TenantApprovalStatus
    {
        /// <summary>
        /// To alert status waiting for approval
        /// </summary>
        public const string WAITINGFORAPPROVAL = "WaitingForApproval";

        /// <summary>
        /// To alert status approved
        /// </summary>
        public const string APPROVED = "Approved";

        /// <summary>
        /// To alert status rejected
        /// </summary>
        public const string REJECTED = "Rejected";
    }
}

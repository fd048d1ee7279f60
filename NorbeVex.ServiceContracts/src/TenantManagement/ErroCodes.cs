namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// TenantException.ErrorCode of a tenant save that failed on a duplicate tenant code, user name
    /// or tenant URL.
    /// </summary>
    public static class ErroCodes
    {
        public const string TenantAlreadyExists = "TenantAlreadyExists";

        public const string UsernameExists = "UsernameExists";

        public const string TenantDomainAlreadyExists = "TenantDomainAlreadyExists";
    }
}

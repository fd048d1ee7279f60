namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// The reason of a tenant save that failed on a duplicate (one of ErroCodes; empty otherwise).
    /// </summary>
    public partial class TenantException
    {
        private string errorCode;

        public string ErrorCode
        {
            get { return this.errorCode ?? string.Empty; }
            set { this.errorCode = value; }
        }
    }
}

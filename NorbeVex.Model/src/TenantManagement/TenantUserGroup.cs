namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// The user group a tenant's users belong to (a tenant setting).
    /// </summary>
    public class TenantUserGroup
    {
        public string TenantId { get; set; }

        public string GroupId { get; set; }
    }
}

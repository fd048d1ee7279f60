namespace NorbeVex.Model.TenantManagement
{
    /// <summary>
    /// A named value the tenant form adds to a tenant's company, address or contact; stored as a
    /// tenant setting.
    /// </summary>
    public class TenantProperty
    {
        public string TenantId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}

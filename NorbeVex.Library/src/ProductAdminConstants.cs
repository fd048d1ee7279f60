namespace NorbeVex.Library
{
    /// <summary>
    /// The product admin tenant and user (configured with the ProductAdminTenantId and
    /// ProductAdminUserId app settings, as the background identity reads them).
    /// </summary>
    public static class ProductAdminConstants
    {
        public static string ProductAdminTenantId
        {
            get { return QuartzUserIdentity.ProductAdminTenantId; }
        }

        public static string ProductAdminUserId
        {
            get { return QuartzUserIdentity.ProductAdminUserId; }
        }

        /// <summary>
        /// True when the current tenant is the product admin tenant.
        /// </summary>
        public static bool IsProductAdminTenant
        {
            get { return string.Equals(UserIdentity.TenantID, ProductAdminTenantId, System.StringComparison.OrdinalIgnoreCase); }
        }
    }
}

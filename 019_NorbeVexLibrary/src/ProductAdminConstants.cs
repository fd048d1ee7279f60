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
    }
}

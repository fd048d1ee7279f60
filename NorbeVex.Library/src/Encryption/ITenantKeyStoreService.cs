namespace NorbeVex.Library.Encryption
{
    /// <summary>
    /// Provides methods to store and retrieve the crypt key of a tenant.
    /// </summary>
    public interface ITenantKeyStoreService
    {
        /// <summary>
        /// Stores the tenant key.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="tenantCryptKey">The tenant crypt key.</param>
        /// <returns></returns>
        bool StoreTenantKey(string tenantId, TenantCryptKey tenantCryptKey);

        /// <summary>
        /// Gets the tenant key.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        TenantCryptKey GetTenantKey(string tenantId);
    }
}

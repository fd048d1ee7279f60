using System.ServiceModel;
using NorbeVex.Model.Encryption;

namespace NorbeVex.ServiceContracts.Encryption
{
    /// <summary>
    /// Has no ServiceContract attribute despite importing System.ServiceModel, so it cannot be
    /// hosted as a WCF endpoint as declared. Keys are stored and read per tenant id.
    /// </summary>
    public interface ITenantKeyStore
    {
        /// <summary>
        /// Stores the key against the tenant
        /// </summary>
        /// <param name="tenantID">Tenant ID</param>
        /// <param name="tenantKey">Key Information</param>
        /// <returns>Success Status</returns>
        bool StoreTenantKey(string tenantID, TenantKey tenantKey);

        /// <summary>
        /// Gets the Tenant encryption key 
        /// </summary>
        /// <param name="tenantID">The Tennat ID</param>
        /// <returns>Tenant Key Details</returns>
        TenantKey GetTenantKey(string tenantID);
    }
}

using System.Collections.Generic;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.DAL.TenantManagement
{
    /// <summary>
    /// ITenant DAL
    /// </summary>
    public interface ITenantDAL : IEntityDAL<Tenant>
    {
        /// <summary>
        /// Gets the number of tenants belongs to product and package.
        /// </summary>
        /// <param name="packageIds">The package id.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<int, int>> GetNumberOfTenants(string[] packageIds);

        /// <summary>
        /// Adds the activation details.
        /// </summary>
        /// <param name="activationDetails">The activation details.</param>
        /// <returns>AddActivationDetails</returns>
       string AddActivationDetails(TenantActivationDetails activationDetails);

        /// <summary>
        /// Updates the activation details.
        /// </summary>
        /// <param name="activationDetails">The activation details.</param>
        void UpdateActivationDetails(TenantActivationDetails activationDetails);

        /// <summary>
        /// Gets the activation details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>TenantActivationDetailts</returns>
        TenantActivationDetails GetActivationDetails(string tenantId);
    }
}

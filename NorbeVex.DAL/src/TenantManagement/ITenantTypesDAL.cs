using System;
using System.Collections.Generic;

using NorbeVex.Model.TenantManagement;
using NorbeVex.Library;

namespace NorbeVex.DAL.TenantManagement
{
    /// <summary>
    /// TenantType Interface.
    /// </summary>
    public interface ITenantTypesDAL : IEntityDAL<TenantType>
    {
        /// <summary>
        /// Gets the tenant types.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns>Dictionary with TenantType List</returns>
        Dictionary<string, List<TenantType>> GetTenantTypes(String[] tenantIds);

        /// <summary>
        /// Maps the tenant types.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="tenantTypes">The tenant types.</param>
        void MapTenantTypes(string tenantCode, string[] tenantTypes);

        /// <summary>
        /// Deletes the tenant types.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        void DeleteTenantTypes(string tenantCode);

        /// <summary>
        /// Softs deletes the tenant types.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        void SoftDeleteTenantTypes(string tenantCode);
    }
}

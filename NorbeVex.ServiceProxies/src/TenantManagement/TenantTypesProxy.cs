using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.ServiceProxies.TenantManagement
{
    /// <summary>
    /// Tenant Types Service Proxy
    /// </summary>
    public static class TenantTypesProxy
    {
        /// <summary>
        /// Get Tenant Types from Tenant Types Mapping table
        /// </summary>
        /// <returns>The Tenant Types list</returns>
        public static List<TenantType> GetTenantTypes()
        {
            // GetServiceImplementation with an as-cast; a null result would throw on the member
            // call.
            return (ServiceLocator.GetServiceImplementation(typeof(ITenantTypesService)) as ITenantTypesService).GetTenantTypes();
        }

        /// <summary>
        /// Get the tenant types of the given tenant
        /// </summary>
        /// <param name="tenantID">The Tenant Code</param>
        /// <returns>The Tenant Types list</returns>
        public static List<TenantType> GetTenantTypes(string tenantID)
        {
            // The parameter is named tenantID, though its documentation calls it a tenant code.
            return (ServiceLocator.GetServiceImplementation(typeof(ITenantTypesService)) as ITenantTypesService).GetTenantTypes(tenantID);
        }

        /// <summary>
        /// Map the given Tenant Types to the tenant
        /// </summary>
        /// <param name="tenantCode">The Tenant Code</param>
        /// <param name="tenantTypes">The Tenant Types list</param>
        public static void MapTenantTypesToTenant(string tenantCode, string[] tenantTypes)
        {
            (ServiceLocator.GetServiceImplementation(typeof(ITenantTypesService)) as ITenantTypesService).MapTenantTypesToTenant(tenantCode, tenantTypes);
        }

        /// <summary>
        /// Delete all the tenant types of the given tenant
        /// </summary>
        /// <param name="tenantCode">The Tenant Code</param>
        public static void DeleteTenantTypesFromTenant(string tenantCode)
        {
            (ServiceLocator.GetServiceImplementation(typeof(ITenantTypesService)) as ITenantTypesService).DeleteTenantTypesFromTenant(tenantCode);
        }
    }
}

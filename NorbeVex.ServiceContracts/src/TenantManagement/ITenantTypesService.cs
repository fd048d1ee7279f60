using System;
using System.Collections.Generic;
using System.Linq;


using System.ServiceModel;
using System.ServiceModel.Web;

using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// Contract for listing tenant types and mapping them to tenants. The two GetTenantTypes
    /// overloads carry explicit operation names because WCF needs a unique name per operation.
    /// Mapping and deleting are keyed by tenant code, while the filtered lookup takes a tenant id.
    /// DeleteTenantTypesFromTenant takes no type list and clears every type mapped to that code.
    /// </summary>
    [ServiceContract]
    public interface ITenantTypesService
    {
        /// <summary>
        /// Gets the tenant types.
        /// </summary>
        [OperationContract(Name="GetTenantTypes")]
        [WebGet(UriTemplate = "/GetTenantTypes")]
        List<TenantType> GetTenantTypes();

        /// <summary>
        /// Gets the tenant types for the specified tenant id.
        /// </summary>
        /// <param name="tenantId">The Tenant Id.</param>
        [OperationContract(Name = "GetTenantTypesByTenantId")]
        [WebGet(UriTemplate = "/GetTenantTypesByTenantId/{tenantId}")]
        List<TenantType> GetTenantTypes(string tenantId);

        /// <summary>
        /// Maps the tenant type to tenant.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="tenantTypes">The tenant types.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/MapTenantTypesToTenant", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void MapTenantTypesToTenant(string tenantCode, string[] tenantTypes);

        /// <summary>
        /// Deletes the tenant types from a tenant.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/DeleteTenantTypesFromTenant/{tenantCode}")]
        void DeleteTenantTypesFromTenant(string tenantCode);
    }
}

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using NorbeVex.Model;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.ServiceContracts.AccessControlManagement
{
    /// <summary>
    /// Exposes methods to get and validate the Tenant access.
    /// </summary>
    [ServiceContract]
    public interface ITenantAccessService
    {

        /// <summary>
        /// Gets the tenant scope.
        /// </summary>
        /// <param name="tenantScopeId">The tenant scope id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantScope/{tenantScopeId}")]
        TenantScope GetTenantScope(string tenantScopeId);

        /// <summary>
        /// Gets all tenant scope.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllTenantScope")]
        Dictionary<string, TenantScope> GetAllTenantScope();

        /// <summary>
        /// Gets the tenant scope for the specified entity.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetEntityTenantScopeByEntity/{entityId}/{tenantId}")]
        EntityTenantScope GetEntityTenantScopeByEntity(string entityId, string tenantId);

        /// <summary>
        /// Gets the tenant scope for the specified entity(tenantId = TENANCYCONTEXTSERVICE or TENANCYCONTEXTALLSERVICE).
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetDefaultEntityTenantScope/{entityId}")]
        EntityTenantScope GetDefaultEntityTenantScope(string entityId);

        /// <summary>
        /// Gets all entity tenant scope.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllEntityTenantScope/{tenantId}")]
        Dictionary<string, EntityTenantScope> GetAllEntityTenantScope(string tenantId);

        /// <summary>
        /// Gets the entity based tenant scope.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllEntityBasedTenantScope")]
        Dictionary<string, EntityBasedTenantScope> GetAllEntityBasedTenantScope();

        /// <summary>
        /// Updates the entity tenant scope.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="entityTenantScopeList">The entity tenant scope list.</param>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/UpdateEntityTenantScope",
            BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateEntityTenantScope(string tenantId, Dictionary<string, EntityTenantScope> entityTenantScopeList);

        /// <summary>
        /// Checks the tenant access.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="accessTenantId">The tenant code.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <param name="operationalTenantId">The operational tenant id.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">entityId</exception>
        /// <exception cref="System.ArgumentNullException">tenantId</exception>
        [OperationContract(Name = "CheckTenantAccessByEntityId")]
        [WebGet(UriTemplate = "/CheckTenantAccessByEntityId/{entityId}/{accessTenantId}?fetchType={fetchType}&operationalTenantId={operationalTenantId}")]
        bool CheckTenantAccess(string entityId, string accessTenantId, FetchType fetchType, string operationalTenantId);

        /// <summary>
        /// Checks the tenant access.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="accessTenantIds"></param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <param name="operationalTenantId">The operational tenant id.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">entityId</exception>
        /// <exception cref="System.ArgumentNullException">tenantId</exception>
        [OperationContract(Name = "CheckTenantAccessByEntityIdAndTenantIds")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/CheckTenantAccessByEntityIdAndTenantIds",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, bool> CheckTenantAccess(string entityId, string[] accessTenantIds, FetchType fetchType, string operationalTenantId);

        /// <summary>
        /// Checks the tenant access.
        /// </summary>
        /// <param name="entityIds"></param>
        /// <param name="accessTenantId">The tenant code.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <param name="operationalTenantId">The operational tenant id.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">entityId</exception>
        /// <exception cref="System.ArgumentNullException">tenantId</exception>
        [OperationContract(Name = "CheckTenantAccessByEntityIds")]
        [WebInvoke(Method = "POST",
            UriTemplate = "/CheckTenantAccessByEntityIds",
             BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, bool> CheckTenantAccess(string[] entityIds, string accessTenantId, FetchType fetchType, string operationalTenantId);

        /// <summary>
        /// Gets the tenant hierarchy.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <param name="operationalTenantId">The operational tenant id.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">entityId is string.Empty</exception>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantHierarchy/{entityId}?fetchType={fetchType}&operationalTenantId={operationalTenantId}")]
        Dictionary<string, TenantDetails> GetTenantHierarchy(string entityId, FetchType fetchType, string operationalTenantId);

        /// <summary>
        /// Gets the accessed tenants.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <param name="operationalTenantId">The operational tenant id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetAccessedTenantsForOperationalTenantId")]
        [WebGet(UriTemplate = "/GetAccessedTenantsForOperationalTenantId/{entityId}?fetchType={fetchType}&operationalTenantId={operationalTenantId}")]
        List<string> GetAccessedTenants(string entityId, FetchType fetchType, string operationalTenantId);

        /// <summary>
        /// Gets the accessed tenants.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="fetchType">Type of the fetch.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAccessedTenants/{entityId}?fetchType={fetchType}")]
        List<string> GetAccessedTenants(string entityId, FetchType fetchType);

        /// <summary>
        /// Gets the parent tenant for configuration settings.
        /// </summary>
        /// <param name="tenantId">The tenant ID.</param>
        /// <param name="configurationId">The configuration ID.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetParentTenantForConfigurationSettings/{tenantId}/{configurationId}")]
        string GetParentTenantForConfigurationSettings(string tenantId, string configurationId);

        /// <summary>
        /// Gets the parent TenantId.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="configurationId">The configuration id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetParentTenantId/{tenantId}/{configurationId}")]
        string GetParentTenantId(string tenantId, string configurationId);
    } 
}

using NorbeVex.Model.TenantManagement;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.TenantManagement
{
    /// <summary>
    /// Manages parent/child relations between tenants. The add, update and delete calls work on
    /// tenant codes and relation or mapping ids. The query calls work on tenant ids and return
    /// dictionaries of TenantDetails. The child queries differ only in depth: immediate takes the
    /// first level, skip-level takes levels below the first, and all takes every level under the
    /// parent. For example, with A over B over C, immediate children of A give B, skip-level gives
    /// C, and all gives B and C. AddTenantRelation, UpdateTenantRelation and
    /// GetAllChildTenantsCount are web methods that take several parameters. Those marked BodyStyle
    /// Wrapped expect each argument as a named member of the request body. GetAllChildTenantsCount
    /// takes its Guid array as the request body. Its result maps each requested tenant id to a count.
    /// </summary>
    [ServiceContract]
    public interface ITenantRelationService
    {
        /// <summary>
        /// Get All TenantRelation Types
        /// </summary>
        /// <returns> List of  TenantRelationType </returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllTenantRelationTypes")]
        List<TenantRelationType> GetAllTenantRelationTypes();

        /// <summary>
        /// Get TenantRelations of Parent
        /// </summary>
        /// <param name="parentTenantCode">Tenant Code of the parent</param>
        /// <returns>List of TenantRelation</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetRelatedTenants/{parentTenantCode}")]
        List<TenantRelation> GetRelatedTenants(string parentTenantCode);

        /// <summary>
        /// Add a TenantRelation
        /// </summary>
        /// <param name="parentTenantCode">The Code of Parent Tenant</param>
        /// <param name="childTenantCode">The Code of Child Tenant</param>
        /// <param name="tenantRelationTypeId">The Id of Tenant Relation Type</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddTenantRelation", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void AddTenantRelation(string parentTenantCode, string childTenantCode, string tenantRelationTypeId);

        /// <summary>
        /// Update a TenantRelation
        /// </summary>
        /// <param name="mappingId">Tenant Relation Mapping Id</param>
        /// <param name="parentTenantCode">The Code of Parent Tenant</param>
        /// <param name="childTenantCode">The Code of Child Tenant</param>
        /// <param name="tenantRelationTypeId">The Id of TenantRelationType</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateTenantRelation", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateTenantRelation(string mappingId, string parentTenantCode, string childTenantCode, string tenantRelationTypeId);

        /// <summary>
        /// Delete a Tenant Relation
        /// </summary>
        /// <param name="relationId">The Id of TenantRelation</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/DeleteTenantRelation/{relationId}")]
        void DeleteTenantRelation(string relationId);

        /// <summary>
        /// Get the TenantMapping details for a specific mappingId
        /// </summary>
        /// <param name="relationMappingId">The Id of Tenant Relation Mapping</param>
        /// <returns>Instance of TenantRelationMapping</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantMappingDetails/{relationMappingId}")]
        TenantRelationMapping GetTenantMappingDetails(string relationMappingId);

        /// <summary>
        /// Get All 'Active' Child Tenants
        /// </summary>
        /// <param name="parentTenantId">The Tenant Id of the Parent Tenant</param>
        /// <returns>Dictionary containing Active Immediate Child Tenants</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllActiveImmediateChildTenants/{parentTenantId}")]
        Dictionary<string, TenantDetails> GetAllActiveImmediateChildTenants(string parentTenantId);

        /// <summary>
        /// Get All Immediate Child Tenants
        /// </summary>
        /// <param name="parentTenantId">The Tenant Id of the Parent Tenant of the 1st Child level</param>
        /// <returns>Dictionary containing First Level(Immediate) Child Tenants</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllImmediateChildTenants/{parentTenantId}")]
        Dictionary<string, TenantDetails> GetAllImmediateChildTenants(string parentTenantId);

        /// <summary>
        /// Get All Child Tenants (All the child levels under the given tenant are included)
        /// </summary>
        /// <param name="parentTenantId">The Tenant Id of the Parent Tenant of the 1st Child level</param>
        /// <returns>Dictionary containing All Child Tenants</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllChildTenants/{parentTenantId}")]
        Dictionary<string, TenantDetails> GetAllChildTenants(string parentTenantId);

        /// <summary>
        /// Get the child tenant's tree
        /// </summary>
        /// <param name="parentTenantId">The Tenant Id of the Parent Tenant</param>
        /// <returns>Dictionary object containing the Child Tree</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetChildTenantHierarchy/{parentTenantId}")]
        Dictionary<string, TenantDetails> GetChildTenantHierarchy(string parentTenantId);

        /// <summary>
        /// Get All SkipLevel Child Tenants (Get all the child tenants in the level
        /// greater than 1st level)
        /// </summary>
        /// <param name="parentTenantId">The Tenant Id of the Parent Tenant of the 2nd Child level</param>
        /// <returns>Dictionary containing All Skip Level Child Tenants</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllSkipLevelChildTenants/{parentTenantId}")]
        Dictionary<string, TenantDetails> GetAllSkipLevelChildTenants(string parentTenantId);
        
        /// <summary>
        /// Get parent tenant details using child tenant Id
        /// </summary>
        /// <param name="childTenantId">The Tenant Id of the Child Tenant</param>
        /// <returns>Object of TenantDetails Class</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetParentTenant/{childTenantId}")]
        TenantDetails GetParentTenant(string childTenantId);

        /// <summary>
        /// Obtains the parent tenant in the hierarchy.
        /// </summary>
        /// <param name="childTenantId">The child tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetParentTenantInHierarchy/{childTenantId}")]
        TenantDetails GetParentTenantInHierarchy(string childTenantId);

        /// <summary>
        /// Disassociate the tenant relation 
        /// </summary>
        /// <param name="parentTenantId">the parent tenant id </param>
        /// <param name="childTenantId">the child Tenant id</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DisassociateTenantRelationShip/{parentTenantId}/{childTenantId}")]
        void DisassociateTenantRelationShip(string parentTenantId, string childTenantId);

        /// <summary>
        /// Removes a tenant relation identified by its mapping id rather than by the parent and
        /// child pair. It overloads DisassociateTenantRelationShip, so it needs the distinct
        /// OperationContract Name to coexist with the two-id form under WCF. It also has its own
        /// route, so the web endpoints do not collide. Keep both the name and the route stable,
        /// because SOAP and HTTP clients bind to them.
        /// </summary>
        [OperationContract(Name = "DisassociateTenantRelationShipByMappingId")]
        [WebInvoke(Method = "POST", UriTemplate = "/DisassociateTenantRelationShipByMappingId/{mappingId}")]
        void DisassociateTenantRelationShip(string mappingId);

    
        /// <summary>
        /// Get All parent tenants based on the hierarchy
        /// </summary>
        /// <param name="childTenantId">The Tenant Id of the Child Tenant Of the first level</param>
        /// <returns>Dictionary containing all Parent Tenants</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllParentTenants/{childTenantId}")]
        Dictionary<string, TenantDetails> GetAllParentTenants(string childTenantId);

        /// <summary>
        /// Gets all child tenants count.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetAllChildTenantsCount")]
        Dictionary<Guid, int> GetAllChildTenantsCount(Guid[] tenantIds);
    }
}

using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.ServiceProxies.TenantManagement
{
    /// <summary>
    /// Tenant Relation Service Proxy
    /// </summary>
    public static class TenantRelationProxy
    {
        
        /// <summary>
        /// Get all relation types
        /// </summary>
        /// <returns>List of Relation Types</returns>
        public static List<TenantRelationType> GetAllTenantRelationTypes()
        {
            // Every relation call resolves ITenantRelationService afresh through the locator, so
            // the proxy holds no state.
            return ServiceLocator.Resolve<ITenantRelationService>().GetAllTenantRelationTypes();
        }

        /// <summary>
        /// Get the details of the Tenants which has the tenant of the given Tenant Code as the Parent
        /// </summary>
        /// <param name="parentTenantCode">The Parent Tenant</param>
        /// /// <returns>The List of Child Tenants</returns>
        public static List<TenantRelation> GetRelatedTenants(string parentTenantCode)
        {
            // Takes a tenant code, while several calls below take tenant ids; the service handles
            // each.
            return ServiceLocator.Resolve<ITenantRelationService>().GetRelatedTenants(parentTenantCode);
        }

        /// <summary>
        /// Add Tenant Relation
        /// </summary>
        /// <param name="parentTenantCode">Parent tenant id</param>
        /// <param name="childTenantCode">Child tenant id</param>
        /// <param name="relationID">The Relation Type</param>
        public static void AddTenantRelation(string parentTenantCode, string childTenantCode, string relationID)
        {
            // The parameter order sets the parent-to-child direction, so swapping the codes
            // reverses the relation.
            ServiceLocator.Resolve<ITenantRelationService>().AddTenantRelation(parentTenantCode, childTenantCode, relationID);
        }

        /// <summary>
        /// Delete the given tenant relationship
        /// </summary>
        /// <param name="relationId">The Tenant Relation Mapping id</param>
        public static void DeleteTenantRelation(string relationId)
        {
            // The argument is a mapping id, not a tenant id.
            ServiceLocator.Resolve<ITenantRelationService>().DeleteTenantRelation(relationId);
        }

        /// <summary>
        /// Update the Tenant relation with a new relation type
        /// </summary>
        /// <param name="relationMappingID">The Tenant Relation Mapping id</param>
        /// <param name="parentTenantID">Parent tenant id</param>
        /// <param name="childTenantID">Child tenant id</param>
        /// <param name="relationTypeID">The Relation Type</param>
        public static void UpdateTenantRelation(string relationMappingID, string parentTenantID, string childTenantID,
                                                string relationTypeID)
        {
            // All four ids go to the service; the mapping id selects the row.
            ServiceLocator.Resolve<ITenantRelationService>().UpdateTenantRelation(relationMappingID, parentTenantID, childTenantID, relationTypeID);
        }

        /// <summary>
        /// Gets the tenant mapping details.
        /// </summary>
        /// <param name="relationMappingID">The relation mapping ID.</param>
        public static TenantRelationMapping GetTenantMappingDetails(string relationMappingID)
        {
            // Looks the relation up by its mapping id.
            return ServiceLocator.Resolve<ITenantRelationService>().GetTenantMappingDetails(relationMappingID);
        }

        /// <summary>
        /// Gets all the immediate child tenants by the given parent tenant id.
        /// </summary>
        /// <param name="parentTenantId">The parent tenant id.</param>
        /// <returns>Immediate child tenant details.</returns>
        public static Dictionary<string, TenantDetails> GetAllActiveImmediateChildTenants(string parentTenantId)
        {
            // Active-only variant; GetAllImmediateChildTenants below has no active filter.
            return ServiceLocator.Resolve<ITenantRelationService>().GetAllActiveImmediateChildTenants(parentTenantId);
        }

        /// <summary>
        /// Gets all the immediate child tenants by the given parent tenant id.
        /// </summary>
        /// <param name="parentTenantId">The parent tenant id.</param>
        /// <returns>Immediate child tenant details.</returns>
        public static Dictionary<string, TenantDetails> GetAllImmediateChildTenants(string parentTenantId)
        {
            // This uses GetServiceImplementation with an as-cast instead of Resolve, so a
            // registration of the wrong type becomes a null before the call.
            return
                (ServiceLocator.GetServiceImplementation(typeof(ITenantRelationService)) as ITenantRelationService).GetAllImmediateChildTenants(parentTenantId);
        }

        /// <summary>
        /// Get all parent to child tenant list 
        /// </summary>
        /// <param name="parentTenantId">The parent tenant id.</param>
        /// <returns>The tenant details.</returns>
        public static Dictionary<string, TenantDetails> GetAllChildTenants(string parentTenantId)
        {
            // Same as-cast lookup as GetAllImmediateChildTenants.
            return
                (ServiceLocator.GetServiceImplementation(typeof(ITenantRelationService)) as ITenantRelationService).GetAllChildTenants(parentTenantId);
        }

        /// <summary>
        /// Get child tenant hierarchy
        /// </summary>
        public static Dictionary<string, TenantDetails> GetChildTenantHierarchy(string parentTenantId)
        {
            // Forwarded unchanged; how the hierarchy is walked is up to the service.
            return ServiceLocator.Resolve<ITenantRelationService>().GetChildTenantHierarchy(parentTenantId);
        }

        /// <summary>
        /// Gets all skip level child tenants.
        /// </summary>
        public static Dictionary<string, TenantDetails> GetAllSkipLevelChildTenants(string parentTenantId)
        {
            // Forwarded unchanged to the service.
            return ServiceLocator.Resolve<ITenantRelationService>().GetAllSkipLevelChildTenants(parentTenantId);
        }

        /// <summary>
        /// Get all parent immediate to upto root tenant
        /// </summary>
        /// <param name="childTenantId">The child tenant id.</param>
        /// <returns>The tenant details.</returns>
        public static TenantDetails GetParentTenant(string childTenantId)
        {
            // Returns one TenantDetails, unlike GetAllParentTenants, which returns a dictionary.
            return ServiceLocator.Resolve<ITenantRelationService>().GetParentTenant(childTenantId);
        }

        /// <summary>
        /// Gets the parent tenant in hierarchy.
        /// </summary>
        /// <param name="childTenantId">The child tenant id.</param>
        public static TenantDetails GetParentTenantInHierarchy(string childTenantId)
        {
            // A separate service call from GetParentTenant.
            return ServiceLocator.Resolve<ITenantRelationService>().GetParentTenantInHierarchy(childTenantId);
        }

        /// <summary>
        /// Get all parent to root tenant list
        /// </summary>
        /// <param name="childTenantId">The child tenant id.</param>
        /// <returns>The tenant details.</returns>
        public static Dictionary<string, TenantDetails> GetAllParentTenants(string childTenantId)
        {
            // The whole chain of ancestors comes back as a dictionary.
            return ServiceLocator.Resolve<ITenantRelationService>().GetAllParentTenants(childTenantId);
        }

        /// <summary>
        /// Disassociate the tenants relationship.
        /// </summary>
        /// <param name="parentTenantId">The parent tenant id.</param>
        /// <param name="childTenantId">The child tenant id.</param>
        public static void DisassociateTenantRelationShip(string parentTenantId, string childTenantId)
        {
            // Selects the link by its parent and child pair; the overload below selects it by
            // mapping id.
            ServiceLocator.Resolve<ITenantRelationService>().DisassociateTenantRelationShip(parentTenantId, childTenantId);
        }

        /// <summary>
        /// Disassociate the tenants relationship.
        /// </summary>
        /// <param name="mappingId">The mapping id.</param>
        public static void DisassociateTenantRelationShip(string mappingId)
        {
            // Selects the link by mapping id.
            ServiceLocator.Resolve<ITenantRelationService>().DisassociateTenantRelationShip(mappingId);
        }

        /// <summary>
        /// Get the child tenant count for each tenant in the list.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns>Child tenant count</returns>
        public static Dictionary<Guid, int> GetAllChildTenantsCount(Guid[] tenantIds)
        {
            // Keyed by Guid, while the other calls here use string ids.
            return ServiceLocator.Resolve<ITenantRelationService>().GetAllChildTenantsCount(tenantIds);
        }
    }
}

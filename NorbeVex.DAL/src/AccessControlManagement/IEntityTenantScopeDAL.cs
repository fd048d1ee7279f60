using System.Collections.Generic;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.DAL.AccessControlManagement
{
    /// <summary>
    /// DAL for Entity Based Tenant Scope
    /// </summary>
    public interface IEntityTenantScopeDAL
    {
        /// <summary>
        /// Get Entity Tenant Scope for the Entity
        /// </summary>
        /// <param name="entityId">EntityId</param>
        /// <returns>EntityTenantScope</returns>
        EntityTenantScope GetEntityTenantScopeByEntity(string entityId, string tenantId);

        /// <summary>
        /// Get Default Entity Tenant Scope from Cello.EntityTenantScope for the Entity.
        /// </summary>
        /// <param name="entityId">EntityId</param>
        /// <returns>EntityTenantScope</returns>
        EntityTenantScope GetDefaultEntityTenantScope(string entityId);

        /// <summary>
        /// Get All Entity Tenant Scope
        /// </summary>
        /// <param name="tenantId">TenantID</param>
        /// <returns>Dictionary<CelloEntityId,EntityTenantScope></returns>
        Dictionary<string, EntityTenantScope> GetAllEntityTenantScope(string tenantId);

        /// <summary>
        /// Updates the Entity Tenant Scope
        /// </summary>
        /// <param name="tenantId">Tenant ID</param>
        /// <param name="entityTenantScopeList">List<EntityTenantScope></param>
        void UpdateEntityTenantScope(string tenantId, Dictionary<string, EntityTenantScope> entityTenantScopeList);
    }
}

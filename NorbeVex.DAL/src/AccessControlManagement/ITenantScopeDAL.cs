using System.Collections.Generic;
using System.Data.SqlClient;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model;

namespace NorbeVex.DAL.AccessControlManagement
{
    /// <summary>
    /// Contract for tenant access scopes and the tenant hierarchy used when checking cross-tenant
    /// access. The access checks take a FetchType together with an operational tenant, so the same
    /// entity and access tenant can yield different results under a different fetch type or
    /// operational tenant. The array overload of CheckTenantAccess returns one status per access
    /// tenant id, keyed by that id.
    /// </summary>
    public interface ITenantScopeDAL
    {
        #region Tenant Scope

        /// <summary>
        /// Add tenant scope
        /// </summary>
        /// <param name="tenantScope">tenant scope to add</param>
        void AddTenantScope(TenantScope tenantScope);

        /// <summary>
        /// Gets tenant scope
        /// </summary>
        /// <param name="tenantScopeId">tenant scope id</param>
        /// <returns>tenant scope</returns>
        TenantScope GetTenantScope(string tenantScopeId);

        /// <summary>
        /// Gets all tenant scope
        /// </summary>
        /// <returns>all tenant scopes</returns>
        Dictionary<string, TenantScope> GetAllTenantScope();

        /// <summary>
        /// Gets entity based tenant scope
        /// </summary>
        /// <param name="entityId">entity id</param>
        /// <returns>entity based tenant scope</returns>
        EntityBasedTenantScope GetEntityBasedTenantScope(string entityId);

        /// <summary>
        /// Gets all entity based tenant scope
        /// </summary>
        /// <returns>all entity based tenant scope</returns>
        Dictionary<string, EntityBasedTenantScope> GetAllEntityBasedTenantScope();

        /// <summary>
        /// Checks tenant access
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="accessTenantId">accessTenantId</param>
        /// <param name="fetchType">fetchType</param>
        /// <param name="operationalTenantId">operationalTenantId</param>
        /// <returns>tenanst access status</returns>
        bool CheckTenantAccess(string entityId, string accessTenantId, FetchType fetchType, string operationalTenantId);

        /// <summary>
        /// Checks tenant access for multiple tenant Ids
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="accessTenantIds">accessTenantIds</param>
        /// <param name="fetchType">fetchType</param>
        /// <param name="operationalTenantId">operationalTenantId</param>
        /// <returns>Dict<accessTenantIds,Status></returns>
        Dictionary<string, bool> CheckTenantAccess(string entityId, string[] accessTenantIds, FetchType fetchType, string operationalTenantId);

        /// <summary>
        /// gets tenant hierarchy
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <param name="fetchQueryType">fetchQueryType</param>
        /// <param name="operationalTenantId">operationalTenantId</param>
        /// <returns>Dict<TenantId, TenantDetails></returns>
        Dictionary<string, NorbeVex.Model.TenantManagement.TenantDetails> GetTenantHierarchy(string entityId, FetchType fetchQueryType, string operationalTenantId);
        #endregion
    }
}

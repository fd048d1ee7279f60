using System;
using System.Collections.Generic;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.DAL.TenantManagement
{
	/// <summary>
	/// ITenantRelationDAL
	/// </summary>
	public interface ITenantRelationDAL : IEntityDAL<TenantRelationMapping>
	{
		/// <summary>
		/// Gets all tenant relation types.
		/// </summary>
		/// <returns></returns>
		List<TenantRelationType> GetAllTenantRelationTypes();

		/// <summary>
		/// Gets the related tenants.
		/// </summary>
		/// <param name="parentTenantCode">The parent tenant code.</param>
		/// <returns></returns>
		List<TenantRelation> GetRelatedTenants(String parentTenantCode);

		/// <summary>
		/// Gets the parent tenant.
		/// </summary>
		/// <param name="childTenantId">The child tenant id.</param>
		/// <returns></returns>
		TenantDetails GetParentTenant(string childTenantId);

		/// <summary>
		/// Gets the parent tenant in hierarchy.
		/// </summary>
		/// <param name="childTenantId">The child tenant id.</param>
		/// <returns></returns>
		TenantDetails GetParentTenantInHierarchy(String childTenantId);

		/// <summary>
		/// Gets all parent tenants.
		/// </summary>
		/// <param name="childTenantId">The child tenant id.</param>
		/// <returns></returns>
		Dictionary<string, TenantDetails> GetAllParentTenants(string childTenantId);

		/// <summary>
		/// Gets the tenant relation.
		/// </summary>
		/// <param name="parentTenantId">The parent tenant id.</param>
		/// <param name="childTenantId">The child tenant id.</param>
		/// <returns></returns>
		TenantRelation GetTenantRelation(String parentTenantId, String childTenantId);

		/// <summary>
		/// Gets all active immediate child tenants.
		/// </summary>
		/// <param name="parentTenantId">The parent tenant id.</param>
		/// <returns></returns>
		Dictionary<string, TenantDetails> GetAllActiveImmediateChildTenants(string parentTenantId);

		/// <summary>
		/// Gets all immediate child tenants.
		/// </summary>
		/// <param name="parentTenantId">The parent tenant id.</param>
		/// <returns></returns>
		Dictionary<string, TenantDetails> GetAllImmediateChildTenants(string parentTenantId);

		/// <summary>
		/// Gets all skip level child tenants.
		/// </summary>
		/// <param name="parentTenantId">The parent tenant id.</param>
		/// <returns></returns>
		Dictionary<string, TenantDetails> GetAllSkipLevelChildTenants(string parentTenantId);

		/// <summary>
		/// Gets all child tenants.
		/// </summary>
		/// <param name="parentTenantId">The parent tenant id.</param>
		/// <returns></returns>
		Dictionary<string, TenantDetails> GetAllChildTenants(string parentTenantId);

		/// <summary>
		/// Gets the child tenants hierarchy.
		/// </summary>
		/// <param name="parentTenantId">The parent tenant id.</param>
		/// <returns></returns>
		Dictionary<string, TenantDetails> GetChildTenantHierarchy(string parentTenantId);

		/// <summary>
		/// Expands the tenant relation.
		/// </summary>
		/// <param name="mappingId">The mapping id.</param>
		/// <param name="childTenantId">The child tenant id.</param>
		void ExpandTenantRelation(String mappingId, String childTenantId);

		/// <summary>
		/// Deletes the network tenant relation expanded.
		/// </summary>
		/// <param name="mappingId">The mapping id.</param>
		void DeleteTenantRelationExpanded(String mappingId);

		/// <summary>
		/// Gets all child tenants count.
		/// </summary>
		/// <param name="tenantIds">The tenant ids.</param>
		/// <returns></returns>
		Dictionary<Guid, int> GetAllChildTenantsCount(Guid[] tenantIds);
	}
}

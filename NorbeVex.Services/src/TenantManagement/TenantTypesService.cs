/*
 * Reads tenant types and maps them to tenants or removes them, through the tenant types DAL's
 * Search, MapTenantTypes and DeleteTenantTypes calls. The unfiltered list is read from the DAL on
 * every call, while the per-tenant list goes through a cache keyed by the tenant id. The map and
 * delete methods remove a cache entry after a successful write, so the next read reloads. Cached
 * lists are cloned both when stored and when read, and DbException is wrapped in
 * TenantTypesException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.ServiceModel.Activation;
using NorbeVex.DAL;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
    /// External Service for Tenant Types. 
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class TenantTypesService : ITenantTypesService
    {
        private const string TenantTypeCacheKey = "TenantTypeCacheKey";

        /// <summary>
        /// Gets the list of Tenant Types.
        /// </summary>
        /// <returns>List of Tenant Types</returns>
        public List<TenantType> GetTenantTypes()
        {
            try
            {
                ITenantTypesDAL objTenantTypesDAL = DALImplementationFactory.Resolve<ITenantTypesDAL>();
                // Unlike the tenant overload, the condition sets no TenantId, and this path
                // neither reads nor writes the cache.
                DataSearchRequest request = new DataSearchRequest(new TenantTypeSearchCondition(), null, null);
                Dictionary<string, TenantType> searchResult = objTenantTypesDAL.Search(request);
                
                // Only the dictionary's values are returned; a null search result gives null,
                // while an empty one gives an empty list.
                return (searchResult != null) ? searchResult.Values.ToList() : null;
            }
            catch (DbException dbex)
            {
                throw new TenantTypesException("Exception occurred while getting the tenant types", dbex);
            }
        }

        /// <summary>
        /// Gets the tenant types.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>List of Tenant Types of the tenant</returns>
        public List<TenantType> GetTenantTypes(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                List<TenantType> tenantTypes = GetFromCache(tenantId);

                if (tenantTypes == null)
                {
                    ITenantTypesDAL objTenantTypesDAL = DALImplementationFactory.Resolve<ITenantTypesDAL>();
                    DataSearchRequest request = new DataSearchRequest(new TenantTypeSearchCondition() { TenantId = tenantId }, null, null);
                    Dictionary<string, TenantType> searchResult = objTenantTypesDAL.Search(request);

                    // Only a non-empty result is cached; when the search finds nothing, null is
                    // returned and the next call queries the DAL again.
                    if (searchResult != null && searchResult.Count > 0)
                    {
                        tenantTypes = searchResult.Values.ToList();
                        AddToCache(tenantTypes, tenantId);
                    }
                }
                return tenantTypes;
            }
            catch (DbException dbex)
            {
                throw new TenantTypesException("Exception occurred while getting the tenant types", dbex);
            }
        }
        /// <summary>
        /// Maps the tenant types to tenant.
        /// </summary>
        /// <param name="tenantCode">Tenant's unique code</param>
        /// <param name="tenantTypes">Tenant Types' ID.</param>
        public void MapTenantTypesToTenant(string tenantCode, string[] tenantTypes)
        {
            Guard.NullOrEmpty("tenantCode", tenantCode);

            try
            {
                ITenantTypesDAL objTenantTypesDAL = DALImplementationFactory.Resolve<ITenantTypesDAL>();
                objTenantTypesDAL.MapTenantTypes(tenantCode, tenantTypes);
                // Runs only after MapTenantTypes returns; if the DAL throws, the cached list is
                // left in place.
                RemoveFromCache(tenantCode);
            }
            catch (DbException dbex)
            {
                throw new TenantTypesException("Exception occurred while mapping the tenant types to the tenant", dbex);
            }
        }
        /// <summary>
        /// Deletes the tenant types from tenant.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        public void DeleteTenantTypesFromTenant(string tenantCode)
        {
            Guard.NullOrEmpty("tenantCode", tenantCode);

            try
            {
                ITenantTypesDAL objTenantTypesDAL = DALImplementationFactory.Resolve<ITenantTypesDAL>();
                objTenantTypesDAL.DeleteTenantTypes(tenantCode);
                // Clears the cached list once the delete succeeds, so a later GetTenantTypes read
                // goes back to the DAL.
                RemoveFromCache(tenantCode);
            }
            catch (DbException dbex)
            {
                throw new TenantTypesException("Exception occurred while deleting the tenant types from the tenant", dbex);
            }
        }
        /// <summary>
        /// The list is cloned before it is stored, so the caller's list and the cached one can
        /// change independently. The key is the constant plus the tenant id, upper-cased: tenant
        /// "abc" gives "TENANTTYPECACHEKEYABC", so ids differing only in case share one entry.
        /// </summary>
        internal static void AddToCache(List<TenantType> entity, string tenantId)
        {
            if (entity == null)
            {
                return;
            }
            CelloCacheManager.AddToCache((TenantTypeCacheKey + tenantId).ToUpperInvariant(), BinaryCloneUtility.Clone(entity));
        }

        /// <summary>
        /// Uses the same key rule as AddToCache and returns a clone of the cached list.
        /// </summary>
        internal static List<TenantType> GetFromCache(string tenantId)
        {
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData((TenantTypeCacheKey + tenantId).ToUpperInvariant()) as List<TenantType>);
        }

        /// <summary>
        /// Uses the same key rule, so it must be given the same string the entry was added with.
        /// </summary>
        internal static void RemoveFromCache(string tenantId)
        {
            CelloCacheManager.RemoveFromCache((TenantTypeCacheKey + tenantId).ToUpperInvariant());
        }
    }
}

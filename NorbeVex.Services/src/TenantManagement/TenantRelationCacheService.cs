using NorbeVex.Library;
using System;
using System.Collections.Generic;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
    /// Cache service for TenantRelation management module
    /// </summary>
    internal static class TenantRelationCacheService
    {
        /// <summary>
        /// Remove cache data at relations module
        /// </summary>
        internal static void ClearAllRelationCache()
        {
            //Removing the outer level cache
            RemoveParentTenantCache();
            // Each removal reads its own index list of keys, so the order between groups does not
            // matter. Each group clears only keys that were recorded through its add method.
            RemoveParentTenantHierarchyCache();
            RemoveChildTenantHierarchyCache();
            RemoveImmediateChildTenantsCache();

            //Removing the changes made in sub level caches.
            RemoveAllParentTenantCache();
            // The tenant relations cache and the all-parent-tenant cache share the index key
            // "AllParentTenantCacheKey", so whichever of them runs first removes the other's
            // entries too.
            RemoveAllChildTenantsCache();
            RemoveAllImmediateChildTenantsCache();
            RemoveAllSkipLevelChildTenantsCache();

            //Remove enumeration caches
            RemoveTenantRelationsCache();
            // Mapping entries are tracked in their own index list, so only mappings added through
            // AddTenantMappingToCache are removed here.
            RemoveTenantMappingCache();
            RemoveRelationTypesCache();
        }

        /// <summary>
        /// Adds RelationTypes to cache
        /// </summary>
        /// <param name="relationTypes">Relation type list</param>
        internal static void AddRelationTypesToCache(List<TenantRelationType> relationTypes)
        {
            // A null list is ignored, so the previous cached value, if any, stays in place.
            if (relationTypes == null)
            {
                return;
            }

            // A clone is stored, so later changes to the caller's list do not reach the cached
            // copy.
            CelloCacheManager.AddToCache("RelationTypesCacheKey", BinaryCloneUtility.Clone(relationTypes));
        }

        /// <summary>
        /// Gets relation types from cache
        /// </summary>
        /// <returns>list of TenantRelationType</returns>
        internal static List<TenantRelationType> GetRelationTypesFromCache()
        {
            // The clone keeps callers from mutating the cached list. A cache miss yields whatever
            // Clone returns for null.
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData("RelationTypesCacheKey") as List<TenantRelationType>);
        }

        /// <summary>
        /// This method removes the relationTypes cache
        /// </summary>
        internal static void RemoveRelationTypesCache()
        {
            CelloCacheManager.RemoveFromCache("RelationTypesCacheKey");
        }

        /// <summary>
        /// Adds parent tenant data to cache
        /// </summary>
        /// <param name="childTenantId">Child tenant id</param>
        /// <param name="tenantDetails">Parent tenant data</param>
        internal static void AddParentTenantToCache(string childTenantId, TenantDetails tenantDetails)
        {
            if (tenantDetails == null)
            {
                return;
            }

            // Keys are upper-cased, so child ids differing only in case share one entry.
            string tenantCacheId = ("ParentTenantCacheKey" + childTenantId).ToUpperInvariant();

            CelloCacheManager.AddToCacheWithAutoRefresh(tenantCacheId, BinaryCloneUtility.Clone(tenantDetails));

            // The index list records every per-child key so that RemoveParentTenantCache can find
            // them all. Two writers racing here can lose each other's additions.
            List<string> parentTenantCache = CelloCacheManager.GetData("ParentTenantCacheKey") as List<string>;
            if (parentTenantCache == null)
            {
                parentTenantCache = new List<string>();
            }

            // The Contains check keeps one index entry per key when the same child is cached
            // again.
            if (!parentTenantCache.Contains(tenantCacheId))
            {
                parentTenantCache.Add(tenantCacheId);
            }

            CelloCacheManager.AddToCacheWithAutoRefresh("ParentTenantCacheKey", parentTenantCache);
        }

        /// <summary>
        /// Gets parent tenant data from cache
        /// </summary> 
        /// <param name="childTenantId">Child Tenant Id</param>
        /// <returns>Tenant Details</returns>
        internal static TenantDetails GetParentTenantFromCache(string childTenantId)
        {
            // The key must be built exactly as in AddParentTenantToCache, with the same prefix and
            // upper-casing, or lookups always miss.
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData(("ParentTenantCacheKey" + childTenantId).ToUpperInvariant()) as TenantDetails);
        }

        /// <summary>
        /// Removes ParentTenant cache data
        /// </summary>
        internal static void RemoveParentTenantCache()
        {
            // Entries never recorded in the index, such as ones whose index list was evicted, are
            // not removed here.
            List<string> parentTenantCache = CelloCacheManager.GetData("ParentTenantCacheKey") as List<string>;

            if (parentTenantCache != null)
            {
                foreach (string key in parentTenantCache)
                {
                    CelloCacheManager.RemoveFromCache(key);
                }

                CelloCacheManager.RemoveFromCache("ParentTenantCacheKey");
            }
        }

        /// <summary>
        /// Adds parent tenant Hierarchy data to cache
        /// </summary>
        /// <param name="childTenantId">Child tenant id</param>
        /// <param name="tenantDetails">Parent tenant data</param>
        internal static void AddParentTenantHierarchyToCache(string childTenantId, TenantDetails tenantDetails)
        {
            if (tenantDetails == null)
            {
                return;
            }

            // The prefix has a lowercase "h", but upper-casing makes that irrelevant. It differs
            // from "ParentTenantCacheKey" only in the word hierarchy, so the two never collide.
            string tenantCacheId = ("ParentTenanthierarchyCacheKey" + childTenantId).ToUpperInvariant();

            CelloCacheManager.AddToCacheWithAutoRefresh(tenantCacheId, BinaryCloneUtility.Clone(tenantDetails));

            List<string> parentTenantCache = CelloCacheManager.GetData("ParentTenanthierarchyCacheKey") as List<string>;
            if (parentTenantCache == null)
            {
                parentTenantCache = new List<string>();
            }

            if (!parentTenantCache.Contains(tenantCacheId))
            {
                parentTenantCache.Add(tenantCacheId);
            }

            CelloCacheManager.AddToCacheWithAutoRefresh("ParentTenanthierarchyCacheKey", parentTenantCache);
        }

        /// <summary>
        /// Gets parent tenant data from cache
        /// </summary>
        /// <param name="childTenantId">Child Tenant Id</param>
        /// <returns>Tenant Details</returns>
        internal static TenantDetails GetParentTenantHierarchyFromCache(string childTenantId)
        {
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData(("ParentTenanthierarchyCacheKey" + childTenantId).ToUpperInvariant()) as TenantDetails);
        }

        /// <summary>
        /// Removes ParentTenantHierarchy cache data
        /// </summary>
        internal static void RemoveParentTenantHierarchyCache()
        {
            List<string> parentTenantCache = CelloCacheManager.GetData("ParentTenanthierarchyCacheKey") as List<string>;

            if (parentTenantCache != null)
            {
                foreach (string key in parentTenantCache)
                {
                    CelloCacheManager.RemoveFromCache(key);
                }

                CelloCacheManager.RemoveFromCache("ParentTenanthierarchyCacheKey");
            }
        }

        /// <summary>
        /// Adds Tenant Relation cache
        /// </summary>
        /// <param name="parentTenantCode">Tenant Id</param>
        /// <param name="tenantRelations">TenantRelations list</param>
        internal static void AddTenantRelationsToCache(string parentTenantCode, List<TenantRelation> tenantRelations)
        {
            // An empty list is not cached, so a tenant with no relations is looked up again on
            // every call.
            if (tenantRelations == null || tenantRelations.Count == 0)
            {
                return;
            }

            string tenantCacheId = ("AllParentTenantCacheKey" + parentTenantCode).ToUpperInvariant();

            // Unlike the other adds, the list is stored without cloning, so the caller and the
            // cache share one instance.
            CelloCacheManager.AddToCacheWithAutoRefresh(tenantCacheId, tenantRelations);

            List<string> tenantRelationsCache = CelloCacheManager.GetData("AllParentTenantCacheKey") as List<string>;
            if (tenantRelationsCache == null)
            {
                tenantRelationsCache = new List<string>();
            }

            if (!tenantRelationsCache.Contains(tenantCacheId))
            {
                tenantRelationsCache.Add(tenantCacheId);
            }

            CelloCacheManager.AddToCacheWithAutoRefresh("AllParentTenantCacheKey", tenantRelationsCache);
        }

        /// <summary>
        /// Gets related tenants from cache
        /// </summary>
        /// <param name="parentTenantCode">Tenant Id</param> 
        /// <returns>List of TenantRelation</returns>
        internal static List<TenantRelation> GetRelatedTenantsFromCache(string parentTenantCode)
        {
            // The cached list is returned without cloning, and changes to it alter the cached
            // data.
            return CelloCacheManager.GetData(("AllParentTenantCacheKey" + parentTenantCode).ToUpperInvariant()) as List<TenantRelation>;
        }

        /// <summary>
        /// Removes Tenant Relation cache data
        /// </summary>
        internal static void RemoveTenantRelationsCache()
        {
            List<string> tenantRelationsCache = CelloCacheManager.GetData("AllParentTenantCacheKey") as List<string>;

            if (tenantRelationsCache != null)
            {
                foreach (string key in tenantRelationsCache)
                {
                    CelloCacheManager.RemoveFromCache(key);
                }

                CelloCacheManager.RemoveFromCache("AllParentTenantCacheKey");
            }
        }

        /// <summary>
        /// Adds tenant mapping data to cache
        /// </summary>
        /// <param name="relationMappingID">TenantRelationMappingID</param>
        /// <param name="mapping">TenantMapping mdoel</param>
        internal static void AddTenantMappingToCache(string relationMappingID, TenantRelationMapping mapping)
        {
            if (mapping == null)
            {
                return;
            }

            string tenantCacheId = ("TenantMappingCacheKey" + relationMappingID).ToUpperInvariant();

            // The mapping is stored by reference, not cloned.
            CelloCacheManager.AddToCacheWithAutoRefresh(tenantCacheId, mapping);

            List<string> tenantMappingCache = CelloCacheManager.GetData("TenantMappingCacheKey") as List<string>;
            if (tenantMappingCache == null)
            {
                tenantMappingCache = new List<string>();
            }

            if (!tenantMappingCache.Contains(tenantCacheId))
            {
                tenantMappingCache.Add(tenantCacheId);
            }

            CelloCacheManager.AddToCacheWithAutoRefresh("TenantMappingCacheKey", tenantMappingCache);
        }

        /// <summary>
        /// Gets Tenant Mapping from cache
        /// </summary>
        /// <param name="relationMappingID">TenantRelationMappingID</param>
        /// <returns>TenantRelationMapping</returns>
        internal static TenantRelationMapping GetTenantMappingFromCache(string relationMappingID)
        {
            // The mapping is returned by reference, so callers must not modify it.
            return CelloCacheManager.GetData(("TenantMappingCacheKey" + relationMappingID).ToUpperInvariant()) as TenantRelationMapping;
        }

        /// <summary>
        /// Removes TenantMapping cache
        /// </summary>
        internal static void RemoveTenantMappingCache()
        {
            List<string> tenantMappingCache = CelloCacheManager.GetData("TenantMappingCacheKey") as List<string>;

            if (tenantMappingCache != null)
            {
                foreach (string key in tenantMappingCache)
                {
                    CelloCacheManager.RemoveFromCache(key);
                }

                CelloCacheManager.RemoveFromCache("TenantMappingCacheKey");
            }
        }

        /// <summary>
        /// Adds all parent tenant cache
        /// </summary>
        /// <param name="childTenantId">Child tenant id</param>
        /// <param name="parentTenants">Parent tenant details keyed data</param>
        internal static void AddAllParentTenantToCache(string childTenantId, Dictionary<string, TenantDetails> parentTenants)
        {
            // Shares its key prefix and index with the tenant relations cache, so clearing either
            // clears both.
            AddTenantDetailsDictToCache("AllParentTenantCacheKey", childTenantId, parentTenants);
        }

        /// <summary>
        /// Gets all parent tenant details from cache
        /// </summary>
        /// <param name="childTenantId">Child tenant id</param>
        /// <returns>Dictionary of tenant details</returns>
        internal static Dictionary<string, TenantDetails> GetAllParentTenantFromCache(string childTenantId)
        {
            return GetTenantDetailsDictFromCache("AllParentTenantCacheKey", childTenantId);
        }

        /// <summary>
        /// Removes AllParentTenant cache data
        /// </summary>
        internal static void RemoveAllParentTenantCache()
        {
            RemoveAllKeysFromCache("AllParentTenantCacheKey");
        }


        /// <summary>
        /// Adds all Child Tenants cache
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="tenants">Related tenant details keyed data</param>
        internal static void AddAllChildTenantsToCache(string tenantId, Dictionary<string, TenantDetails> tenants)
        {
            AddTenantDetailsDictToCache("AllChildTenantsCacheKey", tenantId, tenants);
        }

        /// <summary>
        /// Gets ChildTenant details from cache
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Dictionary of tenant details</returns>
        internal static Dictionary<string, TenantDetails> GetAllChildTenantsFromCache(string tenantId)
        {
            return GetTenantDetailsDictFromCache("AllChildTenantsCacheKey", tenantId);
        }

        /// <summary>
        /// Removes AllChildTenants cache data
        /// </summary>
        internal static void RemoveAllChildTenantsCache()
        {
            RemoveAllKeysFromCache("AllChildTenantsCacheKey");
        }

        /// <summary>
        /// Adds all Immediate Tenants cache
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="tenants">Related tenant details keyed data</param>
        internal static void AddAllImmediateChildTenantsToCache(string tenantId, Dictionary<string, TenantDetails> tenants)
        {
            AddTenantDetailsDictToCache("AllImmediateChildTenantsCacheKey", tenantId, tenants);
        }

        /// <summary>
        /// Gets ImmediateChildTenant details from cache
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Dictionary of tenant details</returns>
        internal static Dictionary<string, TenantDetails> GetAllImmediateChildTenantsFromCache(string tenantId)
        {
            return GetTenantDetailsDictFromCache("AllImmediateChildTenantsCacheKey", tenantId);
        }

        /// <summary>
        /// Removes AllImmediateChildTenants cache data
        /// </summary>
        internal static void RemoveAllImmediateChildTenantsCache()
        {
            RemoveAllKeysFromCache("AllImmediateChildTenantsCacheKey");
            // This also drops the entry for the current user's tenant directly, even if it is
            // missing from the index list.
            CelloCacheManager.RemoveFromCache(("AllImmediateChildTenantsCacheKey" + UserIdentity.TenantID).ToUpperInvariant());
        }

        /// <summary>
        /// Adds all Immediate Tenants cache
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="tenants">Related tenant details keyed data</param>
        internal static void AddImmediateChildTenantsToCache(string tenantId, Dictionary<string, TenantDetails> tenants)
        {
            AddTenantDetailsDictToCache("ImmediateChildTenantsCacheKey", tenantId, tenants);
        }

        /// <summary>
        /// Gets ImmediateChildTenant details from cache
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Dictionary of tenant details</returns>
        internal static Dictionary<string, TenantDetails> GetImmediateChildTenantsFromCache(string tenantId)
        {
            return GetTenantDetailsDictFromCache("ImmediateChildTenantsCacheKey", tenantId);
        }

        /// <summary>
        /// Removes ImmediateChildTenants cache data
        /// </summary>
        internal static void RemoveImmediateChildTenantsCache()
        {
            RemoveAllKeysFromCache("ImmediateChildTenantsCacheKey");
        }

        /// <summary>
        /// Adds all Skip Level Child Tenants cache
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="tenants">Related tenant details keyed data</param>
        internal static void AddAllSkipLevelChildTenantsToCache(string tenantId, Dictionary<string, TenantDetails> tenants)
        {
            AddTenantDetailsDictToCache("AllSkipLevelChildTenantsCacheKey", tenantId, tenants);
        }

        /// <summary>
        /// Gets Skip Level ChildTenant details from cache
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>Dictionary of tenant details</returns>
        internal static Dictionary<string, TenantDetails> GetAllSkipLevelChildTenantsFromCache(string tenantId)
        {
            return GetTenantDetailsDictFromCache("AllSkipLevelChildTenantsCacheKey", tenantId);
        }

        /// <summary>
        /// Removes All Skip Level Child Tenants cache data
        /// </summary>
        internal static void RemoveAllSkipLevelChildTenantsCache()
        {
            RemoveAllKeysFromCache("AllSkipLevelChildTenantsCacheKey");
        }

        /// <summary>
        /// Adds all immediate Child Tenants cache
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="tenants">Related tenant details keyed data</param>
        internal static void AddChildTenantHierarchyToCache(string tenantId, Dictionary<string, TenantDetails> tenants)
        {
            AddTenantDetailsDictToCache("ChildTenantHierarchyCacheKey", tenantId, tenants);
        }

        /// <summary>
        /// Gets all immediate Child Tenants from cache
        /// </summary>
        /// <param name="tenantId">Child Tenant id</param> 
        /// <returns>Dictionary of tenant details</returns> 
        internal static Dictionary<string, TenantDetails> GetChildTenantHierarchyFromCache(string tenantId)
        {
            return GetTenantDetailsDictFromCache("ChildTenantHierarchyCacheKey", tenantId);
        }

        /// <summary>
        /// Removes all Immediate Child Tenants cache data
        /// </summary>
        internal static void RemoveChildTenantHierarchyCache()
        {
            RemoveAllKeysFromCache("ChildTenantHierarchyCacheKey");
        }

        /// <summary>
        /// Shared pattern for dictionary caches: store a clone under prefix+id, then record that
        /// key in the index list held under the bare prefix. Example: prefix
        /// "ChildTenantHierarchyCacheKey" with id "t1" gives the key
        /// "CHILDTENANTHIERARCHYCACHEKEYT1".
        /// </summary>
        private static void AddTenantDetailsDictToCache(string cacheKey, string tenantId, Dictionary<string, TenantDetails> tenantDetails)
        {
            // An empty id is rejected, because it would produce a key that only a bare-prefix
            // lookup could match.
            if (tenantDetails == null || tenantDetails.Count == 0 || string.IsNullOrEmpty(tenantId))
            {
                return;
            }

            string tenantCacheId = (cacheKey + tenantId).ToUpperInvariant();

            CelloCacheManager.AddToCacheWithAutoRefresh(tenantCacheId, BinaryCloneUtility.Clone(tenantDetails));

            // The index is read before the write and then saved back, so concurrent adds can drop
            // each other's keys from it.
            List<string> parentTenantCache = CelloCacheManager.GetData(cacheKey) as List<string>;
            if (parentTenantCache == null)
            {
                parentTenantCache = new List<string>();
            }

            if (!parentTenantCache.Contains(tenantCacheId))
            {
                parentTenantCache.Add(tenantCacheId);
            }

            CelloCacheManager.AddToCacheWithAutoRefresh(cacheKey, parentTenantCache);
        }

        private static Dictionary<string, TenantDetails> GetTenantDetailsDictFromCache(string cacheKey, string tenantId)
        {
            // Must build the key exactly as AddTenantDetailsDictToCache does, so reads and writes
            // agree.
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData((cacheKey + tenantId).ToUpperInvariant()) as Dictionary<string, TenantDetails>);
        }

        private static void RemoveAllKeysFromCache(string cacheKey)
        {
            // Removes each indexed entry before the index itself, so nothing indexed is left
            // without a record of its key.
            List<string> parentTenantCache = CelloCacheManager.GetData(cacheKey) as List<string>;

            if (parentTenantCache != null)
            {
                foreach (string key in parentTenantCache)
                {
                    CelloCacheManager.RemoveFromCache(key);
                }

                CelloCacheManager.RemoveFromCache(cacheKey);
            }
        }
    }
}

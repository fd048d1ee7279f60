using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.WorkFlow.Model;
namespace NorbeVex.WorkFlow.Service
{
    /// <summary>
    /// Handles the cache wrapper for workflow models.
    /// </summary>
    internal static class WorkflowCacheService
    {
        /// <summary>
        /// This key holds the index list of every per-model key so ClearCache can remove them all.
        /// </summary>
        private const string CacheKey = "CelloWorkflowCache";

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public static void ClearCache()
        {
            //  Get all the Cached items
            List<string> keyList = CelloCacheManager.GetData(CacheKey) as List<string>;

            //  If Cache present remove all the items
            if (keyList != null && keyList.Count > 0)
            {
                foreach (string key in keyList)
                {
                    CelloCacheManager.RemoveFromCache(key);
                }

                // The index is removed after its entries so a partial failure leaves the remaining
                // keys still listed.
                CelloCacheManager.RemoveFromCache(CacheKey);
            }
        }

        /// <summary>
        /// Adds to cache.
        /// </summary>
        /// <param name="wfModel">The wf model.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="filterId">The filter Id.</param>
        public static void AddToCache(WorkflowModel wfModel, string tenantId, string filterId)
        {
            if (null == wfModel || string.IsNullOrEmpty(tenantId))
                return;
            // Example: model 7, tenant T1 and filter F give "CelloWorkflowCache_7_T1_F"; a null
            // filter leaves the key ending in "_".
            string cacheKey = "CelloWorkflowCache_" + wfModel.Id.ToString() + "_" + tenantId + "_" + filterId;

            CelloCacheManager.AddToCache(cacheKey, wfModel);

            // First level cache
            List<string> keyList = CelloCacheManager.GetData(CacheKey) as List<string>;

            if (null == keyList)
                keyList = new List<string>();

            // The index is written back only when the key is new, so re-adding a model does not
            // duplicate its entry.
            if (!keyList.Contains(cacheKey))
            {
                keyList.Add(cacheKey);
                CelloCacheManager.AddToCache(CacheKey, keyList);
            }
        }

        /// <summary>
        /// Gets from cache.
        /// </summary>
        /// <param name="workflowModelId">The workflow model id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="filterId">The filter Id.</param>
        public static WorkflowModel GetFromCache(string workflowModelId, string tenantId, string filterId)
        {
            // The key must be built exactly as in AddToCache, or a lookup misses entries that are
            // actually stored.
            return (string.IsNullOrEmpty(workflowModelId) || string.IsNullOrEmpty(tenantId ))? null : CelloCacheManager.GetData("CelloWorkflowCache_" + workflowModelId + "_" + tenantId + "_" + filterId) as WorkflowModel;
        }

        /// <summary>
        /// Removes from cache.
        /// </summary>
        /// <param name="workflowModelId">The workflow model id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="filterId">The filter Id.</param>
        public static void RemoveFromCache(string workflowModelId, string tenantId, string filterId)
        {
            if (string.IsNullOrEmpty(workflowModelId) || string.IsNullOrEmpty(tenantId ))
                return;

            string cacheKey = "CelloWorkflowCache_" + workflowModelId + "_" + tenantId + "_" + filterId;

            CelloCacheManager.RemoveFromCache(cacheKey);

            // First level cache
            List<string> keyList = CelloCacheManager.GetData(CacheKey) as List<string>;

            // If first level cache found, remove the key
            if (keyList != null && keyList.Contains(cacheKey))
            {
                keyList.Remove(cacheKey);
                // The shortened index is stored again so the cache holds the updated list under
                // the same key.
                CelloCacheManager.AddToCache(CacheKey, keyList);
            }
        }
    }
}

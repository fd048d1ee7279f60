#region using 
using System;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.Library;
using System.Collections.Generic;
#endregion
namespace NorbeVex.QueryBuilderLibrary.Services
{
    /// <summary>
    /// Service class for GlobalQueryCache - exposes the cache operations for global queries as a service
    /// Since the global querys were getting puled on intitial page load we need to get it from cache
    /// </summary>
    internal class GlobalQueryCacheService
    {
        #region Private members

        //Constant to be used for cache key 
        private const string GlobalQueryCacheKey = "GlobalQueryCache";

        #endregion

        #region Internal methods

        /// <summary>
        /// Adds all global queries to cache.
        /// </summary>
        /// <param name="globalQueries">The global queries.</param>
        internal static void AddAllGlobalQueriesToCache(Dictionary<string, QueryDetails> globalQueries)
        {
            if (globalQueries != null && globalQueries.Count > 0)
            {
                // The key is cleared first so the given dictionary replaces whatever was stored;
                // null or empty input leaves the cache untouched.
                CacheManager.RemoveFromCache(GlobalQueryCacheKey);
                CacheManager.AddToCache(GlobalQueryCacheKey, globalQueries);
            }
        }
        /// <summary>
        /// Get all global queries from cache
        /// </summary>
        internal static Dictionary<string, QueryDetails> GetAllGlobalQueries()
        {
          
            Dictionary<string, QueryDetails> queryDetailsList = (Dictionary<string, QueryDetails>)CacheManager.GetData(GlobalQueryCacheKey);

            // An empty dictionary counts as no cache, so callers get null for both missing and
            // empty.
            if (queryDetailsList != null && queryDetailsList.Count >= 1)
            {
                return queryDetailsList;
            }

            return null;
        }

        /// <summary>
        /// Adds the global query to cache.
        /// </summary>
        /// <param name="globalQuery">The global query.</param>
        internal static void AddGlobalQueryToCache(QueryDetails globalQuery)
        {
            // Only queries flagged as global are cached; anything else is ignored.
            if (globalQuery == null || !globalQuery.IsGlobal)
            {
                return;
            }

            Dictionary<string, QueryDetails> queryDetailsList = (Dictionary<string, QueryDetails>)CacheManager.GetData(GlobalQueryCacheKey);
            
            if (queryDetailsList == null || queryDetailsList.Count < 1)
            {
                // The new dictionary uses the default case-sensitive comparer, so case-insensitive
                // matching relies on the loops below.
                CacheManager.AddToCache(GlobalQueryCacheKey, new Dictionary<string, QueryDetails>() { { globalQuery.Identifier, globalQuery } });
                return;
            }

            bool isExists = false;
            foreach (KeyValuePair<string, QueryDetails> queryDetails in queryDetailsList)
            {
                // Matching ignores case, so "Abc" replaces an entry stored as "ABC" rather than
                // adding a second one.
                if (queryDetails.Key.Equals(globalQuery.Identifier, StringComparison.OrdinalIgnoreCase))
                {
                    // The existing key keeps its stored casing and only its value is replaced; the
                    // break leaves the loop before the enumerator resumes over the changed
                    // dictionary.
                    queryDetailsList[queryDetails.Key] = globalQuery;
                    isExists = true;
                    break;
                }
            }

            if (!isExists)
            {
                queryDetailsList.Add(globalQuery.Identifier, globalQuery);
            }
            AddAllGlobalQueriesToCache(queryDetailsList);
        }

        /// <summary>
        /// Removes the global query from cache.
        /// </summary>
        /// <param name="globalQueryId">The global query id.</param>
        internal static void RemoveGlobalQueryFromCache(string globalQueryId)
        {
            if (string.IsNullOrEmpty(globalQueryId))
            {
                return;
            }

            Dictionary<string, QueryDetails> queryDetailsList = (Dictionary<string, QueryDetails>)CacheManager.GetData(GlobalQueryCacheKey);

            if (queryDetailsList == null || queryDetailsList.Count < 1)
            {
                return;
            }

            foreach (KeyValuePair<string, QueryDetails> queryDetails in queryDetailsList)
            {
                if (queryDetails.Key.Equals(globalQueryId, StringComparison.OrdinalIgnoreCase))
                {
                    // Break right after Remove so the foreach never continues over the modified
                    // dictionary.
                    queryDetailsList.Remove(queryDetails.Key);
                    break;
                }
            }

            // If this removed the last query, the emptied dictionary is not stored again, because
            // the add step skips empty input.
            AddAllGlobalQueriesToCache(queryDetailsList);
        }

        #endregion
    }
}

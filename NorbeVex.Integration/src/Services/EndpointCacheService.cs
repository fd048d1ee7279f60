/*
 * Caches endpoint metadata in CelloCacheManager under two keys per endpoint, one built from the id
 * and one from name plus tenant id. Both keys start with a fixed prefix and are upper-cased, so
 * lookups ignore case. Add also records each key it writes in a list stored under the prefix
 * itself, and Clear walks that list to evict every endpoint at once.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using NorbeVex.Library;

#endregion

namespace NorbeVex.Integration.Services
{
    /// <summary>
    /// This class is used to cache endpoint meta deta.
    /// </summary>
    public static class EndpointCacheService
    {
        /// <summary>
        /// The prefix of every endpoint key, and also the key under which the list of written keys
        /// is stored.
        /// </summary>
        private const string CacheKey = "CelloServiceEndpointCacheRegion";

        /// <summary>
        /// Gets the endpoint cache for the given endpoint id.
        /// </summary>
        internal static CelloServiceEndpoint Get(string id)
        {
            // E.g. id ab12 gives the key CELLOSERVICEENDPOINTCACHEREGIONAB12.
            string key = (CacheKey + id).ToUpperInvariant();
            return (CelloCacheManager.GetData(key) as CelloServiceEndpoint).Clone<CelloServiceEndpoint>();
        }

        /// <summary>
        /// Gets the endpoint cache for the given endpoint name.
        /// </summary>
        internal static CelloServiceEndpoint Get(string name, string tenantId)
        {
            string key = (CacheKey + name + tenantId).ToUpperInvariant();
            return (CelloCacheManager.GetData(key) as CelloServiceEndpoint).Clone<CelloServiceEndpoint>();
        }

        /// <summary>
        /// Adds the specified endpoint.
        /// </summary>
        internal static void Add(CelloServiceEndpoint endpointDetails)
        {
            // Entries missing Id, Name or TenantId are not cached, since both keys need them.
            if (endpointDetails == null ||
                string.IsNullOrEmpty(endpointDetails.Id) ||
                    string.IsNullOrEmpty(endpointDetails.Name) ||
                        string.IsNullOrEmpty(endpointDetails.TenantId))
                return;

            string keyById = (CacheKey + endpointDetails.Id).ToUpperInvariant();
            string keyByName = (CacheKey + endpointDetails.Name + endpointDetails.TenantId).ToUpperInvariant();

            // The same cloned object is stored under both keys.
            CelloServiceEndpoint endpoint = endpointDetails.Clone<CelloServiceEndpoint>();

            CelloCacheManager.AddToCache(keyById, endpoint);
            CelloCacheManager.AddToCache(keyByName, endpoint);

            // The key list is read, extended and written back; keys already in it are skipped, so
            // repeated adds do not grow it.
            List<string> cacheKeys = CelloCacheManager.GetData(CacheKey) as List<string>;

            if (cacheKeys == null)
            {
                cacheKeys = new List<string>();
            }

            if (!cacheKeys.Contains(keyById)) cacheKeys.Add(keyById);

            if (!cacheKeys.Contains(keyByName)) cacheKeys.Add(keyByName);

            CelloCacheManager.AddToCache(CacheKey, cacheKeys);
        }

        /// <summary>
        /// Removes the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">Name of the endpoint.</param>
        /// <param name="tenantId">The tenant id.</param>
        internal static void Remove(string id, string name, string tenantId)
        {
            // Remove deletes only the two entries; their keys stay in the key list until Clear.
            string keyById = (CacheKey + id).ToUpperInvariant();
            string keyByName = (CacheKey + name + tenantId).ToUpperInvariant();

            CelloCacheManager.RemoveFromCache(keyById);
            CelloCacheManager.RemoveFromCache(keyByName);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public static void Clear()
        {
            // Clear removes every listed key and then the list itself; with no list or an empty
            // one nothing is removed.
            List<string> cacheKeys = CelloCacheManager.GetData(CacheKey) as List<string>;

            if (cacheKeys != null && cacheKeys.Count > 0)
            {
                cacheKeys.ForEach(key =>
                {
                    CelloCacheManager.RemoveFromCache(key);
                });

                CelloCacheManager.RemoveFromCache(CacheKey);
            }
        }
    }
}

/*
 * Caches data sources per tenant in one CacheManager entry stored under a single key: a dictionary
 * from tenant id to a dictionary from data source id to source. The add method creates that entry,
 * a tenant's inner dictionary or a single slot, depending on what it finds. The delete and lookup
 * methods fetch the same entry and walk it in the same order: check the ids, the entry, the
 * tenant, then the inner dictionary. Each lookup returns null for every kind of miss, never an
 * empty result, so callers only need to check for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using NorbeVex;
using NorbeVex.Library;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources.Services
{
    /// <summary>
    /// Keeps one cache entry holding tenant id mapped to a dictionary of data source id to source.
    /// Every method reads and changes that shared object in place, and only adds are serialized.
    /// </summary>
    internal static class DataSourceCacheService
    {
        /// <summary>
        /// Fixed key under which the whole tenant map is stored; every method here reads or writes
        /// through it, so changing it makes the methods stop finding anything stored under the old
        /// key.
        /// </summary>
        internal static string DataSourceCacheKey
        {
            get
            {
                return "DataSourceCache";
            }
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so two calls to this method never run
        /// at the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal static void AddDataSourceToCache(string tenantId, IObjectSource dataSource)
        {
            // An empty tenant id or a null source is ignored with no error and no cache entry.
            if (string.IsNullOrEmpty(tenantId) || dataSource == null)
            { return; }

            // The as cast yields null both when nothing is cached under the key and when the
            // stored value has another type, and either case leads into the branch that builds a
            // fresh map.
            Dictionary<string, Dictionary<string, IObjectSource>> collection
                = CacheManager.GetData(DataSourceCacheKey) as Dictionary<string, Dictionary<string, IObjectSource>>;

            if (collection == null || collection.Count < 0)
            {
                // First add: stores a new map holding just this tenant and this source, e.g.
                // tenant "t1" with a source whose Id is "s1" gives {"t1": {"s1": source}}.
                CacheManager.AddToCache(DataSourceCacheKey
                    , new Dictionary<string, Dictionary<string, IObjectSource>>()
                    { 
                        { 
                            tenantId, 
                            new Dictionary<string, IObjectSource>() 
                            { 
                                { dataSource.Id, dataSource }
                            }
                        }
                    });

                return;
            }

            // Unknown tenant in an existing map: adds an inner dictionary holding only this source
            // to the fetched map, without calling AddToCache again.
            if (!collection.ContainsKey(tenantId))
            {
                collection.Add(tenantId, new Dictionary<string, IObjectSource>()
                                             {
                                                 {
                                                     dataSource.Id, dataSource
                                                 }
                                             }
                    );

                return;
            }

            Dictionary<string, IObjectSource> obj = collection[tenantId];
            if (obj != null && obj.Count > 0)
            {
                // A source with an Id already present replaces the stored one, so adding the same
                // id twice overwrites it instead of making Add throw.
                if (obj.ContainsKey(dataSource.Id))
                {
                    obj[dataSource.Id] = dataSource;

                    return;
                }

                obj.Add(dataSource.Id, dataSource);
                return;
            }

            // A null or empty inner dictionary is replaced outright by a new one-entry dictionary.
            collection[tenantId] = new Dictionary<string, IObjectSource>()
                                          {
                                              {
                                                  dataSource.Id, dataSource
                                              }
                                          };
        }

        internal static void DeleteDataSourceFromCache(string tenantId, string dataSourceId)
        {
            if (string.IsNullOrEmpty(tenantId) || string.IsNullOrEmpty(dataSourceId))
            { return; }

            Dictionary<string, Dictionary<string, IObjectSource>> collection
                = CacheManager.GetData(DataSourceCacheKey) as Dictionary<string, Dictionary<string, IObjectSource>>;

            if (collection == null || collection.Count < 1)
            { return; }

            if (!collection.ContainsKey(tenantId))
            { return; }

            Dictionary<string, IObjectSource> obj = collection[tenantId];
            // The tenant key stays even when this removes its last source; the getters then treat
            // the empty inner dictionary as a miss, and the next add replaces it.
            if (obj != null && obj.Count > 0 && obj.ContainsKey(dataSourceId))
            { obj.Remove(dataSourceId); }
        }

        /// <summary>
        /// Null comes back alike for empty ids, no cache, an unknown tenant, an empty tenant
        /// dictionary or an unknown id, so callers cannot tell these cases apart.
        /// </summary>
        internal static IObjectSource GetDataSourceFromCache(string tenantId, string dataSourceId)
        {
            if (string.IsNullOrEmpty(tenantId) || string.IsNullOrEmpty(dataSourceId))
            { return null; }

            Dictionary<string, Dictionary<string, IObjectSource>> collection
                = CacheManager.GetData(DataSourceCacheKey) as Dictionary<string, Dictionary<string, IObjectSource>>;

            if (collection == null || collection.Count < 1)
            { return null; }

            if (!collection.ContainsKey(tenantId))
            { return null; }

            Dictionary<string, IObjectSource> obj = collection[tenantId];
            if (obj != null && obj.Count > 0 && obj.ContainsKey(dataSourceId))
            { return obj[dataSourceId]; }

            return null;
        }

        /// <summary>
        /// Returns only the requested ids found for the tenant and skips the rest, e.g. ids
        /// ["a","x"] against cached "a" and "b" gives {"a": source}. A found id repeated in the
        /// list makes the inner Add throw an ArgumentException.
        /// </summary>
        internal static Dictionary<string, IObjectSource> GetDataSourcesFromCache(string tenantId, List<string> dataSourceIds)
        {
            if (string.IsNullOrEmpty(tenantId) || dataSourceIds == null || dataSourceIds.Count < 1)
            { return null; }

            Dictionary<string, Dictionary<string, IObjectSource>> collection
                = CacheManager.GetData(DataSourceCacheKey) as Dictionary<string, Dictionary<string, IObjectSource>>;

            if (collection == null || collection.Count < 1)
            { return null; }

            if (!collection.ContainsKey(tenantId))
            { return null; }

            Dictionary<string, IObjectSource> obj = collection[tenantId];
            if (obj != null && obj.Count > 0)
            {
                Dictionary<string, IObjectSource> dataSources = new Dictionary<string, IObjectSource>();
                foreach (string dataSourceId in dataSourceIds)
                {
                    if (obj.ContainsKey(dataSourceId))
                    { dataSources.Add(dataSourceId, obj[dataSourceId]); }
                }

                // When none of the requested ids is cached, the result is null rather than an
                // empty dictionary.
                if (dataSources.Count > 0)
                { return dataSources; }
            }

            return null;
        }

        /// <summary>
        /// Returns the tenant's inner dictionary as CacheManager.GetData gave it; no copy is built
        /// here. Null comes back for an empty tenant id, no cache, an unknown tenant, or an empty
        /// or null tenant dictionary.
        /// </summary>
        internal static Dictionary<string, IObjectSource> GetAllDataSourcesFromCache(string tenantId)
        {
            if (string.IsNullOrEmpty(tenantId))
            { return null; }

            Dictionary<string, Dictionary<string, IObjectSource>> collection
                = CacheManager.GetData(DataSourceCacheKey) as Dictionary<string, Dictionary<string, IObjectSource>>;

            if (collection == null || collection.Count < 1)
            { return null; }

            if (!collection.ContainsKey(tenantId))
            { return null; }

            if (collection[tenantId] != null && collection[tenantId].Count > 0)
            { return collection[tenantId]; }

            return null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activation;
using System.Web;
using NorbeVex.Library;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.Services.AccessControlManagement
{
    /// <summary>
    /// Data Access Cache Service
    /// </summary>
    internal static class DataAccessCacheService
    {
        #region CELLEO_INTERNAL_METHODS
        /// <summary>
        /// Adds the data scope to cache with auto refresh
        /// </summary>
        /// <param name="dataScopeName">Name of the data scope</param>
        /// <param name="dataScope">The data scope.</param>
        internal static void AddDataScopeToCache(string dataScopeName, DataScope dataScope)
        {
            if (dataScope == null)
            {
                return;
            }

            // The key is the prefix plus the name, upper-cased invariantly, so lookups ignore
            // case; "Sales" and "SALES" share one entry and the later add replaces the earlier.
            CelloCacheManager.AddToCacheWithAutoRefresh(("DataScope" + dataScopeName).ToUpperInvariant(), dataScope);
        }

        internal static void AddAllDataScopeToCache(Dictionary<string, DataScope> lstDataScope)
        {
            if (lstDataScope == null || lstDataScope.Count == 0)
            {
                return;
            }

            foreach (var item in lstDataScope)
            {
                // The cache key comes from the scope's own Name, not the dictionary key, so two
                // entries with the same name overwrite each other.
                AddDataScopeToCache(item.Value.Name, item.Value);
            }
        }

        /// <summary>
        /// Gets the data scope from cache.
        /// </summary>
        /// <param name="dataScopeName">Name of the data scope</param>
        /// <returns>Returns cached data scope</returns>
        internal static DataScope GetDataScopeFromCache(string dataScopeName)
        {
            // Builds the key the same way as AddDataScopeToCache; any change to the prefix or
            // casing must be made in both places. A missing or differently typed entry yields
            // null.
            return CelloCacheManager.GetData(("DataScope" + dataScopeName).ToUpperInvariant()) as DataScope;
        }

        internal static Dictionary<string, DataScope> GetAllDataScope()
        {
            return null;
        }

        /// <summary>
        /// Gets the data scope from cache.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="dataScopeName">Name of the data scope.</param>
        /// <returns>Entity based data scope</returns>
        internal static EntityBasedDataScope GetEntityBasedDataScopeFromCache(string entityIdentifier,
                                                                              string dataScopeName)
        {
            // The entity identifier and scope name are joined with no separator, so "AB"+"C" and
            // "A"+"BC" produce the same key.
            return CelloCacheManager.GetData(("EntityBasedDataScope" + entityIdentifier + dataScopeName).ToUpperInvariant()) as EntityBasedDataScope;
        }

        /// <summary>
        /// Adds the data scope to cache.
        /// </summary>
        /// <param name="entityIdentifier">The entity identifier.</param>
        /// <param name="dataScopeName">Name of the data scope.</param>
        /// <param name="entityBasedDataScope">The entity based data scope.</param>
        internal static void AddEntityBasedDataScopeToCache(string entityIdentifier, string dataScopeName,
                                                            EntityBasedDataScope entityBasedDataScope)
        {
            if (entityBasedDataScope == null)
            {
                return;
            }
            // Must use the same prefix, concatenation order and casing as
            // GetEntityBasedDataScopeFromCache. A null scope is never cached, so a later lookup
            // returns null rather than a stored empty value.
            CelloCacheManager.AddToCacheWithAutoRefresh(("EntityBasedDataScope" + entityIdentifier + dataScopeName).ToUpperInvariant(), entityBasedDataScope);
        }

        /// <summary>
        /// Adds the entity view privileges to cache.
        /// </summary>
        /// <param name="entityViewPrivileges">The entity view privileges.</param>
        internal static void AddEntityViewPrivilegesToCache(Dictionary<string,string> entityViewPrivileges)
        {
            if (entityViewPrivileges == null || entityViewPrivileges.Count == 0)
            {
                return;
            }

            // All entity view privileges live under one fixed key; each call replaces the whole
            // dictionary. Null or empty input leaves the current entry in place.
            CelloCacheManager.AddToCacheWithAutoRefresh("EntityViewPrivilegesCacheKey", entityViewPrivileges);
        }

        /// <summary>
        /// Gets the entity view privileges from cache.
        /// </summary>
        /// <returns>Cached entity view privileges</returns>
        internal static Dictionary<string, string> GetEntityViewPrivilegesFromCache()
        {
            // Returns null when nothing is cached or the entry is of another type.
            return CelloCacheManager.GetData("EntityViewPrivilegesCacheKey") as Dictionary<string, string>;
        }
        #endregion CELLEO_INTERNAL_METHODS
    }
}

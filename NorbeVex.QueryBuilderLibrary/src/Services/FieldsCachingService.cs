/*
 * Keeps three table-keyed caches of column metadata (all columns, primary-key columns, foreign-key
 * columns), each stored as one dictionary under its own fixed key in CacheManager. The three Add
 * methods merge new tables into what is already stored and write the result back. The three Get
 * methods split a list of requested table names into tables found in the cache and tables still
 * missing, which tells the caller which tables it must load elsewhere. The usual order is a Get,
 * then loading of the missing tables, then the matching Add so that later Gets find them.
 */
using System;
using System.Collections.Generic;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.Library;

namespace NorbeVex.QueryBuilderLibrary.Services
{
    internal class FieldsCachingService
    {
        #region PRIVATE CONSTANTS

        /// <summary>
        /// Each key holds a separate dictionary shaped table name to column name to metadata, so
        /// the three caches never share entries.
        /// </summary>
        private const string AllColumnCacheKey = "AllColumnCacheKey";
        private const string PrimaryColumnsCacheKey = "PrimaryColumnsCacheKey";
        private const string ForeignColumnsCacheKey = "ForeignColumnsCacheKey";


        #endregion


        /// <summary>
        /// Adds the ALL column names by tables to cache.
        /// </summary>
        /// <param name="allColumnNames">All column names.</param>
        internal static void AddAllColumnNamesByTablesToCache(Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> allColumnNames)
        {
            // The `as` cast gives null both when nothing is cached and when the key holds some
            // other type; either way the merge starts from a new empty dictionary.
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> cacheDataClone = CacheManager.GetData(AllColumnCacheKey) as Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>;
            if (cacheDataClone == null)
            {
                cacheDataClone = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();
            }
            // A null argument adds nothing, but the existing or new empty dictionary is still
            // written back under the key.
            if (allColumnNames != null)
            {
                foreach (var pair in allColumnNames)
                {
                    // Tables already cached keep their old column data and incoming data for them
                    // is ignored, not replaced. Example: cache {Orders}, input {Orders, Items}
                    // gives {Orders (old value), Items}.
                    if (!cacheDataClone.ContainsKey(pair.Key))
                    {
                        cacheDataClone.Add(pair.Key, pair.Value);
                    }
                }
            }

            // The merged dictionary is stored again under the same key, so the next Get sees the
            // added tables.
            CacheManager.AddToCache(AllColumnCacheKey, cacheDataClone);
        }


        /// <summary>
        /// Adds the primary key columns to cache.
        /// </summary>
        /// <param name="primaryKeyColumns">The primary key columns.</param>
        internal static void AddPrimaryKeyColumnsToCache(Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> primaryKeyColumns)
        {
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> cacheDataClone = CacheManager.GetData(PrimaryColumnsCacheKey) as Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>;
            if (cacheDataClone == null)
            {
                cacheDataClone = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();
            }
            // Same merge rule as the all-columns cache: null input adds nothing and already cached
            // tables are not overwritten.
            if (primaryKeyColumns != null)
            {
                foreach (var pair in primaryKeyColumns)
                {
                    if (!cacheDataClone.ContainsKey(pair.Key))
                    {
                        cacheDataClone.Add(pair.Key, pair.Value);
                    }
                }
            }

            CacheManager.AddToCache(PrimaryColumnsCacheKey, cacheDataClone);
        }


        /// <summary>
        /// Adds the foreign key columns to cache.
        /// </summary>
        /// <param name="foreignKeyColumns">The foreign key columns.</param>
        internal static void AddForeignKeyColumnsToCache(Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> foreignKeyColumns)
        {
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> cacheDataClone = CacheManager.GetData(ForeignColumnsCacheKey) as Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>;
            if (cacheDataClone == null)
            {
                cacheDataClone = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();
            }
            // Same merge rule: only table names not yet cached are added.
            if (foreignKeyColumns != null)
            {
                foreach (var pair in foreignKeyColumns)
                {
                    if (!cacheDataClone.ContainsKey(pair.Key))
                    {
                        cacheDataClone.Add(pair.Key, pair.Value);
                    }
                }
            }

            CacheManager.AddToCache(ForeignColumnsCacheKey, cacheDataClone);
        }

        /// <summary>
        /// Gets the ALL column name by tables FROM cache.
        /// </summary>
        /// <param name="tableNames">The table names.</param>
        /// <param name="missingTables">The missing tables.</param>
        /// <returns></returns>
        internal static Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetAllColumnNameByTablesFromCache(List<string> tableNames, out List<string> missingTables)
        {
            // Found tables are collected into a new dictionary. Its values are the cached inner
            // dictionaries themselves, so changes a caller makes to them show in the cache.
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> allTablesFromCache = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();
            missingTables = new List<string>();

            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> cacheData = CacheManager.GetData(AllColumnCacheKey) as Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>;
            // With an empty or absent cache every requested table counts as missing. Otherwise
            // each name is looked up on its own; a name listed twice and found makes Add throw,
            // and one listed twice and missing appears twice in the missing list.
            if (cacheData != null && cacheData.Count > 0)
            {
                foreach (var tableName in tableNames)
                {
                    if (cacheData.ContainsKey(tableName))
                    {
                        allTablesFromCache.Add(tableName, cacheData[tableName]);
                    }
                    else
                    {
                        missingTables.Add(tableName);
                    }
                }
            }
            else
            {
                // The out list is the caller's own tableNames list, not a new one.
                missingTables = tableNames;
            }
            // Null rather than an empty dictionary means nothing was found, so callers must test
            // for null. Example: requesting [A, B] with only A cached returns {A} and missing [B].
            if (allTablesFromCache.Count > 0)
                return allTablesFromCache;
            else
                return null;
        }

        /// <summary>
        /// Gets the foreign key columns FROM cache.
        /// </summary>
        /// <param name="tableNames">The table names.</param>
        /// <param name="missedForeignKeyTables">The missed foreign key tables.</param>
        /// <returns></returns>
        internal static Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetForeignKeyColumnsFromCache(
            List<string> tableNames,
            out List<string> missedForeignKeyTables)
        {
            missedForeignKeyTables = new List<string>();
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> collFKColumnsDefn = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> foreignKeyColumns = CacheManager.GetData(ForeignColumnsCacheKey) as Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>;

            // An absent or empty foreign-key cache reports all requested tables as missing (the
            // caller's list itself) and returns null.
            if (foreignKeyColumns == null || foreignKeyColumns.Count < 1)
            {
                missedForeignKeyTables = tableNames;
                return null;
            }

            if (foreignKeyColumns.Count > 0)
            {
                // Names found are copied into the result and the rest go to the missed list.
                // Example: [A, B] with B cached gives {B} and missed [A].
                foreach (string tableName in tableNames)
                {
                    if (!foreignKeyColumns.ContainsKey(tableName))
                    {
                        missedForeignKeyTables.Add(tableName);
                    }
                    else
                    {
                        collFKColumnsDefn.Add(tableName, foreignKeyColumns[tableName]);
                    }
                }
            }
            // Null also comes back when the cache has entries but none of the requested tables.
            if (collFKColumnsDefn.Count < 1) return null;
            return collFKColumnsDefn;
        }


        /// <summary>
        /// Gets the primary key columns FROM cache.
        /// </summary>
        /// <param name="tableNames">The table names.</param>
        /// <param name="missedPrimaryKeyTables">The missed primary key tables.</param>
        /// <returns></returns>
        internal static Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> GetPrimaryKeyColumnsFromCache(
            List<string> tableNames,
            out List<string> missedPrimaryKeyTables)
        {
            missedPrimaryKeyTables = new List<string>();
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> collPKColumnsDefn = new Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>();
            Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>> primaryKeyColumns = CacheManager.GetData(PrimaryColumnsCacheKey) as Dictionary<string, Dictionary<string, ColumnRelationshipMetaData>>;
            // Same rules as the foreign-key lookup: with no cached primary keys, all requested
            // tables are missing and the result is null.
            if (primaryKeyColumns == null || primaryKeyColumns.Count < 1)
            {
                missedPrimaryKeyTables = tableNames;
                return null;
            }
            if (primaryKeyColumns.Count > 0)
            {
                foreach (string tableName in tableNames)
                {
                    if (!primaryKeyColumns.ContainsKey(tableName))
                    {
                        missedPrimaryKeyTables.Add(tableName);
                    }
                    else
                    {
                        collPKColumnsDefn.Add(tableName, primaryKeyColumns[tableName]);
                    }
                }
            }
            // A null result with a filled missed list means every requested table has to be loaded
            // elsewhere.
            if (collPKColumnsDefn.Count < 1) return null;
            return collPKColumnsDefn;
        }
    }
}

using System.Collections.Generic;


using NorbeVex.Model.ViewManagement;
using NorbeVex.Library;


namespace NorbeVex.Services.ViewManagement
{
    internal static class ViewMetaDataCacheService
    {
        /// <summary>
        /// Gets the global default values from cache.
        /// </summary>
        internal static Dictionary<string, DataViewFieldMetaData> GetGlobalDefaultValuesFromCache()
        {
            return CelloCacheManager.GetData("GlobalDefaultValues") as Dictionary<string, DataViewFieldMetaData>;
        }

        /// <summary>
        /// Adds the Global Default Values to cache
        /// </summary>
        internal static void AddGlobalDefaultValuesToCache(Dictionary<string, DataViewFieldMetaData> lstGlobalDefaultValues)
        {
            // Empty or null dictionaries are never cached, so a later read returns null and the
            // caller reloads.
            if (lstGlobalDefaultValues == null || lstGlobalDefaultValues.Count == 0)
                return;

            CelloCacheManager.AddToCacheWithAutoRefresh("GlobalDefaultValues", lstGlobalDefaultValues);
        }
        /// <summary>
        /// Gets the Global field meta data from cache.
        /// </summary>
        internal static Dictionary<int, DataViewFieldMetaData> GetGlobalFieldsFromCache(string tenantIdentifier)
        {
            // The tenant identifier is part of the key, so each tenant has its own global field
            // set.
            return CelloCacheManager.GetData(("GlobalFields" + tenantIdentifier).ToUpperInvariant()) as Dictionary<int, DataViewFieldMetaData>;
        }
        /// <summary>
        /// Adds the Global field meta data to cache.
        /// </summary>
        internal static void AddGlobalFieldsToCache(string tenantIdentifier, Dictionary<int, DataViewFieldMetaData> lstGlobalFields)
        {
            if (lstGlobalFields == null || lstGlobalFields.Count == 0)
                return;

            CelloCacheManager.AddToCacheWithAutoRefresh(("GlobalFields" + tenantIdentifier).ToUpperInvariant(), lstGlobalFields);
        }

        /// <summary>
        /// Gets the data view meta data from cache.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="dataViewIdentifier">The data view identifier.</param>
        internal static DataViewMetaData GetDataViewMetaDataFromCache(string tenantIdentifier, string dataViewIdentifier)
        {
            return CelloCacheManager.GetData(("DataViewMetaData" + tenantIdentifier + dataViewIdentifier).ToUpperInvariant()) as DataViewMetaData;
        }

        /// <summary>
        /// Gets the data view field meta data from cache.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="dataViewIdentifier">The data view identifier.</param>
        /// <param name="fieldIdentifier">The field identifier.</param>
        internal static DataViewFieldMetaData GetDataViewFieldMetaDataFromCache(string tenantIdentifier, string dataViewIdentifier, string fieldIdentifier)
        {
            DataViewMetaData dvMetadata = GetDataViewMetaDataFromCache(tenantIdentifier, dataViewIdentifier);
            // Returns null both when the view is not cached and when it lacks the field, so
            // callers cannot tell the two apart.
            if (dvMetadata != null && dvMetadata.AvailableFields != null && dvMetadata.AvailableFields.ContainsKey(fieldIdentifier))
            {
                return dvMetadata.AvailableFields[fieldIdentifier];
            }

            return null;
        }
        /// <summary>
        /// Adds the data view meta data to cache.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="dataViewIdentifier">The data view identifier.</param>
        /// <param name="dataViewMetaData">The data view meta data.</param>
        internal static void AddDataViewMetaDataToCache(string tenantIdentifier, string dataViewIdentifier, DataViewMetaData dataViewMetaData)
        {
            // Keys are upper-cased, so tenant and view identifiers match regardless of case;
            // "t1"+"v1" and "T1V1" share the key "DATAVIEWMETADATAT1V1".
            string key = ("DataViewMetaData" + tenantIdentifier + dataViewIdentifier).ToUpperInvariant();
            CelloCacheManager.AddToCacheWithAutoRefresh(key, dataViewMetaData);
            // Each stored view key is also recorded in a per-tenant list and in a global list
            // under "DataViewMetaData", so a tenant or everything can be evicted without
            // enumerating the cache.
            string tenantMetaKey = ("DataViewMetaData" + tenantIdentifier).ToUpperInvariant();
            List<string> keys = CelloCacheManager.GetData(tenantMetaKey) as List<string>;
            if (null == keys)
                keys = new List<string>();
            // Contains keeps the lists free of duplicates when the same view is stored again.
            if (!keys.Contains(key))
                keys.Add(key);
            // The list is stored back after editing so it is present even when it was just
            // created.
            CelloCacheManager.AddToCacheWithAutoRefresh(tenantMetaKey, keys);

            List<string> allKeys = CelloCacheManager.GetData("DataViewMetaData") as List<string>;
            if (null == allKeys)
                allKeys = new List<string>();
            if (!allKeys.Contains(key))
                allKeys.Add(key);
            CelloCacheManager.AddToCacheWithAutoRefresh("DataViewMetaData", allKeys);
        }
        /// <summary>
        /// Removes the data view meta from cache.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="dataViewIdentifier">The data view identifier.</param>
        internal static void RemoveDataViewMetaFromCache(string tenantIdentifier, string dataViewIdentifier)
        {
            string key = ("DataViewMetaData" + tenantIdentifier + dataViewIdentifier).ToUpperInvariant();
            CelloCacheManager.RemoveFromCache(key);

            string tenantMetaKey = ("DataViewMetaData" + tenantIdentifier).ToUpperInvariant();
            List<string> keys = CelloCacheManager.GetData(tenantMetaKey) as List<string>;
            if (null != keys)
            {
                // The lists are written back only when a key was actually removed.
                if (keys.Contains(key))
                {
                    keys.Remove(key);
                    CelloCacheManager.AddToCacheWithAutoRefresh(tenantMetaKey, keys);
                }
            }
            List<string> allKeys = CelloCacheManager.GetData("DataViewMetaData") as List<string>;
            if (null != allKeys)
            {
                if (allKeys.Contains(key))
                {
                    allKeys.Remove(key);
                    CelloCacheManager.AddToCacheWithAutoRefresh("DataViewMetaData", allKeys);
                }
            }
        }

        /// <summary>
        /// Removes the data view meta data from cache for tenant
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        internal static void RemoveDataViewMetaFromCache(string tenantIdentifier)
        {
            string tenantMetaKey = ("DataViewMetaData" + tenantIdentifier).ToUpperInvariant();
            List<string> keys = CelloCacheManager.GetData(tenantMetaKey) as List<string>;
            if(null != keys)
            {
                // The global list is read once and trimmed for every key of the tenant before
                // being stored again.
                List<string> allKeys = CelloCacheManager.GetData("DataViewMetaData") as List<string>;
                foreach(string key in keys)
                {
                    CelloCacheManager.RemoveFromCache(key);
                    if(null != allKeys)
                    {
                        if (allKeys.Contains(key))
                            allKeys.Remove(key);
                    }
                }

                // The tenant list is dropped after its entries are gone, since every key it held
                // has been evicted.
                CelloCacheManager.RemoveFromCache(tenantMetaKey);
                // If the global list was absent, allKeys is null here and that null is what gets
                // passed to the cache.
                CelloCacheManager.AddToCacheWithAutoRefresh("DataViewMetaData", allKeys);
            }
        }


        /// <summary>
        /// Clears the view Meta Data Cache
        /// </summary>

        internal static void ClearViewMetaDataCache()
        {
            List<string> keys = CelloCacheManager.GetData("DataViewMetaData") as List<string>;
            if (null != keys)
            {
                foreach (string key in keys)
                    CelloCacheManager.RemoveFromCache(key);
                // The global list is removed last, after every key it names; per-tenant lists stay
                // cached and still name the evicted keys.
                CelloCacheManager.RemoveFromCache("DataViewMetaData");
            }
        }
    }
}

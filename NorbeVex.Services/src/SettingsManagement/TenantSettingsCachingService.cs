/*
 * Keeps each tenant's TenantSetting in the application cache under a key built from the tenant id,
 * and tracks every such key in a list cached under "TenantSettings". Adding or removing an entry
 * also updates that list, which lets Clear drop all tenant entries without knowing the tenant ids.
 * Keys are upper-cased, so tenant ids that differ only in letter case share one entry.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.SettingsManagement;

namespace NorbeVex.Services.SettingsManagement
{
    /// <summary>
    /// Tenant Settings Cache Service
    /// </summary>
    internal static class TenantSettingsCachingService
    {
        #region TenantSettings Caching Service

        /// <summary>
        /// Add the TenantSettings entry to cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="tenantSetting">Tenant settings</param>
        internal static void AddTenantSettingToCache(string tenantId, TenantSetting tenantSetting)
        {
            // A null setting is ignored, so neither the entry nor the key list changes.
            if (null == tenantSetting)
            {
                return;
            }

            // Tenant id "ab12" gives the key "TENANTSETTINGSAB12". Get and Remove build the key
            // the same way and must stay in step with this line.
            string cacheKey = ("TenantSettings" + tenantId).ToUpperInvariant();
            CelloCacheManager.AddToCacheWithAutoRefresh(cacheKey, tenantSetting);

            List<string> cacheKeyList = CelloCacheManager.GetData("TenantSettings") as List<string>;
            if (null == cacheKeyList)
            {
                cacheKeyList = new List<string>();
            }

            // This check keeps the list free of duplicates when a tenant's setting is added again.
            if (!cacheKeyList.Contains(cacheKey))
            {
                cacheKeyList.Add(cacheKey);
            }

            // The list is stored back on every add, which also creates it under "TenantSettings"
            // the first time.
            CelloCacheManager.AddToCacheWithAutoRefresh("TenantSettings", cacheKeyList);
        }

        /// <summary>
        /// Get the TenantSetting from Cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Tenant setting</returns>
        internal static TenantSetting GetTenantSettingFromCache(string tenantId)
        {
            string cacheKey = ("TenantSettings" + tenantId).ToUpperInvariant();
            return CelloCacheManager.GetData(cacheKey) as TenantSetting;
        }

        /// <summary>
        /// Removes Tenant Setting from the cache
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        internal static void RemoveTenantSettingFromCache(string tenantId)
        {
            string cacheKey = ("TenantSettings" + tenantId).ToUpperInvariant();
            CelloCacheManager.RemoveFromCache(cacheKey);

            List<string> cacheKeyList = CelloCacheManager.GetData("TenantSettings") as List<string>;

            // The list is rewritten only when it held the key, while the entry itself is removed
            // above either way.
            if (null != cacheKeyList && cacheKeyList.Contains(cacheKey))
            {
                cacheKeyList.Remove(cacheKey);
                CelloCacheManager.AddToCacheWithAutoRefresh("TenantSettings", cacheKeyList);
            }
        }

        /// <summary>
        /// Clears the Tenant Settings Cache from the application
        /// </summary>
        internal static void Clear()
        {
            List<string> cacheKeyList = CelloCacheManager.GetData("TenantSettings") as List<string>;

            if (null != cacheKeyList)
            {
                foreach (string cacheKey in cacheKeyList)
                {
                    CelloCacheManager.RemoveFromCache(cacheKey);
                }
                // The key list is removed last, after every key it named. If no list is cached,
                // nothing is removed.
                CelloCacheManager.RemoveFromCache("TenantSettings");
            }
        }

        #endregion TenantSettings Caching Service
    }
}

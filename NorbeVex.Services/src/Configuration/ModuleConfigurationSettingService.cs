/*
 * Serves per-tenant module configuration settings through a cache that sits in front of the
 * settings database layer. The public methods that reach the database resolve the settings DAL
 * through DALImplementationFactory on each call and rethrow any DbException as a
 * ModuleConfigurationSettingException. Reads check ModuleConfigCacheService first and fill it on a
 * miss. Updates write to the database first and then patch the tenant's cached dictionary, if one
 * is cached. Deletes drop that dictionary. ModuleConfigCacheService keeps one settings dictionary
 * per tenant, keyed by a prefix plus the tenant id and upper-cased, and one separate entry that
 * holds every module's configuration.
 */
namespace NorbeVex.Services.Configuration
{
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model.Configuration;
    using NorbeVex.ServiceContracts.Configuration;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.ServiceModel.Activation;

    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class ModuleConfigurationSettingService : IModuleConfigurationSettingService
    {
        /// <summary>
        /// Update module configuration settings based on tenant id.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="configurationId">configuration id</param>
        /// <param name="value">new value</param>
        public void UpdateModuleConfigurationSetting(string tenantId, string configurationId, string value)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("value", value, false);
            Guard.NullOrEmpty("configurationId", configurationId, false);
            try
            {
                // The DAL is resolved anew on every call and cast to the settings DAL interface.
                // The database write comes before the cache call, so a write that throws leaves
                // the cache unchanged.
                var dalObj = (DAL.Configuration.IModuleConfigurationSettingDAL)DALImplementationFactory.GetDALImplementation(typeof(DAL.Configuration.IModuleConfigurationSettingDAL));
                dalObj.UpdateModuleConfigurationSetting(tenantId, configurationId, value);

                // The cache is patched only after the write succeeds. When the tenant has no
                // cached dictionary, this call stores nothing, and the next read for the tenant
                // loads every setting from the database.
                ModuleConfigCacheService.AddModuleConfigurationSettingValue(tenantId, configurationId, value);
            }
            catch (DbException dbEx)
            {
                // Only database errors are wrapped here; any other exception, including one from
                // the cache calls, passes through unchanged.
                throw new ModuleConfigurationSettingException("Error while fetching module configuration settings.", dbEx);
            }
        }

        /// <summary>
        /// Update module configuration settings based on tenant id.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="configurationIdValuePair">configuration id value pair collection</param>
        public void UpdateModuleConfigurationSetting(string tenantId, Dictionary<string, string> configurationIdValuePair)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmtpyDictionary("configurationIdValuePair", configurationIdValuePair, false);

            try
            {
                var dalObj = (DAL.Configuration.IModuleConfigurationSettingDAL)DALImplementationFactory.GetDALImplementation(typeof(DAL.Configuration.IModuleConfigurationSettingDAL));
                dalObj.UpdateModuleConfigurationSetting(tenantId, configurationIdValuePair);

                // Only the supplied pairs are merged into the tenant's cached dictionary, when one
                // is cached. Other cached settings for the tenant are kept.
                if (ModuleConfigCacheService.GetModuleConfigurationSettingValue(tenantId) != null)
                    ModuleConfigCacheService.AddModuleConfigurationSettingValue(tenantId, configurationIdValuePair);
            }
            catch (DbException dbEx)
            {
                throw new ModuleConfigurationSettingException("Error while updating module configuration settings.", dbEx);
            }
        }

        /// <summary>
        /// Gets the module configuration setting value.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        public Dictionary<string, string> GetModuleConfigurationSettingValue(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            try
            {

                // Cache-aside read: when a dictionary is cached for the tenant, it is returned
                // without touching the database.
                Dictionary<string, string> configSettingValues = ModuleConfigCacheService.GetModuleConfigurationSettingValue(tenantId);
                if (configSettingValues == null)
                {
                    var dalObj = (DAL.Configuration.IModuleConfigurationSettingDAL)DALImplementationFactory.GetDALImplementation(typeof(DAL.Configuration.IModuleConfigurationSettingDAL));
                    configSettingValues = dalObj.GetModuleConfigurationSettingValue(tenantId);
                    // On a miss, the database result is merged into a new cache entry. For
                    // example, a result of {A:1, B:2} for tenant "t1" is stored under
                    // "MODULECONFIGCACHEKEYT1". A null or empty result is not cached, so a tenant
                    // with no settings goes to the database on every call.
                    ModuleConfigCacheService.AddModuleConfigurationSettingValue(tenantId, configSettingValues);

                }

                // On a miss, this returns whatever the DAL gave, including null.
                return configSettingValues;
            }
            catch (DbException dbEx)
            {
                throw new ModuleConfigurationSettingException("Error while fetching module configuration settings.", dbEx);
            }
        }


        /// <summary>
        /// Gets all the modules configuration setting values.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ModuleConfiguration> GetAllModuleConfiguration()
        {
            try
            {
                // Every module's configuration lives under one cache entry shared by all tenants,
                // so the first call loads it and later calls read it from the cache.
                var configSettingValues = ModuleConfigCacheService.GetAllModuleConfigSettingsFromCache();
                if (configSettingValues == null)
                {
                    var dalObj = (DAL.Configuration.IModuleConfigurationSettingDAL)DALImplementationFactory.GetDALImplementation(typeof(DAL.Configuration.IModuleConfigurationSettingDAL));
                    configSettingValues = dalObj.GetAllModuleConfiguration();
                    // A null result from the DAL is not cached, so the next call queries again.
                    // The update and delete methods of this service touch only per-tenant entries,
                    // never this one.
                    ModuleConfigCacheService.AddAllModuleConfigSettingsToCache(configSettingValues);
                }

                return configSettingValues;
            }
            catch (DbException dbEx)
            {
                throw new ModuleConfigurationSettingException("Error while fetching module configuration settings", dbEx);
            }
        }

        /// <summary>
        /// Gets the module configuration setting value.
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="configurationId">Configuration Id</param>
        public string GetModuleConfigurationSettingValue(string tenantId, string configurationId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("configurationId", configurationId, false);
            try
            {
                // An empty cached value counts as a miss here, just like a missing key or a
                // missing tenant dictionary.
                string configSettingValue = ModuleConfigCacheService.GetModuleConfigurationSettingValue(tenantId, configurationId);
                if (string.IsNullOrEmpty(configSettingValue))
                {
                    var dalObj = (DAL.Configuration.IModuleConfigurationSettingDAL)DALImplementationFactory.GetDALImplementation(typeof(DAL.Configuration.IModuleConfigurationSettingDAL));
                    configSettingValue = dalObj.GetModuleConfigurationSettingValue(tenantId, configurationId);
                    // A setting missing in the database falls back to "OwnSetting". That default
                    // is cached with the tenant's cached settings, so later reads skip the database.
                    if (string.IsNullOrEmpty(configSettingValue))
                        configSettingValue = "OwnSetting";
                    ModuleConfigCacheService.AddModuleConfigurationSettingValue(tenantId, configurationId, configSettingValue);
                }

                // The result is never null or empty: it is the non-empty cached value, the
                // non-empty database value, or the "OwnSetting" fallback.
                return configSettingValue;
            }
            catch (DbException dbEx)
            {
                throw new ModuleConfigurationSettingException("Error while fetching module configuration settings.", dbEx);
            }
        }

        /// <summary>
        /// Gets module configuration setting in tenant heirarchy.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="configurationIds">configurationIds array.</param>
        public Dictionary<string, string> GetModuleConfigurationSettingIdValuePair(string tenantId, string[] configurationIds)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Deletes module configuration setting.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="configurationId">configuration id</param>
        public void DeleteModuleConfigurationSetting(string tenantId, string configurationId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("configurationId", configurationId, false);
            try
            {
                var dalObj = (DAL.Configuration.IModuleConfigurationSettingDAL)DALImplementationFactory.GetDALImplementation(typeof(DAL.Configuration.IModuleConfigurationSettingDAL));
                dalObj.DeleteModuleConfigurationSetting(tenantId, configurationId);
                // After the database delete, the tenant's whole cached dictionary is dropped
                // rather than just this key. The next read of any of the tenant's settings then
                // reloads them all from the database.
                ModuleConfigCacheService.RemoveModuleConfigSettingsFromCache(tenantId);
            }
            catch (DbException dbEx)
            {
                throw new ModuleConfigurationSettingException("Error while deleting module configuration settings.", dbEx);
            }
        }

        /// <summary>
        /// Deletes module configuration setting.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        public void DeleteModuleConfigurationSetting(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            try
            {
                var dalObj = (DAL.Configuration.IModuleConfigurationSettingDAL)DALImplementationFactory.GetDALImplementation(typeof(DAL.Configuration.IModuleConfigurationSettingDAL));
                dalObj.DeleteModuleConfigurationSetting(tenantId);
                // This uses the same cache handling as the single-key delete: the tenant's
                // dictionary is dropped only after the database delete succeeds.
                ModuleConfigCacheService.RemoveModuleConfigSettingsFromCache(tenantId);
            }
            catch (DbException dbEx)
            {
                throw new ModuleConfigurationSettingException("Error while deleting module configuration settings.", dbEx);
            }
        }

        /// <summary>
        /// Gets the list of Tenants by a particular Module Configuration Setting Value
        /// </summary>
        /// <param name="configurationId">The configuration id.</param>
        /// <param name="settingValue">The setting value.</param>
        public string[] GetTenantByModuleConfigurationSettingValue(string configurationId, string settingValue)
        {
            Guard.NullOrEmpty("configurationId", configurationId, false);
            Guard.NullOrEmpty("settingValue", settingValue, false);

            try
            {
                var dalObj = (DAL.Configuration.IModuleConfigurationSettingDAL)DALImplementationFactory.GetDALImplementation(typeof(DAL.Configuration.IModuleConfigurationSettingDAL));
                // This lookup across tenants bypasses the cache and queries the database on every
                // call.
                return dalObj.GetTenantByModuleConfigurationSettingValue(configurationId, settingValue);
            }
            catch (DbException dbEx)
            {
                throw new ModuleConfigurationSettingException("Error while fetching module configuration settings.", dbEx);
            }
        }
    }

    /// <summary>
    /// Privider to ModuleConfigurationSetting cache service of Cello.
    /// </summary>
    internal static class ModuleConfigCacheService
    {
        /// <summary>
        /// This is the prefix of every per-tenant dictionary key. The tenant id is appended and the
        /// whole key is upper-cased, so tenant ids that differ only in letter case share one entry;
        /// for example, tenant "t1" maps to "MODULECONFIGCACHEKEYT1".
        /// </summary>
        private const string ModuleConfigCacheKey = "ModuleConfigCacheKey";

        /// <summary>
        /// Once new modules config settings are queried, We need add it to cache
        /// </summary>
        /// <param name="relationTypes">all module configsettings</param>
        internal static void AddAllModuleConfigSettingsToCache(Dictionary<string, ModuleConfiguration> relationTypes)
        {
            if (relationTypes == null)
            {
                return;
            }
            // This uses a fixed key with no tenant part, stored with AddToCache rather than the
            // AddToCacheWithAutoRefresh call used for tenant dictionaries.
            CelloCacheManager.AddToCache("AllModuleConfigCacheKey", relationTypes);
        }

        /// <summary>
        /// Gets all modules configsettings from cache
        /// </summary>
        /// <returns></returns>
        internal static Dictionary<string, ModuleConfiguration> GetAllModuleConfigSettingsFromCache()
        {
            object item = CelloCacheManager.GetData("AllModuleConfigCacheKey");
            // The as cast yields null both when the key is absent and when the entry holds some
            // other type. Callers treat either case as a miss and load from the database.
            return item as Dictionary<string, ModuleConfiguration>;
        }


        /// <summary>
        /// Remove from cache by key.
        /// </summary>
        /// <param name="tenantId">tenant Id</param>
        internal static void RemoveModuleConfigSettingsFromCache(string tenantId)
        {
            // Only the tenant's settings dictionary is removed; the all-modules entry stays
            // cached.
            var cacheKey = (ModuleConfigCacheKey + tenantId).ToUpperInvariant(); ;

            CelloCacheManager.RemoveFromCache(cacheKey);
        }

        /// <summary>
        /// Gets the module config setting from cache.
        /// </summary>
        internal static string GetModuleConfigurationSettingValue(string tenantId, string configurationId)
        {
            var cacheKey = (ModuleConfigCacheKey + tenantId).ToUpperInvariant(); ;

            var item = CelloCacheManager.GetData(cacheKey);
            var configValue = item as Dictionary<string, string>;
            // Null is returned when the tenant has no cached dictionary or the dictionary lacks
            // the key. A stored value is returned as is, and the service treats an empty one as a
            // miss.
            if (configValue != null && configValue.ContainsKey(configurationId))
                return configValue[configurationId];


            return null;
        }

        internal static void AddModuleConfigurationSettingValue(string tenantId, string configurationId, string settingValue)
        {
            // Empty values are never stored, which matches the read side treating an empty cached
            // value as a miss.
            if (string.IsNullOrEmpty(settingValue))
            {
                return;
            }

            var cacheKey = (ModuleConfigCacheKey + tenantId).ToUpperInvariant(); ;

            var item = CelloCacheManager.GetData(cacheKey);
            var configValue = item as Dictionary<string, string>;
            // Without a tenant dictionary already cached nothing is stored, so a partial
            // dictionary never stands in for all of the tenant's settings.
            if (configValue == null)
            {
                return;
            }
            // An existing key is overwritten and a new one is added. For example, {A:1} with A=2
            // gives {A:2}, and {A:1} with B=3 gives {A:1, B:3}.
            if (configValue.ContainsKey(configurationId))
            {
                configValue[configurationId] = settingValue;
            }
            else
            {
                configValue.Add(configurationId, settingValue);
            }

            // The changed dictionary is written back under the same key, so the cache entry holds
            // the update.
            CelloCacheManager.AddToCacheWithAutoRefresh(cacheKey, configValue);
        }

        /// <summary>
        /// Returns the tenant's whole cached dictionary, or null on a miss. The service uses null
        /// to choose between the cache and the database.
        /// </summary>
        internal static Dictionary<string, string> GetModuleConfigurationSettingValue(string tenantId)
        {
            var cacheKey = (ModuleConfigCacheKey + tenantId).ToUpperInvariant(); ;

            var item = CelloCacheManager.GetData(cacheKey);
            return item as Dictionary<string, string>;
        }

        internal static void AddModuleConfigurationSettingValue(string tenantId, Dictionary<string, string> configSettingValues)
        {
            // Null or empty input is ignored. Otherwise an empty database result would become an
            // empty cached dictionary, which later reads would take as a hit, since it is not
            // null.
            if (configSettingValues == null || configSettingValues.Count == 0)
            {
                return;
            }

            var cacheKey = (ModuleConfigCacheKey + tenantId).ToUpperInvariant(); ;

            var item = CelloCacheManager.GetData(cacheKey);
            var configValue = item as Dictionary<string, string>;
            // With no cached dictionary a new one is started, so this overload, unlike the
            // single-key one, can create the tenant entry.
            if (configValue == null)
            {
                configValue = new Dictionary<string, string>();
            }

            // Incoming pairs overwrite cached ones, and cached keys missing from the input are
            // kept. For example, cached {A:1, B:2} merged with {B:3, C:4} gives {A:1, B:3, C:4}.
            foreach (KeyValuePair<string, string> keyValuePair in configSettingValues)
            {
                if (configValue.ContainsKey(keyValuePair.Key))
                {
                    configValue[keyValuePair.Key] = keyValuePair.Value;
                }
                else
                {
                    configValue.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }

            CelloCacheManager.AddToCacheWithAutoRefresh(cacheKey, configValue);
        }
    }
}

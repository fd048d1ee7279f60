/*
 * Forwards a tenant's module configuration reads, writes and deletes to the
 * IModuleConfigurationSettingService implementation that ServiceLocator returns, and adds no logic
 * of its own. Each method looks the implementation up again on every call and casts the untyped
 * result. There is no shared state here and no required call order.
 */
using System.Collections.Generic;

using NorbeVex.Library;
using NorbeVex.Model.Configuration;
using NorbeVex.ServiceContracts.Configuration;

namespace NorbeVex.ServiceProxies.Configuration
{
    public static class ModuleConfigurationSettingProxy
    {
        /// <summary>
        /// The cast is explicit. A registered object that does not implement
        /// IModuleConfigurationSettingService throws InvalidCastException, and a null lookup result
        /// makes the member call throw NullReferenceException.
        /// </summary>
        public static void UpdateModuleConfigurationSetting(string tenantId, string configurationId, string value)
        {
            ((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService))).UpdateModuleConfigurationSetting(tenantId, configurationId, value);
        }

        /// <summary>
        /// Batch form of the single-value update. The dictionary is handed over as is, so its keys
        /// and values are whatever the caller put in.
        /// </summary>
        public static void UpdateModuleConfigurationSetting(string tenantId, Dictionary<string, string> configurationIdValuePair)
        {
            ((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService))).UpdateModuleConfigurationSetting(tenantId, configurationIdValuePair);
        }

        public static Dictionary<string, string> GetModuleConfigurationSettingValue(string tenantId)
        {
            return ((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService))).GetModuleConfigurationSettingValue(tenantId);
        }

        public static Dictionary<string, ModuleConfiguration> GetAllModuleConfiguration()
        {
            return ((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService))).GetAllModuleConfiguration();
        }

        /// <summary>
        /// Same tenant id as the dictionary overload, but it asks the service for a single value
        /// instead of the whole set.
        /// </summary>
        public static string GetModuleConfigurationSettingValue(string tenantId, string configurationId)
        {
            return ((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService))).GetModuleConfigurationSettingValue(tenantId, configurationId);
        }

        public static void DeleteModuleConfigurationSetting(string tenantId, string configurationId)
        {
            ((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService))).DeleteModuleConfigurationSetting(tenantId, configurationId);
        }

        public static void DeleteModuleConfigurationSetting(string tenantId)
        {
            ((IModuleConfigurationSettingService)ServiceLocator.GetServiceImplementation(typeof(IModuleConfigurationSettingService))).DeleteModuleConfigurationSetting(tenantId);
        }
    }

}

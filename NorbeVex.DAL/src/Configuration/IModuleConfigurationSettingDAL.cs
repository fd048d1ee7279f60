using NorbeVex.Model.Configuration;
using System.Collections.Generic;

namespace NorbeVex.DAL.Configuration
{
    /// <summary>
    /// Contract for per-tenant module configuration settings. Every value is stored and returned as
    /// a string, so callers parse numbers and flags themselves. Both update overloads take the
    /// tenant first. The dictionary overload applies a set of configuration-id to value pairs for
    /// that one tenant. The single-argument DeleteModuleConfigurationSetting takes only a tenant id
    /// and has no configuration id to narrow it.
    /// </summary>
    public interface IModuleConfigurationSettingDAL
    {
        /// <summary>
        /// Updates the module configuration setting
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="configurationId">configurationId</param>
        /// <param name="value">setting value</param>
        void UpdateModuleConfigurationSetting(string tenantId, string configurationId, string value);

        /// <summary>
        /// Updates the module configuration setting
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="configurationIdValuePair">configurationIdValuePair</param>
        void UpdateModuleConfigurationSetting(string tenantId, Dictionary<string, string> configurationIdValuePair);

        /// <summary>
        /// Gets the module configuration setting value
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="configurationId">configurationId</param>
        /// <returns>setting value</returns>
        string GetModuleConfigurationSettingValue(string tenantId, string configurationId);

        /// <summary>
        /// Gets the module configuration setting value
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Dictionary<configurationId, value></returns>
        Dictionary<string, string> GetModuleConfigurationSettingValue(string tenantId);

        /// <summary>
        /// Gets all module configuration
        /// </summary>
        /// <returns>all module configuration</returns>
        Dictionary<string, ModuleConfiguration> GetAllModuleConfiguration();

        /// <summary>
        /// Gets the tenant by module configuration setting value
        /// </summary>
        /// <param name="configurationId">configurationId</param>
        /// <param name="value">setting value</param>
        /// <returns>tenant id list</returns>
        string[] GetTenantByModuleConfigurationSettingValue(string configurationId, string value);

        /// <summary>
        /// Gets the module configuration setting id value pair
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="configurationIds">configurationIds</param>
        /// <returns>Dictionary<configurationId, value></returns>
        Dictionary<string, string> GetModuleConfigurationSettingIdValuePair(string tenantId, string[] configurationIds);

        /// <summary>
        /// Deletes the module configuration setting
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="configurationId">configurationId</param>
        void DeleteModuleConfigurationSetting(string tenantId, string configurationId);


        /// <summary>
        /// To Delete Module Configuration Setting based on tenantId
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        void DeleteModuleConfigurationSetting(string tenantId);      
    }
}

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.Configuration
{
    /// <summary>
    /// Defines methods to manipulate module configurations, used by the client applications.
    /// </summary>
    [ServiceContract]
    public interface IModuleConfigurationSettingService
    {
        /// <summary>
        /// Updates or adds new record to the configurations table with the module configuration.
        /// This will be used in tenant visibility of modules
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="configurationId">The configuration identifier. Ex: ReferalFileDocket</param>
        /// <param name="value">Comma separated value. Ex: "Active Cases, Closed Cases", where each value appears as tab</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateModuleConfigurationSetting", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateModuleConfigurationSetting(string tenantId, string configurationId, string value);

        /// <summary>
        /// Updates the module configuration setting.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="configurationIdValuePair">The configuration id value pair.</param>
        [OperationContract(Name = "UpdateModuleConfigurationSettingValuePair")]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateModuleConfigurationSettingValuePair", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void UpdateModuleConfigurationSetting(string tenantId, Dictionary<string, string> configurationIdValuePair);

        /// <summary>
        /// Gets the name of the module configuration setting value.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="configurationId">The configuration id.</param>
        /// <returns>A comma separated values</returns>
        [OperationContract(Name = "GetModuleConfigurationSettingValueByConfigurationId")]
        [WebInvoke(Method = "POST", UriTemplate = "/GetModuleConfigurationSettingValueByConfigurationId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        string GetModuleConfigurationSettingValue(string tenantId, string configurationId);

        /// <summary>
        /// Gets the name of the module configuration setting value.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>ConfigurationId and Value For Tenant</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetModuleConfigurationSettingValue/{tenantId}")]
        Dictionary<string, string> GetModuleConfigurationSettingValue(string tenantId);

        /// <summary>
        /// Gets the module configuration setting id value pair.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="configurationIds">The configuration ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetModuleConfigurationSettingIdValuePair", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, string> GetModuleConfigurationSettingIdValuePair(string tenantId, string[] configurationIds);

        /// <summary>
        /// Deletes the module configuration setting.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="configurationId">The configuration id.</param>
        [OperationContract(Name = "DeleteModuleConfigurationSettingByConfigurationId")]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteModuleConfigurationSettingByConfigurationId", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteModuleConfigurationSetting(string tenantId, string configurationId);

        /// <summary>
        /// Deletes the module configuration setting.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/DeleteModuleConfigurationSetting", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void DeleteModuleConfigurationSetting(string tenantId);

        /// <summary>
        /// Gets the name of the module configurations.
        /// </summary>
        /// <returns>ConfigurationId as Key and Mod as Value of all Configuration</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAllModuleConfiguration")]
        Dictionary<string, NorbeVex.Model.Configuration.ModuleConfiguration> GetAllModuleConfiguration();

        /// <summary>
        /// Gets the tenant by module configuration setting value.
        /// </summary>
        /// <param name="configurationId">The configuration id.</param>
        /// <param name="settingValue">The setting value.</param>
        /// <returns>Tenant ids in an array</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantByModuleConfigurationSettingValue/{configurationId}/{settingValue}")]
        string[] GetTenantByModuleConfigurationSettingValue(string configurationId, string settingValue);
    }
}

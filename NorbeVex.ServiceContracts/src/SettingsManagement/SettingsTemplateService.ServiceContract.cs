using NorbeVex.Model.SettingsManagement;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Settings Template Manager
    /// </summary>
    [ServiceContract]
    public interface ISettingsTemplateService
    {
        /// <summary>
        /// Adds the settings template details and returns the template id   
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddSettingsTemplate")]
        string AddSettingsTemplate(SettingsTemplate settingsTemplate);

        /// <summary>
        /// Updates the settings template details.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateSettingsTemplate")]
        void UpdateSettingsTemplate(SettingsTemplate settingsTemplate);

        /// <summary>
        /// Adds the tenant settings template.
        /// </summary>
        /// <param name="tenantSettingsTemplate">The tenant settings template.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/AddTenantSettingsTemplate")]
        string AddTenantSettingsTemplate(TenantSettingsTemplate tenantSettingsTemplate);

        /// <summary>
        /// Updates the tenant settings template.
        /// </summary>
        /// <param name="tenantSettingsTemplate">The tenant settings template.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/UpdateTenantSettingsTemplate")]
        void UpdateTenantSettingsTemplate(TenantSettingsTemplate tenantSettingsTemplate);

        /// <summary>
        /// Deletes the tenant settings template.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "/DeleteTenantSettingsTemplate/{tenantId}/{templateId}")]
        void DeleteTenantSettingsTemplate(string tenantId, string templateId);

        /// <summary>
        /// Gets the settings template details.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <returns>SettingsTemplate</returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetSettingsTemplateDetails/{templateId}")]
        SettingsTemplate GetSettingsTemplateDetails(string templateId);

        /// <summary>
        /// Gets the settings template for tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetSettingsTemplatesForTenant/{tenantId}")]
        Dictionary<string, SettingsTemplate> GetSettingsTemplatesForTenant(string tenantId);

        /// <summary>
        /// Gets the settings templates for multiple tenants
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns></returns>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/GetSettingsTemplateForTenants", BodyStyle = WebMessageBodyStyle.Wrapped)]
        Dictionary<string, SettingsTemplate> GetSettingsTemplateForTenants(string[] tenantIds);

        /// <summary>
        /// Gets the global settings templates.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetGlobalSettingsTemplates")]
        Dictionary<string, SettingsTemplate> GetGlobalSettingsTemplates();

        /// <summary>
        /// Gets the tenant settings templates.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantSettingsTemplates/{tenantId}")]
        Dictionary<string, TenantSettingsTemplate> GetTenantSettingsTemplates(string tenantId);

        /// <summary>
        /// Gets the tenant templates details by attribute id.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantTemplatesDetailsByAttributeId/{attributeId}")]
        Dictionary<string, TenantSettingsTemplate> GetTenantTemplatesDetailsByAttributeId(string attributeId);

        /// <summary>
        /// Gets the assignable template for tenant by hierarchy.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAssignableTemplateForTenant/{tenantId}")]
        Dictionary<string, SettingsTemplate> GetAssignableTemplateForTenant(string tenantId);

        /// <summary>
        /// Gets the assignable template for one tenant by another tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="assigningTenantId">The assigning tenant id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetAssignableTemplateForTenantByOtherTenant/{tenantId}/{assigningTenantId}")]
        Dictionary<string, SettingsTemplate> GetAssignableTemplateForTenantByOtherTenant(string tenantId, string assigningTenantId);

        /// <summary>
        /// Gets the tenant template details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        /// <returns></returns>
        [OperationContract]
        [WebGet(UriTemplate = "/GetTenantTemplateDetails/{tenantId}/{templateId}")]
        TenantSettingsTemplate GetTenantTemplateDetails(string tenantId, string templateId);
    }
}

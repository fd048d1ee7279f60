using System;
using System.Collections.Generic;

using NorbeVex.Model.SettingsManagement;


namespace NorbeVex.DAL.SettingsManagement
{
    /// <summary>
    /// Settings Template DAL.
    /// </summary>
    public interface ISettingsTemplateDAL
    {
        /// <summary>
        /// Adds the settings template.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        /// <returns></returns>
        string AddSettingsTemplate(SettingsTemplate settingsTemplate);

        /// <summary>
        /// Updates the settings template.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        void UpdateSettingsTemplate(SettingsTemplate settingsTemplate);

        /// <summary>
        /// Adds the settings template value.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        void AddSettingsTemplateValue(SettingsTemplate settingsTemplate);

        /// <summary>
        /// Updates the settings template value.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        void UpdateSettingsTemplateValue(SettingsTemplate settingsTemplate);

        /// <summary>
        /// Adds the tenant template.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        /// <returns></returns>
        [System.Obsolete]
        string AddTenantTemplate(String tenantId, String templateId);

        /// <summary>
        /// Adds the tenant template.
        /// </summary>
        /// <param name="tenantSettingsTemplate">The tenant settings template.</param>
        /// <returns></returns>
        string AddTenantTemplate(TenantSettingsTemplate tenantSettingsTemplate);

        /// <summary>
        /// Deletes the tenant template.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        void DeleteTenantTemplate(String tenantId, String templateId);

        /// <summary>
        /// Deletes the settings template value.
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        void DeleteSettingsTemplateValue(SettingsTemplate settingsTemplate);
        
        /// <summary>
        /// Gets the settings templates for tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>SettingsTemplate by template id</returns>
        Dictionary<string, SettingsTemplate> GetSettingsTemplatesForTenant(string tenantId);

        /// <summary>
        /// Gets the settings templates for tenants.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <returns>SettingsTemplate by template id</returns>
        Dictionary<string, SettingsTemplate> GetSettingsTemplatesForTenants(string[] tenantIds);

        /// <summary>
        /// Gets the settings template details.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <returns>SettingsTemplate by template id</returns>
        SettingsTemplate GetSettingsTemplateDetails(string templateId);

        /// <summary>
        /// Gets the tenant templates details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>tenantSettingsTemplates by templateId</returns>
        Dictionary<string, TenantSettingsTemplate> GetTenantTemplatesDetails(String tenantId);

        /// <summary>
        /// Gets all the tenant templates details 
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <returns>Dictionary of tenantSettingsTemplates by templateId</returns>
        Dictionary<string, TenantSettingsTemplate> GetTenantTemplatesDetailsByAttributeId(String attributeId);

        /// <summary>
        /// Gets the tenant template details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        /// <returns>TenantSettingTemplate by template id</returns>
        TenantSettingsTemplate GetTenantTemplateDetails(String tenantId, String templateId);

        /// <summary>
        /// Gets the attribute ids for templates.
        /// </summary>
        /// <param name="templateIds">The template ids.</param>
        /// <returns></returns>
        Dictionary<string, List<string>> GetAttributeIdsForTemplates(string[] templateIds);

        /// <summary>
        /// Gets the Template ids for attributes.
        /// </summary>
        /// <param name="attributeIds">The attribute ids.</param>
        /// <returns></returns>
        Dictionary<string, List<string>> GetTemplateIdsForAttributes(string[] attributeIds);

        /// <summary>
        /// Gets the tenant ids for templates.
        /// </summary>
        /// <param name="templateIds">The template ids.</param>
        /// <returns></returns>
        Dictionary<string, List<string>> GetTenantIdsForTemplates(string[] templateIds);

        /// <returns>true,if is exists</returns>
        bool CheckDuplicateTemplateName(SettingsTemplate settingsTemplate);
    }
}

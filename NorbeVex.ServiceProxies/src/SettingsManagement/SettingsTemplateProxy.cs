/*
 * Exposes settings template operations as static calls, each resolving ISettingsTemplateService
 * through ServiceLocator.GetServiceImplementation, casting it and forwarding the arguments
 * unchanged. It handles two model types, SettingsTemplate and TenantSettingsTemplate, and each has
 * an add that returns a string and an update that returns nothing. Reads return either one object
 * or a dictionary keyed by string, exactly as the service builds it. Nothing is cached or shared
 * between calls.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.ServiceProxies.SettingsManagement
{
    public static class SettingsTemplateProxy
    {
        /// <summary>
        /// Returns the string the service produces for the new template; the proxy does not inspect
        /// it.
        /// </summary>
        public static string AddSettingsTemplate(SettingsTemplate settingsTemplate)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.AddSettingsTemplate(settingsTemplate);
        }

        public static void UpdateSettingsTemplate(SettingsTemplate settingsTemplate)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            settingsTemplateService.UpdateSettingsTemplate(settingsTemplate);
        }

        public static string AddTenantSettingsTemplate(TenantSettingsTemplate tenantSettingsTemplate)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.AddTenantSettingsTemplate(tenantSettingsTemplate);
        }

        public static void UpdateTenantSettingsTemplate(TenantSettingsTemplate tenantSettingsTemplate)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            settingsTemplateService.UpdateTenantSettingsTemplate(tenantSettingsTemplate);
        }

        /// <summary>
        /// This class deletes only tenant templates, keyed by both tenantId and templateId; it has
        /// no delete for a plain SettingsTemplate.
        /// </summary>
        public static void DeleteTenantSettingsTemplate(string tenantId, string templateId)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            settingsTemplateService.DeleteTenantSettingsTemplate(tenantId, templateId);
        }

        public static SettingsTemplate GetSettingsTemplateDetails(string templateId)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.GetSettingsTemplateDetails(templateId);
        }

        /// <summary>
        /// This takes a single tenantId, while GetSettingsTemplateForTenants below takes an array;
        /// the two names differ only in where the plural falls, so check which one a caller needs.
        /// </summary>
        public static Dictionary<string, SettingsTemplate> GetSettingsTemplatesForTenant(string tenantId)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.GetSettingsTemplatesForTenant(tenantId);
        }

        public static Dictionary<string, SettingsTemplate> GetSettingsTemplateForTenants(string[] tenantIds)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.GetSettingsTemplateForTenants(tenantIds);
        }

        /// <summary>
        /// Takes no tenant argument, unlike the other template reads in this class.
        /// </summary>
        public static Dictionary<string, SettingsTemplate> GetGlobalSettingsTemplates()
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.GetGlobalSettingsTemplates();
        }

        /// <summary>
        /// Returns TenantSettingsTemplate values rather than the SettingsTemplate values
        /// GetSettingsTemplatesForTenant returns, although both take one tenantId.
        /// </summary>
        public static Dictionary<string, TenantSettingsTemplate> GetTenantSettingsTemplates(string tenantId)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.GetTenantSettingsTemplates(tenantId);
        }

        /// <summary>
        /// Passes only an attribute id to the service, with no tenant argument.
        /// </summary>
        public static Dictionary<string, TenantSettingsTemplate> GetTenantTemplatesDetailsByAttributeId(string attributeId)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.GetTenantTemplatesDetailsByAttributeId(attributeId);
        }

        /// <summary>
        /// Gets all assignable templates for the given tenant
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public static Dictionary<string, SettingsTemplate> GetAssignableTemplateForTenant(string tenantId)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.GetAssignableTemplateForTenant(tenantId);
        }

        /// <summary>
        /// Get all assignable templates for a tenant by other tenant
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="assigningTenantId"></param>
        /// <returns></returns>
        public static Dictionary<string, SettingsTemplate> GetAssignableTemplateForTenantByOtherTenant(string tenantId, string assigningTenantId)
        {
            // tenantId comes first and assigningTenantId second; both are strings, so swapped
            // arguments compile and query with the roles reversed.
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.GetAssignableTemplateForTenantByOtherTenant(tenantId, assigningTenantId);
        }

        /// <summary>
        /// The argument order is tenantId then templateId, the same as
        /// DeleteTenantSettingsTemplate.
        /// </summary>
        public static TenantSettingsTemplate GetTenantTemplateDetails(string tenantId, string templateId)
        {
            var settingsTemplateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
            return settingsTemplateService.GetTenantTemplateDetails(tenantId, templateId);
        }
    }
}

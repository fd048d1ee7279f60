#region Using

using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Template.ServiceContracts;

#endregion Using Directives

namespace NorbeVex.Template.ServiceProxies
{
    /// <summary>
    /// Static entry points that resolve ITemplateService from the ServiceLocator on each call, so
    /// the binding may be local or remote.
    /// </summary>
    public static class TemplateProxy
    {
        /// <summary>
        /// Gets all template details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public static Dictionary<string, NorbeVex.Template.Model.TemplateDetail> GetAllTemplateDetails(string tenantId)
        {
            // A fresh resolve per call; no service instance is cached here.
            return ServiceLocator.Resolve<ITemplateService>().GetAllTemplateDetails(tenantId);
        }

        /// <summary>
        /// Gets the template details by category.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="category">The category.</param>
        /// <returns></returns>
        public static Dictionary<string, NorbeVex.Template.Model.TemplateDetail> GetAllTemplateDetailsByCategory(string tenantId, string category)
        {
            // Argument checks happen in the service, so invalid input fails there, not here.
            return ServiceLocator.Resolve<ITemplateService>().GetAllTemplateDetailsByCategory(tenantId, category);
        }

        /// <summary>
        /// Gets the Template.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        /// <returns></returns>
        public static NorbeVex.Template.Model.TemplateDetail GetTemplate(string tenantId, string templateId)
        {
            // Returns null when the template is not found, as the service does.
            return ServiceLocator.Resolve<ITemplateService>().GetTemplate(tenantId, templateId);
        }

        /// <summary>
        /// Gets a list of templates for specified templateIds
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="templateIds"></param>
        /// <returns></returns>
        public static Dictionary<string, NorbeVex.Template.Model.TemplateDetail> GetTemplates(string tenantId, string[] templateIds)
        {
            // LocaleTemplates of a returned template may be null when it has no locale version.
            return ServiceLocator.Resolve<ITemplateService>().GetTemplates(tenantId, templateIds);
        }

        /// <summary>
        /// Saves the Template.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <returns></returns>
        public static string SaveTemplate(NorbeVex.Template.Model.TemplateDetail template)
        {
            // DuplicateTemplateNameException and TemplateException pass through unchanged.
            return ServiceLocator.Resolve<ITemplateService>().SaveTemplate(template);
        }

        /// <summary>
        /// Activates the Template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void ActivateTemplate(string templateId, string tenantId)
        {
            // Parameter order is template id then tenant id, reversed from GetTemplate.
            ServiceLocator.Resolve<ITemplateService>().ActivateTemplate(templateId, tenantId);
        }

        /// <summary>
        /// DeActivates the Template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void DeActivateTemplate(string templateId, string tenantId)
        {
            ServiceLocator.Resolve<ITemplateService>().DeActivateTemplate(templateId, tenantId);
        }

        #region Locale Template

        /// <summary>
        /// Gets a list of localized templates for the specified template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <returns></returns>
        public static Dictionary<string, NorbeVex.Template.Model.LocaleTemplate> GetLocaleTemplates(string templateId)
        {
            // The lookup is not limited by tenant.
            return ServiceLocator.Resolve<ITemplateService>().GetLocaleTemplates(templateId);
        }

        /// <summary>
        /// Gets a list of Localized templates for the specified templates
        /// </summary>
        /// <param name="templateIds"></param>
        /// <param name="localeName"></param>
        /// <returns></returns>
        public static Dictionary<string, NorbeVex.Template.Model.LocaleTemplate> GetLocaleTemplatesByTemplateIds(string[] templateIds, string localeName)
        {
            // localeName is required by the service.
            return ServiceLocator.Resolve<ITemplateService>().GetLocaleTemplatesByTemplateIds(templateIds, localeName);
        }

        /// <summary>
        /// Gets the locale Template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="localeName">Name of the locale.</param>
        /// <returns></returns>
        public static NorbeVex.Template.Model.LocaleTemplate GetLocaleTemplateByLocaleName(string templateId, string localeName)
        {
            // The result may be null when no version exists for that locale name.
            return ServiceLocator.Resolve<ITemplateService>().GetLocaleTemplateByLocaleName(templateId, localeName);

        }

        /// <summary>
        /// Gets the locale Template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <returns></returns>
        public static NorbeVex.Template.Model.LocaleTemplate GetLocaleTemplateByLocaleId(string templateId, string localeId)
        {
            // The result may be null when no version exists for that locale id.
            return ServiceLocator.Resolve<ITemplateService>().GetLocaleTemplateByLocaleId(templateId, localeId);

        }

        /// <summary>
        /// Saves the locale Template.
        /// </summary>
        /// <param name="localeTemplate">The locale template.</param>
        /// <returns></returns>
        public static string SaveLocaleTemplate(NorbeVex.Template.Model.LocaleTemplate localeTemplate)
        {
            // Adds when Id is empty, otherwise updates.
            return ServiceLocator.Resolve<ITemplateService>().SaveLocaleTemplate(localeTemplate);

        }

        /// <summary>
        /// Deletes the locale Template.
        /// </summary>
        /// <param name="localeId">The locale id.</param>
        /// <param name="templateId">The template id.</param>
        public static void DeleteLocaleTemplate(string localeId, string templateId)
        {
            // Locale id comes before template id.
            ServiceLocator.Resolve<ITemplateService>().DeleteLocaleTemplate(localeId, templateId);
        }

        #endregion Locale Template

        /// <summary>
        /// Gets the processed content for a Template and Content.
        /// </summary>
        /// <param name="templateContent">The template content.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <param name="keys">The keys.</param>
        /// <param name="objects">The objects.</param>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public static string GetProcessedContent(string templateContent, string tenantId, string inputXml, Dictionary<string, string> keys, Dictionary<string, object> objects, object[] args)
        {
            // XML, keys, objects and args are forwarded unchanged; combining them happens in the
            // service.
            return ServiceLocator.Resolve<ITemplateService>().GetProcessedContent(templateContent, tenantId, inputXml, keys,
                                              objects, args);
        }

        /// <summary>
        /// Gets the processed template content.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateContent">Content of the template.</param>
        /// <param name="keys">The keys.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns></returns>
        public static string GetProcessedTemplateContent(string tenantId, string templateContent, Dictionary<string, string> keys, string[] inputXml)
        {
            // Each XML string is parsed in the service; a malformed one throws there.
            return ServiceLocator.Resolve<ITemplateService>().GetProcessedTemplateContent(tenantId, templateContent, keys, inputXml);
        }
    }
}

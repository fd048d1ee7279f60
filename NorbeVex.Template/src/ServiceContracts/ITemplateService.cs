using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Template.Model;

namespace NorbeVex.Template.ServiceContracts
{
    /// <summary>
    /// Every exposed operation needs [OperationContract]. GetProcessedContent has none, so it is
    /// not part of the service contract, and WCF clients never see it. Operation names must stay
    /// distinct, as with GetAllTemplateDetails and GetAllTemplateDetailsByCategory, because WCF
    /// rejects two operations with the same name unless a Name is given. ActivateTemplate and
    /// DeActivateTemplate take templateId before tenantId, the reverse of GetTemplate. Both are
    /// strings, so a swap compiles silently.
    /// </summary>
    [ServiceContract]
    public interface ITemplateService
    {
        /// <summary>
        /// Gets the template details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Returns the template details</returns>
        [OperationContract]
        Dictionary<string, TemplateDetail> GetAllTemplateDetails(string tenantId);
        /// <summary>
        /// Gets the template details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="category">The category.</param>
        /// <returns>Returns the template details</returns>
        [OperationContract]
        Dictionary<string, TemplateDetail> GetAllTemplateDetailsByCategory(string tenantId, string category);

        /// <summary>
        /// Gets the template detail.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        /// <returns>Returns the TemplateDetail object.</returns>
        [OperationContract]
        TemplateDetail GetTemplate(string tenantId, string templateId);
        /// <summary>
        /// Saves the template.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <returns>Returns the template id.</returns>
        [OperationContract]
        string SaveTemplate(TemplateDetail template);

        /// <summary>
        /// Activates the template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        void ActivateTemplate(string templateId, string tenantId);

        /// <summary>
        /// Deactivates the template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="tenantId">The tenant id.</param>
        [OperationContract]
        void DeActivateTemplate(string templateId, string tenantId);

        /// <summary>
        /// Gets the templates for the given templateId.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <returns>Returns all the templates in locale for the given templateId.</returns>
        [OperationContract]
        Dictionary<string, LocaleTemplate> GetLocaleTemplates(string templateId);
        /// <summary>
        /// Gets the templates for the given templateId.
        /// </summary>
        /// <param name="templateIds">The template id.</param>
        /// <param name="localeName">Name of locale.</param>
        /// <returns>Returns all the templates in locale for the given templateId.</returns>
        [OperationContract]
        Dictionary<string, LocaleTemplate> GetLocaleTemplatesByTemplateIds(string[] templateIds, string localeName);

        /// <summary>
        /// Gets the LocaleTemplate by LocaleName
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="localeName">The locale name.</param>
        /// <returns>Returns the template corresponding to locale</returns>
        [OperationContract]
        LocaleTemplate GetLocaleTemplateByLocaleName(string templateId, string localeName);
        /// <summary>
        /// Gets the LocaleTemplate by LocaleId
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <returns>Returns the template corresponding to locale</returns>
        [OperationContract]
        LocaleTemplate GetLocaleTemplateByLocaleId(string templateId, string localeId);

        /// <summary>
        /// Saves the template in locale.
        /// </summary>
        /// <param name="localeTemplate">The locale template.</param>
        /// <returns>Returns the LocaleId</returns>
        [OperationContract]
        string SaveLocaleTemplate(LocaleTemplate localeTemplate);

        /// <summary>
        /// Deletes the locale template.
        /// </summary>
        /// <param name="localeId">The locale id.</param>
        /// <param name="templateId">The template id.</param>
        [OperationContract]
        void DeleteLocaleTemplate(string localeId, string templateId);

        /// <summary>
        /// Get the processed content
        /// </summary>
        string GetProcessedContent(string templateContent, string tenantId, string inputXml, Dictionary<string, string> keys, Dictionary<string, object> objects, object[] args);

        /// <summary>
        /// Unlike GetProcessedContent, this takes tenantId before templateContent, and inputXml is
        /// an array rather than one string. Both leading parameters are strings, so mixing up the
        /// two methods' orders compiles and passes the tenant id as the content.
        /// </summary>
        [OperationContract]
        string GetProcessedTemplateContent(string tenantId, string templateContent, Dictionary<string, string> keys, string[] inputXml);

        /// <summary>
        /// Argument order matches ITemplateDAL.GetTemplateDetails (tenantId, then the id array).
        /// Keep the two in step so that a direct pass-through does not swap them.
        /// </summary>
        [OperationContract]
        Dictionary<string, TemplateDetail> GetTemplates(string tenantId, string[] templateIds);
    }
}

using System.Collections.Generic;
using NorbeVex.Template.Model;

namespace NorbeVex.Template.DAL
{
    /// <summary>
    /// Lookups take tenantId first, but UpdateTemplateStatus and CheckDuplicateTemplateName take
    /// templateId first. Both are strings, so a swapped call compiles and queries with the ids
    /// reversed. Keep each call site matched to its own signature.
    /// </summary>
    public interface ITemplateDAL
    {
        /// <summary>
        /// Gets the template details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="category">The category.</param>
        /// <returns>Returns the template details</returns>
        Dictionary<string, TemplateDetail> GetAllTemplateDetails(string tenantId, string category);
        /// <summary>
        /// Gets the template detail.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The TemplateId.</param>
        /// <returns>Returns the TemplateDetail object.</returns>
        TemplateDetail GetTemplateDetail(string tenantId, string templateId);
        /// <summary>
        /// Adds the template.
        /// </summary>
        /// <param name="template">The template to be added</param>
        /// <returns>Returns the TemplateId</returns>
        string AddTemplate(TemplateDetail template);
        /// <summary>
        /// Updates the template.
        /// </summary>
        /// <param name="template">The template to be updated</param>
        void UpdateTemplate(TemplateDetail template);
        /// <summary>
        /// Updates the template status.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="status">The status.</param>
        void UpdateTemplateStatus(string templateId, string tenantId, bool status);
        /// <summary>
        /// Checks for duplicate template name
        /// </summary>
        /// <param name="templateName">The template name.</param>
        /// <param name="templateId">The template id.</param>
        /// <param name="tenantId">The tenant id.</param>
        bool CheckDuplicateTemplateName(string templateName, string templateId, string tenantId);

        /// <summary>
        /// Get ALl Template Detail
        /// </summary>
        Dictionary<string, TemplateDetail> GetTemplateDetails(string tenantId, string[] templateIds);
    }
}

using System.Collections.Generic;
using NorbeVex.Template.Model;

namespace NorbeVex.Template.DAL
{
    /// <summary>
    /// Locale templates are looked up by a template id plus either a locale id or a locale name.
    /// DeleteLocaleTemplate takes localeId before templateId, the reverse of the getters. All of
    /// these are strings, so swapped arguments still compile and simply address a different row.
    /// </summary>
    public interface ILocaleTemplateDAL
    {
        /// <summary>
        /// Gets the LocaleTemplate by localeId.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <returns>Returns the template corresponding to locale</returns>
        LocaleTemplate GetLocaleTemplateByLocaleId(string templateId, string localeId);
        /// <summary>
        /// Gets the templates for the given templateId.
        /// </summary>
        /// <param name="templateIds">The templateIds.</param>
        /// <param name="localeName">The localeName.</param>
        /// <returns>Returns all the templates in locale for the given templateId.</returns>
        Dictionary<string, LocaleTemplate> GetLocaleTemplatesByTemplateIds(string[] templateIds, string localeName);
        /// <summary>
        /// Gets the LocaleTemplate by localeId.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="localeName">The locale name.</param>
        /// <returns>Returns the template corresponding to locale</returns>
        LocaleTemplate GetLocaleTemplateByLocaleName(string templateId, string localeName);
        /// <summary>
        /// Gets the templates for the given templateId.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <returns>Returns all the templates in locale for the given templateId.</returns>
        Dictionary<string, LocaleTemplate> GetLocaleTemplates(string templateId);

        /// <summary>
        /// Adds the locale template.
        /// </summary>
        /// <param name="localeTemplate">The locale template.</param>
        /// <returns>Returns the LocaleId</returns>
        string AddLocaleTemplate(LocaleTemplate localeTemplate);

        /// <summary>
        /// Updates the locale template.
        /// </summary>
        /// <param name="localeTemplate">The locale template.</param>
        /// <returns>Returns the LocaleId</returns>
        string UpdateLocaleTemplate(LocaleTemplate localeTemplate);

        /// <summary>
        /// Deletes the locale template.
        /// </summary>
        /// <param name="localeId">The locale id.</param>
        /// <param name="templateId">The template id.</param>
        void DeleteLocaleTemplate(string localeId, string templateId);

        /// <summary>
        /// This overload differs from the localeName version only in its parameters. The compiler
        /// alone picks the flat or the nested result. A call passing a literal null as a second
        /// argument still binds to the two-argument form and gets the flat map.
        /// </summary>
        Dictionary<string, Dictionary<string, LocaleTemplate>> GetLocaleTemplatesByTemplateIds(string[] templateIds);
    }
}

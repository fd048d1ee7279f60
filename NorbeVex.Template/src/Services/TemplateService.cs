/*
 * Implements the template service contract: each method checks arguments with Guard, resolves an
 * ITemplateDAL or ILocaleTemplateDAL from DALImplementationFactory on every call and delegates to
 * it, rethrowing any DbException as TemplateException with the original kept as inner exception.
 * Template reads attach locale templates, one template at a time through GetLocaleTemplates or in
 * one batch for GetTemplates. Saves choose insert or update by whether the id is empty and fill a
 * blank audit user from UserIdentity. The class holds no fields; the two content methods wrap XML
 * input in PlaceholderXml and hand everything to TemplateHelper.ProcessTemplate.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.ServiceModel.Activation;
using System.Xml;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Template.DAL;
using NorbeVex.Template.Helpers;
using NorbeVex.Template.Model;
using NorbeVex.Template.ServiceContracts;

#endregion Using Directives

namespace NorbeVex.Template.Services
{
    /// <summary>
    /// Lets the WCF host run this service whether or not ASP.NET compatibility mode is enabled.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class TemplateService : ITemplateService
    {
        /// <summary>
        /// Gets all template details.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, TemplateDetail> GetAllTemplateDetails(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            // The DAL is resolved outside the try block, so a failure inside the factory reaches
            // the caller as it is; only a DbException from the DAL call below is wrapped.
            ITemplateDAL templateDAL = (ITemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ITemplateDAL));

            try
            {
                // string.Empty is what sets this call apart from the by-category one, which uses
                // the same DAL method; GetAllTemplateDetailsByCategory rejects an empty category,
                // so the two never send the DAL the same category value.
                return templateDAL.GetAllTemplateDetails(tenantId, string.Empty);
            }
            catch (DbException dbe)
            {
                // Only DbException is translated; any other exception from the DAL propagates
                // unchanged.
                throw new TemplateException("Exception while getting the Template Details", dbe);
            }
        }

        /// <summary>
        /// Gets the template details by category.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="category">The category.</param>
        /// <returns></returns>
        public Dictionary<string, TemplateDetail> GetAllTemplateDetailsByCategory(string tenantId, string category)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("category", category);
            ITemplateDAL templateDAL = (ITemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ITemplateDAL));

            try
            {
                return templateDAL.GetAllTemplateDetails(tenantId, category);
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while getting the Template Details", dbe);
            }
        }

        /// <summary>
        /// Gets the Template.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateId">The template id.</param>
        /// <returns></returns>
        public TemplateDetail GetTemplate(string tenantId, string templateId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("templateId", templateId);

            ITemplateDAL templateDAL = (ITemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ITemplateDAL));
            try
            {
                TemplateDetail template = templateDAL.GetTemplateDetail(tenantId, templateId);
                // A null result means no template matched; it is returned as null with no locale
                // lookup.
                if (template != null)
                {
                    // Locale templates are looked up by template id alone, without the tenant.
                    // GetLocaleTemplates has its own DbException handling, so a database error
                    // there arrives already as TemplateException, which this catch does not match
                    // and so does not wrap a second time.
                    template.LocaleTemplates = GetLocaleTemplates(templateId);
                }

                return template;
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while getting the Template Details", dbe);
            }
        }

        /// <summary>
        /// Gets a list of templates for specified templateIds
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="templateIds"></param>
        /// <returns></returns>
        public Dictionary<string, TemplateDetail> GetTemplates(string tenantId, string[] templateIds)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmptyEnumerable("templateIds", templateIds);

            var templateDAL = (ITemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ITemplateDAL));
            try
            {
                var templates = templateDAL.GetTemplateDetails(tenantId, templateIds);
                // The locale lookup runs only when at least one template came back, so nothing is
                // queried twice when no template matched.
                if (templates != null && templates.Count > 0)
                {
                    // One batch query fetches locale templates for every requested id, keyed by
                    // template id, instead of one GetLocaleTemplates call per template; it uses
                    // the DAL overload that takes no locale name.
                    var localizedTemplates = ((ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL))).
                                                GetLocaleTemplatesByTemplateIds(templateIds);
                    if (localizedTemplates != null && localizedTemplates.Count > 0)
                    {
                        foreach (var pair in templates)
                        {
                            // Each template gets its own locale dictionary or null. For example,
                            // with ids A and B requested and locale rows only for A, A receives
                            // A's dictionary and B is set to null. If the batch returned no locale
                            // rows at all, this loop is skipped and LocaleTemplates stays as the
                            // DAL left it.
                            pair.Value.LocaleTemplates = localizedTemplates.ContainsKey(pair.Key)
                                                             ? localizedTemplates[pair.Key]
                                                             : null;
                        }
                    }
                }
                // The dictionary is returned as the DAL built it, so it may be empty or null when
                // nothing matched.
                return templates;
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while getting the Template Details", dbe);
            }
        }

        /// <summary>
        /// Saves the Template.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <returns></returns>
        public string SaveTemplate(TemplateDetail template)
        {
            Guard.Null("template", template);
            Guard.NullOrEmpty("template.TemplateName", template.TemplateName, true);
            Guard.NullOrEmpty("template.TenantId", template.TenantId, true);

            ITemplateDAL templateDAL = (ITemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ITemplateDAL));
            try
            {
                //Check for duplicate template name
                if (templateDAL.CheckDuplicateTemplateName(template.TemplateName, template.TemplateId, template.TenantId))
                {
                    // Thrown inside the try but not a DbException, so it escapes the catch below
                    // and reaches the caller as DuplicateTemplateNameException rather than
                    // TemplateException.
                    throw new DuplicateTemplateNameException("Duplicate Template Name.");
                }

                // An empty TemplateId selects insert; any other value is treated as an existing
                // template and updated.
                if (String.IsNullOrEmpty(template.TemplateId))
                {
                    if (String.IsNullOrEmpty(template.CreatedBy))
                    {
                        // A CreatedBy set by the caller is kept; the current user fills it only
                        // when blank.
                        template.CreatedBy = UserIdentity.UserId;
                    }
                    // The id from the insert is written back onto the caller's object, so saving
                    // the same instance again takes the update branch.
                    template.TemplateId = templateDAL.AddTemplate(template);
                }
                else
                {
                    if (String.IsNullOrEmpty(template.UpdatedBy))
                    {
                        // On update only UpdatedBy is filled from the current user when blank;
                        // CreatedBy is left as supplied.
                        template.UpdatedBy = UserIdentity.UserId;
                    }
                    templateDAL.UpdateTemplate(template);
                }

                return template.TemplateId;
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while saving Template Details", dbe);
            }
        }

        /// <summary>
        /// Activates the Template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void ActivateTemplate(string templateId, string tenantId)
        {
            Guard.NullOrEmpty("templateId", templateId);
            Guard.NullOrEmpty("tenantId", tenantId);

            ITemplateDAL templateDAL = (ITemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ITemplateDAL));
            try
            {
                // Activation and deactivation share one DAL call that sets the status flag, true
                // here; both take templateId before tenantId, the reverse of GetTemplate.
                templateDAL.UpdateTemplateStatus(templateId, tenantId, true);
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while activate the Template Details", dbe);
            }
        }

        /// <summary>
        /// DeActivates the Template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void DeActivateTemplate(string templateId, string tenantId)
        {
            Guard.NullOrEmpty("templateId", templateId);
            Guard.NullOrEmpty("tenantId", tenantId);

            ITemplateDAL templateDAL = (ITemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ITemplateDAL));
            try
            {
                // Same DAL call as ActivateTemplate with the flag set to false.
                templateDAL.UpdateTemplateStatus(templateId, tenantId, false);
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while de activate the Template Details", dbe);
            }
        }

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
        public string GetProcessedContent(string templateContent, string tenantId, string inputXml, Dictionary<string, string> keys, Dictionary<string, object> objects, object[] args)
        {
            // Only the template content is checked; tenantId, keys, objects and args are passed on
            // as given, null included.
            Guard.NullOrEmpty("templateContent", templateContent);

            // Caller arguments come first in the input list, and the XML placeholder, if any, is
            // appended after them.
            List<object> inputObjects = new List<object>();
            if (args != null)
            {
                inputObjects.AddRange(args);
            }
            if (!string.IsNullOrEmpty(inputXml))
            {
                // The PlaceholderXml Xml setter parses the string with XDocument.Parse, so
                // malformed inputXml throws an XmlException here, before TemplateHelper runs; an
                // empty inputXml adds no placeholder at all.
                inputObjects.Add(new PlaceholderXml { Xml = inputXml });
            }
            // The pattern matches a double-brace placeholder whose inside holds no braces and
            // captures that inside as the group named field; for example, in "Dear {{Name}}," it
            // matches {{Name}} with field = "Name".
            return TemplateHelper.ProcessTemplate(templateContent, keys, objects, inputObjects.ToArray(), tenantId, @"\{\{(?<field>[^{}]*)\}\}");
        }

        /// <summary>
        /// Gets the processed template content.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="templateContent">Content of the template.</param>
        /// <param name="keys">The keys.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <returns></returns>
        public string GetProcessedTemplateContent(string tenantId, string templateContent, Dictionary<string, string> keys, string[] inputXml)
        {
            Guard.NullOrEmpty("templateContent", templateContent);

            List<object> inputObjects = new List<object>();
            // A null array yields no inputs. Each string becomes its own PlaceholderXml in array
            // order; an empty string gives a placeholder with no parsed document, while malformed
            // XML throws during construction.
            if (inputXml != null)
            {
                foreach (string xml in inputXml)
                {
                    inputObjects.Add(new PlaceholderXml { Xml = xml });                   
                }
            }
            // Unlike GetProcessedContent, no object dictionary is passed; the placeholder pattern
            // is the same.
            return TemplateHelper.ProcessTemplate(templateContent, keys, null, inputObjects.ToArray(), tenantId, @"\{\{(?<field>[^{}]*)\}\}");
        }

        #region Locale Template

        /// <summary>
        /// Gets a list of localized templates for the specified template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <returns></returns>
        public Dictionary<string, LocaleTemplate> GetLocaleTemplates(string templateId)
        {
            Guard.NullOrEmpty("templateId", templateId);

            ILocaleTemplateDAL localeTemplateDal = (ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL));

            try
            {
                // Also called by GetTemplate to fill a single template's LocaleTemplates, so
                // changes here affect that result as well.
                return localeTemplateDal.GetLocaleTemplates(templateId);
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while getting the Locale Template Details", dbe);
            }
        }

        /// <summary>
        /// Gets a list of Localized templates for the specified templates
        /// </summary>
        /// <param name="templateIds"></param>
        /// <param name="localeName"></param>
        /// <returns></returns>
        public Dictionary<string, LocaleTemplate> GetLocaleTemplatesByTemplateIds(string[] templateIds, string localeName)
        {
            Guard.NullOrEmptyEnumerable("templateIds", templateIds);
            // A locale name is required here and passed to the DAL, unlike the batch lookup inside
            // GetTemplates.
            Guard.NullOrEmpty("localeName", localeName);

            ILocaleTemplateDAL localeTemplateDal = (ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL));

            try
            {
                return localeTemplateDal.GetLocaleTemplatesByTemplateIds(templateIds, localeName);
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while getting the Template Details", dbe);
            }
        }

        /// <summary>
        /// Gets the locale Template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="localeName">Name of the locale.</param>
        /// <returns></returns>
        public LocaleTemplate GetLocaleTemplateByLocaleName(string templateId, string localeName)
        {
            Guard.NullOrEmpty("templateId", templateId);
            Guard.NullOrEmpty("localeName", localeName);

            ILocaleTemplateDAL localeTemplateDal = (ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL));

            try
            {
                return localeTemplateDal.GetLocaleTemplateByLocaleName(templateId, localeName);
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while getting the Locale Template Details", dbe);
            }
        }

        /// <summary>
        /// Gets the locale Template.
        /// </summary>
        /// <param name="templateId">The template id.</param>
        /// <param name="localeId">The locale id.</param>
        /// <returns></returns>
        public LocaleTemplate GetLocaleTemplateByLocaleId(string templateId, string localeId)
        {
            Guard.NullOrEmpty("templateId", templateId);
            Guard.NullOrEmpty("localeId", localeId);

            ILocaleTemplateDAL localeTemplateDal = (ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL));

            try
            {
                return localeTemplateDal.GetLocaleTemplateByLocaleId(templateId, localeId);
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while getting the Locale Template Details", dbe);
            }
        }

        /// <summary>
        /// Saves the locale Template.
        /// </summary>
        /// <param name="localeTemplate">The locale template.</param>
        /// <returns></returns>
        public string SaveLocaleTemplate(LocaleTemplate localeTemplate)
        {
            Guard.Null("localeTemplate", localeTemplate);
            Guard.NullOrEmpty("localeTemplate.TemplateId", localeTemplate.TemplateId, true);
            Guard.NullOrEmpty("localeTemplate.LocaleId", localeTemplate.LocaleId, true);

            ILocaleTemplateDAL localeTemplateDal = (ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL));
            try
            {
                //Add
                if (String.IsNullOrEmpty(localeTemplate.Id))
                {
                    if (String.IsNullOrEmpty(localeTemplate.CreatedBy))
                    {
                        localeTemplate.CreatedBy = UserIdentity.UserId;
                    }

                    // The new id is only returned, not written back to localeTemplate.Id, so
                    // saving the same instance again would take the insert branch again.
                    return localeTemplateDal.AddLocaleTemplate(localeTemplate);
                }

                //Update
                if (String.IsNullOrEmpty(localeTemplate.UpdatedBy))
                {
                    localeTemplate.UpdatedBy = UserIdentity.UserId;
                }

                return localeTemplateDal.UpdateLocaleTemplate(localeTemplate);
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while saving the Locale Template Details", dbe);
            }
        }

        /// <summary>
        /// Deletes the locale Template.
        /// </summary>
        /// <param name="localeId">The locale id.</param>
        /// <param name="templateId">The template id.</param>
        public void DeleteLocaleTemplate(string localeId, string templateId)
        {
            // The signature takes localeId before templateId, the reverse of the lookup methods,
            // so callers must keep that order.
            Guard.NullOrEmpty("templateId", templateId);
            Guard.NullOrEmpty("localeId", localeId);

            ILocaleTemplateDAL localeTemplateDal = (ILocaleTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(ILocaleTemplateDAL));
            try
            {
                localeTemplateDal.DeleteLocaleTemplate(localeId, templateId);
            }
            catch (DbException dbe)
            {
                throw new TemplateException("Exception while deleting the Locale Template Details", dbe);
            }
        }

        #endregion Locale Template
    }
}

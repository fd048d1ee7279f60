/*
 * Manages settings templates and their assignment to tenants, with each public operation resolving
 * its data-access object from DALImplementationFactory. Most writes follow one sequence: argument
 * guards, an access check through the access control service, validation of connection-string
 * attributes, encryption of sensitive attribute values, then data-access calls, with DbException
 * wrapped in SettingsTemplateException. Reads fetch from the data-access object and then decrypt,
 * in place, every attribute whose id appears in the metadata of one fixed attribute set, mirroring
 * EncryptConnectionStrings on the write side. Tenant-level writes also push attribute values into
 * tenant settings and evict that tenant from TenantSettingsCachingService, and editing a global
 * template clears the cache entirely.
 */
namespace NorbeVex.Services.SettingsManagement
{
    #region NameSpaces

    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.Common;
    using System.Linq;
    using System.Transactions;

    using NorbeVex.EL.Common;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Encryption;
    using NorbeVex.Model;
    using NorbeVex.Model.SettingsManagement;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using NorbeVex.ServiceContracts.SettingsManagement;

    using SettingsTemplateDAL = NorbeVex.SqlDAL.SettingsManagement.SettingsTemplateDAL;

    #endregion NameSpaces

    /// <summary>
    /// Class provides the Settings Management Service DELEGATES
    /// </summary>
    public class SettingsTemplateService : ISettingsTemplateService
    {
        #region Add/Update Settings Template

        /// <summary>
        /// Add Settings Template
        /// </summary>
        /// <param name="settingsTemplate">object with Settings Template properties</param>
        /// <returns>string template Id</returns>
        public string AddSettingsTemplate(SettingsTemplate settingsTemplate)
        {
            // The template, its Name and a non-empty Attributes collection must be present before
            // any access check or data access runs; the object check passes false as the last
            // argument, the other two pass true.
            Guard.Null("settingsTemplate", settingsTemplate, false);
            Guard.Null("settingsTemplate", settingsTemplate.Name, true);
            Guard.NullOrEmptyEnumerable<SettingsAttribute>("settingsTemplate", settingsTemplate.Attributes, true);

            // The access control service is resolved on each call from the service locator rather
            // than held in a field, so the class keeps no state between calls.
            IAccessControlService accessControlService =
                (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));
            
            // A tenant-owned template (TenantId set) needs the add privilege scoped to that
            // tenant, checked with the caller's user id and tenant id against the entity
            // identifier read from a fresh SettingsTemplate instance. When this check passes, the
            // next condition is false at its first term, so only one of the two checks applies.
            if (!string.IsNullOrEmpty(settingsTemplate.TenantId) && !accessControlService.CheckTenantAccessWithTenantScope(
                    UserIdentity.UserId,
                    SettingsTemplatePrivilegeConstants.AddSettingsTemplate,
                    settingsTemplate.TenantId,
                    new SettingsTemplate().EntityIdentifier,
                    FetchType.AdditionalEntityAccess,
                    UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access Add Settings Template method is denied.");
            }
            // A template with no TenantId is allowed only when the caller holds the add privilege
            // and belongs to the product admin tenant, compared ignoring case. Example: TenantId
            // null, caller has the privilege and a tenant id equal to ProductAdminTenantId in
            // different letter case, so both terms hold and no exception is thrown.
            if (string.IsNullOrEmpty(settingsTemplate.TenantId) && 
                !(accessControlService.CheckPrivilege(SettingsTemplatePrivilegeConstants.AddSettingsTemplate) &&
                   UserIdentity.TenantID.Equals(ProductAdminConstants.ProductAdminTenantId, StringComparison.OrdinalIgnoreCase)))
            {
                throw new UnauthorizedAccessException("Permission to access Add Settings Template method is denied.");
            }

            // Only DbException is translated below; DuplicateTemplateName, ArgumentException from
            // validation and exceptions from the services propagate unchanged to the caller.
            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                // Name uniqueness is decided by the data-access object from the whole template; a
                // clash stops the call before any value is validated, encrypted or written.
                if (settingsTemplateDal.CheckDuplicateTemplateName(settingsTemplate))
                {
                    throw new DuplicateTemplateName("Template Name should be unique");
                }

                //checks whether user connection string specifed or not.
                SettingsAttribute attribute = settingsTemplate.Attributes.Where(p => p.AttributeId.Equals("UserConnectionString")).SingleOrDefault();

                // The SingleOrDefault above throws InvalidOperationException if two attributes
                // share the id UserConnectionString; a missing or empty value skips validation, so
                // connection strings are optional.
                if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    ValidateUserConnectionString(attribute.AttributeValue);
                }

                // The application connection string goes through the same validator, so it must
                // also be in connection~provider form with the configured provider name.
                attribute = settingsTemplate.Attributes.Where(p => p.AttributeId.Equals("ApplicationConnectionString")).SingleOrDefault();

                if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    ValidateUserConnectionString(attribute.AttributeValue);
                }

                // The shared key is encrypted here with the template's TenantId as the first
                // argument, whereas the metadata-driven encryption below passes an empty string
                // for every attribute it handles.
                attribute = settingsTemplate.Attributes.Where(p => p.AttributeId.Equals("WCFSharedKey")).SingleOrDefault();

                if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    IPasswordEncrptionService encrptionService =
                            (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
                    attribute.AttributeValue = encrptionService.EncryptPassword(settingsTemplate.TenantId, attribute.AttributeValue);
                }

                string templateId = string.Empty;
                // Encrypts in place each attribute listed in the fixed attribute-set metadata;
                // validation above reads the plain values and splits them on the tilde, so it has
                // to run before this step.
                EncryptConnectionStrings(settingsTemplate);
                // The header row is written first and its id returned; an empty id is treated as
                // failure and no attribute values are written.
                templateId = settingsTemplateDal.AddSettingsTemplate(settingsTemplate);

                if (string.IsNullOrEmpty(templateId))
                {
                    throw new SettingsTemplateException("Exception while creating new settings template.");
                }

                // Guid.Parse throws FormatException if the returned id is not a GUID, and that
                // exception is not a DbException so it is not wrapped. The parsed id is set on the
                // template so AddSettingsTemplateValue can link the values to the new header.
                settingsTemplate.Id = Guid.Parse(templateId);
                // Values are stored in a separate call after the header; no TransactionScope
                // surrounds the two calls in this method, unlike AddTenantSettingsTemplate.
                settingsTemplateDal.AddSettingsTemplateValue(settingsTemplate);

                return templateId;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while creating new settings template.", dbException);
            }
        }        

        /// <summary>
        /// Update Settings Template
        /// </summary>
        /// <param name="settingsTemplate">object with Settings Template properties</param>
        public void UpdateSettingsTemplate(SettingsTemplate settingsTemplate)
        {
            // Only the template and a non-empty Attributes collection are guarded here; Name is
            // not checked, unlike AddSettingsTemplate.
            Guard.Null("settingsTemplate", settingsTemplate, false);
            Guard.NullOrEmptyEnumerable<SettingsAttribute>("settingsTemplate", settingsTemplate.Attributes, true);

            IAccessControlService accessControlService
                = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Same two-way access rule as adding but with the edit privilege: a tenant-scoped
            // check for tenant templates, and for templates with no TenantId the edit privilege
            // plus membership of the product admin tenant.
            if (!string.IsNullOrEmpty(settingsTemplate.TenantId) && !accessControlService.CheckTenantAccessWithTenantScope(
                    UserIdentity.UserId,
                    SettingsTemplatePrivilegeConstants.EditSettingsTemplate,
                    settingsTemplate.TenantId,
                    new SettingsTemplate().EntityIdentifier,
                    FetchType.AdditionalEntityAccess,
                    UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access Add Settings Template method is denied.");
            }
            if (string.IsNullOrEmpty(settingsTemplate.TenantId) &&
                !(accessControlService.CheckPrivilege(SettingsTemplatePrivilegeConstants.EditSettingsTemplate) &&
                   UserIdentity.TenantID.Equals(ProductAdminConstants.ProductAdminTenantId, StringComparison.OrdinalIgnoreCase)))
            {
                throw new UnauthorizedAccessException("Permission to access Add Settings Template method is denied.");
            }

            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));

                // The duplicate-name check receives the incoming template including its Id, so how
                // the template's own current name is treated is decided by the data-access object.
                if (settingsTemplateDal.CheckDuplicateTemplateName(settingsTemplate))
                {
                    throw new DuplicateTemplateName("Template Name should be unique");
                }

                //checks whether user connection string specifed or not.
                SettingsAttribute attribute = settingsTemplate.Attributes.Where(p => p.AttributeId.Equals("UserConnectionString")).SingleOrDefault();

                // Both connection strings are validated before the stored template is even loaded,
                // so an invalid value fails fast with ArgumentException.
                if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    ValidateUserConnectionString(attribute.AttributeValue);
                }

                attribute = settingsTemplate.Attributes.Where(p => p.AttributeId.Equals("ApplicationConnectionString")).SingleOrDefault();

                if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    ValidateUserConnectionString(attribute.AttributeValue);
                }

                // The stored version is loaded to diff attributes by id; its Attributes list is
                // mutated in the loop below so that it ends up holding only the attributes this
                // update removes.
                SettingsTemplate currentTemplate = settingsTemplateDal.GetSettingsTemplateDetails(settingsTemplate.Id.ToString());

                // A missing stored template ends the update before anything is written.
                if (currentTemplate == null)
                {
                    throw new SettingsTemplateException("Exception while fetching settings template.");
                }

                // newAttributes gets ids not yet stored on the template (rows to insert);
                // oldAttributes gets ids already stored (rows to update in place).
                List<SettingsAttribute> newAttributes = new List<SettingsAttribute>();
                List<SettingsAttribute> oldAttributes = new List<SettingsAttribute>();
                
                foreach (SettingsAttribute _attribute in settingsTemplate.Attributes)
                {
                    // Matching is by AttributeId with ordinal, case-sensitive equality, and
                    // FirstOrDefault takes the first stored match if the stored list repeats an
                    // id.
                    SettingsAttribute foundAttribute = currentTemplate.Attributes.Where(x => x.AttributeId.Equals(_attribute.AttributeId)).FirstOrDefault();

                    if (foundAttribute != null)
                    {
                        // The shared key is re-encrypted only when the incoming value is non-empty
                        // and differs from the stored value, which Add stored encrypted. Example:
                        // stored ciphertext X and incoming X means the caller sent back what it
                        // read, so X is kept; incoming plain text P differs, so P is encrypted
                        // with the TenantId.
                        if(foundAttribute.AttributeId.Equals("WCFSharedKey") && _attribute != null && !string.IsNullOrEmpty(_attribute.AttributeValue)
                                    && !foundAttribute.AttributeValue.Equals(_attribute.AttributeValue))
                        {
                            IPasswordEncrptionService encrptionService =
                                (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
                           _attribute.AttributeValue = encrptionService.EncryptPassword(settingsTemplate.TenantId, _attribute.AttributeValue);
                        }
                        oldAttributes.Add(_attribute);
                        // Removing the match leaves currentTemplate.Attributes holding only stored
                        // attributes the caller did not send. Example: stored {A,B,C}, incoming
                        // {B,C,D} gives oldAttributes {B,C}, newAttributes {D}, and {A} left as
                        // removed.
                        currentTemplate.Attributes.Remove(foundAttribute);
                        continue;
                    }
                    else
                    {
                        newAttributes.Add(_attribute);
                    }
                }

                // Tenant ids using this template, keyed by template id string; filled lazily and
                // reused by the removal step so the lookup runs at most once.
                Dictionary<string, List<string>> tenantDetailsForCurrentTemplate = null;

                // New attributes must not already be carried by another template assigned to any
                // tenant that uses this one; CheckDuplicateAttributeTemplate throws before
                // anything is written.
                if (newAttributes.Count > 0)
                {
                    tenantDetailsForCurrentTemplate = settingsTemplateDal.GetTenantIdsForTemplates(new string[] { settingsTemplate.Id.ToString() });
                    CheckDuplicateAttributeTemplate(settingsTemplate, settingsTemplateDal, newAttributes, tenantDetailsForCurrentTemplate);
                }

                // The attribute objects are the same instances held in newAttributes and
                // oldAttributes, so encryption done here carries into the value writes below.
                EncryptConnectionStrings(settingsTemplate);
                // The header is updated before any attribute rows change.
                settingsTemplateDal.UpdateSettingsTemplate(settingsTemplate);

                //Remove Attributes - Delete the tenantsettings
                if (currentTemplate.Attributes.Count > 0)
                {
                    // Rows for attributes dropped from the template are deleted, then the same
                    // attribute ids are purged from the settings of every tenant mapped to this
                    // template.
                    settingsTemplateDal.DeleteSettingsTemplateValue(currentTemplate);

                    // The tenant lookup is only missing here when no new attributes were sent,
                    // because the earlier branch fills it otherwise.
                    if (tenantDetailsForCurrentTemplate == null)
                    {
                        tenantDetailsForCurrentTemplate = settingsTemplateDal.GetTenantIdsForTemplates(new string[] { settingsTemplate.Id.ToString() });
                    }

                    if (tenantDetailsForCurrentTemplate != null && tenantDetailsForCurrentTemplate.Count > 0)
                    {
                        // Only tenants listed under this template's own id are touched, and each
                        // gets one call carrying the full array of removed ids.
                        if (tenantDetailsForCurrentTemplate.ContainsKey(settingsTemplate.Id.ToString()))
                        {
                            ITenantSettingsService tenantSettingsService =
                                (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
                            String[] attributes =
                                currentTemplate.Attributes.Select(x => x.AttributeId).ToArray();
                            foreach (string tenantId in tenantDetailsForCurrentTemplate[settingsTemplate.Id.ToString()])
                            {
                                tenantSettingsService.DeleteTenantSettingsByAttribute(tenantId, attributes);
                            }
                        }
                    }
                }

                // Attributes is overwritten with each subset in turn so each write sees only its
                // own rows. Since every incoming attribute lands in one list and the list was
                // non-empty, the caller's template ends holding oldAttributes if any exist,
                // otherwise newAttributes.
                if (newAttributes.Count > 0)
                {
                    settingsTemplate.Attributes = newAttributes;
                    settingsTemplateDal.AddSettingsTemplateValue(settingsTemplate);
                }

                if (oldAttributes.Count > 0)
                {
                    settingsTemplate.Attributes = oldAttributes;
                    settingsTemplateDal.UpdateSettingsTemplateValue(settingsTemplate);
                }

                // Only global templates clear the whole tenant settings cache; edits to other
                // template types leave cached tenant settings in place here.
                if (settingsTemplate.TemplateType == SettingTemplateType.GlobalSettings)
                {
                    TenantSettingsCachingService.Clear();
                }

            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while adding settings template.", dbException);
            }
        }

        /// <summary>
        /// Add Tenant Settings Template.
        /// </summary>
        /// <param name="tenantSettingsTemplate">object with <see cref="TenantSettingsTemplate"/></param>
        /// <returns>string with tenant id</returns>
        public string AddTenantSettingsTemplate(TenantSettingsTemplate tenantSettingsTemplate)
        {
            // The tenant id and template id must both be non-empty; the third argument true is
            // passed for both.
            Guard.Null("tenantSettingsTemplate", tenantSettingsTemplate, false);
            Guard.NullOrEmpty("tenantSettingsTemplate", tenantSettingsTemplate.TenantId, true);
            Guard.NullOrEmpty("tenantSettingsTemplate", tenantSettingsTemplate.TemplateId, true);
            
            IAccessControlService accessControlService =
                (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // A plain privilege check without tenant scope, unlike the template-level add and edit
            // methods.
            if (!accessControlService.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.AddTenantTemplate))
            {
                throw new UnauthorizedAccessException("Permission to access add tenant settings template is denied.");
            }

            // checks whether user connection string specifed or not
            if (tenantSettingsTemplate.SettingsTemplate.TemplateType.Equals(SettingTemplateType.TableSettings))
            {
                // Attribute values are required and validated only for table-settings templates;
                // SettingsTemplate is read without a guard, so it must be set on the input for
                // every template type.
                Guard.NullOrEmptyEnumerable<SettingsAttribute>("settingsTemplate.Attributes", tenantSettingsTemplate.Attributes, true);

                SettingsAttribute attribute = tenantSettingsTemplate.Attributes.Where(p => p.AttributeId.Equals("UserConnectionString")).SingleOrDefault();

                if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    // A UserConnectionString value must be connection~provider with the configured
                    // provider name, otherwise ArgumentException stops the call before any write.
                    ValidateUserConnectionString(attribute.AttributeValue);
                }

                attribute = tenantSettingsTemplate.Attributes.Where(p => p.AttributeId.Equals("ApplicationConnectionString")).SingleOrDefault();

                if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    ValidateUserConnectionString(attribute.AttributeValue);
                }
            }

            try
            {
                string templateId = string.Empty;
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));

                // TransactionScopeOption.Required joins an ambient transaction if one exists, so
                // the mapping row and the tenant settings update commit or roll back together at
                // ReadCommitted isolation.
                TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted });

                using (scope)
                {
                    templateId = settingsTemplateDal.AddTenantTemplate(tenantSettingsTemplate);

                    // Throwing before Complete means the scope is disposed without completing,
                    // which rolls back the mapping just written.
                    if (string.IsNullOrEmpty(templateId))
                    {
                        throw new SettingsTemplateException("Exception while mapping tenant with template.");
                    }

                    // Only table-settings templates write their attribute values into tenant
                    // settings; the open data-access object is passed on so the helper need not
                    // resolve another.
                    if (tenantSettingsTemplate.SettingsTemplate.TemplateType.Equals(SettingTemplateType.TableSettings))
                    {
                        UpdateTenantSettings(tenantSettingsTemplate, settingsTemplateDal);
                    }
                    // Complete only marks the scope for commit; the commit itself happens when the
                    // using block disposes the scope, which is after the cache eviction on the
                    // next line.
                    scope.Complete();
                    TenantSettingsCachingService.RemoveTenantSettingFromCache(tenantSettingsTemplate.TenantId);
                }

                // The returned value is whatever id AddTenantTemplate produced for the mapping.
                return templateId;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while adding settings template.", dbException);
            }
        }

        /// <summary>
        /// Update Tenant Settings Template.
        /// </summary>
        /// <param name="tenantSettingsTemplate">object with <see cref="TenantSettingsTemplate"/></param>
        public void UpdateTenantSettingsTemplate(TenantSettingsTemplate tenantSettingsTemplate)
        {
            Guard.Null("tenantSettingsTemplate", tenantSettingsTemplate, false);
            // Only the tenant id is guarded; when a WCFSharedKey attribute is sent,
            // UpdateTenantSettings also reads TemplateId to load the template it is compared
            // against.
            Guard.NullOrEmpty("tenantSettingsTemplate", tenantSettingsTemplate.TenantId, true);
            
            IAccessControlService accessControlService =
                (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Edit rights are a plain privilege check without tenant scope.
            if (!accessControlService.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.EditTenantTemplate))
            {
                throw new UnauthorizedAccessException("Permission to access edit tenant settings template is denied.");
            }

            // checks whether user connection string specifed or not
            if (tenantSettingsTemplate.SettingsTemplate.TemplateType.Equals(SettingTemplateType.TableSettings))
            {
                // As when adding, attributes are required and connection strings validated only
                // for table-settings templates.
                Guard.NullOrEmptyEnumerable<SettingsAttribute>("settingsTemplate.Attributes", tenantSettingsTemplate.Attributes, true);

                SettingsAttribute attribute = tenantSettingsTemplate.Attributes.Where(p => p.AttributeId.Equals("UserConnectionString")).SingleOrDefault();

                if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    ValidateUserConnectionString(attribute.AttributeValue);
                }

                attribute = tenantSettingsTemplate.Attributes.Where(p => p.AttributeId.Equals("ApplicationConnectionString")).SingleOrDefault();

                if (attribute != null && !string.IsNullOrEmpty(attribute.AttributeValue))
                {
                    ValidateUserConnectionString(attribute.AttributeValue);
                }
            }

            try
            {
                // No TransactionScope and no template-type check here: attribute values are
                // written to tenant settings for every template type. Passing null lets the helper
                // resolve a data-access object only when it has a shared key to compare.
                UpdateTenantSettings(tenantSettingsTemplate, null);
                // The tenant's cache entry is evicted after the write, so the next read reloads
                // the stored values.
                TenantSettingsCachingService.RemoveTenantSettingFromCache(tenantSettingsTemplate.TenantId);
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while adding settings template.", dbException);
            }
        }

        /// <summary>
        /// Delete Tenant Settings Template.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="templateId">template id</param>
        public void DeleteTenantSettingsTemplate(String tenantId, String templateId)
        {
            // Both ids must be non-empty; the third argument is false for both.
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("templateId", templateId, false);
            
            IAccessControlService accessControlService =
                (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            if (!accessControlService.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.DeleteTenantTemplate))
            {
                throw new UnauthorizedAccessException("Permission to access delete tenant settings template is denied.");
            }

            try
            {
                // Unmapping the template and purging its attribute values from the tenant's
                // settings run in one ReadCommitted scope, so either both persist or neither.
                TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted });
                using (scope)
                {
                    var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));

                    // The mapping is removed first; the template itself remains, so its details
                    // can still be read to learn which attribute ids to purge.
                    settingsTemplateDal.DeleteTenantTemplate(tenantId, templateId);

                    //get attributes in the template and delete from tenantsettings 
                    SettingsTemplate settingsTemplate = settingsTemplateDal.GetSettingsTemplateDetails(templateId);

                    // Nothing is purged when the template is missing, has no attributes, or is a
                    // global template; global attribute values stay in the tenant's settings.
                    if (settingsTemplate != null && settingsTemplate.Attributes != null && settingsTemplate.Attributes.Count > 0
                        && settingsTemplate.TemplateType != SettingTemplateType.GlobalSettings)
                    {
                        var attributeIds = settingsTemplate.Attributes.Select(x => x.AttributeId).ToList();

                        var tenantSettingsService =
                            (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));

                        // Only this tenant's settings are purged, whereas UpdateSettingsTemplate
                        // purges removed attributes from every mapped tenant.
                        tenantSettingsService.DeleteTenantSettingsByAttribute(tenantId, attributeIds.ToArray());
                    }
                    scope.Complete();
                    // The eviction runs inside the using block after Complete, before disposal
                    // commits the scope.
                    TenantSettingsCachingService.RemoveTenantSettingFromCache(tenantId);
                }
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while deleting the tenant template details.", dbException);
            }
        }

        #endregion Add/Update Settings Template

        #region Get Settings Template

        /// <summary>
        /// Get Settings Template details using the template Id.
        /// </summary>
        /// <param name="templateId">settings template id</param>
        /// <returns>object with <see cref="SettingsTemplate"/></returns>
        public SettingsTemplate GetSettingsTemplateDetails(string templateId)
        {
            // No access check is made here; only the id is guarded.
            Guard.NullOrEmpty("templateId", templateId, false);
            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                // The data-access object returns stored values; decryption is applied in place
                // before returning, and a null result is returned as null.
                var settingTemplate = settingsTemplateDal.GetSettingsTemplateDetails(templateId);
                DecryptSettingTemplateConnectionStrings(settingTemplate);
                return settingTemplate;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while get settings template using template Id.", dbException);
            }
        }

        /// <summary>
        /// Get the Settings Templates for specified Tenant.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <returns>dictionary with <see cref="SettingsTemplate"/> for mapped templates.</returns>
        public Dictionary<string, SettingsTemplate> GetSettingsTemplatesForTenant(string tenantId)
        {
            IAccessControlService accessControlService =
                (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Viewing needs the view privilege scoped to the requested tenant, with
            // FetchType.Assigning; tenantId itself is not guarded before this check.
            if (!accessControlService.CheckTenantAccessWithTenantScope(
                    UserIdentity.UserId,
                    SettingsTemplatePrivilegeConstants.ViewSettingsTemplate,
                    tenantId,
                    new SettingsTemplate().EntityIdentifier,
                    FetchType.Assigning,
                    UserIdentity.TenantID))
            {
                throw new UnauthorizedAccessException("Permission to access UpdateTenantInfo method is denied.");
            }

            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                var settingTemplate = settingsTemplateDal.GetSettingsTemplatesForTenant(tenantId);
                // Connection-string attributes of every returned template are decrypted in place;
                // a null or empty dictionary is returned as received.
                DecryptAllConnectionStrings(settingTemplate);
                return settingTemplate;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while get all settings template.", dbException);
            }
        }

        /// <summary>
        /// Gets settings templates of tenants.
        /// </summary>
        /// <param name="tenantIds">tenant ids</param>
        /// <returns>Specified Tenants Settings Templates Dictionary --> tenantId as key</returns>
        public Dictionary<string, SettingsTemplate> GetSettingsTemplateForTenants(string[] tenantIds)
        {
            // No guard and no access check: tenantIds goes straight to the data-access object and
            // the result is keyed by tenant id per its summary.
            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                var settingTemplate = settingsTemplateDal.GetSettingsTemplatesForTenants(tenantIds);
                DecryptAllConnectionStrings(settingTemplate);
                return settingTemplate;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while get all settings template.", dbException);
            }
        }

        /// <summary>
        /// Gets Global settings templates.
        /// </summary>
        /// <returns>Global Settings Template Dictionary --> tenantId as key</returns>
        public Dictionary<string, SettingsTemplate> GetGlobalSettingsTemplates()
        {
            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                // Global templates are obtained by passing an empty tenant id to the per-tenant
                // query.
                var settingTemplate = settingsTemplateDal.GetSettingsTemplatesForTenant(string.Empty);
                DecryptAllConnectionStrings(settingTemplate);
                return settingTemplate;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while get all settings template.", dbException);
            }
        }

        /// <summary>
        /// Get Settings Templates of Tenant.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <returns>Dictionary with <see cref="SettingsTemplate"/> as template id</returns>
        public Dictionary<string, TenantSettingsTemplate> GetTenantSettingsTemplates(string tenantId)
        {
            // Tenant id must be non-empty; no access check is made.
            Guard.NullOrEmpty("tenantId", tenantId, false);
        
            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                var tenantSettingsTemplate = settingsTemplateDal.GetTenantTemplatesDetails(tenantId);
                // Each TenantSettingsTemplate has its listed connection-string attributes
                // decrypted in place before return.
                DecryptTenantSettingsTemplatesConnectionStrings(tenantSettingsTemplate);
                return tenantSettingsTemplate;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while get tenant settings templates.", dbException);
            }
        }

        /// <summary>
        /// Gets tenant templates details matchig the given attribute ID.
        /// </summary>
        /// <param name="attributeId">attribute with which we have to get tenant template</param>
        /// <returns>
        /// List of tenant Templates.
        /// </returns>
        public Dictionary<string, TenantSettingsTemplate> GetTenantTemplatesDetailsByAttributeId(string attributeId)
        {
            // The attribute id must be non-empty; matching templates are found by the data-access
            // object.
            Guard.NullOrEmpty("attributeId", attributeId, false);

            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                var tenantSettingsTemplate = settingsTemplateDal.GetTenantTemplatesDetailsByAttributeId(attributeId);
                DecryptTenantSettingsTemplatesConnectionStrings(tenantSettingsTemplate);
                return tenantSettingsTemplate;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while get tenant settings templates for the given attribute.", dbException);
            }
        }

        /// <summary>
        /// Gets the assignable settings templates for a tenant.
        /// (the templates which are not assigned to the tenant shall be retrieved)
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <returns>dictionary with <see cref="SettingsTemplate"/> for the tenant</returns>
        public Dictionary<string, SettingsTemplate> GetAssignableTemplateForTenant(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            try
            {

                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                // Starts from every template available to the tenant, then drops those already
                // assigned and those that share any attribute id with an assigned one.
                var templatesForTenant = settingsTemplateDal.GetSettingsTemplatesForTenant(tenantId);

                // null, not an empty dictionary, signals that no templates are available.
                if (templatesForTenant == null || templatesForTenant.Count < 1)
                {
                    return null;
                }

                // Assigned templates are keyed by template id, which is why their keys can be
                // removed directly from the available set below.
                Dictionary<String, TenantSettingsTemplate> assignedTemplates = settingsTemplateDal.GetTenantTemplatesDetails(tenantId);

                if (assignedTemplates == null || assignedTemplates.Count < 1)
                {
                    return templatesForTenant;
                }

                // Dictionary.Remove returns false for a missing key, so assigned templates absent
                // from the available set are harmless.
                assignedTemplates.Keys.ToList().ForEach(x => templatesForTenant.Remove(x));

                // Reaching this means every available template was already assigned, and null is
                // returned.
                if (templatesForTenant == null || templatesForTenant.Count < 1)
                {
                    return null;
                }

                List<String> assignedAttributes = new List<string>();
                // Attribute ids of all assigned templates are flattened into one list; duplicates
                // do not matter since it is only probed with Contains.
                assignedTemplates.Values.ToList().ForEach(x => assignedAttributes.AddRange(x.Attributes.Select(y => y.AttributeId).ToList()));

                // Keys are collected first and removed after the loop, because removing from a
                // Dictionary while enumerating it throws InvalidOperationException.
                List<String> removableTemplates = new List<string>();
                foreach (KeyValuePair<string, SettingsTemplate> template in templatesForTenant)
                {
                    // Example: assigned templates hold {A,B}; available T1 has {C} and T2 has
                    // {B,D}, so T2 shares B and is removed while T1 is returned.
                    List<SettingsAttribute> commonAttributes = template.Value.Attributes.Where(x => assignedAttributes.Contains(x.AttributeId)).ToList();

                    if (commonAttributes != null && commonAttributes.Count > 0)
                    {
                        removableTemplates.Add(template.Key);
                    }
                }

                if (removableTemplates.Count > 0)
                {
                    removableTemplates.ForEach(x => templatesForTenant.Remove(x));
                }

                // Only the surviving templates are decrypted in place before return.
                DecryptAllConnectionStrings(templatesForTenant);
                return templatesForTenant;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while fetching assignable templates for tenant : " + tenantId, dbException);
            }
        }

        /// <summary>
        /// Gets Settings templates for tenant by other tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="assigningTenantId">The assigning tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, SettingsTemplate> GetAssignableTemplateForTenantByOtherTenant(string tenantId, string assigningTenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("assigningTenantId", assigningTenantId, false);
            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));

                // When both ids match, the tenant's own available templates are used; otherwise
                // the assigning tenant's templates come from the multi-tenant query. In both cases
                // the assigned templates filtered out are those of tenantId.
                var templatesForTenant = tenantId.Equals(assigningTenantId)
                                       ? settingsTemplateDal.GetSettingsTemplatesForTenant(tenantId)
                                       : settingsTemplateDal.GetSettingsTemplatesForTenants(new String[] { assigningTenantId });

                // null is returned when the source tenant offers nothing.
                if (templatesForTenant == null || templatesForTenant.Count < 1)
                {
                    return null;
                }

                Dictionary<String, TenantSettingsTemplate> assignedTemplates = settingsTemplateDal.GetTenantTemplatesDetails(tenantId);

                if (assignedTemplates == null || assignedTemplates.Count < 1)
                {
                    return templatesForTenant;
                }

                // The filtering from here on matches GetAssignableTemplateForTenant: drop assigned
                // templates, then any template sharing an attribute id with an assigned one.
                assignedTemplates.Keys.ToList().ForEach(x => templatesForTenant.Remove(x));

                if (templatesForTenant == null || templatesForTenant.Count < 1)
                {
                    return null;
                }

                List<String> assignedAttributes = new List<string>();
                assignedTemplates.Values.ToList().ForEach(x => assignedAttributes.AddRange(x.Attributes.Select(y => y.AttributeId).ToList()));

                // Keys are gathered first and removed after the loop to avoid modifying the
                // dictionary during enumeration.
                List<String> removableTemplates = new List<string>();
                foreach (KeyValuePair<string, SettingsTemplate> template in templatesForTenant)
                {
                    List<SettingsAttribute> commonAttributes = template.Value.Attributes.Where(x => assignedAttributes.Contains(x.AttributeId)).ToList();

                    if (commonAttributes != null && commonAttributes.Count > 0)
                    {
                        removableTemplates.Add(template.Key);
                    }
                }

                if (removableTemplates.Count > 0)
                {
                    removableTemplates.ForEach(x => templatesForTenant.Remove(x));
                }

                DecryptAllConnectionStrings(templatesForTenant);
                return templatesForTenant;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while fetching assignable templates for tenant : " + tenantId, dbException);
            }
        }

        /// <summary>
        /// Gets Template detail for specified tenant.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="templateId">template id</param>
        /// <returns>Speicifed Tenants Template</returns>
        public TenantSettingsTemplate GetTenantTemplateDetails(string tenantId, string templateId)
        {
            // Both ids must be non-empty; no access check is made.
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("templateId", templateId, false);
            try
            {
                var settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                var tenantSettingsTemplate = settingsTemplateDal.GetTenantTemplateDetails(tenantId, templateId);
                // A null result passes through untouched, as the helper returns early on null.
                DecryptTenantSettingsTemplateConnectionStrings(tenantSettingsTemplate);
                return tenantSettingsTemplate;
            }
            catch (DbException dbException)
            {
                throw new SettingsTemplateException("Exception while getting tenant's template details", dbException);
            }
        }

        /// <summary>
        /// Decrypt the Connection Strings with the help of SettingMetaData and PrivateKey
        /// </summary>
        /// <param name="settingsTemplate">The settings template.</param>
        private static void DecryptSettingTemplateConnectionStrings(SettingsTemplate settingsTemplate)            
        {
            
            // A null template is returned without looking up metadata.
            if (settingsTemplate == null)
            {
                return;
            }

            // Metadata is fetched on every call; the attribute set under the fixed key below lists
            // which attribute ids EncryptConnectionStrings encrypts and these helpers decrypt.
            var settingsMetaDataService = (ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService));
            SettingsMetaData settingsMetaData = settingsMetaDataService.GetSettingsMetaData();

            // Without that attribute set, values are returned exactly as stored.
            if (!settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
            {
                return;
            }

            var metaData = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;

            var encryptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

            // The encryption service is resolved before this check but left unused when the
            // metadata is empty.
            if (metaData == null || metaData.Count < 1)
            {
                return;
            }

            foreach (SettingsAttribute attribute in settingsTemplate.Attributes)
            {
                // Only attributes whose id is a key in the metadata and whose value is non-empty
                // are decrypted, with the same empty first argument EncryptConnectionStrings
                // passes.
                if (metaData.ContainsKey(attribute.AttributeId) && !String.IsNullOrEmpty(attribute.AttributeValue))
                {
                    attribute.AttributeValue = encryptionService.DecryptPassword(string.Empty, attribute.AttributeValue);
                }
            }
        }

        /// <summary>
        /// Decrypt the Connection Strings with the help of SettingMetaData and PrivateKey
        /// </summary>
        /// <param name="tenantSettingsTemplate">The tenant settings template.</param>
        private static void DecryptTenantSettingsTemplateConnectionStrings(TenantSettingsTemplate tenantSettingsTemplate)
        {
            // Same procedure as DecryptSettingTemplateConnectionStrings, applied to the attributes
            // of a single tenant mapping.
            if (tenantSettingsTemplate == null)
            {
                return;
            }

            var settingsMetaDataService = (ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService));
            SettingsMetaData settingsMetaData = settingsMetaDataService.GetSettingsMetaData();

            if (!settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
            {
                return;
            }

            var metaData = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;
            var encryptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

            if (metaData == null || metaData.Count < 1)
            {
                return;
            }

            foreach (SettingsAttribute attribute in tenantSettingsTemplate.Attributes)
            {
                // Values are replaced in place, so the caller's object is changed as well as
                // returned.
                if (metaData.ContainsKey(attribute.AttributeId) && !String.IsNullOrEmpty(attribute.AttributeValue))
                {
                    attribute.AttributeValue = encryptionService.DecryptPassword(string.Empty, attribute.AttributeValue);
                }
            }
        }

        /// <summary>
        /// Encrypt the Connection Strings with the help of SettingMetaData and PrivateKey
        /// </summary>	
        /// <param name="settingsTemplate">The settings template.</param>
        private static void EncryptConnectionStrings(SettingsTemplate settingsTemplate)
        {
            // The template is not null-checked; both callers guard it before this runs.
            var settingsMetaDataService = (ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService));
            SettingsMetaData settingsMetaData = settingsMetaDataService.GetSettingsMetaData();

            // Without the fixed attribute set in metadata, nothing is encrypted and values are
            // stored as given.
            if (!settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
            {
                return;
            }

            var metaData = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;

            if (metaData == null || metaData.Count < 1)
            {
                return;
            }

            var encryptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

            foreach (var attribute in settingsTemplate.Attributes)
            {
                // Attribute ids present in metadata with non-empty values are encrypted in place;
                // empty values are skipped so they stay empty instead of becoming ciphertext.
                if (metaData.ContainsKey(attribute.AttributeId) && !String.IsNullOrEmpty(attribute.AttributeValue))
                {
                    attribute.AttributeValue = encryptionService.EncryptPassword(string.Empty, attribute.AttributeValue);
                }
            }
        }


        /// <summary>
        ///  Decrypt the Connection Strings with the help of SettingMetaData and PrivateKey
        /// </summary>
        /// <param name="settingTemplates">The setting templates.</param>
        private static void DecryptAllConnectionStrings(Dictionary<string, SettingsTemplate> settingTemplates)
        {
            // A null or empty dictionary returns before metadata is fetched or any service is
            // resolved.
            if (settingTemplates == null || settingTemplates.Count < 1)
            {
                return;
            }

            var settingsMetaDataService = (ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService));
            SettingsMetaData settingsMetaData = settingsMetaDataService.GetSettingsMetaData();

            if (!settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
            {
                return;
            }

            var metaData = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;
            if (metaData == null || metaData.Count < 1)
            {
                return;
            }

            var encryptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

            // Only the dictionary values are visited; keys are left unchanged.
            foreach (var settingTemplate in settingTemplates.Values)
            {
                foreach (SettingsAttribute attribute in settingTemplate.Attributes)
                {
                    if (metaData.ContainsKey(attribute.AttributeId) && !String.IsNullOrEmpty(attribute.AttributeValue))
                    {
                        attribute.AttributeValue = encryptionService.DecryptPassword(string.Empty, attribute.AttributeValue);
                    }

                }
            }
        }

        /// <summary>
        /// Decrypt the Connection Strings with the help of SettingMetaData and PrivateKey
        /// </summary>
        /// <param name="tenantSettingsTemplates"> Dictionary with tenantSettingsTemplate objects</param>
        private static void DecryptTenantSettingsTemplatesConnectionStrings(
                                Dictionary<string, TenantSettingsTemplate> tenantSettingsTemplates)
        {
            // Same early exit on null or empty as the single-template variant.
            if (tenantSettingsTemplates == null || tenantSettingsTemplates.Count < 1)
            {
                return;
            }

            var settingsMetaDataService = (ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService));
            SettingsMetaData settingsMetaData = settingsMetaDataService.GetSettingsMetaData();

            if (!settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
            {
                return;
            }

            var metaData = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;
            if (metaData == null || metaData.Count < 1)
            {
                return;
            }

            var encryptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

            // Each mapping's attributes are decrypted in place with the same metadata filter.
            foreach (var settingTemplate in tenantSettingsTemplates.Values)
            {
                foreach (SettingsAttribute attribute in settingTemplate.Attributes)
                {
                    if (metaData.ContainsKey(attribute.AttributeId) && !String.IsNullOrEmpty(attribute.AttributeValue))
                    {
                        attribute.AttributeValue = encryptionService.DecryptPassword(string.Empty, attribute.AttributeValue);
                    }

                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Check whether the new attributes added to existing template are available in any other templates.
        /// </summary>
        /// <param name="settingsTemplate">object with <see cref="SettingsTemplate"/></param>
        /// <param name="settingsTemplateDal">object with <see cref="SettingsTemplateDAL"/></param>
        /// <param name="newAttributes">List of new <see cref="SettingsAttribute"/></param>
        /// <param name="tenantDetailsForCurrentTemplate">Dictionary with List of tenant Ids</param>
        private static void CheckDuplicateAttributeTemplate(SettingsTemplate settingsTemplate,
            NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL settingsTemplateDal,
            List<SettingsAttribute> newAttributes,
            Dictionary<string, List<string>> tenantDetailsForCurrentTemplate)
        {
            // Nothing to check when no tenant uses the current template; a non-empty dictionary
            // must contain this template's id as a key, since the indexer throws
            // KeyNotFoundException otherwise.
            if (tenantDetailsForCurrentTemplate == null || tenantDetailsForCurrentTemplate.Count < 1
                || tenantDetailsForCurrentTemplate[settingsTemplate.Id.ToString()] == null
                || tenantDetailsForCurrentTemplate[settingsTemplate.Id.ToString()].Count < 1)
            {
                return;
            }

            // Only the ids of the attributes being added are looked up.
            string[] attributesArray = newAttributes.Select(x => x.AttributeId).ToArray();

            // The data-access object maps each attribute id to the templates that already carry
            // it.
            Dictionary<string, List<string>> templatesForAttributes = settingsTemplateDal.GetTemplateIdsForAttributes(attributesArray);

            if (templatesForAttributes == null || templatesForAttributes.Count < 1)
            {
                return;
            }

            List<string> templateIds = new List<string>();
            // Template ids from all entries are flattened into one list for a single tenant
            // lookup.
            templatesForAttributes.Values.ToList().ForEach(x => templateIds.AddRange(x));

            // Finds which tenants use any of those templates.
            Dictionary<string, List<string>> tenantDetaislForTempltes = settingsTemplateDal.GetTenantIdsForTemplates(templateIds.ToArray());

            if (tenantDetaislForTempltes == null || tenantDetaislForTempltes.Count < 1)
            {
                return;
            }

            List<string> tenantIds = new List<string>();
            tenantDetaislForTempltes.Values.ToList().ForEach(x => tenantIds.AddRange(x));

            // Any tenant mapped both to the current template and to a template carrying a new
            // attribute blocks the update. Example: current template used by {t1,t2}, new
            // attribute D already in T9 used by {t2,t5}, so t2 is common and the exception is
            // thrown.
            List<string> commonTenantIds = tenantIds.Where(x => tenantDetailsForCurrentTemplate[settingsTemplate.Id.ToString()].Contains(x)).ToList();

            if (commonTenantIds != null && commonTenantIds.Count > 0)
            {
                throw new DuplicateAttributeTemplateException("Some of the Attributes available in the existing templates used by the tenants.");
            }
        }

        /// <summary>
        /// Validates the user connection string.
        /// </summary>
        /// <param name="userConnectionString">The user connection string.</param>
        private static void ValidateUserConnectionString(string userConnectionString)
        {
            // The service is resolved before parsing, even for values that are then rejected.
            ITenantSettingsService tenantSettingsService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));

            // Expected form is connection~provider, so exactly one tilde yields two tokens.
            // Example: "a;b~P" gives "a;b" and "P"; a value with no tilde or with a second tilde
            // inside it gives one or three tokens and is rejected.
            string[] strToken = userConnectionString.Split(new char[] { '~' });
            // The provider must equal the ProviderName of the named connection string read through
            // ConfigurationManager; the comparison below is ordinal and case-sensitive.
            string connectionProvider = ConfigurationManager.ConnectionStrings["NorbeVexConnectionString"].ProviderName;
            if (strToken.Length == 2)
            {
                if (!strToken[1].Equals(connectionProvider))
                {
                    throw new System.ArgumentException("Invalid Provider In Connection String - Should be " + connectionProvider);
                }

                // Once the provider matches, the tenant settings service checks the connection
                // string part with that provider.
                tenantSettingsService.ValidateConnectionString(strToken[0], strToken[1]);
            }
            else
            {
                throw new ArgumentException("Invalid Connection String", "userConnectionString");
            }
        }

        /// <summary>
        /// Updates the tenant settings.
        /// </summary>
        /// <param name="tenantSettingsTemplate">The tenant settings template.</param>
        /// <param name="settingsTemplateDal">The settings template dal.</param>
        private static void UpdateTenantSettings(TenantSettingsTemplate tenantSettingsTemplate, NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL settingsTemplateDal)
        {
            // Builds one TenantSetting for the tenant from the template's attributes and hands it
            // to the tenant settings service in a single update.
            TenantSetting tenantSettings = new TenantSetting();
            tenantSettings.TenantID = tenantSettingsTemplate.TenantId;
            tenantSettings.Setting = new Settings();
            tenantSettings.Setting.Attributes = new Dictionary<string, string>();
            // The shared key, if present, may need encrypting before it is copied into the
            // settings.
            SettingsAttribute attribute = tenantSettingsTemplate.Attributes.Where(x => x.AttributeId.Equals("WCFSharedKey")).FirstOrDefault();

            if (attribute != null)
            {
                if (settingsTemplateDal == null)
                {
                    // A data-access object is resolved only when the caller passed none and a
                    // shared key is present.
                    settingsTemplateDal = (NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(NorbeVex.DAL.SettingsManagement.ISettingsTemplateDAL));
                }

                // The template is loaded so the incoming key can be compared with the value stored
                // on it.
                SettingsTemplate template = settingsTemplateDal.GetSettingsTemplateDetails(tenantSettingsTemplate.TemplateId);

                SettingsAttribute templateAttribute = template.Attributes.Where(x => x.AttributeId.Equals("WCFSharedKey")).FirstOrDefault();

                // Encrypts when the template has no shared key or its stored value differs from
                // the incoming one; an equal value is kept as is. The template's TenantId, not the
                // tenant being configured, is passed to the encryption call; string.Equals
                // tolerates nulls on either side.
                if(templateAttribute == null || !string.Equals(templateAttribute.AttributeValue, attribute.AttributeValue))
                {
                    IPasswordEncrptionService encrptionService =
                        (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
                    attribute.AttributeValue = encrptionService.EncryptPassword(template.TenantId, attribute.AttributeValue);
                }
            }

            // Dictionary.Add throws ArgumentException if two attributes share an id and
            // ArgumentNullException on a null id.
            tenantSettingsTemplate.Attributes.ForEach(x => tenantSettings.Setting.Attributes.Add(x.AttributeId, x.AttributeValue));

            var tenantSettingsService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
            // The assembled settings are written through the tenant settings service, inside the
            // caller's transaction scope when AddTenantSettingsTemplate invoked this.
            tenantSettingsService.UpdateTenantSettings(tenantSettings);
        }

        #endregion Helpers
    }
}

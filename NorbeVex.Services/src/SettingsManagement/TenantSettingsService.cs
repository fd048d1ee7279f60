/*
 * Serves tenant settings from the settings store through a DAL implementation. It merges in
 * template attribute values and converts the attributes of one fixed attribute set between
 * encrypted and plain form. Template values are encrypted before merging and values are encrypted
 * before UpdateTenantSettings writes them, while decryption is applied only to what is handed back
 * to callers. The single-tenant read keeps a per-tenant cache, and every update and delete clears
 * the affected tenant's entry after the store call returns. Write operations check privileges
 * before validating input. Database exceptions are wrapped into service-specific exceptions, and
 * all other exceptions pass through.
 */
namespace NorbeVex.Services.SettingsManagement
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel.Activation;
    using NorbeVex.DAL.SettingsManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Encryption;
    using NorbeVex.Model.SettingsManagement;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using NorbeVex.ServiceContracts.SettingsManagement;

    /// <summary>
    /// This service handles DB transactions for TenantSettings.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class TenantSettingsService : ITenantSettingsService
    {
        /// <summary>
        /// Gets tenant settings.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <returns>
        /// Tenant Settings for the tenannt Id.
        /// </returns>
        public TenantSetting GetTenantSettings(string tenantId)
        {
            // Validation runs before the try block, so a Guard failure is never converted into
            // TenantSettingsException.
            Guard.NullOrEmpty("tenantId", tenantId, false);
            try
            {
                // A cache hit skips both the store read and the template merge; the cached object
                // already holds template values in their encrypted form.
                TenantSetting tenantSetting = TenantSettingsCachingService.GetTenantSettingFromCache(tenantId);
                if (tenantSetting == null)
                {
                    // Cache miss: load the tenant's own settings, then fill gaps from templates
                    // before caching, so later hits return the merged result without calling the
                    // template service again.
                    ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                    tenantSetting = dalTenantSettings.GetTenantSettings(tenantId);
                    //// Inherit Tenant Settings Template Values
                    ISettingsTemplateService templateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
                    Dictionary<string, TenantSettingsTemplate> tenantSettingsTemplates = templateService.GetTenantSettingsTemplates(tenantId);
                    // Template values are encrypted before merging so they are in the same form as
                    // the values loaded from the store, and they are decrypted together with those
                    // values below.
                    if (tenantSettingsTemplates != null && tenantSettingsTemplates.Count > 0)
                    {
                        //// Encrypt Tenant Settings Template Connection Strings
                        TenantSettingsService.EncryptTenantSettingsTemplatesConnectionStrings(tenantSettingsTemplates);
                        // All template attributes are flattened into one list in the dictionary's
                        // enumeration order; when two templates carry the same attribute id, the
                        // first one reached is the one that gets added.
                        List<SettingsAttribute> tenantSettingsTemplateAttributes = new List<SettingsAttribute>();
                        tenantSettingsTemplates.Values.ToList().ForEach(a => tenantSettingsTemplateAttributes.AddRange(a.Attributes));
                        foreach (SettingsAttribute attribute in tenantSettingsTemplateAttributes)
                        {
                            // The tenant's own value always wins over a template value. Example:
                            // the tenant has A=1 and the templates give A=2 and B=3; the merged
                            // result is A=1, B=3.
                            if (!tenantSetting.Setting.Attributes.ContainsKey(attribute.AttributeId))
                            {
                                tenantSetting.Setting.Attributes.Add(attribute.AttributeId, attribute.AttributeValue);
                            }
                        }
                    }

                    // The object cached here holds encrypted values; it is stored only on a miss
                    // and only when nothing above threw.
                    TenantSettingsCachingService.AddTenantSettingToCache(tenantId, tenantSetting);
                }

                // Decryption is applied to a clone, a separate object from the one just handed to
                // the cache, rather than to the cached reference itself.
                TenantSetting _tenantsetting = tenantSetting.Clone<TenantSetting>();
                TenantSettingsService.DecryptConnectionStrings(_tenantsetting);
                return _tenantsetting;
            }
            catch (System.Data.Common.DbException dbException)
            {
                // Only DbException is wrapped, with the tenant id in the message; other
                // exceptions, including any from the cache, template or encryption services,
                // propagate unchanged.
                throw new TenantSettingsException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Exception while getting the tenant settings. Tenant Id : {0}",
                    tenantId),
                    dbException);
            }
        }

        /// <summary>
        /// Gets the tenant settings.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant Id.
        /// </param>
        /// <param name="attributeSetId">
        /// Id of the attribute set.
        /// </param>
        /// <returns>
        /// The settings within the attribute set
        /// </returns>
        public TenantSetting GetTenantSettings(string tenantId, string attributeSetId)
        {
            // Unlike the single-argument overload, this path never reads or fills the cache, so
            // every call goes to the store and to the template service.
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("attributeSetId", attributeSetId, false);
            TenantSetting tenantSetting = null;
            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                tenantSetting = dalTenantSettings.GetTenantSettings(tenantId, attributeSetId);

                //// Inherit Tenant Settings Template Values
                ISettingsTemplateService templateService = (ISettingsTemplateService)ServiceLocator.GetServiceImplementation(typeof(ISettingsTemplateService));
                Dictionary<string, TenantSettingsTemplate> tenantSettingsTemplates = templateService.GetTenantSettingsTemplates(tenantId);
                // Same merge as the single-argument overload: templates are encrypted, then only
                // attribute ids missing from the loaded setting are added, with the first template
                // reached winning on duplicates.
                if (tenantSettingsTemplates != null && tenantSettingsTemplates.Count > 0)
                {
                    //// Encrypt Tenant Settings Template Connection Strings
                    TenantSettingsService.EncryptTenantSettingsTemplatesConnectionStrings(tenantSettingsTemplates);
                    List<SettingsAttribute> tenantSettingsTemplateAttributes = new List<SettingsAttribute>();
                    tenantSettingsTemplates.Values.ToList().ForEach(a => tenantSettingsTemplateAttributes.AddRange(a.Attributes));
                    foreach (SettingsAttribute attribute in tenantSettingsTemplateAttributes)
                    {
                        if (!tenantSetting.Setting.Attributes.ContainsKey(attribute.AttributeId))
                        {
                            tenantSetting.Setting.Attributes.Add(attribute.AttributeId, attribute.AttributeValue);
                        }
                    }
                }

                // Decrypts the returned object in place; nothing here is cached, so no clone is
                // taken first.
                TenantSettingsService.DecryptConnectionStrings(tenantSetting);
            }
            catch (DbException dbException)
            {
                // A DbException on this path is wrapped as UserSettingsException rather than
                // TenantSettingsException, so callers catching by type must allow for both.
                throw new UserSettingsException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Exception while getting the tenant settings. User Id : {0}",
                    tenantId),
                    dbException);
            }

            // DecryptConnectionStrings returns early on null, so a null DAL result comes back as
            // null when no templates are found.
            return tenantSetting;
        }

        /// <summary>
        /// Updates the tenant settings.
        /// </summary>
        /// <param name="tenantSetting">
        /// The tenant setting.
        /// </param>
        public void UpdateTenantSettings(TenantSetting tenantSetting)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Access is denied only when all four checks fail; holding any one of the privileges
            // is enough. The check runs before the argument guards, so an unprivileged caller gets
            // UnauthorizedAccessException even for null input.
            if (!access.CheckPrivilege(PrivilegeConstants.AddTenantSettings) && !access.CheckPrivilege(PrivilegeConstants.UpdateTenantSettings) && !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.AddTenantTemplate) && !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.EditTenantTemplate))
            {
                throw new UnauthorizedAccessException("Permission to access Update Tenant Settings is denied.");
            }

            // The object itself is guarded before the next two lines read its members.
            Guard.Null("tenantSetting", tenantSetting, false);
            Guard.NullOrEmpty("tenantSetting", tenantSetting.TenantID, true);
            Guard.NullOrEmptyEnumerable("tenantSetting", tenantSetting.Setting.Attributes, true);

            //// Encrypt connection strings
            TenantSettingsService.EncryptConnectionStrings(tenantSetting);

            // Encryption above rewrites the caller's object in place and runs outside the try.
            // After this call the caller's tenantSetting therefore holds encrypted values, whether
            // or not the store update then succeeds.
            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                dalTenantSettings.UpdateTenantSettings(tenantSetting);
                // The cache entry is dropped only after the store update returns, and it stays in
                // place if the update throws; the next GetTenantSettings(tenantId) rebuilds it
                // with a fresh template merge.
                TenantSettingsCachingService.RemoveTenantSettingFromCache(tenantSetting.TenantID);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new TenantSettingsException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Exception while updating the tenant settings. Tenant Id : {0}",
                    tenantSetting.TenantID),
                    dbException);
            }
        }

        /// <summary>
        /// Permanent Deletes the tenant settings.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        public void PermanentDeleteTenantSettings(string tenantId)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // All three privileges are required, and any single missing one denies access;
            // UpdateTenantSettings, by contrast, accepts any one of its four.
            if (!access.CheckPrivilege(PrivilegeConstants.DeleteTenantSettings) || !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.DeleteTenantTemplate) || !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.EditTenantTemplate))
            {
                throw new UnauthorizedAccessException("Permission to access Delete Tenant Settings is denied.");
            }

            Guard.NullOrEmpty("tenantId", tenantId, false);

            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                dalTenantSettings.PermanentDeleteTenantSettings(tenantId);
                // Dropping the entry makes the next single-tenant read go back to the store and
                // redo the template merge.
                TenantSettingsCachingService.RemoveTenantSettingFromCache(tenantId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new TenantSettingsException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Exception while deleting the tenant settings. Tenant Id : {0}",
                    tenantId),
                    dbException);
            }
        }

        /// <summary>
        /// Deletes the tenant settings by attribute set.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <param name="attributeSetId">
        /// The attribute set id.
        /// </param>
        public void DeleteTenantSettingsByAttributeSet(string tenantId, string attributeSetId)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Same all-three privilege rule as PermanentDeleteTenantSettings.
            if (!access.CheckPrivilege(PrivilegeConstants.DeleteTenantSettings) || !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.DeleteTenantTemplate) || !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.EditTenantTemplate))
            {
                throw new UnauthorizedAccessException("Permission to access Delete Tenant Settings is denied.");
            }

            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("attributeSetId", attributeSetId, false);

            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                dalTenantSettings.DeleteTenantSettingsByAttributeSet(tenantId, attributeSetId);
                // Even though only one attribute set is removed, the tenant's whole cached entry
                // is dropped, because the cache holds one merged object per tenant.
                TenantSettingsCachingService.RemoveTenantSettingFromCache(tenantId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new TenantSettingsException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Exception while deleting the tenant settings. Tenant Id : {0}",
                    tenantId),
                    dbException);
            }
        }

        /// <summary>
        /// Deletes the tenant settings by attribute.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <param name="attributeId">
        /// The attribute id.
        /// </param>
        public void DeleteTenantSettingsByAttribute(string tenantId, string attributeId)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Same all-three privilege rule as PermanentDeleteTenantSettings.
            if (!access.CheckPrivilege(PrivilegeConstants.DeleteTenantSettings) || !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.DeleteTenantTemplate) || !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.EditTenantTemplate))
            {
                throw new UnauthorizedAccessException("Permission to access Delete Tenant Settings is denied.");
            }

            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("attributeId", attributeId, false);

            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                dalTenantSettings.DeleteTenantSettingsByAttribute(tenantId, attributeId);
                // The whole cached entry goes, not just the removed attribute, so a template value
                // for that attribute id can reappear in the next merged read.
                TenantSettingsCachingService.RemoveTenantSettingFromCache(tenantId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new TenantSettingsException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Exception while deleting the tenant settings. Tenant Id : {0}",
                    tenantId),
                    dbException);
            }
        }

        /// <summary>
        /// Deletes the tenants settings by attributes.
        /// </summary>
        /// <param name="tenantId">
        /// The tenant id.
        /// </param>
        /// <param name="attributeIds">
        /// The attribute ids.
        /// </param>
        public void DeleteTenantSettingsByAttribute(string tenantId, string[] attributeIds)
        {
            IAccessControlService access = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Same all-three privilege rule as PermanentDeleteTenantSettings.
            if (!access.CheckPrivilege(PrivilegeConstants.DeleteTenantSettings) || !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.DeleteTenantTemplate) || !access.CheckPrivilege(TenantSettingsTemplatePrivilegeConstants.EditTenantTemplate))
            {
                throw new UnauthorizedAccessException("Permission to access Delete Tenant Settings is denied.");
            }
            
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmptyEnumerable("attributeIds", attributeIds, false);

            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                dalTenantSettings.DeleteTenantSettingsByAttribute(tenantId, attributeIds);
                // One cache removal covers every id in the array, since the entry is per tenant.
                TenantSettingsCachingService.RemoveTenantSettingFromCache(tenantId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new TenantSettingsException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Exception while deleting the tenant settings. Tenant Id : {0}",
                    tenantId),
                    dbException);
            }
        }

        /// <summary>
        /// Validates the connection string.
        /// </summary>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <param name="provider">
        /// The provider.
        /// </param>
        /// <returns>
        /// Whether the connection string is valid or not.
        /// </returns>
        public bool ValidateConnectionString(string connectionString, string provider)
        {
            Guard.NullOrEmpty("connectionString", connectionString, false);
            Guard.NullOrEmpty("provider", provider, false);
            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                // The store-level check decides validity; a DbException raised during that check
                // surfaces as UserConnectionStringException instead of a false result.
                return dalTenantSettings.ValidateConnectionString(connectionString, provider);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new NorbeVex.ServiceContracts.Providers.UserConnectionStringException(
                    "The Connection String is Invalid",
                    dbException);
            }
        }

        /// <summary>
        /// Gets the list of tenant settings for the specified attribute.
        /// </summary>
        /// <param name="attributeId">
        /// Attribute to filter the tenant settings with
        /// </param>
        /// <returns>
        /// List of tenant settings
        /// </returns>
        public Dictionary<string, TenantSetting> GetAllTenantSettingByAttributeId(string attributeId)
        {
            Guard.NullOrEmpty("attributeId", attributeId, false);
            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                var tenantSettings = dalTenantSettings.GetAllTenantSettingByAttributeId(attributeId);
                // Every returned setting is decrypted in place; these results bypass both the
                // cache and the template merge, so only values stored for each tenant appear.
                TenantSettingsService.DecryptAllConnectionStrings(tenantSettings);
                return tenantSettings;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new NorbeVex.ServiceContracts.Providers.UserConnectionStringException(
                    "The Connection String is Invalid",
                    dbException);
            }
        }

        /// <summary>
        /// Gets the list of tenant settings for the specified attribute and attribute value.
        /// </summary>
        /// <param name="attributeId">
        /// Attribute to filter the tenant settings with
        /// </param>
        /// <param name="attributeValue">
        /// Value to match for the attribute in list of tenant settings
        /// </param>
        /// <returns>
        /// List of tenant settings
        /// </returns>
        /// <remarks>If the filtering includes a connection string, then the filter text is encrypted and matched</remarks>
        public Dictionary<string, TenantSetting> GetAllTenantSettingsByAttributeIdAndValue(string attributeId, string attributeValue)
        {
            Guard.NullOrEmpty("attributeId", attributeId, false);
            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                SettingsMetaData settingsMetaData = ((ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService))).GetSettingsMetaData();
                // settingsMetaData is null-checked on this path; when it is null or lacks the
                // fixed attribute set, the search value is passed through unchanged.
                if (settingsMetaData != null && settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
                {
                    Dictionary<string, AttributeMetaData> attributes = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;
                    //if the search is in the connection strings, encrypt the value
                    if (!string.IsNullOrEmpty(attributeValue) && attributes != null && attributes.ContainsKey(attributeId))
                    {
                        // Stored values of these attributes are in encrypted form, so the search
                        // value is encrypted the same way to compare against them, and the match
                        // works only if encrypting equal input yields equal text. Null or empty
                        // values, and attribute ids outside the set, are searched as given.
                        attributeValue = ((IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService))).EncryptPassword(string.Empty, attributeValue);
                    }
                }

                Dictionary<string, TenantSetting> tenantSettings = dalTenantSettings.GetAllTenantSettingByAttributeIdAndValue(attributeId, attributeValue);
                // Matching is done on the stored form, and the results are decrypted in place only
                // afterwards.
                TenantSettingsService.DecryptAllConnectionStrings(tenantSettings);
                return tenantSettings;
            }
            catch (System.Data.Common.DbException dbException)
            {
                // DbException is wrapped as TenantSettingsException with a fixed message here,
                // whereas the by-attribute-id lookup wraps it as UserConnectionStringException.
                throw new TenantSettingsException(
                    "The Connection String is Invalid",
                    dbException);
            }
        }

        /// <summary>
        /// Decrypts the connection strings for the specified tenant setting.
        /// </summary>
        /// <param name="tenantSetting">
        /// The tenant setting.
        /// </param>
        private static void DecryptConnectionStrings(TenantSetting tenantSetting)
        {
            // Null input is accepted and leaves nothing to do, so a DAL result can be passed
            // straight through.
            if (tenantSetting == null)
            {
                return;
            }

            SettingsMetaData settingsMetaData = ((ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService))).GetSettingsMetaData();
            // Unlike GetAllTenantSettingsByAttributeIdAndValue, there is no null check on
            // settingsMetaData here, so the metadata service must return an object.
            if (!settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
            {
                return;
            }

            Dictionary<string, AttributeMetaData> attributes = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;
            if (attributes == null || attributes.Count < 1)
            {
                return;
            }

            //// Decrypt connection string attributes
            IPasswordEncrptionService password = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
            // The loop walks the ids listed in the metadata rather than the tenant's attributes,
            // so only attributes that are both listed and present are touched.
            foreach (string attributeId in attributes.Keys)
            {
                // Null or empty values are skipped, so an unset attribute stays as it is rather
                // than being passed to the decryptor.
                if (tenantSetting.Setting.Attributes.ContainsKey(attributeId) && !string.IsNullOrEmpty(tenantSetting.Setting.Attributes[attributeId]))
                {
                    // Overwrites the value in place, so each object should pass through here once
                    // per read; GetTenantSettings does this on its clone.
                    tenantSetting.Setting.Attributes[attributeId] = password.DecryptPassword(string.Empty, tenantSetting.Setting.Attributes[attributeId]);
                }
            }
        }

        /// <summary>
        /// Encrypts the connection strings for the specified tenant setting.
        /// </summary>
        /// <param name="tenantSetting">
        /// The tenant setting.
        /// </param>
        private static void EncryptConnectionStrings(TenantSetting tenantSetting)
        {
            // Same metadata lookup and early exits as DecryptConnectionStrings but with no null
            // check on tenantSetting, because UpdateTenantSettings guards it before calling.
            SettingsMetaData settingsMetaData = ((ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService))).GetSettingsMetaData();
            if (!settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
            {
                return;
            }

            Dictionary<string, AttributeMetaData> attributes = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;
            if (attributes == null || attributes.Count < 1)
            {
                return;
            }

            //// encrypt connection string attributes
            IPasswordEncrptionService password = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
            foreach (string attributeId in attributes.Keys)
            {
                if (tenantSetting.Setting.Attributes.ContainsKey(attributeId) && !string.IsNullOrEmpty(tenantSetting.Setting.Attributes[attributeId]))
                {
                    // Replaces the plain value in the caller's object, and UpdateTenantSettings
                    // then writes this encrypted form to the store.
                    tenantSetting.Setting.Attributes[attributeId] = password.EncryptPassword(string.Empty, tenantSetting.Setting.Attributes[attributeId]);
                }
            }
        }

        /// <summary>
        /// Decrypts the connection strings.
        /// </summary>
        /// <param name="tenantSettings">
        /// The tenant settings.
        /// </param>
        private static void DecryptAllConnectionStrings(Dictionary<string, TenantSetting> tenantSettings)
        {
            // A null or empty dictionary returns before the metadata service is called.
            if (tenantSettings == null || tenantSettings.Count < 1)
            {
                return;
            }

            SettingsMetaData settingsMetaData = ((ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService))).GetSettingsMetaData();
            if (!settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
            {
                return;
            }

            Dictionary<string, AttributeMetaData> attributes = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;
            if (attributes == null || attributes.Count < 1)
            {
                return;
            }

            //// Decrypt Connection String Attributes in Tenant Settings
            IPasswordEncrptionService password = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
            // Each setting's values are decrypted in place, so the dictionary passed in is itself
            // changed, and callers return that same dictionary.
            foreach (TenantSetting tenantSetting in tenantSettings.Values)
            {
                foreach (string attributeId in attributes.Keys)
                {
                    if (tenantSetting.Setting.Attributes.ContainsKey(attributeId) && !string.IsNullOrEmpty(tenantSetting.Setting.Attributes[attributeId]))
                    {
                        tenantSetting.Setting.Attributes[attributeId] = password.DecryptPassword(string.Empty, tenantSetting.Setting.Attributes[attributeId]);
                    }
                }
            }
        }

        /// <summary>
        /// Encrypt Tenant Settings Template Connection Strings
        /// </summary>
        /// <param name="tenantSettingsTemplate">TenantSettingsTemplates Collection</param>
        private static void EncryptTenantSettingsTemplatesConnectionStrings(Dictionary<string, TenantSettingsTemplate> tenantSettingsTemplate)
        {            
            // There is no null check on the dictionary; both callers reach here only after
            // confirming the templates are non-null and non-empty.
            SettingsMetaData settingsMetaData = ((ISettingsMetaDataService)ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService))).GetSettingsMetaData();
            if (!settingsMetaData.AttributeSetSettingsMetaData.ContainsKey("c971b848-2164-4cb7-93c3-3b37dd15535e"))
            {
                return;
            }

            Dictionary<string, AttributeMetaData> connectionStringAttributes = settingsMetaData.AttributeSetSettingsMetaData["c971b848-2164-4cb7-93c3-3b37dd15535e"].AttributeMetaData;
            if (connectionStringAttributes == null || connectionStringAttributes.Count < 1)
            {
                return;
            }
           
            //// Encrypt Connection String Attributes in Tenant Settings Templates
            IPasswordEncrptionService password = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
            foreach (TenantSettingsTemplate template in tenantSettingsTemplate.Values)
            {
                foreach (SettingsAttribute attribute in template.Attributes)
                {
                    // This loop runs over the template's attributes and looks each id up in the
                    // metadata, the reverse direction of the tenant-setting helpers, but it
                    // applies the same filter.
                    if (connectionStringAttributes.ContainsKey(attribute.AttributeId) && !string.IsNullOrEmpty(attribute.AttributeValue))
                    {
                        // Writes into the attribute objects returned by the template service, so
                        // those objects hold encrypted values after this call.
                        attribute.AttributeValue = password.EncryptPassword(string.Empty, attribute.AttributeValue);
                    }
                }
            }
        }
    }
}

/*
 * Serves the settings metadata catalogue, either whole or cut down to what one tenant's license
 * covers. The whole catalogue is read through a process cache under one fixed key and is loaded
 * from the settings metadata DAL only on a miss. Both the read from the cache and the stored copy
 * go through BinaryCloneUtility.Clone, so callers get their own object. The tenant overload takes
 * such a copy and removes unlicensed modules and features, collecting the attribute ids they
 * owned. It then strips those attributes from the top-level attribute list and prunes the
 * attribute sets. DbException and LicenseException are wrapped in SettingsMetaDataException.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.ServiceModel.Activation;
using NorbeVex.DAL.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.Services.SettingsManagement
{
    /// <summary>
    /// External service for settings meta data
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class SettingsMetaDataService : ISettingsMetaDataService
    {
        /// <summary>
        /// Shared by every tenant, since the full catalogue is not tenant-specific; it is
        /// upper-cased before each cache call.
        /// </summary>
        private const string SettingsMetaDataCacheKey = "SettingsMetadataCacheKey";

        private static void AddToCache(SettingsMetaData value)
        {
            // A null result is not cached, so a later call goes to the DAL again.
            if (value == null)
            {
                return;
            }
            CelloCacheManager.AddToCache(SettingsMetaDataCacheKey.ToUpperInvariant(), value);
        }

        private static SettingsMetaData GetFromCache()
        {
            // The cached object is cloned on the way out, which lets GetSettingsMetaData(string)
            // remove entries from its result without touching the cached catalogue.
            return BinaryCloneUtility.Clone(CelloCacheManager.GetData(SettingsMetaDataCacheKey.ToUpperInvariant()) as SettingsMetaData);
        }

        /// <summary>
        /// Gets the settings meta data.
        /// </summary>
        /// <returns>The settings meta data</returns>
        public SettingsMetaData GetSettingsMetaData()
        {
            try
            {
                SettingsMetaData settingMeta = GetFromCache();
                if (settingMeta == null)
                {
                    ISettingsMetaDataDAL objSettingMetaDAL = DALImplementationFactory.Resolve<ISettingsMetaDataDAL>();
                    settingMeta = objSettingMetaDAL.GetSettingsMetaData();
                    // On a cache miss a clone of the freshly loaded object is cached, so a caller
                    // that changes the returned object does not change the cached copy.
                    AddToCache(BinaryCloneUtility.Clone(settingMeta));
                }
                // On a hit this is the clone from GetFromCache; on a miss it is the loaded object
                // itself, distinct from the clone placed in the cache.
                return settingMeta;
            }
            catch (DbException dbex)
            {
                throw new SettingsMetaDataException("Exception while fetching the settings meta data details.", dbex);
            }
        }


        /// <summary>
        /// Gets the settings meta data.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns>The settings meta data licensed to the tenant</returns>
        public SettingsMetaData GetSettingsMetaData(string tenantCode)
        {
            Guard.NullOrEmpty("tenantCode", tenantCode);

            try
            {
                // The license supplies the allowed codes: module codes are the keys of
                // LicenseModuleDetails and feature codes the keys of LicenseFeatureDetails.
                // Feature codes are read only when the license has at least one module.
                TenantLicense tenantLicense = ((ILicenseService)ServiceLocator.GetServiceImplementation(typeof(ILicenseService))).GetTenantLicense(tenantCode);
                // A null list means nothing of that kind is licensed, and
                // RemoveUnlicensedModuleSettings then removes every module, or every feature of
                // the kept modules.
                List<string> lstModuleCode = null;
                List<string> lstFeatureCode = null;

                if (tenantLicense != null && tenantLicense.LicenseModuleDetails != null && tenantLicense.LicenseModuleDetails.Count > 0)
                {
                    lstModuleCode = new List<string>(tenantLicense.LicenseModuleDetails.Keys);
                    if (tenantLicense.LicenseFeatureDetails != null && tenantLicense.LicenseFeatureDetails.Count > 0)
                    {
                        lstFeatureCode = new List<string>(tenantLicense.LicenseFeatureDetails.Keys);
                    }
                }

                SettingsMetaData settingsMetaData = GetSettingsMetaData();
                if (settingsMetaData == null || settingsMetaData.ModuleSettingsMetaData == null || settingsMetaData.ModuleSettingsMetaData.Count == 0)
                {
                    // With no module metadata there is nothing to filter, so the catalogue is
                    // returned as loaded.
                    return settingsMetaData;
                }

                List<string> lstAttributeId = new List<string>();
                // Modules are iterated over this snapshot because RemoveUnlicensedModuleSettings
                // removes entries from the dictionary it came from.
                List<ModuleSettingsMetaData> lstModuleSettingsMetaData = new List<ModuleSettingsMetaData>(settingsMetaData.ModuleSettingsMetaData.Values);

                // Fills lstAttributeId with the ids of the attributes owned by removed modules and
                // features.
                RemoveUnlicensedModuleSettings(lstModuleCode, lstFeatureCode, settingsMetaData, lstAttributeId, lstModuleSettingsMetaData);

                List<string> lstAttributeSetId = GetValidAttributeSetIds(settingsMetaData, lstAttributeId);

                // If no attribute set id was collected, for instance because nothing was removed,
                // the attribute sets are returned unfiltered.
                if (settingsMetaData.AttributeSetSettingsMetaData != null && settingsMetaData.AttributeSetSettingsMetaData.Count > 0 && lstAttributeSetId != null && lstAttributeSetId.Count > 0)
                {
                    foreach (AttributeSetSettingsMetaData attributeSetSettingsMetaData in new List<AttributeSetSettingsMetaData>(settingsMetaData.AttributeSetSettingsMetaData.Values))
                    {
                        // A set that no remaining top-level attribute names is dropped whole; a
                        // kept set loses only those attributes that belonged to removed modules or
                        // features.
                        if (!lstAttributeSetId.Contains(attributeSetSettingsMetaData.AttributeSetId))
                        {
                            settingsMetaData.AttributeSetSettingsMetaData.Remove(attributeSetSettingsMetaData.AttributeSetId);
                        }
                        else if (attributeSetSettingsMetaData.AttributeMetaData != null && attributeSetSettingsMetaData.AttributeMetaData.Count > 0)
                        {
                            foreach (string attributeId in new List<string>(attributeSetSettingsMetaData.AttributeMetaData.Keys))
                            {
                                if (lstAttributeId.Contains(attributeId))
                                {
                                    settingsMetaData.AttributeSetSettingsMetaData[attributeSetSettingsMetaData.AttributeSetId].AttributeMetaData.Remove(attributeId);
                                }
                            }
                        }
                    }
                }
                return settingsMetaData;
            }
            catch (DbException dbex)
            {
                throw new SettingsMetaDataException("Exception while fetching the settings meta data details.", dbex);
            }
            catch (LicenseException lex)
            {
                throw new SettingsMetaDataException("Exception while fetching the settings meta data details.", lex);
            }

        }

        /// <summary>
        /// For each module whose code is not licensed, all its attribute ids are added to
        /// lstAttributeId and the module is removed; inside a licensed module, each unlicensed
        /// feature is handled the same way. Example: licensed modules {A} and features {F1}; module
        /// B is removed with its attributes, and within A feature F2 is removed with its attributes
        /// while F1 stays.
        /// </summary>
        private static List<string> RemoveUnlicensedModuleSettings(List<string> lstModuleCode, List<string> lstFeatureCode, SettingsMetaData settingsMetaData, List<string> lstAttributeId, List<ModuleSettingsMetaData> lstModuleSettingsMetaData)
        {
            List<string> lstModuleAttributeId = new List<string>();

            foreach (ModuleSettingsMetaData moduleSettingsMetaData in lstModuleSettingsMetaData)
            {
                if (lstModuleCode == null || !lstModuleCode.Contains(moduleSettingsMetaData.ModuleCode))
                {
                    lstModuleAttributeId = new List<string>(moduleSettingsMetaData.AttributeMetaData.Keys);
                    lstAttributeId.AddRange(lstModuleAttributeId);
                    settingsMetaData.ModuleSettingsMetaData.Remove(moduleSettingsMetaData.ModuleCode);
                }
                else if (moduleSettingsMetaData.FeatureSettingsMetaData != null && moduleSettingsMetaData.FeatureSettingsMetaData.Count != 0)
                {
                    // Features are iterated over a copy since unlicensed ones are removed from the
                    // module's dictionary during the loop.
                    foreach (FeatureSettingsMetaData featureSettingsMetaData in new List<FeatureSettingsMetaData>(moduleSettingsMetaData.FeatureSettingsMetaData.Values))
                    {
                        if (lstFeatureCode == null || !lstFeatureCode.Contains(featureSettingsMetaData.FeatureCode))
                        {
                            lstModuleAttributeId = new List<string>(featureSettingsMetaData.AttributeMetaData.Keys);
                            lstAttributeId.AddRange(lstModuleAttributeId);
                            settingsMetaData.ModuleSettingsMetaData[moduleSettingsMetaData.ModuleCode].FeatureSettingsMetaData.Remove(featureSettingsMetaData.FeatureCode);
                        }
                    }
                }
            }
            return lstModuleAttributeId;
        }

        /// <summary>
        /// Removes from the top-level AttributeMetaData every attribute listed in lstAttributeId,
        /// and returns the distinct, non-empty AttributeSetId values of the attributes that remain.
        /// Example: attributes X (set S1, listed), Y (set S2) and Z (set S2) give [S2]. When either
        /// input is empty, nothing is removed and an empty list comes back.
        /// </summary>
        private static List<string> GetValidAttributeSetIds(SettingsMetaData settingsMetaData, List<string> lstAttributeId)
        {
            List<string> lstAttributeSetId = new List<string>();

            if (settingsMetaData.AttributeMetaData != null && settingsMetaData.AttributeMetaData.Count > 0 && lstAttributeId != null && lstAttributeId.Count > 0)
            {
                foreach (AttributeMetaData attributeMetaData in new List<AttributeMetaData>(settingsMetaData.AttributeMetaData.Values))
                {
                    if (lstAttributeId.Contains(attributeMetaData.AttributeId))
                    {
                        settingsMetaData.AttributeMetaData.Remove(attributeMetaData.AttributeId);
                    }
                    else if (!string.IsNullOrEmpty(attributeMetaData.AttributeSetId) && !lstAttributeSetId.Contains(attributeMetaData.AttributeSetId))
                    {
                        lstAttributeSetId.Add(attributeMetaData.AttributeSetId);
                    }
                }
            }

            return lstAttributeSetId;
        }
    }
}

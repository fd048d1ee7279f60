/*
 * Stores and reads a tenant's client validator secret key as the "WCFSharedKey" attribute of its
 * tenant settings. SaveClientValidatorSetting encrypts the key with the tenant id and passes a
 * settings object holding only that attribute to ITenantSettingsService.UpdateTenantSettings.
 * GetDecrpytClientValidatorSecretKey reads the attribute back and decrypts it with the same tenant
 * id. GetClientValidatorSecretKey returns the stored text without decrypting it. Both readers
 * return an empty string when the settings, their attributes or the key are absent.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.Services.SettingsManagement
{
    /// <summary>
    /// This class implements ITenantClientValidatorSettingService interface and provides implementation for SaveClientValidatorSetting and GetDecrpytClientValidatorSecretKey methods to handle tenant-Specific ClientValidatorSetting.
    /// </summary>
    public class TenantClientValidatorSettingService : ITenantClientValidatorSettingService
    {
        #region Public Methods

        /// <summary>
        /// Saves the secret key
        /// </summary>
        /// <param name="secretKey">The secret key.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void SaveClientValidatorSetting(string secretKey, string tenantId)
        {
            ITenantSettingsService tenantSettingsService = ServiceLocator.GetServiceImplementation<ITenantSettingsService>();
            IPasswordEncrptionService encrptionService = ServiceLocator.GetServiceImplementation<IPasswordEncrptionService>();
            // The tenant id is passed here and again to DecryptPassword in
            // GetDecrpytClientValidatorSecretKey, so both calls must get the same tenant id for
            // the stored text to round-trip.
            string encrptedSecretKey = encrptionService.EncryptPassword(tenantId, secretKey);
            TenantSetting tenantSetting = new TenantSetting { Setting = new Settings(), TenantID = tenantId };
            // This is the only attribute in the settings object sent to UpdateTenantSettings, and
            // its key name must match the one both readers look up.
            tenantSetting.Setting.Attributes = new Dictionary<string, string> {
                {"WCFSharedKey", encrptedSecretKey}
            };
            tenantSettingsService.UpdateTenantSettings(tenantSetting);
        }

        /// <summary>
        /// Gets the secret key
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>secret key as string</returns>
        public string GetDecrpytClientValidatorSecretKey(string tenantId)
        {
            // When the configured membership password format is Hashed, no lookup is made and the
            // caller gets an empty string, the same value a tenant with no stored key gets.
            if (ConfigHelper.GetPasswordFormat().Equals(System.Web.Security.MembershipPasswordFormat.Hashed))
            {
                return string.Empty;
            }
            else
            {
                ITenantSettingsService tenantSettingsService = ServiceLocator.GetServiceImplementation<ITenantSettingsService>();
                TenantSetting tenantSetting = tenantSettingsService.GetTenantSettings(tenantId);
                // Each link of the chain is null-checked, so a tenant with no settings, or with
                // settings lacking this attribute, gets an empty string instead of an exception.
                if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null && tenantSetting.Setting.Attributes.ContainsKey("WCFSharedKey"))
                {
                    string key = tenantSetting.Setting.Attributes["WCFSharedKey"];
                    IPasswordEncrptionService encrptionService = ServiceLocator.GetServiceImplementation<IPasswordEncrptionService>();
                    return encrptionService.DecryptPassword(tenantId, key);
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Get the secret key
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>secret key as string</returns>
        public string GetClientValidatorSecretKey(string tenantId)
        {
            ITenantSettingsService tenantSettingsService = ServiceLocator.GetServiceImplementation<ITenantSettingsService>();
            TenantSetting tenantSetting = tenantSettingsService.GetTenantSettings(tenantId);
            if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null && tenantSetting.Setting.Attributes.ContainsKey("WCFSharedKey"))
            {
                // The value is returned as stored, which after SaveClientValidatorSetting is the
                // encrypted form, and no password format check is made here.
                return tenantSetting.Setting.Attributes["WCFSharedKey"];
            }
            return string.Empty;
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;

using NorbeVex.Model.SettingsManagement;



namespace NorbeVex.DAL.SettingsManagement
{
    /// <summary>
    /// Tenant Settings DAL
    /// </summary>
    public interface ITenantSettingsDAL
    {
        /// <summary>
        /// Gets the tenant settings.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        TenantSetting GetTenantSettings(string tenantId);

        /// <summary>
        /// Gets the tenant settings.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        /// <returns></returns>
        TenantSetting GetTenantSettings(string tenantId, string attributeSetId);

        /// <summary>
        /// Updates the tenant settings.
        /// </summary>
        /// <param name="tenantSetting">The tenant setting.</param>
        void UpdateTenantSettings(TenantSetting tenantSetting);

        /// <summary>
        /// Permanents the delete tenant settings.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        void PermanentDeleteTenantSettings(string tenantId);

        /// <summary>
        /// Deletes the tenant settings by attribute set.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        void DeleteTenantSettingsByAttributeSet(String tenantId, String attributeSetId);

        /// <summary>
        /// Deletes the tenant settings by attribute.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="attributeId">The attribute id.</param>
        void DeleteTenantSettingsByAttribute(string tenantId, string attributeId);

        /// <summary>
        /// Deletes the tenant settings by attribute.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="attributeIds">The attribute ids.</param>
        void DeleteTenantSettingsByAttribute(string tenantId, string[] attributeIds);

        /// <summary>
        /// Validates the connection string.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="provider">The provider.</param>
        /// <returns></returns>
        bool ValidateConnectionString(string connectionString, string provider);

        /// <summary>
        /// Gets all tenant setting by attribute id.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <returns></returns>
        Dictionary<string, TenantSetting> GetAllTenantSettingByAttributeId(string attributeId);

        /// <summary>
        /// Gets all tenant setting by attribute id and value.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="attributeValue">The attribute value.</param>
        /// <returns></returns>
        Dictionary<string, TenantSetting> GetAllTenantSettingByAttributeIdAndValue(string attributeId, string attributeValue);
    }
}

/*
 * Forwards tenant settings reads, updates, permanent deletion, connection string validation and
 * attribute-based lookups to ITenantSettingsService, which is resolved and cast through
 * ServiceLocator on every call.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.ServiceProxies.SettingsManagement
{
    public static class TenantSettingsProxy
    {
        public static TenantSetting GetTenantSettings(string tenantId)
        {
            var tenantSettingsService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
            return tenantSettingsService.GetTenantSettings(tenantId);
        }

        public static void UpdateTenantSettings(TenantSetting tenantSetting)
        {
            var tenantSettingsService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
            tenantSettingsService.UpdateTenantSettings(tenantSetting);
        }

        /// <summary>
        /// Keyed by tenant id alone; this class offers no other delete for tenant settings.
        /// </summary>
        public static void PermanentDeleteTenantSettings(string tenantId)
        {
            var tenantSettingsService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
            tenantSettingsService.PermanentDeleteTenantSettings(tenantId);
        }

        /// <summary>
        /// Both strings go to the service as given, and the service's bool is returned unchanged;
        /// the proxy adds no validation of its own.
        /// </summary>
        public static bool ValidateConnectionString(string connectionString, string provider)
        {
            var tenantSettingsService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
            return tenantSettingsService.ValidateConnectionString(connectionString, provider);
        }

        /// <summary>
        /// Passes only the attribute id, while the next method also passes an attribute value; both
        /// return settings keyed by string.
        /// </summary>
        public static Dictionary<string, TenantSetting> GetAllTenantSettingByAttributeId(string attributeId)
        {
            var tenantSettingsService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
            return tenantSettingsService.GetAllTenantSettingByAttributeId(attributeId);
        }

        public static Dictionary<string, TenantSetting> GetAllTenantSettingsByAttributeIdAndValue(string attributeId, string attributeValue)
        {
            var tenantSettingsService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
            return tenantSettingsService.GetAllTenantSettingsByAttributeIdAndValue(attributeId, attributeValue);
        }
    }
}

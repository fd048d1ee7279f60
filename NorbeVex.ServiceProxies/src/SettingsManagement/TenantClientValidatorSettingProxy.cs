using NorbeVex.Library;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.ServiceProxies.SettingsManagement
{
    /// <summary>
    /// Tenant Client Validator Setting Proxy
    /// </summary>
    public static class TenantClientValidatorSettingProxy
    {
        /// <summary>
        /// Saves the tenant level client validator setting.
        /// </summary>
        /// <param name="secretKey">The secret key.</param>
        /// <param name="tenantId">The tenant id.</param>
        public static void SaveClientValidatorSetting(string secretKey, string tenantId)
        {
            (ServiceLocator.GetServiceImplementation(typeof(ITenantClientValidatorSettingService)) as
             ITenantClientValidatorSettingService).SaveClientValidatorSetting(secretKey, tenantId);
        }

        /// <summary>
        /// Gets the tenant level client validator setting.
        /// </summary>
        public static string GetClientValidatorSecretKey(string tenantId)
        {
            // Returns the key as the service stores it; the decrypting variant is separate.
            return (ServiceLocator.GetServiceImplementation(typeof(ITenantClientValidatorSettingService)) as
                    ITenantClientValidatorSettingService).GetClientValidatorSecretKey(tenantId);
        }

        /// <summary>
        /// Gets the decrpyt client validator key.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>       
        public static string GetDecrpytClientValidatorSecretKey(string tenantId)
        {
            // Forwards to the service's decrypting lookup; the proxy itself does no decryption.
            return (ServiceLocator.GetServiceImplementation(typeof(ITenantClientValidatorSettingService)) as
                    ITenantClientValidatorSettingService).GetDecrpytClientValidatorSecretKey(tenantId);
        }
    }
}

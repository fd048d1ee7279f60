using NorbeVex.Library;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.ServiceProxies.SettingsManagement
{
    /// <summary>
    /// Tenant Password Expiry Setting Proxy
    /// </summary>
    public static class TenantPasswordExpirySettingsProxy
    {
        /// <summary>
        /// Gets the password expiration days.
        /// </summary>
        /// <returns>Password expiration Days</returns>

        public static int GetPasswordExpirationDays(string tenantId)
        {
            // The day count comes from the service as an int.
            return (ServiceLocator.GetServiceImplementation(typeof(ITenantPasswordExpirySettingService)) as ITenantPasswordExpirySettingService).GetPasswordExpirationDays(tenantId);
        }

        /// <summary>
        /// Setups the password expiry.
        /// </summary>
        /// <param name="expirationDays">The expiration days.</param>
        public static bool SetupPasswordExpiry(int expirationDays, string tenantId)
        {
            // Returns the service's boolean; the day count goes on with no range check here.
            return (ServiceLocator.GetServiceImplementation(typeof(ITenantPasswordExpirySettingService)) as ITenantPasswordExpirySettingService).SetupPasswordExpiry(expirationDays, tenantId);
        }
    }
}

using NorbeVex.Library;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.ServiceProxies.SettingsManagement
{
    /// <summary>
    /// Proxy for tenant user details connection string
    /// </summary>
    internal class TenantUserDetailsConnectionStringProxy
    {
        /// <summary>
        /// Gets the user details connection string.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>The user details connection string.</returns>
        public string GetUserDetailsConnectionString(string tenantId)
        {
            // The service is resolved on every call rather than cached, so this proxy always uses
            // whatever implementation is registered at the time of the call. The cast throws
            // InvalidCastException if the registered object does not implement the interface.
            ITenantUserDetailsConnectionStringService userDetailsConnectionStringService = (ITenantUserDetailsConnectionStringService)ServiceLocator.GetServiceImplementation(typeof(ITenantUserDetailsConnectionStringService));
            return userDetailsConnectionStringService.GetUserDetailsConnectionString(tenantId);
        }

        /// <summary>
        /// Determines if the UserDetails connection string is configured for the specified tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>True if the connection string is set; otherwise false.</returns>
        public bool IsUserDetailsConnectionStringSet(string tenantId)
        {
            // This method resolves the service the same way as GetUserDetailsConnectionString, so
            // both methods consult the same registered implementation for a given tenant.
            ITenantUserDetailsConnectionStringService userDetailsConnectionStringService = (ITenantUserDetailsConnectionStringService)ServiceLocator.GetServiceImplementation(typeof(ITenantUserDetailsConnectionStringService));
            return userDetailsConnectionStringService.IsUserDetailsConnectionStringSet(tenantId);
        }
    }
}

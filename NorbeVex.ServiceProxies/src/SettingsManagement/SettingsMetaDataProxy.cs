using NorbeVex.Model.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.Library.Helpers;

namespace NorbeVex.ServiceProxies.SettingsManagement
{
    /// <summary>
    ///  Settings Meta datas service proxy
    /// </summary>
    public static class SettingsMetaDataProxy
    {
        /// <summary>
        /// Gets the settings meta data.
        /// </summary>
        public static SettingsMetaData GetSettingsMetaData()
        {
            // Overload with no tenant; the tenant-code overload follows.
            return (ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService))
                        as ISettingsMetaDataService).GetSettingsMetaData();
        }

        /// <summary>
        /// Gets the settings meta data for tenant.
        /// </summary>
        public static SettingsMetaData GetSettingsMetaData(string tenantCode)
        {
            // The tenant code is forwarded to get tenant-specific metadata.
            return (ServiceLocator.GetServiceImplementation(typeof(ISettingsMetaDataService))
                        as ISettingsMetaDataService).GetSettingsMetaData(tenantCode);
        }
    }
}

using NorbeVex.Model.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.ServiceProxies.SettingsManagement
{
    /// <summary>
    /// Package Settings service proxy
    /// </summary>
    public static class PackageSettingsProxy
    {
        /// <summary>
        /// Gets the package settings.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        public static PackageSetting GetPackageSettings(string packageId)
        {
            // Settings are resolved through GetServiceImplementation with an as-cast; a
            // registration that is missing or of the wrong type surfaces as a
            // NullReferenceException here.
            return (ServiceLocator.GetServiceImplementation(typeof(IPackageSettingsService))
                        as IPackageSettingsService).GetPackageSettings(packageId);
        }

        /// <summary>
        /// Updates the package settings.
        /// </summary>
        /// <param name="packageSetting">The package setting.</param>
        public static void UpdatePackageSettings(PackageSetting packageSetting)
        {
            (ServiceLocator.GetServiceImplementation(typeof(IPackageSettingsService))
                        as IPackageSettingsService).UpdatePackageSettings(packageSetting);
        }
        /// <summary>
        /// Permanent delete package settings.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        public static void PermanentDeletePackageSettings(string packageId)
        {
            (ServiceLocator.GetServiceImplementation(typeof(IPackageSettingsService))
                        as IPackageSettingsService).PermanentDeletePackageSettings(packageId);
        }
    }
}

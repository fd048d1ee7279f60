using System.ServiceModel;
using NorbeVex.Model.SettingsManagement;

namespace NorbeVex.ServiceContracts.SettingsManagement
{
    /// <summary>
    /// Provide service contract to Package Services
    /// </summary>
    [ServiceContract]
    public interface IPackageSettingsService
    {
        /// <summary>
        /// Gets the package settings.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <returns></returns>
        [OperationContract]
        PackageSetting GetPackageSettings(string packageId);

        /// <summary>
        /// Updates the package settings.
        /// </summary>
        /// <param name="packageSetting">The package setting.</param>
        [OperationContract]
        void UpdatePackageSettings(PackageSetting packageSetting);

        /// <summary>
        /// Permanents the delete package settings.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        [OperationContract]
        void PermanentDeletePackageSettings(string packageId);
    }
}

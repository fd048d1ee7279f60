using NorbeVex.Model.SettingsManagement;


namespace NorbeVex.DAL.SettingsManagement
{
    /// <summary>
    /// Package Settings DAL
    /// </summary>
    public interface IPackageSettingsDAL
    {
        /// <summary>
        /// Gets the package settings.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <returns></returns>
        PackageSetting GetPackageSettings(string packageId);

        /// <summary>
        /// Updates the package settings.
        /// </summary>
        /// <param name="packageSetting">The package setting.</param>
        void UpdatePackageSettings(PackageSetting packageSetting);

        /// <summary>
        /// Permanents the delete package settings.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        void PermanentDeletePackageSettings(string packageId);

    }
}

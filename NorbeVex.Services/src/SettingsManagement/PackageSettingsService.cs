/*
 * Exposes view, update and permanent delete of the settings stored for a package. Each method
 * first resolves the access control service through the service locator and checks a privilege. It
 * then validates its arguments with Guard, resolves a fresh package settings DAL from the factory
 * and hands the call to it. Database failures, raised as DbException, are wrapped in
 * PackageSettingsException with the package id in the message; every other exception passes
 * through unchanged. The class has no fields, so calls share no state.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.ServiceModel.Activation;
using NorbeVex.DAL.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.Services.SettingsManagement
{
    /// <summary>
    /// External service related to Package Settings.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class PackageSettingsService : IPackageSettingsService
    {
        /// <summary>
        /// Gets the package settings.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <returns>The package settings</returns>
        public PackageSetting GetPackageSettings(string packageId)
        {
            IAccessControlService accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // The privilege check comes before argument validation, so a caller without
            // ViewPackageSettings gets UnauthorizedAccessException even when packageId is null or
            // empty.
            if (!accessControlService.CheckPrivilege(PrivilegeConstants.ViewPackageSettings))
            {
                throw new UnauthorizedAccessException("Permission to access View Package Settings is denied.");
            }

            Guard.NullOrEmpty("packageId", packageId);

            // Declared outside the try so the DAL result can be returned after the catch; whatever
            // the DAL returns, null included, is passed back as is.
            PackageSetting packageSetting = null;

            try
            {
                IPackageSettingsDAL packageSettingsDAL = (IPackageSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(IPackageSettingsDAL));
                packageSetting = packageSettingsDAL.GetPackageSettings(packageId);
            }
            catch (DbException dbex)
            {
                // InvariantCulture keeps the message format independent of the server's culture,
                // and the DbException is kept as the inner exception.
                throw new PackageSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while getting the package settings. Package Id : {0}", packageId), dbex);
            }

            return packageSetting;
        }

        /// <summary>
        /// Updates the package settings.
        /// </summary>
        /// <param name="packageSetting">The package setting.</param>
        public void UpdatePackageSettings(PackageSetting packageSetting)
        {
            IAccessControlService accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Both AddPackageSettings and UpdatePackageSettings are required; lacking either one
            // fails the call.
            if (!accessControlService.CheckPrivilege(PrivilegeConstants.AddPackageSettings)
                || !accessControlService.CheckPrivilege(PrivilegeConstants.UpdatePackageSettings))
            {
                throw new UnauthorizedAccessException("Permission to access Update Package Settings is denied.");
            }

            // The object itself is checked before its members are read, then its PackageId and its
            // attribute collection go through the null-or-empty guards before anything reaches the
            // DAL.
            Guard.Null("packageSetting", packageSetting);
            Guard.NullOrEmpty("packageSetting", packageSetting.PackageId, true);
            Guard.NullOrEmptyEnumerable<System.Collections.Generic.KeyValuePair<string, string>>("packageSetting", packageSetting.Setting.Attributes, true);

            try
            {
                IPackageSettingsDAL packageSettingsDAL = (IPackageSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(IPackageSettingsDAL));
                packageSettingsDAL.UpdatePackageSettings(packageSetting);
            }
            catch (DbException dbex)
            {
                // The message uses packageSetting.PackageId, which the guards above have already
                // checked.
                throw new PackageSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while updating the package settings. Package ID : {0}", packageSetting.PackageId), dbex);
            }
        }

        /// <summary>
        /// Permanents the delete package settings.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        public void PermanentDeletePackageSettings(string packageId)
        {
            IAccessControlService accessControlService = (IAccessControlService)ServiceLocator.GetServiceImplementation(typeof(IAccessControlService));

            // Deleting needs only DeletePackageSettings, unlike the update, which needs two
            // privileges.
            if (!accessControlService.CheckPrivilege(PrivilegeConstants.DeletePackageSettings))
            {
                throw new UnauthorizedAccessException("Permission to access Delete Package Settings is denied.");
            }

            Guard.NullOrEmpty("packageId", packageId);

            try
            {
                IPackageSettingsDAL packageSettingsDAL = (IPackageSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(IPackageSettingsDAL));
                packageSettingsDAL.PermanentDeletePackageSettings(packageId);
            }
            catch (DbException dbex)
            {
                throw new PackageSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting the package settings. Package ID : {0}", packageId), dbex);
            }
        }
    }
}

namespace NorbeVex.Services.SettingsManagement
{
    using System;
    using System.Data.Common;
    using System.Globalization;
    using System.ServiceModel.Activation;
    using NorbeVex.DAL.SettingsManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model.SettingsManagement;
    using NorbeVex.ServiceContracts.SettingsManagement;

    /// <summary>
    /// User Settings Service Implmentation
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class UserSettingsService : IUserSettingsService
    {
        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>
        /// Returns the user settings details
        /// </returns>
        /// <exception cref="NorbeVex.ServiceContracts.SettingsManagement.UserSettingsException">Thrown when the Database Exceptions occurs</exception>
        public UserSettings GetUserSettings(string userId)
        {
            // The user id is checked before any data access, so a null or empty id fails here and
            // never reaches the DAL.
            Guard.NullOrEmpty("userId", userId);
            try
            {
                // Only DbException is wrapped below; any other exception from the DAL passes
                // through unchanged.
                return (DALImplementationFactory.GetDALImplementation(typeof(IUserSettingsDAL)) as IUserSettingsDAL).GetUserSettings(userId);
            }
            catch (DbException dbEx)
            {
                // The original DbException is kept as the inner exception so the database error is
                // not lost when it is wrapped.
                throw new UserSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while getting the user settings. user Id : {0}", userId), dbEx);
            }
        }

        /// <summary>
        /// Gets the user settings. Uses the Userid and AttributeSetId
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        /// <returns>
        /// Returns the User Setting details
        /// </returns>
        /// <exception cref="NorbeVex.ServiceContracts.SettingsManagement.UserSettingsException">Thrown When the Database Exceptions occurs</exception>
        public UserSettings GetUserSettings(string userId, string attributeSetId)
        {
            // Only the user id is checked; attributeSetId goes to the DAL as given, including null
            // or empty.
            Guard.NullOrEmpty("userId", userId);
            try
            {
                return (DALImplementationFactory.GetDALImplementation(typeof(IUserSettingsDAL)) as IUserSettingsDAL).GetUserSettings(userId, attributeSetId);
            }
            catch (DbException dbEx)
            {
                throw new UserSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while getting the User settings. User Id : {0}", userId), dbEx);
            }
        }

        /// <summary>
        /// Updates the user settings.
        /// </summary>
        /// <param name="userSettings">The user settings.</param>
        /// <exception cref="NorbeVex.ServiceContracts.SettingsManagement.UserSettingsException">Thrown When the Database Exceptions occurs</exception>
        public void UpdateUserSettings(UserSettings userSettings)
        {
            Guard.Null("userSettings", userSettings);
            // The user id inside the object is checked as well as the object itself, because the
            // update and the error message below both depend on it.
            Guard.NullOrEmpty("userSettings", userSettings.UserId, true);
            try
            {
                (DALImplementationFactory.GetDALImplementation(typeof(IUserSettingsDAL)) as IUserSettingsDAL).UpdateUserSettings(userSettings);
            }
            catch (DbException dbEx)
            {
                throw new UserSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while updating the user settings. User Id : {0}", userSettings.UserId), dbEx);
            }
        }

        /// <summary>
        /// Permanently deletes the user setting.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <exception cref="NorbeVex.ServiceContracts.SettingsManagement.TenantSettingsException">Thrown When the Database Exceptions occurs</exception>
        public void PermananentDeleteUserSetting(string userId)
        {
            // This delete is permanent, so the id must be present before the DAL is called.
            Guard.NullOrEmpty("userId", userId);
            try
            {
                (DALImplementationFactory.GetDALImplementation(typeof(IUserSettingsDAL)) as IUserSettingsDAL).PermananentDeleteUserSetting(userId);
            }
            catch (DbException dbEx)
            {
                // A failed delete surfaces as TenantSettingsException, not UserSettingsException,
                // so callers must catch that type here.
                throw new TenantSettingsException(string.Format(CultureInfo.InvariantCulture, "Exception while deleting the user settings. User Id : {0}", userId), dbEx);
            }
        }
    }
}

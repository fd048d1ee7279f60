using NorbeVex.Model.SettingsManagement;


namespace NorbeVex.DAL.SettingsManagement
{
    /// <summary>
    /// User Settings DAL
    /// </summary>
    public interface IUserSettingsDAL
    {
        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        UserSettings GetUserSettings(string userId);

        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="attributeSetId">The attribute set id.</param>
        /// <returns></returns>
        UserSettings GetUserSettings(string userId, string attributeSetId);

        /// <summary>
        /// Updates the user settings.
        /// </summary>
        /// <param name="userSettings">The user settings.</param>
        void UpdateUserSettings(UserSettings userSettings);

        /// <summary>
        /// Permananents the delete user setting.
        /// </summary>
        /// <param name="userId">The user id.</param>
        void PermananentDeleteUserSetting(string userId);
    }
}

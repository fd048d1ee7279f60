/*
 * Forwards user settings reads, updates and permanent deletion to IUserSettingsService, which is
 * resolved through ServiceLocator and cast on each call.
 */
using NorbeVex.Library;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.ServiceProxies.SettingsManagement
{
    public static class UserSettingsProxy
    {
        public static UserSettings GetUserSettings(string userId)
        {
            var userSettingService = (IUserSettingsService)ServiceLocator.GetServiceImplementation(typeof(IUserSettingsService));
            return userSettingService.GetUserSettings(userId);
        }

        /// <summary>
        /// This overload also passes attributeSetId; both overloads return one UserSettings from
        /// the service unchanged.
        /// </summary>
        public static UserSettings GetUserSettings(string userId, string attributeSetId)
        {
            var userSettingService = (IUserSettingsService)ServiceLocator.GetServiceImplementation(typeof(IUserSettingsService));
            return userSettingService.GetUserSettings(userId, attributeSetId);
        }

        public static void UpdateUserSettings(UserSettings userSettings)
        {
            var userSettingService = (IUserSettingsService)ServiceLocator.GetServiceImplementation(typeof(IUserSettingsService));
            userSettingService.UpdateUserSettings(userSettings);
        }

        /// <summary>
        /// Takes only the user id and returns nothing, so the caller gets no result from the proxy
        /// showing what was removed.
        /// </summary>
        public static void PermananentDeleteUserSetting(string userId)
        {
            var userSettingService = (IUserSettingsService)ServiceLocator.GetServiceImplementation(typeof(IUserSettingsService));
            userSettingService.PermananentDeleteUserSetting(userId);
        }
    }
}

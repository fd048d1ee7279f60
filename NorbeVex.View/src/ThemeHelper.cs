/*
 * Resolves a theme name in order of precedence: the user's setting, then the tenant's setting,
 * then the configured default. The settings key comes from the module name. A stored empty value
 * counts as absent, so the lookup falls through to the next source.
 */
namespace NorbeVex.View
{
    using System.Globalization;
    using System.Linq;
    using System.Web;
    using NorbeVex.Library;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Model.SettingsManagement;
    using NorbeVex.ServiceProxies.SettingsManagement;

    /// <summary>
    /// Provides the theme support.
    /// </summary>
    public static class ThemeHelper
    {
        /// <summary>
        /// Gets the name of the theme from user, tenant or config.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>The theme name.</returns>
        public static string GetThemeName(string tenantId, string moduleName, string userId)
        {
            // For example, moduleName 'Reports' gives the key 'Reports_Theme', while a null or
            // empty module name gives 'Theme'.
            string moduleThemeKey = string.IsNullOrEmpty(moduleName) ? "Theme" : string.Format(CultureInfo.InvariantCulture, "{0}_Theme", moduleName);
            // The user lookup is skipped entirely when no user id is given.
            if (!string.IsNullOrEmpty(userId))
            {
                var userSettings = UserSettingsProxy.GetUserSettings(userId);
                if (userSettings != null && userSettings.Setting != null && userSettings.Setting.Attributes != null
                    && userSettings.Setting.Attributes.ContainsKey(moduleThemeKey)
                    && !string.IsNullOrEmpty(userSettings.Setting.Attributes[moduleThemeKey]))
                {
                    return userSettings.Setting.Attributes[moduleThemeKey];
                }
            }

            // The tenant level is consulted only after the user level yields nothing.
            if (!string.IsNullOrEmpty(tenantId))
            {
                TenantSetting tenantSetting = TenantSettingsProxy.GetTenantSettings(tenantId);
                if (tenantSetting != null && tenantSetting.Setting != null && tenantSetting.Setting.Attributes != null
                   && tenantSetting.Setting.Attributes.ContainsKey(moduleThemeKey)
                   && !string.IsNullOrEmpty(tenantSetting.Setting.Attributes[moduleThemeKey]))
                {
                    return tenantSetting.Setting.Attributes[moduleThemeKey];
                }
            }

            // Reached when no ids are given or when neither settings source holds a non-empty
            // value for the key.
            return ConfigHelper.DefaultTheme;
        }
    }
}

/*
 * Runs after a tenant is created: it copies the configured default theme folder to a
 * tenant-specific folder, then records that new theme name as the tenant's Theme setting through
 * the tenant settings service. The copy happens first, so the setting is written only when the
 * folder copy has returned without an exception.
 */
using System.Configuration;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.SettingsManagement;

namespace NorbeVex.Services.TenantManagement
{
    /// <summary>
    /// Copy the default theme in root to tenant wise folder and updates the new one
    /// as tenant's current theme in settings.
    /// </summary>
    public class ThemeCreatorPostProcess : IPostProcessProvider
    {
        #region Fields

        private const string DefaultTheme = "DefaultTheme";

        #endregion

        #region IPostProcessProvider Members

        public void Execute(string tenantId)
        {
            CreateThemeFolder(tenantId);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Create the theme folder for the tenant.
        /// </summary>
        /// <param name="tenantId">The newly created tenant id</param>
        private static void CreateThemeFolder(string tenantId)
        {
            // Holds the app setting key whose value is the name of the default theme folder.
            string themeKey = DefaultTheme;

            try
            {
                string themeFolderInCommon = ConfigurationManager.AppSettings.Get("ApplicationDirectoryPath") + "\\App_Themes\\";
                string defaultTheme = ConfigurationManager.AppSettings.Get(themeKey);
                // Example: a default theme "Blue" and tenant id "T1" give the folder
                // App_Themes\Blue_T1 under ApplicationDirectoryPath.
                string newTheme = defaultTheme + "_" + tenantId;
                string defaultThemeFolder = themeFolderInCommon + defaultTheme;
                string newThemeFolder = themeFolderInCommon + newTheme;
                Util.CopyDirectory(defaultThemeFolder, newThemeFolder);

                TenantSetting tenantSetting = new TenantSetting();
                Settings settings = new Settings();
                // Only the Theme attribute is set in this settings object before it is passed to
                // UpdateTenantSettings.
                settings.Attributes = new System.Collections.Generic.Dictionary<string, string>();
                settings.Attributes.Add("Theme", newTheme);

                tenantSetting.TenantID = tenantId;
                tenantSetting.Setting = settings;

                ITenantSettingsService tenantSettingsService = (ITenantSettingsService)ServiceLocator.GetServiceImplementation(typeof(ITenantSettingsService));
                tenantSettingsService.UpdateTenantSettings(tenantSetting);
            }
            catch
            {
                // Any exception is rethrown unchanged, with its original stack trace, to the
                // caller of Execute.
                throw;
            }
        }

        #endregion
    }
}

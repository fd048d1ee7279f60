/*
 * Reads a tenant's settings straight from the DAL and reports the value stored under the
 * "UserConnectionString" attribute, either returning it or checking whether it is set. Neither
 * method uses the tenant settings cache, the template merge or any decryption step, so the value
 * is exactly what the DAL returns and values found only in templates are not seen.
 */
namespace NorbeVex.Services.SettingsManagement
{
    using System;
    using System.Configuration;
    using System.Data.Common;
    using System.Globalization;
    using System.ServiceModel.Activation;
    using NorbeVex.DAL.SettingsManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model.SettingsManagement;
    using NorbeVex.ServiceContracts.AccessControlManagement;
    using NorbeVex.ServiceContracts.SettingsManagement;

    /// <summary>
    /// TenantUserDetailsConnectionStringService class
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class TenantUserDetailsConnectionStringService : ITenantUserDetailsConnectionStringService
    {
        /// <summary>
        /// Gets the user details connection string.
        /// </summary>
        /// <param name="tenantId">
        /// Tenant Id
        /// </param>
        /// <returns>
        /// User Details Connection string
        /// </returns>
        public string GetUserDetailsConnectionString(string tenantId)
        {
            // Validation runs before the store call and outside the try, so a Guard failure is not
            // wrapped.
            Guard.NullOrEmpty("tenantId", tenantId, false);
            TenantSetting tenantSettingCollection = null;
            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                // The DAL is read directly, with no cache in between.
                tenantSettingCollection = dalTenantSettings.GetTenantSettings(tenantId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                // Only DbException is wrapped, with the tenant id in the message; other exceptions
                // propagate.
                throw new TenantSettingsException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Exception while getting the tenant settings. Tenant Id : {0}",
                    tenantId),
                    dbException);
            }

            // Each level is null-checked, so a missing tenant, setting or attribute dictionary
            // falls through to an empty string rather than throwing.
            if (tenantSettingCollection != null && tenantSettingCollection.Setting != null && tenantSettingCollection.Setting.Attributes != null && tenantSettingCollection.Setting.Attributes.ContainsKey("UserConnectionString"))
            {
                if (!string.IsNullOrEmpty(tenantSettingCollection.Setting.Attributes["UserConnectionString"]))
                {
                    return tenantSettingCollection.Setting.Attributes["UserConnectionString"];
                }
                else
                {
                    // A key that is present but holds a null or empty value also yields an empty
                    // string, so callers cannot tell it apart from an absent key.
                    return string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Check UserDetails ConnectionString available
        /// </summary>
        /// <param name="tenantId">
        /// Tenant Id
        /// </param>
        /// <returns>
        /// User Details Connection is set or not
        /// </returns>
        public bool IsUserDetailsConnectionStringSet(string tenantId)
        {
            // Same read and exception wrapping as GetUserDetailsConnectionString.
            Guard.NullOrEmpty("tenantId", tenantId, false);
            TenantSetting tenantSettingCollection = null;
            try
            {
                ITenantSettingsDAL dalTenantSettings = (ITenantSettingsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantSettingsDAL));
                tenantSettingCollection = dalTenantSettings.GetTenantSettings(tenantId);
                
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new TenantSettingsException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "Exception while getting the tenant settings. Tenant Id : {0}",
                    tenantId),
                    dbException);
            }

            // True exactly when GetUserDetailsConnectionString would return a non-empty string for
            // the same stored data.
            if (tenantSettingCollection != null && tenantSettingCollection.Setting != null && tenantSettingCollection.Setting.Attributes != null && tenantSettingCollection.Setting.Attributes.ContainsKey("UserConnectionString") && !string.IsNullOrEmpty(tenantSettingCollection.Setting.Attributes["UserConnectionString"]))
            {
                return true;
            }

            return false;
        }
    }
}

/*
 * Reads and sets how many days a tenant's passwords stay valid. GetPasswordExpirationDays reads
 * the tenant's "ExpirationDays" setting and falls back to the configured default when the value
 * can't be used. SetupPasswordExpiry stores the new day count in the per-tenant expiry table,
 * recomputes expiry records for the users the DAL reports as not enlisted, and then writes the
 * same count to the tenant settings, all inside one ReadCommitted TransactionScope. Database
 * errors in either method surface as TenantPasswordExpirySettingException, which carries the
 * original DbException.
 */
using NorbeVex.DAL;
using NorbeVex.DAL.UserManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.ServiceModel.Activation;
using System.Transactions;

namespace NorbeVex.Services.SettingsManagement
{
    /// <summary>
    /// Service class for TenantPasswordExpirySetting
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class TenantPasswordExpirySettingService : ITenantPasswordExpirySettingService
    {
        /// <summary>
        /// Retrieves the expiration days for the password
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>The number of days.</returns>
        public int GetPasswordExpirationDays(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            TenantSetting tenantSetting = null;
            try
            {
                // The settings read is wrapped in DbHelper.SuppressTransaction, the same helper
                // SetupPasswordExpiry uses for its settings write inside its transaction scope.
                DbHelper.SuppressTransaction(() =>
                {
                    ITenantSettingsService tenantSettingsService = ServiceLocator.GetServiceImplementation<ITenantSettingsService>();
                    tenantSetting = tenantSettingsService.GetTenantSettings(tenantId);
                });
            }
            catch (DbException ex)
            {
                throw new TenantPasswordExpirySettingException(string.Format(CultureInfo.InvariantCulture, "Exception while getting the tenant settings. Tenant Id : {0}", tenantId), ex);
            }
            int days;
            // The stored value is used only if it is present, non-blank, a valid int and not
            // negative: "30" gives 30 and "0" gives 0, while a missing key, "", "abc" or "-5" all
            // fall through to ConfigHelper.PasswordExpiryDays.
            if (tenantSetting != null && tenantSetting.Setting.Attributes.ContainsKey("ExpirationDays")
                && !string.IsNullOrWhiteSpace(tenantSetting.Setting.Attributes["ExpirationDays"])
                && int.TryParse(tenantSetting.Setting.Attributes["ExpirationDays"], out days))
            {
                if (days >= 0)
                    return days;
            }
            return ConfigHelper.PasswordExpiryDays;
        }

        /// <summary>
        /// Update the tenant settings for the password expiration.
        /// </summary>
        /// <param name="expirationDays">Expiration Days</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>True if success, else false.</returns>
        public bool SetupPasswordExpiry(int expirationDays, string tenantId)
        {
            // Zero passes this check and is stored like any other count. Only negative values are
            // rejected, and this happens before the tenant id is checked.
            if (expirationDays < 0)
            {
                throw new ArgumentException("Expiration Days is negative. Only positive Expiration Days are accepted.", "expirationDays");
            }
            Guard.NullOrEmpty("tenantId", tenantId);

            TenantSetting tenantSetting = new TenantSetting();
            tenantSetting.TenantID = tenantId;
            Dictionary<string, string> attributes = new Dictionary<string, string> { { "ExpirationDays", expirationDays.ToString(CultureInfo.InvariantCulture) } };
            tenantSetting.Setting = new Settings { Attributes = attributes };
            try
            {
                TransactionOptions transactionOptions = new TransactionOptions();
                transactionOptions.IsolationLevel = IsolationLevel.ReadCommitted;
                // With Required, the scope joins an ambient transaction if one exists and
                // otherwise starts a new one. The DAL writes below are committed only if
                // scope.Complete runs, so any exception before it leaves them uncommitted.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
                {
                    IUserPasswordExpiryDAL userPasswordExpiryDAL = DALImplementationFactory.GetDALImplementation<IUserPasswordExpiryDAL>();
                    //Update tenant params for password expiration
                    userPasswordExpiryDAL.UpdatePasswordExpiryPerTenant(tenantId, expirationDays);

                    // Expiry records are recomputed only for the users this call returns. If it
                    // returns null or an empty list, the loop is skipped and only the tenant-level
                    // values change.
                    List<string> users = userPasswordExpiryDAL.GetNotEnlistedUsers(tenantId);
                    if (users != null && users.Count > 0)
                    {
                        DataSearchRequest dataSearchRequest = new DataSearchRequest(users.ToArray());
                        Dictionary<string, MembershipDetails> dictionary =
                            DALImplementationFactory.GetDALImplementation<IMembershipDAL>().Search(dataSearchRequest);
                        if (dictionary != null && dictionary.Count > 0)
                        {
                            foreach (MembershipDetails entity in dictionary.Values)
                            {
                                // First-time users get no expiry record here.
                                if (!entity.IsFirstTimeUser)
                                {
                                    DateTime systemCurrentUTCDate = DateTimeHelper.GetDatabaseDateTime();
                                    // Expiry counts from the user's last password change: a change
                                    // on the 1st with 30 days gives the 31st. The record is marked
                                    // expired if that date is at or before the time from
                                    // DateTimeHelper.GetDatabaseDateTime.
                                    DateTime expirationDate = entity.LastPasswordChangedDate.AddDays(expirationDays);
                                    bool isExpired = (expirationDate <= systemCurrentUTCDate);

                                    UserPasswordExpiry userPasswordExpiry = new UserPasswordExpiry()
                                    {
                                        ExpirationId = Guid.NewGuid().ToString(),
                                        CreatedBy = entity.TenantCode,
                                        ExpirationDate = expirationDate,
                                        MembershipId = entity.MembershipId,
                                        PasswordChangedDate = entity.LastPasswordChangedDate,
                                        Status = true,
                                        IsExpired = isExpired
                                    };
                                    userPasswordExpiryDAL.UpdateUserPasswordExpiration(
                                        new DataCreateRequest(userPasswordExpiry));
                                }
                            }
                        }
                    }

                    ITenantSettingsService tenantSettingsService = ServiceLocator.GetServiceImplementation<ITenantSettingsService>();
                    // The tenant settings are written last, after the DAL updates, through the
                    // same suppress helper used in GetPasswordExpirationDays. scope.Complete
                    // follows only if this write does not throw.
                    DbHelper.SuppressTransaction(() =>
                    {
                        tenantSettingsService.UpdateTenantSettings(tenantSetting);
                    });
                    scope.Complete();
                    // true is the only value returned. Failures come back as exceptions, with
                    // DbException wrapped and all others passed through unchanged.
                    return true;
                }
            }
            catch (DbException e)
            {
                throw new TenantPasswordExpirySettingException("Error while setup password expiry", e);
            }
        }
    }
}

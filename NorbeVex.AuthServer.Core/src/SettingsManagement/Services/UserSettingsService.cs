/*
 * Reads, merges, stores and deletes a user's settings through IUserSettingsDAL, wrapping each DAL
 * call in a StoreApiInvoker that routes store errors to DataStoreExceptionsHandler. Add builds on
 * Get and Delete: it reads what is stored, clears it, writes the merged set, and tries to restore
 * the old set if the write fails.
 */
using NorbeVex.AuthServer.Core.Helpers.ExceptionHelpers;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Enumerations;
using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
using NorbeVex.AuthServer.Core.SettingsManagement.DAL;
using System.Linq;

namespace NorbeVex.AuthServer.Core.SettingsManagement.Services
{
    public class UserSettingsService : IUserSettingsService
    {
        private IUserSettingsDAL _dal;

        public UserSettingsService(IUserSettingsDAL userSettingDAL)
        {
            _dal = userSettingDAL;
        }
        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        public SettingsManagement.Models.UserSettings Get(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }

            StoreApiInvoker<string, SettingsManagement.Models.UserSettings> clientSettingInvoker = new StoreApiInvoker<string, SettingsManagement.Models.UserSettings>()
            {
                DalInput = userId,
                ExceptionHandler = SettingExceptionHandler.DataStoreExceptionsHandler
            };
            var clientSetting = clientSettingInvoker.Invoke(_dal.Get, null, EntityAction.Read);

            return clientSetting;
        }


        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        public SettingsManagement.Models.UserSettings Get(string userId,string tenantId)
        {
            
            // The tenant id plays no part in the lookup; settings are found by user id alone.
            return Get(userId);
        }

        /// <summary>
        /// Creates and then updates settings to the data store
        /// CASHE EVICTION IS NOT IMPLEMENTED
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="userSettings">The user settings.</param>
        public void Add(string userId, SettingsManagement.Models.UserSettings userSettings)
        {
            if (string.IsNullOrEmpty(userId))
            {              
                return;
            }

            // Empty updates return early, so this path never deletes stored settings.
            if (userSettings == null || userSettings.Count < 1)
            {
                return;
            }

            // A user with nothing stored starts from an empty set, so the merge below and the
            // rollback check both work on a non-null collection.
            var oldUserSettings = Get(userId) ?? new SettingsManagement.Models.UserSettings();

            if(oldUserSettings != null && oldUserSettings.Count > 0)
            {
                this.Delete(userId);
            }

            // Keys already in the new settings win; other old keys are copied into the caller's
            // userSettings object. Example: stored {a:1, b:2} plus new {b:3} is written as {a:1,
            // b:3}.
            foreach(var setting in oldUserSettings)
            {
                if (!userSettings.ContainsKey(setting.Key))
                {
                    userSettings.Add(setting.Key, setting.Value);
                }
            }

            // Invoker for add
            StoreApiInvoker<string, SettingsManagement.Models.UserSettings> clientSettingAddInvoker = new StoreApiInvoker<string, SettingsManagement.Models.UserSettings>()
            {
                DalInput = userId,
            };
            try
            {
                // Because the stored settings were deleted above, the Create writes the whole
                // merged set rather than only the changed keys.
                clientSettingAddInvoker.Invoke(_dal.Add, userSettings, SettingExceptionHandler.DataStoreExceptionsHandler, EntityAction.Create);
            }
            catch
            {
                // Drop the pairs stored before the failure and put the previously stored settings back
                // before passing the error on.
                if (oldUserSettings.Count > 0)
                {
                    // The restore is attempted only when old settings existed; any error during it
                    // is swallowed so the original exception is the one rethrown.
                    try
                    {
                        this.Delete(userId);
                        clientSettingAddInvoker.Invoke(_dal.Add, oldUserSettings, SettingExceptionHandler.DataStoreExceptionsHandler, EntityAction.Create);
                    }
                    catch
                    {
                    }
                }
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }

            return;
        }

        /// <summary>
        /// Deletes the specified user identifier.
        /// CASHE EVICTION IS NOT IMPLEMENTED
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        public int Delete(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                // -1 signals an empty user id; otherwise the value comes straight from the DAL
                // Delete call.
                return -1;
            }

            StoreApiInvoker<string, int> clientSettingDeleteInvoker = new StoreApiInvoker<string, int>()
            {
                DalInput = userId
            };
            var deleteResponse = clientSettingDeleteInvoker.Invoke(_dal.Delete, SettingExceptionHandler.DataStoreExceptionsHandler, EntityAction.Delete);

            return deleteResponse;
        }
    }
}

/*
 * Reads, adds and deletes per-user settings rows in the same settings store the client settings
 * use, keyed by the user's GUID with attribute id and value columns. Get returns only active rows
 * as a UserSettings collection, Add inserts one active row per pair, and Delete removes every row
 * for the user whatever its status. Each method opens and disposes its own context, so no tracked
 * state is shared between calls.
 */
using NorbeVex.AuthServer.Core.Models.Clients.Settings;
using NorbeVex.AuthServer.Core.SettingsManagement.DAL;
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Linq;

namespace NorbeVex.AuthServer.Core.SettingsManagement.SqlDAL
{
    public class UserSettingsDAL : IUserSettingsDAL
    {

        private const string _clientEntities = "ClientSettingsEntities";

        private ClientSettingsEntities CurrentContext()
        {
            ClientSettingsEntities clientSettingsEntities = new ClientSettingsEntities(Library.DataAccessLayer.DbMetaData.GetConnectionString(_clientEntities).ConnectionString);
            clientSettingsEntities.Configuration.LazyLoadingEnabled = false;
            clientSettingsEntities.Configuration.ProxyCreationEnabled = false;
            return clientSettingsEntities;
        }

        //Get User Setting
        public UserSettings Get(string userId)
        {
            if (string.IsNullOrEmpty(userId))
                return null;

            List<UserSetting> userSetting;
            UserSettings userSettings;
            using (ClientSettingsEntities clientSettingsEntities = CurrentContext())
            {
                //fetch the settings
                Guid gTenantId = Guid.Parse(userId);
                // A user id that is not a GUID makes Guid.Parse throw before the query runs.
                // Inactive rows are skipped, so a user with only inactive rows yields null.
                userSetting = clientSettingsEntities.UserSettings.Where(t => t.UserSetting_UserID == gTenantId
                                                                                    && t.UserSetting_Status).ToList();

                if (userSetting == null || userSetting.Count < 1)
                    return null;

                //Convert from Database user settings object to UserSettings
                userSettings = new UserSettings();
                foreach (var item in userSetting)
                {
                    userSettings.Add(item.UserSetting_AttributeID, item.UserSetting_AttributeValue);
                }
                return userSettings;
            }
        }

        /// <summary>
        /// Add User Settings
        /// </summary>
        /// <param name="userId">user Id</param>
        /// <param name="userSetting">User Key Value Pair</param>
        public void Add(string userId, UserSettings userSetting)
        {
            if (string.IsNullOrEmpty(userId) || userSetting == null || userSetting.Count < 1)
                return;

            using (ClientSettingsEntities clientSettingsEntities = CurrentContext())
            {
                foreach (KeyValuePair<string, string> pair in userSetting)
                {
                    // The creator id comes from the current identity and is parsed as a GUID, so a
                    // non-GUID value there throws. CreatedOn is stamped in UTC.
                    clientSettingsEntities.UserSettings.Add(new UserSetting
                    {
                        UserSetting_AttributeID = pair.Key,
                        UserSetting_AttributeValue = pair.Value,
                        UserSetting_CreatedOn = DateTime.UtcNow,
                        UserSetting_CreatedBy = Guid.Parse(Library.UserIdentity.UserId),
                        UserSetting_Status = true,
                        UserSetting_UserID = Guid.Parse(userId)
                    });
                    // Saving inside the loop commits each pair on its own, so if a later save
                    // throws, the pairs saved before it stay in the table.
                    clientSettingsEntities.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The tenant id is ignored, and the lookup is by user id alone.
        /// </summary>
        public UserSettings Get(string userId, string tenantId)
        {
            return Get(userId);
        }

        /// <summary>
        /// Returns -1 for an empty id. Otherwise it returns the number of rows SaveChanges removed,
        /// which is 0 when the user has no rows.
        /// </summary>
        public int Delete(string userId)
        {
            if (string.IsNullOrEmpty(userId))
                return -1;

            IQueryable<UserSetting> userSettingPotentialRemoveList;
            List<UserSetting> userSettingsRemoveList;
            using (ClientSettingsEntities clientSettingsEntities = CurrentContext())
            {
                //fetch the settings
                Guid guserId = Guid.Parse(userId);
                userSettingPotentialRemoveList = clientSettingsEntities.UserSettings.Where(us => us.UserSetting_UserID == guserId);
                // Rows are loaded into the context first because RemoveRange marks tracked
                // entities for deletion. The filter has no status check, so inactive rows are
                // removed too.
                userSettingsRemoveList = userSettingPotentialRemoveList.ToList();
                clientSettingsEntities.UserSettings.RemoveRange(userSettingsRemoveList);
                return clientSettingsEntities.SaveChanges();
            }
        }
    }
}

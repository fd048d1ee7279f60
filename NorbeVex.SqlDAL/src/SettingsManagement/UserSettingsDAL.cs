/*
 * Reads, saves and deletes per-user setting rows in the UserSetting table, where each row pairs a
 * user id with one attribute id and its value. Each method opens a Database from a fixed
 * connection string name and creates its command and parameters directly through the provider
 * factory. The reads fold rows into a UserSettings whose Setting.Attributes maps attribute id to
 * value. The save runs a COUNT-then-UPDATE-or-INSERT upsert for each attribute in turn.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using NorbeVex.DAL.SettingsManagement;
using NorbeVex.DAL;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.SqlDAL.SettingsManagement
{
    /// <summary>
    /// UserSetting  DAL layer
    /// </summary>
    public class UserSettingsDAL : IUserSettingsDAL
    {
        /// <summary>
        /// Holds the User Settings
        /// </summary>
        /// <param name="userId">user id</param>
        /// <returns>returns the user settings</returns>
        public UserSettings GetUserSettings(string userId)
        {
            // Guard rejects a null or empty userId before the database is touched.
            Guard.NullOrEmpty("userId", userId);
            IDataReader reader = null;
            UserSettings retUserSettings = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder query = new StringBuilder();
                query.Append(@"Select UserSetting_AttributeID,UserSetting_AttributeValue from UserSetting where UserSetting_UserID=@userId");
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = query.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@userId";
                param.Value = userId;
                cmd.Parameters.Add(param);

                // The reader is closed in the finally block whether reading succeeds or throws.
                reader = database.ExecuteReader(cmd);

                Dictionary<string, string> userAtts = new Dictionary<string, string>();
                while (reader.Read())
                {
                    // Convert.ToString turns a DBNull column into an empty string, so a stored
                    // NULL value comes back as "" rather than null. Dictionary.Add throws
                    // ArgumentException if one attribute id appears twice for the user.
                    userAtts.Add(Convert.ToString(reader["UserSetting_AttributeID"], CultureInfo.InvariantCulture), Convert.ToString(reader["UserSetting_AttributeValue"], CultureInfo.InvariantCulture));
                }

                // With no rows the method still returns a UserSettings carrying userId and an
                // empty dictionary.
                retUserSettings = new UserSettings();
                retUserSettings.Setting = new Settings();
                retUserSettings.UserId = userId;

                retUserSettings.Setting.Attributes = userAtts;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return retUserSettings;
        }

        /// <summary>
        /// Get User Settings by AttributeSet
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="attributeSetId">Id of the attribute set</param>
        /// <returns>User Setting Objcet</returns>
        public UserSettings GetUserSettings(string userId, string attributeSetId)
        {
            Guard.NullOrEmpty("userId", userId);
            IDataReader reader = null;
            UserSettings retUserSettings = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder query = new StringBuilder();
                // The inner joins keep only attributes whose SettingsAttribute row belongs to the
                // given AttributeSet. Values for attributes outside the set, or with no
                // SettingsAttribute row, are left out.
                query.Append(@"Select UserSetting_AttributeID,UserSetting_AttributeValue from UserSetting inner join SettingsAttribute ");
                query.Append(@" on UserSetting_AttributeID= SettingsAttribute_ID inner join AttributeSet ");
                query.Append(@" on  SettingsAttribute_AttributeSetId=AttributeSet_ID where AttributeSet_ID=@attributeSetId ");
                query.Append(@" and UserSetting_UserID=@userId");
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = query.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@userId";
                param.Value = userId;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@attributeSetId";
                param.Value = attributeSetId;
                cmd.Parameters.Add(param);

                reader = database.ExecuteReader(cmd);

                Dictionary<string, string> userAtts = new Dictionary<string, string>();
                while (reader.Read())
                {
                    userAtts.Add(Convert.ToString(reader["UserSetting_AttributeID"], CultureInfo.InvariantCulture), Convert.ToString(reader["UserSetting_AttributeValue"], CultureInfo.InvariantCulture));
                }

                retUserSettings = new UserSettings();
                retUserSettings.Setting = new Settings();
                retUserSettings.UserId = userId;

                retUserSettings.Setting.Attributes = userAtts;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            return retUserSettings;
        }

        /// <summary>
        /// Updates the User Settings
        /// </summary>
        /// <param name="userSettings">User Settings</param>
        public void UpdateUserSettings(UserSettings userSettings)
        {
            // The guards require the settings object, a non-empty UserId and a non-empty
            // Attributes collection before any command runs.
            Guard.Null("userSettings", userSettings);
            Guard.NullOrEmpty("userSettings", userSettings.UserId, true);
            Guard.NullOrEmptyEnumerable("userSettings", userSettings.Setting.Attributes, true);
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            foreach (var keyValuePair in userSettings.Setting.Attributes)
            {
                StringBuilder query = new StringBuilder();
                query.Append("select count(UserSetting_UserID) from UserSetting where Usersetting_UserId=@userId and UserSetting_AttributeId=@attributeId");
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = query.ToString();
                cmd.CommandType = CommandType.Text;

                DbParameter param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@attributeId";
                param.Value = keyValuePair.Key;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@userId";
                param.Value = userSettings.UserId;
                cmd.Parameters.Add(param);

                // The scalar is cast straight to int, so the provider must return the COUNT result
                // as a 32-bit integer. Any count above zero selects the UPDATE path.
                int count = (int)database.ExecuteScalar(cmd);

                // A new command is created so the COUNT parameters are not reused; @userId and
                // @attributeID are added again after the branch.
                cmd = database.DbProviderFactory.CreateCommand();
                query = new StringBuilder();
                if (count > 0)
                {
                    query.Append(@"UPDATE UserSetting SET UserSetting_AttributeValue = @attributeValue, UserSetting_UpdatedBy = @updatedBy, UserSetting_UpdatedOn = @updatedOn FROM UserSetting ");
                    query.Append(@" WHERE UserSetting_AttributeID = @attributeID AND UserSetting_UserID=@userId");

                    param = database.DbProviderFactory.CreateParameter();
                    param.ParameterName = "@updatedBy";
                    // The acting user for both UpdatedBy and, in the insert branch, CreatedBY
                    // comes from userSettings.AddedBy.
                    param.Value = userSettings.AddedBy;
                    cmd.Parameters.Add(param);

                    param = database.DbProviderFactory.CreateParameter();
                    param.ParameterName = "@updatedOn";
                    // DateTime.Now.Date drops the time of day, so the stamp is local midnight of
                    // the current day. CreatedOn in the insert branch is stamped the same way.
                    param.Value = DateTime.Now.Date;
                    cmd.Parameters.Add(param);
                }
                else
                {
                    //insert
                    query.Append(@"INSERT INTO UserSetting(UserSetting_UserID,UserSetting_AttributeID,UserSetting_AttributeValue,UserSetting_CreatedBY,UserSetting_CreatedOn,UserSetting_Status) ");
                    query.Append(@" VALUES (@userId, @attributeID, @attributeValue, @createdBy,@createdOn, @status)");

                    param = database.DbProviderFactory.CreateParameter();
                    param.ParameterName = "@createdBy";
                    param.Value = userSettings.AddedBy;
                    cmd.Parameters.Add(param);

                    param = database.DbProviderFactory.CreateParameter();
                    param.ParameterName = "@createdOn";
                    param.Value = DateTime.Now.Date;
                    cmd.Parameters.Add(param);
                }
                cmd.CommandText = query.ToString();
                cmd.CommandType = CommandType.Text;

                // These parameters are shared by both statements and are added after the
                // branch-specific ones. @status is bound for both, though only the INSERT text
                // names it, so new rows are stored with status true.
                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@userId";
                param.Value = userSettings.UserId;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@attributeID";
                param.Value = keyValuePair.Key;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@attributeValue";
                param.Value = keyValuePair.Value;
                cmd.Parameters.Add(param);

                param = database.DbProviderFactory.CreateParameter();
                param.ParameterName = "@status";
                param.Value = true;
                cmd.Parameters.Add(param);

                database.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Deletes the User Setting
        /// </summary>
        /// <param name="userId">user id</param>
        public void PermananentDeleteUserSetting(string userId)
        {
            // Deletes every UserSetting row of the user, whatever its attribute or status. A null
            // or empty userId is rejected first.
            Guard.NullOrEmpty("userId", userId);
            StringBuilder query = new StringBuilder();
            query.Append("Delete from UserSetting where UserSetting_UserID=@userId ");
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            cmd.CommandType = CommandType.Text;

            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@userId";
            param.Value = userId;
            cmd.Parameters.Add(param);

            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Gets the connection string
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringName()
        {
            // Every method in this class resolves its Database through this one fixed name.
            return "NorbeVexConnectionString";
        }
    }
}

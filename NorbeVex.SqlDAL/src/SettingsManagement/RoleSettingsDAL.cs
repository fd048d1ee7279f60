/*
 * Reads, upserts and hard-deletes the attribute/value pairs kept for one role in the RoleSetting
 * table. GetRoleSettings loads every row for a role into a string dictionary held by a
 * RoleSetting. UpdateRoleSettings walks that dictionary shape and, for each key, counts existing
 * rows before issuing an UPDATE or an INSERT. PermanentDeleteRoleSettings drops all rows for the
 * role. Each call builds its own Database from the single name GetConnectionStringName returns,
 * and every id and value goes in as a command parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using NorbeVex.DAL.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.SettingsManagement;

namespace NorbeVex.SqlDAL.SettingsManagement
{
    /// <summary>
    /// Role Setting DAL Class
    /// </summary>
    public class RoleSettingsDAL : IRoleSettingsDAL
    {
        /// <summary>
        /// Selects all the role settings for the given role
        /// </summary>
        /// <param name="roleId">roleId to select the role settings</param>
        /// <returns>role setting object</returns>
        public RoleSetting GetRoleSettings(string roleId)
        {
            // The role id is validated before a connection or command is built.
            Guard.NullOrEmpty("roleId", roleId);

            // The reader starts as null so the finally block can tell whether a reader was ever
            // opened.
            IDataReader rdr = null;
            RoleSetting roleSetting = null;
            try
            {
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder query = new StringBuilder();
                query.Append("Select RoleSetting_AttributeID,RoleSetting_AttributeValue from RoleSetting where RoleSetting_RoleID=@roleId");
                DbCommand command = db.DbProviderFactory.CreateCommand();
                command.CommandText = query.ToString();
                command.CommandType = CommandType.Text;
                DbParameter param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@roleId";
                param.Value = roleId;
                command.Parameters.Add(param);

                rdr = db.ExecuteReader(command);
                // Values are collected here and only assigned to the result after every row has
                // been read.
                Dictionary<string, string> settings = new Dictionary<string, string>();
                while (rdr.Read())
                {
                    // One entry per row, keyed by attribute id. A duplicate id from the table
                    // makes Dictionary.Add throw, and a DBNull column becomes an empty string
                    // through Convert.ToString.
                    settings.Add(Convert.ToString(rdr["RoleSetting_AttributeID"], CultureInfo.InvariantCulture), Convert.ToString(rdr["RoleSetting_AttributeValue"], CultureInfo.InvariantCulture));
                }

                // Created even when the query returned nothing, so a role with no stored settings
                // yields an empty Attributes dictionary rather than null.
                roleSetting = new RoleSetting
                            {
                                Setting = new Settings(),
                                RoleId = roleId
                            };
                roleSetting.Setting.Attributes = settings;
            }
            finally
            {
                // Closing happens whether reading finished or threw; the null test covers a
                // failure that came before ExecuteReader returned.
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            return roleSetting;
        }

        /// <summary>
        /// Updates the role settings
        /// </summary>
        /// <param name="roleSetting">role setting</param>
        public void UpdateRoleSettings(RoleSetting roleSetting)
        {
            Guard.Null("roleSetting", roleSetting);
            Guard.NullOrEmpty("roleSetting", roleSetting.RoleId, true);
            Guard.NullOrEmptyEnumerable("roleSetting", roleSetting.Setting.Attributes, true);

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command;
            DbParameter dbparam;
            StringBuilder query = null;
            // Every key is handled on its own with a COUNT and then one write. Example: Attributes
            // {X:"on", Y:"off"} with only Y stored gives COUNT 0 for X and an INSERT, then COUNT 1
            // for Y and an UPDATE.
            foreach (KeyValuePair<string, string> setting in roleSetting.Setting.Attributes)
            {
                //check whether attribute is existing or not
                query = new StringBuilder();
                query.Append("SELECT COUNT(RoleSetting_RoleID) FROM RoleSetting WHERE RoleSetting_AttributeID=@attributeId and RoleSetting_RoleID=@roleId");
                command = db.DbProviderFactory.CreateCommand();
                command.CommandText = query.ToString();
                command.CommandType = CommandType.Text;

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@attributeId";
                dbparam.Value = setting.Key;
                command.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@roleId";
                dbparam.Value = roleSetting.RoleId;
                command.Parameters.Add(dbparam);

                // The cast unboxes the scalar as an Int32, so the provider must return COUNT in
                // that type; a positive count means the row exists.
                int exist = (int)db.ExecuteScalar(command);

                // A separate command is needed because the count command already carries its
                // @attributeId and @roleId parameters.
                command = db.DbProviderFactory.CreateCommand();
                query = new StringBuilder();
                if (exist > 0)
                {
                    // The change is limited to the row for this role and attribute and touches
                    // only its value and Updated audit columns.
                    query.Append("UPDATE RoleSetting SET RoleSetting_AttributeValue = @attributeValue, RoleSetting_UpdatedBy = @updatedBy, RoleSetting_UpdatedOn = @updatedOn FROM RoleSetting ");
                    query.Append(" WHERE RoleSetting_AttributeID = @attributeID AND RoleSetting_RoleID=@roleId");

                    //Add Parameters
                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@updatedBy";
                    dbparam.Value = UserIdentity.UserId;
                    command.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@updatedOn";
                    // Date keeps only the calendar day, so a call at 09:45 is stored as midnight
                    // of that local day.
                    dbparam.Value = DateTime.Now.Date;
                    command.Parameters.Add(dbparam);
                }
                else
                {
                    // The insert fills the Created audit columns and the status; the Updated
                    // columns are not set.
                    query.Append("INSERT INTO RoleSetting(RoleSetting_RoleID,RoleSetting_AttributeID,RoleSetting_AttributeValue,RoleSetting_CreatedBY,RoleSetting_CreatedOn,RoleSetting_Status) ");
                    query.Append(" VALUES (@roleId, @attributeID, @attributeValue, @createdBy,@createdOn, @status)");

                    //Add Parameters
                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@createdBy";
                    dbparam.Value = UserIdentity.UserId;
                    command.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@createdOn";
                    dbparam.Value = DateTime.Now.Date;
                    command.Parameters.Add(dbparam);
                }
                // Text and parameters common to both statements are added once here, after the
                // branch has chosen the SQL.
                command.CommandText = query.ToString();
                command.CommandType = CommandType.Text;
                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@roleId";
                dbparam.Value = roleSetting.RoleId;
                command.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@attributeID";
                dbparam.Value = setting.Key;
                command.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@attributeValue";
                dbparam.Value = setting.Value;
                command.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@status";
                // Rows created by this method get status true.
                dbparam.Value = true;
                command.Parameters.Add(dbparam);

                // Each key's statement runs before the next key is counted, so a throw on one key
                // leaves earlier keys' commands already executed.
                db.ExecuteNonQuery(command);
            }

        }

        /// <summary>
        /// Deletes the role settings completely for the given role
        /// </summary>
        /// <param name="roleId">Role Id to be deleted</param>
        public void PermanentDeleteRoleSettings(string roleId)
        {
            Guard.NullOrEmpty("roleId", roleId);

            StringBuilder query = new StringBuilder();
            // Removes every row for the role whatever its status; no matching rows is not treated
            // as an error.
            query.Append("Delete from RoleSetting where RoleSetting_RoleID=@roleId ");


            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = db.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;
            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@roleId";
            param.Value = roleId;
            command.Parameters.Add(param);

            db.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Returns the connection string name
        /// </summary>
        /// <returns>connection string</returns>
        private static string GetConnectionStringName()
        {
            // The one connection string name shared by every method here.
            return "NorbeVexConnectionString";
        }

    }
}

/*
 * Reads, upserts and hard-deletes the attribute/value pairs kept for one package in the
 * PackageSetting table. GetPackageSettings loads every row for a package into a string dictionary
 * wrapped in a PackageSetting. UpdatePackageSettings walks a dictionary of that same shape and,
 * for each key, counts the matching rows before choosing an UPDATE or an INSERT.
 * PermanentDeletePackageSettings removes all rows for the package. Each method opens its own
 * Database from the fixed name returned by GetConnectionStringName, and passes ids and values as
 * command parameters rather than splicing them into the SQL text.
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
    /// PackageSettings DAL Class
    /// </summary>
    public class PackageSettingsDAL : IPackageSettingsDAL
    {
        /// <summary>
        /// Selects all the package settings for the given package
        /// </summary>
        /// <param name="packageId">PackageId to select the package settings</param>
        /// <returns>package setting object</returns>
        public PackageSetting GetPackageSettings(string packageId)
        {
            // The id is checked before any database object is created, so a bad id fails without
            // touching the connection.
            Guard.NullOrEmpty("packageId", packageId);

            PackageSetting packageSetting = null;
            // The reader starts as null so the finally block can tell whether ExecuteReader ever
            // returned one.
            IDataReader rdr = null;
            try
            {
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                StringBuilder query = new StringBuilder();
                query.Append("Select PackageSetting_AttributeID,PackageSetting_AttributeValue from PackageSetting where PackageSetting_PackageID=@packageId");
                DbCommand command = db.DbProviderFactory.CreateCommand();
                command.CommandText = query.ToString();
                command.CommandType = CommandType.Text;
                DbParameter param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@packageId";
                param.Value = packageId;
                command.Parameters.Add(param);

                rdr = db.ExecuteReader(command);
                // Rows are gathered into a plain dictionary first and only attached to the result
                // after the loop ends, so a failure while reading never hands back a half-filled
                // PackageSetting.
                Dictionary<string, string> settings = new Dictionary<string, string>();
                while (rdr.Read())
                {
                    // Each row becomes one entry keyed by attribute id, and a second row with the
                    // same id makes Dictionary.Add throw. Convert.ToString turns a DBNull value
                    // into an empty string, so a null column yields "" rather than null.
                    settings.Add(Convert.ToString(rdr["PackageSetting_AttributeID"], CultureInfo.InvariantCulture), Convert.ToString(rdr["PackageSetting_AttributeValue"], CultureInfo.InvariantCulture));
                }

                // This object is built even when no rows matched, so a package with nothing stored
                // gives an empty Attributes dictionary, not null; the method either returns an
                // object or throws.
                packageSetting = new PackageSetting
                {
                    Setting = new Settings(),
                    PackageId = packageId
                };
                packageSetting.Setting.Attributes = settings;
            }
            finally
            {
                // The reader is closed on both the normal and the exception path; the null test
                // covers a throw that came before ExecuteReader assigned it.
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            return packageSetting;
        }

        /// <summary>
        /// Updates the package settings
        /// </summary>
        /// <param name="packageSetting">package setting</param>
        public void UpdatePackageSettings(PackageSetting packageSetting)
        {
            Guard.Null("packageSetting", packageSetting);
            Guard.NullOrEmpty("packageSetting", packageSetting.PackageId, true);
            Guard.NullOrEmptyEnumerable("packageSetting", packageSetting.Setting.Attributes, true);

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command;
            DbParameter dbparam;
            StringBuilder query = null;
            // Each key costs two round trips, a COUNT followed by one write. Example: with
            // Attributes {A:"1", B:"2"} and only A stored, COUNT for A gives 1 and A is updated,
            // then COUNT for B gives 0 and B is inserted.
            foreach (KeyValuePair<string, string> setting in packageSetting.Setting.Attributes)
            {
                //check whether attribute is existing or not
                query = new StringBuilder();
                query.Append("SELECT COUNT(PackageSetting_PackageID) FROM PackageSetting WHERE PackageSetting_AttributeID=@attributeId and PackageSetting_PackageID=@packageId");
                command = db.DbProviderFactory.CreateCommand();
                command.CommandText = query.ToString();
                command.CommandType = CommandType.Text;

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@attributeId";
                dbparam.Value = setting.Key;
                command.Parameters.Add(dbparam);

                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@packageId";
                dbparam.Value = packageSetting.PackageId;
                command.Parameters.Add(dbparam);

                // The unboxing cast only works if the provider returns the count as a boxed Int32.
                // Any count above zero takes the update path.
                int exist = (int)db.ExecuteScalar(command);

                // A new command is created because the count command already holds its own two
                // parameters.
                command = db.DbProviderFactory.CreateCommand();
                query = new StringBuilder();
                if (exist > 0)
                {
                    // Only the value and the Updated audit columns change, and only on the row for
                    // this package and attribute; CreatedBy and CreatedOn stay as they were.
                    query.Append("UPDATE PackageSetting SET PackageSetting_AttributeValue = @attributeValue, PackageSetting_UpdatedBy = @updatedBy, PackageSetting_UpdatedOn = @updatedOn FROM PackageSetting ");
                    query.Append(" WHERE PackageSetting_AttributeID = @attributeID AND PackageSetting_PackageID=@packageId");

                    //Add Parameters
                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@updatedBy";
                    dbparam.Value = UserIdentity.UserId;
                    command.Parameters.Add(dbparam);

                    dbparam = db.DbProviderFactory.CreateParameter();
                    dbparam.ParameterName = "@updatedOn";
                    // Date drops the time of day, so a call at 14:30 stores midnight of the same
                    // local day.
                    dbparam.Value = DateTime.Now.Date;
                    command.Parameters.Add(dbparam);
                }
                else
                {
                    // A new row gets the Created audit columns and a status, and its Updated
                    // columns are left out.
                    query.Append("INSERT INTO PackageSetting(PackageSetting_PackageID,PackageSetting_AttributeID,PackageSetting_AttributeValue,PackageSetting_CreatedBY,PackageSetting_CreatedOn,PackageSetting_Status) ");
                    query.Append(" VALUES (@packageId, @attributeID, @attributeValue, @createdBy,@createdOn, @status)");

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
                // The text and the parameters both branches share are set after the branch, so
                // either statement receives @packageId, @attributeID and @attributeValue.
                command.CommandText = query.ToString();
                command.CommandType = CommandType.Text;
                dbparam = db.DbProviderFactory.CreateParameter();
                dbparam.ParameterName = "@packageId";
                dbparam.Value = packageSetting.PackageId;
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
                // Each row inserted here starts with status true.
                dbparam.Value = true;
                command.Parameters.Add(dbparam);

                // The commands run one key at a time, so when a later key throws, the writes for
                // earlier keys have already been executed.
                db.ExecuteNonQuery(command);
            }

        }
        /// <summary>
        /// Deletes the package settings completely for the given package
        /// </summary>
        /// <param name="packageId">Package Id to be deleted</param>
        public void PermanentDeletePackageSettings(string packageId)
        {
            Guard.NullOrEmpty("packageId", packageId);

            StringBuilder query = new StringBuilder();
            // Every row for the package is removed whatever its status; a package with no rows
            // simply affects nothing.
            query.Append("Delete from PackageSetting where PackageSetting_PackageID=@packageId ");


            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = db.DbProviderFactory.CreateCommand();
            command.CommandText = query.ToString();
            command.CommandType = CommandType.Text;
            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@packageId";
            param.Value = packageId;
            command.Parameters.Add(param);

            db.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Returns the connection string name
        /// </summary>
        /// <returns>connection string</returns>
        private static string GetConnectionStringName()
        {
            // All three public methods go through this one name, so changing it moves every
            // operation in the class to another database.
            return "NorbeVexConnectionString";
        }

    }
}

/*
 * Reads, saves and deletes per-tenant setting rows in the TenantSetting table, where each row
 * pairs a tenant id with one attribute id and its value. Every method opens a Database from the
 * same fixed connection string name, builds a parameterized text command and runs it. The read
 * methods fold the rows into a TenantSetting whose Setting.Attributes dictionary maps attribute id
 * to value. Saving is an upsert done per attribute, where a COUNT query decides whether that
 * attribute gets an UPDATE or an INSERT. The two lookups by attribute across tenants run with
 * privilege elevation set on Context and cleared again in a finally block.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using NorbeVex.DAL;
using NorbeVex.DAL.SettingsManagement;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.SqlDAL.SettingsManagement
{
    ///<summary>
    ///TenantSetting DAL layer
    ///</summary>
    public class TenantSettingsDAL : ITenantSettingsDAL
    {
        /// <summary>
        /// Holds the TenantSetting
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <returns>returns the tenant settings</returns>
        public TenantSetting GetTenantSettings(string tenantId)
        {
            // Loads every attribute stored for one tenant. With no matching rows it still returns
            // a TenantSetting carrying the tenant id and an empty Attributes dictionary, not null.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            dbCommand.CommandText = @"SELECT TenantSetting_AttributeID, TenantSetting_AttributeValue FROM tenantSetting WHERE TenantSetting_TenantID = @tenantID";
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantID", tenantId, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                Dictionary<string, string> tenantSettingValues = new Dictionary<string, string>();
                while (dataReader.Read())
                {
                    // Column 0, the attribute id, is read by position and becomes the dictionary
                    // key, while the value column is read by name through
                    // DbHelper.ToNullableString. Dictionary.Add throws ArgumentException if one
                    // attribute id comes back in two rows for the tenant.
                    tenantSettingValues.Add(dataReader.GetString(0), DbHelper.ToNullableString(dataReader, "TenantSetting_AttributeValue"));
                }
                 
                // The result is built only after the reader is drained, and TenantID echoes the
                // argument rather than a column value.
                TenantSetting tenantSetting = new TenantSetting();
                tenantSetting.Setting = new Settings();
                tenantSetting.TenantID = tenantId;
                tenantSetting.Setting.Attributes = tenantSettingValues;

                return tenantSetting;
            }
        }

        /// <summary>
        /// Holds the TenantSettings by AttributeSet
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="attributeSetId">Id of the Attribute set</param>
        /// <returns>returns the tenant settings</returns>
        public TenantSetting GetTenantSettings(string tenantId, string attributeSetId)
        {
            // Same shape as the single-argument overload, but the two inner joins keep only
            // attributes whose SettingsAttribute row belongs to the given AttributeSet. Stored
            // values for attributes outside that set, or with no SettingsAttribute row at all, are
            // left out, and a set with no stored values gives an empty dictionary.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = @"Select TenantSetting_AttributeID,TenantSetting_AttributeValue from TenantSetting inner join SettingsAttribute 
                                        on TenantSetting_AttributeID= SettingsAttribute_ID inner join AttributeSet 
                                        on  SettingsAttribute_AttributeSetId=AttributeSet_ID where AttributeSet_ID=@attributeSetId 
                                        and TenantSetting_TenantID=@tenantId".ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@attributeSetId", attributeSetId, database, dbCommand);

            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                Dictionary<string, string> tenantSettingValues = new Dictionary<string, string>();
                while (dataReader.Read())
                {
                    tenantSettingValues.Add(dataReader.GetString(0), DbHelper.ToNullableString(dataReader, "TenantSetting_AttributeValue"));
                }
                
                TenantSetting tenantSetting = new TenantSetting();
                tenantSetting.Setting = new Settings();
                tenantSetting.TenantID = tenantId;

                tenantSetting.Setting.Attributes = tenantSettingValues;

                return tenantSetting;
            }
        }
        /// <summary>
        /// Updates the TenantSetting
        /// </summary>
        /// <param name="tenantSetting">tenant settings</param>
        public void UpdateTenantSettings(TenantSetting tenantSetting)
        {
            // Each attribute in Setting.Attributes is saved on its own: a COUNT by tenant and
            // attribute picks UPDATE or INSERT, and attributes absent from the dictionary are left
            // untouched in the table. For example, with stored {A:1} and input {A:2, B:3}, A is
            // updated to 2 and B is inserted.
            StringBuilder updateTenantSettingQuery;
            string tenantId = tenantSetting.TenantID;
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            foreach (KeyValuePair<string, string> aKeyValuePair in tenantSetting.Setting.Attributes)
            {
                updateTenantSettingQuery = new StringBuilder("SELECT COUNT(TenantSetting_TenantID) FROM TenantSetting "
                    + "WHERE TenantSetting_AttributeID= @attributeId AND TenantSetting_TenantID = @tenantId");
                DbCommand cmd = database.DbProviderFactory.CreateCommand();
                cmd.CommandText = updateTenantSettingQuery.ToString();
                cmd.CommandType = CommandType.Text;
                DbHelper.AddParameter("@tenantId", tenantId, database, cmd);
                DbHelper.AddParameter("@attributeId", aKeyValuePair.Key, database, cmd);

                object result = database.ExecuteScalar(cmd);
                // A fresh command is created so the @tenantId and @attributeId parameters already
                // attached to the COUNT command are not carried into the write command; both are
                // added again after the branch.
                cmd = database.DbProviderFactory.CreateCommand();
                // Convert.ToInt32 with the invariant culture turns the scalar into an int whatever
                // numeric type the provider returns. Any count above zero means a row already
                // exists for this tenant and attribute.
                if (Convert.ToInt32(result, CultureInfo.InvariantCulture) > 0)
                {
                    updateTenantSettingQuery = new StringBuilder();
                    updateTenantSettingQuery.Append("UPDATE TenantSetting SET TenantSetting_AttributeValue = @attributeValue, TenantSetting_UpdatedBy = @updatedBy, ");
                    updateTenantSettingQuery.Append("TenantSetting_UpdatedOn = @updatedOn ");
                    updateTenantSettingQuery.Append("FROM TenantSetting  WHERE TenantSetting_AttributeID = @attributeID AND TenantSetting_TenantID = @tenantId");
                    // Only the update path stamps UpdatedBy and UpdatedOn, using
                    // UserIdentity.UserId and the local DateTime.Now. The insert path stamps
                    // CreatedBY and CreatedOn from the same sources instead.
                    DbHelper.AddParameter("@updatedBy", UserIdentity.UserId, database, cmd);
                    DbHelper.AddParameter("@updatedOn", DateTime.Now, database, cmd);
                }
                else
                {
                    //insert
                    updateTenantSettingQuery = new StringBuilder();
                    updateTenantSettingQuery.Append("INSERT INTO TenantSetting(TenantSetting_TenantID, TenantSetting_AttributeID, TenantSetting_AttributeValue,");
                    updateTenantSettingQuery.Append("TenantSetting_CreatedBY,TenantSetting_CreatedOn,TenantSetting_Status) ");
                    updateTenantSettingQuery.Append(" VALUES (@tenantId, @attributeID, @attributeValue, @createdBy,@createdOn, @status)");

                    DbHelper.AddParameter("@createdBy", UserIdentity.UserId, database, cmd);
                    DbHelper.AddParameter("@createdOn", DateTime.Now, database, cmd);
                }
                cmd.CommandText = updateTenantSettingQuery.ToString();
                cmd.CommandType = CommandType.Text;
                // These parameters are common to both statements and are added after the
                // branch-specific ones. @status is bound for both, though only the INSERT text
                // names it, so new rows are stored with status true. The value is the only
                // parameter here that goes through the nullable-string helper.
                DbHelper.AddParameter("@tenantId", tenantId, database, cmd);
                DbHelper.AddParameter("@attributeId", aKeyValuePair.Key, database, cmd);
                DbHelper.AddNullableStringParameter("@attributeValue", aKeyValuePair.Value, database, cmd, true);
                DbHelper.AddParameter("@status", true, database, cmd);
                 
                database.ExecuteNonQuery(cmd);
            }
        }
        /// <summary>
        /// Deletes the TenantSetting
        /// </summary>
        /// <param name="tenantId">tenant ID</param>
        public void PermanentDeleteTenantSettings(string tenantId)
        {
            // Removes every setting row of the tenant, whatever its attribute or status.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = "Delete from TenantSetting where TenantSetting_TenantID=@tenantId ";
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);

            database.ExecuteNonQuery(dbCommand);
        }
        /// <summary>
        /// Delete Tenant Settings by AttributeSet
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="attributeSetId">Id of the Attribute set</param>
        public void DeleteTenantSettingsByAttributeSet(string tenantId, string attributeSetId)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            // Deletes only the tenant's rows whose attribute belongs to the given set, and only
            // where both the SettingsAttribute row and the AttributeSet row have status 1. Values
            // tied to an inactive attribute or an inactive set stay in place.
            dbCommand.CommandText = @"Delete from TenantSetting where TenantSetting_TenantID=@tenantId and TenantSetting_AttributeID in 
            (Select SA.SettingsAttribute_ID from SettingsAttribute as SA inner join AttributeSet as A on SA.SettingsAttribute_AttributeSetId = A.AttributeSet_ID and SA.SettingsAttribute_Status = 1 
            and A.AttributeSet_Status = 1 where A.AttributeSet_ID= @attributeSetId)";
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@attributeSetId", attributeSetId, database, dbCommand);

            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the tenant settings based on tenant id and attribute id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="attributeId">The attribute id.</param>
        public void DeleteTenantSettingsByAttribute(string tenantId, string attributeId)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            // Removes the tenant's rows for one attribute id, leaving its other attributes as they
            // are.
            dbCommand.CommandText = "Delete from TenantSetting where TenantSetting_TenantID=@tenantId and TenantSetting_AttributeID = @attributeId";
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@attributeId", attributeId, database, dbCommand);

            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Delete Tenant Settings by AttributeSet
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="attributeIds">list of attributeIds</param>
        public void DeleteTenantSettingsByAttribute(string tenantId, string[] attributeIds)
        {
            // Builds one numbered placeholder per attribute id, with at least one so the IN list
            // is never empty. For {"a","b"} this gives "@attributeId0,@attributeId1", and an empty
            // array gives "@attributeId0", which is bound to an empty string below. attributeIds
            // must not be null, since its Length is read first.
            string[] parameterNames = new string[Math.Max(attributeIds.Length, 1)];
            for (int index = 0; index < parameterNames.Length; index++)
            {
                parameterNames[index] = "@attributeId" + index.ToString(CultureInfo.InvariantCulture);
            }

            string attributes = string.Join(",", parameterNames);

            // Only the generated parameter names are concatenated into the SQL text; the attribute
            // id values themselves are sent as parameters.
            var sql = @"Delete from TenantSetting where TenantSetting_TenantID=@tenantId and TenantSetting_AttributeID in (" + attributes + ")";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            var dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sql.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            for (int index = 0; index < parameterNames.Length; index++)
            {
                // An index past the end of the array, which only happens for the single
                // placeholder of an empty array, yields null. That null, and any null entry inside
                // the array, is bound as string.Empty.
                string attributeId = index < attributeIds.Length ? attributeIds[index] : null;
                DbHelper.AddParameter(parameterNames[index], attributeId ?? string.Empty, database, dbCommand);
            }
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Checks whether the connection string is valid or not
        /// </summary>
        /// <param name="connectionString">connection string</param>
        /// <param name="provider">provider</param>
        /// <returns>returns whether the connection string is valid or not</returns>
        public bool ValidateConnectionString(string connectionString, string provider)
        {
            DbConnection conn = null;
            try
            {
                // Builds a throwaway ConnectionStringSettings from the given string and provider,
                // and returns true once a connection opens. A failed open is not caught, so the
                // exception reaches the caller instead of a false result.
                conn = CelloDbFactory.CreateDataBase(new ConnectionStringSettings("UserConnectionString", connectionString, provider)).CreateConnection();
                conn.Open();
                return true;
            }
            finally
            {
                // The connection is closed whether Open succeeded or threw. conn is still null if
                // creating the connection failed, and then nothing is closed.
                if (conn != null) conn.Close();
            }
        }

        /// <summary>
        /// Get the all tenantsettings by attribute id
        /// </summary>
        /// <param name="attributeId">attribute id</param>
        /// <returns>Return tenantsetting please group </returns>
        public Dictionary<string, TenantSetting> GetAllTenantSettingByAttributeId(string attributeId)
        {
            StringBuilder query = new StringBuilder();
            // FetchQuery holds the SELECT text and the filter text as separate StringBuilders, and
            // the filter text carries no WHERE keyword.
            query.Append("SELECT * FROM TenantSetting ");

            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = query;

            query = new StringBuilder();
            query.Append(" TenantSetting_AttributeID = @attributeID");

            fetchQuery.FilterCondition = query;

            DbParameter param = fetchQuery.CreateParameter();
            param.ParameterName = "@attributeID";
            param.Value = attributeId;

            fetchQuery.AddParameter(param);

            var tenantSettings = new Dictionary<string, TenantSetting>();

            var metaDataSchemaManage = new DBAccess(GetConnectionStringName());

            // Elevation is cleared as soon as the reader is open, and also if
            // ExecuteReaderWithoutTenantContext throws.
            Context.ElevatePrivilege();

            // The reader is declared outside the try so it stays usable after the finally block
            // has cleared the elevation.
            IDataReader reader;
            try
            {
                reader = metaDataSchemaManage.ExecuteReaderWithoutTenantContext(fetchQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

            // The using block disposes the reader once all rows are read, and also if building an
            // entry throws.
            using (reader)
            {
                while (reader.Read())
                {
                    //do not add partial entities
                    if (string.IsNullOrEmpty(reader["TenantSetting_TenantID"].ToString()))
                        continue;

                    // Each row yields a TenantSetting holding just this one attribute.
                    // Convert.ToString turns a DBNull value into an empty string.
                    var attributes = new Dictionary<string, string>();
                    attributes.Add(Convert.ToString(reader["TenantSetting_AttributeID"], CultureInfo.InvariantCulture), Convert.ToString(reader["TenantSetting_AttributeValue"], CultureInfo.InvariantCulture));

                    var tenantSetting = new TenantSetting
                    {
                        Setting = new Settings(),
                        TenantID = reader["TenantSetting_TenantID"].ToString()
                    };
                    tenantSetting.Setting.Attributes = attributes;

                    // When a tenant has more than one row for the attribute, only the first row
                    // read is kept, so each tenant id maps to exactly one setting.
                    if (!tenantSettings.ContainsKey(tenantSetting.TenantID))
                        tenantSettings.Add(tenantSetting.TenantID, tenantSetting);
                }
            }
            return tenantSettings;
        }

        /// <summary>
        /// Get the tenantsetting by attribute id and its value
        /// </summary>
        /// <param name="attributeId">attribute id</param>
        /// <param name="attributeValue">attribute value</param>
        /// <returns>Return TenantSettings object</returns>
        public Dictionary<string, TenantSetting> GetAllTenantSettingByAttributeIdAndValue(string attributeId, string attributeValue)
        {
            // Guard rejects a null or empty attributeId before any query is built; attributeValue
            // may be null.
            Guard.NullOrEmpty("attributeId", attributeId);
            StringBuilder query = new StringBuilder("SELECT * FROM TenantSetting ");

            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = query;

            // Unlike the lookup by attribute alone, this filter also requires the stored value to
            // match and the status column to be 1.
            query = new StringBuilder(" TenantSetting_AttributeID = @attributeID and TenantSetting_AttributeValue = @attributeValue AND TenantSetting_Status=1");

            fetchQuery.FilterCondition = query;

            DbParameter param = fetchQuery.CreateParameter();
            param.ParameterName = "@attributeID";
            param.Value = attributeId;
            fetchQuery.AddParameter(param);

            param = fetchQuery.CreateParameter();
            param.ParameterName = "@attributeValue";
            // A null value is bound as DBNull.Value, because ADO.NET does not send a parameter
            // whose Value is null as SQL NULL.
            if (attributeValue == null)
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = attributeValue;
            }

            fetchQuery.AddParameter(param);

            IDataReader reader = null;

            try
            {
                var metaDataSchemaManage = new DBAccess(GetConnectionStringName());

                // Here the elevation stays set while the rows are read. It is cleared only in the
                // finally block, together with closing the reader, so it lasts longer than in
                // GetAllTenantSettingByAttributeId.
                Context.ElevatePrivilege();

                reader = metaDataSchemaManage.ExecuteReaderWithoutTenantContext(fetchQuery);
                var tenantSettings = new Dictionary<string, TenantSetting>();
                while (reader.Read())
                {
                    //do not add partial entities
                    if (String.IsNullOrEmpty(reader["TenantSetting_TenantID"].ToString()))
                        continue;

                    var attributes = new Dictionary<string, string>();
                    attributes.Add(Convert.ToString(reader["TenantSetting_AttributeID"], CultureInfo.InvariantCulture), Convert.ToString(reader["TenantSetting_AttributeValue"], CultureInfo.InvariantCulture));

                    var tenantSetting = new TenantSetting
                    {
                        Setting = new Settings(),
                        TenantID = reader["TenantSetting_TenantID"].ToString()
                    };
                    tenantSetting.Setting.Attributes = attributes;

                    // As in the lookup by attribute alone, only the first row read for each tenant
                    // is kept.
                    if (!tenantSettings.ContainsKey(tenantSetting.TenantID))
                        tenantSettings.Add(tenantSetting.TenantID, tenantSetting);
                }

                return tenantSettings;
            }
            finally
            {
                if (reader != null)
                    reader.Close();

                Context.ClearPrivilegeElevation();
            }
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

/*
 * Stores and reads per-tenant values of module configuration settings, plus the list of active
 * module configurations, in the database named by a fixed connection string name. Writes go
 * through a MERGE upsert on tenant and configuration id, so an update for a new pair inserts it
 * and an update for an existing pair overwrites its value. Reads filter on status 1 and run
 * through DBAccess with a FetchQuery that holds the SQL text and its parameters, and each opened
 * reader is closed in a finally block. The id-value-pair lookup first reads all of a tenant's
 * values and then picks out the requested ids.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using NorbeVex.DAL;
using NorbeVex.DAL.Configuration;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.Configuration;

namespace NorbeVex.SqlDAL.Configuration
{
    public class ModuleConfigurationSettingDAL : IModuleConfigurationSettingDAL
    {
        /// <summary>
        /// To Update the ModuleConfiguration
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="configurationId">ConfigurationId</param>
        /// <param name="value">value</param>
        public void UpdateModuleConfigurationSetting(string tenantId, string configurationId, string value)
        {
            // A new Database and command are built on every call and nothing is kept on the
            // instance, so the class holds no state between calls.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            StringBuilder strSql = new StringBuilder();
            // The MERGE matches on configuration id and tenant id, so one statement decides
            // between update and insert for the pair. The update branch changes only the value, so
            // status, created-on and created-by keep their existing values. The insert branch
            // stamps the server's GETDATE(), the current user as creator, and status 1, which is
            // the status the reads filter on. ROWLOCK asks SQL Server for row-level locks on the
            // target.
            strSql.Append("MERGE ModuleConfigurationSetting WITH (ROWLOCK) AS target ")
                  .Append(" USING (SELECT @configurationId, @tenantId, @value, @createdBy) AS source (confId, tenantId, confValue, userId)")
                  .Append(" ON (target.ModuleConfigurationSetting_ConfigurationId = source.confId AND ")
                  .Append(" ModuleConfigurationSetting_TenantId = source.tenantId) ")
                  .Append(" WHEN MATCHED THEN ")
                  .Append(" UPDATE SET ModuleConfigurationSetting_Value = source.confValue")
                  .Append(" WHEN NOT MATCHED THEN\t")
                  .Append(" INSERT (ModuleConfigurationSetting_TenantId,")
                  .Append(" ModuleConfigurationSetting_ConfigurationId,ModuleConfigurationSetting_Value,")
                  .Append(" ModuleConfigurationSetting_CreatedOn,ModuleConfigurationSetting_CreatedBy,")
                  .Append(" ModuleConfigurationSetting_Status) VALUES ")
                  .Append(" (source.tenantId,source.confId,source.confValue,GETDATE(),source.userId,1);");

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@configurationId", configurationId, database, dbCommand);
            DbHelper.AddParameter("@value", value, database, dbCommand);
            // The creator comes from UserIdentity.UserId at call time rather than from an
            // argument, and it is used only if the MERGE inserts.
            DbHelper.AddParameter("@createdBy", UserIdentity.UserId, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Each pair is sent as its own MERGE and round trip, in the dictionary's enumeration
        /// order. An empty dictionary does nothing, and a null dictionary throws as soon as the
        /// foreach starts.
        /// </summary>
        public void UpdateModuleConfigurationSetting(string tenantId, Dictionary<string, string> configurationIdValuePair)
        {
            foreach (KeyValuePair<string, string> keyValuePair in configurationIdValuePair)
            {
                UpdateModuleConfigurationSetting(tenantId, keyValuePair.Key, keyValuePair.Value);
            }
        }

        /// <summary>
        /// get Singel ModuleConfigurationSetting_Value
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="configurationId">ConfigurationId</param>
        public string GetModuleConfigurationSettingValue(string tenantId, string configurationId)
        {
            // Declared outside the try so that the finally block can close it.
            IDataReader reader = null;
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                StringBuilder selectQuery = new StringBuilder();
                selectQuery.Append("select ModuleConfigurationSetting_Value from ModuleConfigurationSetting ");
                // Only rows with status 1 count, so a setting whose row has any other status reads
                // as missing.
                selectQuery.Append("where ModuleConfigurationSetting_TenantId=@tenantId and ModuleConfigurationSetting_ConfigurationId=@configurationId and ModuleConfigurationSetting_Status=1");

                FetchQuery selectQueryObj = new FetchQuery(GetConnectionStringName());
                selectQueryObj.SelectCondition = selectQuery;
                DbParameter paramemter = selectQueryObj.CreateParameter();
                paramemter.ParameterName = "@tenantId";
                paramemter.Value = tenantId;
                selectQueryObj.AddParameter(paramemter);
                paramemter = selectQueryObj.CreateParameter();
                paramemter.ParameterName = "@configurationId";
                paramemter.Value = configurationId;
                selectQueryObj.AddParameter(paramemter);

                reader = dbAccess.ExecuteReader(selectQueryObj);

                // Only the first matching row is read. No row, a null reader and a DBNull value
                // all give string.Empty, because DBNull.ToString() returns an empty string, so
                // callers cannot tell an empty value from a missing one.
                if (reader != null && reader.Read())
                {
                    return reader["ModuleConfigurationSetting_Value"].ToString();
                }
                return string.Empty;
            }
            finally
            {
                // The IsClosed check avoids closing twice, and the close runs on a normal return
                // and on an exception alike.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// get Dictonary of ModuleConfigurationSetting_Value
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        public Dictionary<string, string> GetModuleConfigurationSettingValue(string tenantId)
        {
            IDataReader reader = null;
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                StringBuilder selectQuery = new StringBuilder();
                // SELECT * is read by column name below, so only the configuration id and value
                // columns matter here.
                selectQuery.Append("SELECT * FROM ModuleConfigurationSetting WHERE ModuleConfigurationSetting_TenantId=@tenantId AND ModuleConfigurationSetting_Status=1");

                FetchQuery selectQueryObj = new FetchQuery(GetConnectionStringName());
                selectQueryObj.SelectCondition = selectQuery;
                DbParameter paramemter = selectQueryObj.CreateParameter();
                paramemter.ParameterName = "@tenantId";
                paramemter.Value = tenantId;
                selectQueryObj.AddParameter(paramemter);

                reader = dbAccess.ExecuteReader(selectQueryObj);
                // Stays null only when ExecuteReader returns null. A tenant with no active
                // settings gets an empty dictionary.
                Dictionary<string, string> retValue = null;
                if (reader != null)
                {
                    retValue = new Dictionary<string, string>();
                    while (reader.Read())
                    {
                        string key = reader["ModuleConfigurationSetting_ConfigurationId"].ToString();
                        string value = reader["ModuleConfigurationSetting_Value"].ToString();
                        // Add throws ArgumentException if two active rows share a configuration id
                        // for this tenant. The upsert's one-row-per-pair behaviour is what keeps
                        // this read from throwing.
                        retValue.Add(key, value);
                    }
                }
                return retValue;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the values of the given configuration ids that the tenant has; ids without a value are left out.
        /// </summary>
        public Dictionary<string, string> GetModuleConfigurationSettingIdValuePair(string tenantId, string[] configurationIds)
        {
            // Reads all of the tenant's active settings in one query and filters them in memory,
            // rather than running one query per id. Example: the tenant has A=1 and B=2 and the
            // ids asked for are B and C; the result holds only B=2.
            Dictionary<string, string> tenantValues = GetModuleConfigurationSettingValue(tenantId);
            Dictionary<string, string> retValue = new Dictionary<string, string>();
            foreach (string configurationId in configurationIds)
            {
                if (tenantValues.ContainsKey(configurationId))
                {
                    // Uses indexer assignment rather than Add, so an id repeated in
                    // configurationIds is written again with the same value instead of throwing.
                    retValue[configurationId] = tenantValues[configurationId];
                }
            }
            return retValue;
        }

        /// <summary>
        /// get all rows of ModuleConfiguration
        /// </summary>
        public Dictionary<string, ModuleConfiguration> GetAllModuleConfiguration()
        {
            IDataReader reader = null;
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                StringBuilder selectQuery = new StringBuilder();
                // Takes no tenant, unlike the settings reads, and returns every active
                // configuration definition.
                selectQuery.Append("select * from ModuleConfiguration where ModuleConfiguration_Status=1;");

                FetchQuery selectQueryObj = new FetchQuery(GetConnectionStringName());
                selectQueryObj.SelectCondition = selectQuery;

                reader = dbAccess.ExecuteReader(selectQueryObj);

                Dictionary<string, ModuleConfiguration> retValue = null;
                if (reader != null)
                {
                    retValue = new Dictionary<string, ModuleConfiguration>();

                    while (reader.Read())
                    {
                        ModuleConfiguration moduleConfiguration = new ModuleConfiguration();

                        moduleConfiguration.Id = reader["ModuleConfiguration_Id"].ToString();
                        moduleConfiguration.Name = reader["ModuleConfiguration_Name"].ToString();
                        // A null description in the database leaves Description at the model's
                        // default rather than setting it to an empty string.
                        if (!(reader["ModuleConfiguration_Description"] is System.DBNull))
                        {
                            moduleConfiguration.Description = reader["ModuleConfiguration_Description"].ToString();
                        }
                        // Keyed by Id, so a duplicate Id among active rows makes Add throw.
                        retValue.Add(moduleConfiguration.Id, moduleConfiguration);
                    }
                }

                return retValue;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// To Get the TenantId by ConfigurationValue
        /// </summary>
        /// <param name="configurationId">ConfigurationId</param>
        /// <param name="value">Configuration value</param>
        /// <returns>string[]</returns>
        public string[] GetTenantByModuleConfigurationSettingValue(string configurationId, string value)
        {
            IDataReader reader = null;
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName());
                StringBuilder selectQuery = new StringBuilder();
                selectQuery.Append("select ModuleConfigurationSetting_TenantId from ModuleConfigurationSetting ");
                // There is no status condition here, so rows of any status are matched.
                selectQuery.Append("where ModuleConfigurationSetting_Value=@value and ModuleConfigurationSetting_ConfigurationId=@configurationId");

                FetchQuery selectQueryObj = new FetchQuery(GetConnectionStringName());
                selectQueryObj.SelectCondition = selectQuery;
                DbParameter paramemter = selectQueryObj.CreateParameter();
                paramemter.ParameterName = "@value";
                paramemter.Value = value;
                selectQueryObj.AddParameter(paramemter);
                paramemter = selectQueryObj.CreateParameter();
                paramemter.ParameterName = "@configurationId";
                paramemter.Value = configurationId;
                selectQueryObj.AddParameter(paramemter);

                reader = dbAccess.ExecuteReader(selectQueryObj);

                List<string> retValue = new List<string>();
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        // The List.Contains check drops repeated tenant ids and keeps them in
                        // first-seen order. When nothing matches, an empty array comes back, never
                        // null.
                        if (!retValue.Contains(reader["ModuleConfigurationSetting_TenantId"].ToString()))
                        {
                            retValue.Add(reader["ModuleConfigurationSetting_TenantId"].ToString());
                        }
                    }
                }
                return retValue.ToArray();
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// To Delete the Configuration provied by tenantid and configurationid
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="configurationId">ConfigurationId </param>
        public void DeleteModuleConfigurationSetting(string tenantId, string configurationId)
        {
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());

            StringBuilder deleteQuery = new StringBuilder();
            deleteQuery.Append("DELETE FROM ModuleConfigurationSetting ");

            // DeleteQuery receives the statement head in Query and the WHERE text in Condition.
            // The condition names both columns, so only the one tenant-and-configuration row is
            // removed, whatever its status.
            DeleteQuery deleteQueryObject = new DeleteQuery(GetConnectionStringName());
            deleteQueryObject.Query = deleteQuery;
            deleteQueryObject.Condition = new StringBuilder("  ModuleConfigurationSetting_ConfigurationId=@configurationId AND ModuleConfigurationSetting_TenantId=@tenantId ");

            DbParameter paramemter = deleteQueryObject.CreateParameter();
            paramemter.ParameterName = "@tenantId";
            paramemter.Value = tenantId;
            deleteQueryObject.AddParameter(paramemter);
            paramemter = deleteQueryObject.CreateParameter();
            paramemter.ParameterName = "@configurationId";
            paramemter.Value = configurationId;
            deleteQueryObject.AddParameter(paramemter);

            dbAccess.ExecuteNonQuery(deleteQueryObject);
        }

        /// <summary>
        /// To Delete the Configuration provided by TenantId
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        public void DeleteModuleConfigurationSetting(string tenantId)
        {
            DBAccess dbAccess = new DBAccess(GetConnectionStringName());

            StringBuilder deleteQuery = new StringBuilder();
            deleteQuery.Append("DELETE FROM ModuleConfigurationSetting ");

            DeleteQuery deleteQueryObject = new DeleteQuery(GetConnectionStringName());
            deleteQueryObject.Query = deleteQuery;
            // Removes every setting row of the tenant, whether active or not.
            deleteQueryObject.Condition = new StringBuilder("  ModuleConfigurationSetting_TenantId=@tenantId ");

            DbParameter paramemter = deleteQueryObject.CreateParameter();
            paramemter.ParameterName = "@tenantId";
            paramemter.Value = tenantId;
            deleteQueryObject.AddParameter(paramemter);

            dbAccess.ExecuteNonQuery(deleteQueryObject);
        }

        #region Private Methods

        /// <summary>
        /// Every method of this class uses this same name, passing it to CelloDbFactory, DBAccess
        /// and the query objects.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        #endregion
    }
}

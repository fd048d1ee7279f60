/*
 * Builds a tenant-filtered map from key to display text for any entity described by
 * EntityMetaData. It reads from the entity's own connection string, or from
 * ApplicationConnectionString when none is set. The SQL is assembled from the metadata's primary
 * key, display column and table names, and only the tenant is bound as a parameter.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using System.Data;
using NorbeVex.DAL.DataManagement;
using NorbeVex.Model.DataManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;

namespace NorbeVex.SqlDAL.DataManagement
{
    public class DataManagementDAL : IDataManagementDAL
    {
        /// <summary>
        /// To Get Key Value pair from the entire entity using a connection name (currently for tenantView only)
        /// </summary>
        /// <param name="entityMetaData">EntityMetaData object</param>
        /// <param name="tenantIdentifier">String</param>
        /// <returns>Dictionary<string,string></returns>
        public Dictionary<string, string> GetEntityKeyValuePair(EntityMetaData entityMetaData, string tenantIdentifier)
        {
            Database saasDb = CelloDbFactory.CreateDataBase(GetConnectionStringName(entityMetaData));
            DbCommand dbCmd = saasDb.DbProviderFactory.CreateCommand();
            Dictionary<string, string> returnvalue = null;
            string key = entityMetaData.PrimaryKeyName;
            // Without a display column the key is also the value. Example: PrimaryKeyName Id,
            // DisplayColumnName Name and table Orders give SELECT Id, Name FROM Orders WHERE
            // TenantId=@tenantIdentifier. An empty display column gives SELECT Id FROM Orders with
            // the same filter, and a map of each Id to itself.
            string dValue = string.IsNullOrEmpty(entityMetaData.DisplayColumnName) ? entityMetaData.PrimaryKeyName : entityMetaData.DisplayColumnName;
            string tableName = entityMetaData.SchemaTableName;
            StringBuilder strSQl = new StringBuilder();
            // The names are concatenated into the SQL text, so they must be valid column and table
            // identifiers on a table that has a TenantId column.
            strSQl.Append("SELECT " + key + (string.IsNullOrEmpty(entityMetaData.DisplayColumnName) ? string.Empty : ", " + dValue) + " FROM " +
                          tableName + " WHERE TenantId=@tenantIdentifier ");
            dbCmd.CommandText = strSQl.ToString();
            dbCmd.CommandType = CommandType.Text;
            // A null tenant is sent as an empty string.
            DbHelper.AddParameter("@tenantIdentifier", tenantIdentifier ?? string.Empty, saasDb, dbCmd);
            IDataReader reader = null;
            try
            {
                reader = saasDb.ExecuteReader(dbCmd);
                returnvalue = new Dictionary<string, string>();
                while (reader.Read())
                {
                    // For a repeated key the first row wins, so later duplicates are skipped
                    // instead of making Add throw.
                    if (!returnvalue.ContainsKey(reader[key].ToString()))
                    {
                        returnvalue.Add(reader[key].ToString(), reader[dValue].ToString());
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return returnvalue;
        }

        private static string GetConnectionStringName(EntityMetaData entityMetaData)
        {
            if (!string.IsNullOrEmpty(entityMetaData.EntitySchemaTableConnectionStringName))
            {
                return entityMetaData.EntitySchemaTableConnectionStringName;
            }

            return "ApplicationConnectionString";
        }

    }
}

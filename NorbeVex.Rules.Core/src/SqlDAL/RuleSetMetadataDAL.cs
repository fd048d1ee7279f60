/*
 * Reads and writes rows of the RuleSetMetadata table, with each method opening its own Database by
 * connection string name and building a provider-neutral DbCommand. Search starts from a SELECT
 * limited to Status=1 rows. AddSearchParams then appends optional AND clauses to the same builder
 * and binds their parameters on the same command, and each row is mapped by
 * GetRuleSetMetadataFromReader into a dictionary keyed by Id. Create and Update store empty
 * optional strings as NULL, and the reader turns NULL back into an unset property. An empty tenant
 * id means global rows (TenantId NULL). Search and the duplicate check also let a tenant see
 * global rows, while Delete matches the tenant exactly.
 */
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Rules.Core.DAL;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace NorbeVex.Rules.Core.SqlDAL
{
    /// <summary>
    /// Has no fields, so calls share no state and can run in any order.
    /// </summary>
    public class RuleSetMetadataDAL : IRuleSetMetadataDAL
    {
        /// <summary>
        /// Search 
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public Dictionary<string, RuleSetMetadata> Search(RuleSearchCondition condition)
        {
            Dictionary<string, RuleSetMetadata> dictMetaData = null;
            RuleSetMetadata rMetaData = null;

            #region Query

            StringBuilder query = new StringBuilder();
            query.Append("SELECT Id, RulesetCode, Name, Description, TenantId, Category,");
            query.Append(" ScreenType, CreatedBy, CreatedOn, UpdatedBy, UpdatedOn, Status");
            // Status=1 limits results to active rows, so a row whose Status is changed by Update
            // away from 1 no longer appears here; the trailing space lets the appended AND clauses
            // join cleanly.
            query.Append(" FROM RuleSetMetadata WHERE Status=1 ");

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            // Must run before the builder is turned into CommandText at the next step, because it
            // appends the filter text and binds the matching parameters on this command.
            AddSearchParams(condition, query, database, command);

            command.CommandText = query.ToString();

            using (IDataReader reader = database.ExecuteReader(command))
            {
                // Created inside the using block, so a query with no matching rows returns an
                // empty dictionary rather than null.
                dictMetaData = new Dictionary<string, RuleSetMetadata> ();

                while (reader.Read())
                {
                    rMetaData = GetRuleSetMetadataFromReader(reader);

                    // Dictionary.Add throws if two rows carry the same Id.
                    dictMetaData.Add(rMetaData.Id, rMetaData);
                }
            }

            return dictMetaData;
        }

        /// <summary>
        /// Check duplicate ruleset code
        /// </summary>
        /// <param name="id"></param>
        /// <param name="ruleSetCode"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public bool CheckDuplicateRulesetCode(string id, string ruleSetCode, string tenantId)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = database.DbProviderFactory.CreateCommand();

            // Counts rows with this code that the tenant can see, with no Status filter, so
            // inactive rows still count. For example, saving id 7 with code X for tenant T counts
            // rows with code X belonging to T or global, other than row 7, and returns true if any
            // remain.
            StringBuilder query = new StringBuilder("SELECT COUNT(Id) FROM RuleSetMetadata WHERE RulesetCode=@rulesetCode ");
            // With no tenant only global codes are checked; with a tenant, global codes are
            // checked too, so a tenant cannot reuse a global code.
            if (string.IsNullOrEmpty(tenantId))
            {
                query.Append(" AND TenantId IS NULL ");
            }
            else
            {
                query.Append(" AND (TenantId = @TenantId OR TenantId IS NULL)");
                DbHelper.AddParameter("@TenantId", tenantId, database, command);
            }

            // Excluding the record's own id lets an existing record be saved with its unchanged
            // code without reporting a duplicate.
            if (!string.IsNullOrEmpty(id))
            {
                query.Append(" AND Id != @id ");
                DbHelper.AddParameter("@id", id, database, command);
            }

            command.CommandText = query.ToString();
            DbHelper.AddParameter("@rulesetCode", ruleSetCode, database, command);

            return (System.Convert.ToInt32(database.ExecuteScalar(command)) > 0);
        }

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="ruleSetMetadata"></param>
        /// <returns></returns>
        public string Create(RuleSetMetadata ruleSetMetadata)
        {
            #region Query

            // OUTPUT Inserted.Id makes the generated key the single scalar result. CreatedOn comes
            // from the server clock, and Status starts at 1 so the new row is visible to Search.
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO RuleSetMetadata (RulesetCode, Name, Description, TenantId, Category,");
            query.Append(" ScreenType, CreatedBy, CreatedOn, Status)");
            query.Append(" OUTPUT Inserted.Id");
            query.Append(" VALUES (@RulesetCode, @Name, @Description, @TenantId, @Category,");
            query.Append(" @ScreenType, @CreatedBy, GETDATE(), 1)");

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            DbHelper.AddParameter("@Name", ruleSetMetadata.Name, database, cmd);
            DbHelper.AddParameter("@RulesetCode", ruleSetMetadata.Code, database, cmd);

            // Empty optional strings are stored as NULL, not empty text;
            // GetRuleSetMetadataFromReader leaves the property null when it reads NULL, so an
            // empty Description comes back as null.
            if (string.IsNullOrEmpty(ruleSetMetadata.Description))
                DbHelper.AddParameter("@Description", System.DBNull.Value, database, cmd);
            else
                DbHelper.AddParameter("@Description", ruleSetMetadata.Description, database, cmd);

            if (string.IsNullOrEmpty(ruleSetMetadata.TenantId))
                DbHelper.AddParameter("@TenantId", System.DBNull.Value, database, cmd);
            else
                DbHelper.AddParameter("@TenantId", ruleSetMetadata.TenantId, database, cmd);

            if (string.IsNullOrEmpty(ruleSetMetadata.Category))
                DbHelper.AddParameter("@Category", System.DBNull.Value, database, cmd);
            else
                DbHelper.AddParameter("@Category", ruleSetMetadata.Category, database, cmd);

            // Stored as the enum's name text from ToString, not its number.
            DbHelper.AddParameter("@ScreenType", ruleSetMetadata.ScreenType.ToString(), database, cmd);
            DbHelper.AddParameter("@CreatedBy", ruleSetMetadata.CreatedBy, database, cmd);
            // The key is set on the passed object as well as returned, so the same instance can be
            // passed to Update later.
            ruleSetMetadata.Id = database.ExecuteScalar(cmd).ToString();
            return ruleSetMetadata.Id;
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="ruleSetMetadata"></param>
        public void Update(RuleSetMetadata ruleSetMetadata)
        {
            #region Query

            // RulesetCode, CreatedBy and CreatedOn are not in the SET list, so Update cannot
            // change a record's code or creation audit; UpdatedOn comes from the server clock.
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE RuleSetMetadata SET Name=@Name, Description=@Description, TenantId=@TenantId, Category=@Category,");
            query.Append(" ScreenType=@ScreenType, UpdatedBy=@UpdatedBy, UpdatedOn=GETDATE(), Status=@Status");
            query.Append(" WHERE Id=@Id");

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            DbHelper.AddParameter("@Id", ruleSetMetadata.Id, database, cmd);
            DbHelper.AddParameter("@Name", ruleSetMetadata.Name, database, cmd);

            // Same empty-to-NULL mapping as Create, so clearing a field on the object clears the
            // column.
            if (string.IsNullOrEmpty(ruleSetMetadata.Description))
                DbHelper.AddParameter("@Description", System.DBNull.Value, database, cmd);
            else
                DbHelper.AddParameter("@Description", ruleSetMetadata.Description, database, cmd);

            if (string.IsNullOrEmpty(ruleSetMetadata.TenantId))
                DbHelper.AddParameter("@TenantId", System.DBNull.Value, database, cmd);
            else
                DbHelper.AddParameter("@TenantId", ruleSetMetadata.TenantId, database, cmd);

            if (string.IsNullOrEmpty(ruleSetMetadata.Category))
                DbHelper.AddParameter("@Category", System.DBNull.Value, database, cmd);
            else
                DbHelper.AddParameter("@Category", ruleSetMetadata.Category, database, cmd);

            DbHelper.AddParameter("@ScreenType", ruleSetMetadata.ScreenType.ToString(), database, cmd);
            DbHelper.AddParameter("@UpdatedBy", ruleSetMetadata.UpdatedBy, database, cmd);
            // Status is written from the object, so an inactive value hides the row from Search.
            DbHelper.AddParameter("@Status", ruleSetMetadata.Status, database, cmd);

            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="rulesetCode"></param>
        /// <param name="tenantId"></param>
        public void Delete(string rulesetCode, string tenantId)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            // Removes the row outright instead of changing Status. An empty tenant targets the
            // global row with that code, and a tenant id targets only that tenant's row, never the
            // global one.
            cmd.CommandText = "DELETE FROM RuleSetMetadata WHERE RulesetCode=@rulesetCode AND TenantId " + (string.IsNullOrEmpty(tenantId) ? " IS NULL" : " = @TenantId");

            DbHelper.AddParameter("@rulesetCode", rulesetCode, database, cmd);
            DbHelper.AddNullableParameter("@TenantId", tenantId, database, cmd);

            database.ExecuteNonQuery(cmd);
        }

        #region Private methods
        /// <summary>
        /// GetRuleSetMetadataFromReader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private RuleSetMetadata GetRuleSetMetadataFromReader(IDataReader reader)
        {
            // Required columns are converted directly; the three nullable columns are checked for
            // DBNull below so their properties stay null instead of becoming empty strings.
            RuleSetMetadata rMetaData = new RuleSetMetadata
            {
                Id = reader["Id"].ToString(),
                Name = reader["Name"].ToString(),
                Code = reader["RulesetCode"].ToString(),
                ScreenType = DbHelper.ToEnum<ScreenType>(reader, "ScreenType"),
                CreatedBy = reader["CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(reader, "CreatedOn"),
                Status = DbHelper.ToBool(reader, "Status"),
            };

            if (!(reader["TenantId"] is System.DBNull))
                rMetaData.TenantId = reader["TenantId"].ToString();

            if (!(reader["Category"] is System.DBNull))
                rMetaData.Category = reader["Category"].ToString();

            if (!(reader["Description"] is System.DBNull))
                rMetaData.Description = reader["Description"].ToString();

            return rMetaData;
        }

        private static void AddSearchParams(RuleSearchCondition condition, StringBuilder query, Database database, DbCommand cmd)
        {
            if (!string.IsNullOrEmpty(condition.RuleId))
            {
                query.Append(" AND Id = @Id");
                DbHelper.AddParameter("@Id", condition.RuleId, database, cmd);
            }
            if (!string.IsNullOrEmpty(condition.RulesetCode))
            {
                query.Append(" AND RulesetCode = @RulesetCode");
                DbHelper.AddParameter("@RulesetCode", condition.RulesetCode, database, cmd);
            }
            if (string.IsNullOrEmpty(condition.TenantId))
            {
                query.Append(" AND TenantId IS NULL");
            }
            else
            {
                query.Append(" AND (TenantId = @TenantId OR TenantId IS NULL)");
                DbHelper.AddParameter("@TenantId", condition.TenantId, database, cmd);
            }

            if (!string.IsNullOrEmpty(condition.Category))
            {
                query.Append(" AND Category = @Category");
                DbHelper.AddParameter("@Category", condition.Category, database, cmd);
            }

            if (!string.IsNullOrEmpty(condition.ScreenType))
            {
                query.Append(" AND ScreenType = @ScreenType");
                DbHelper.AddParameter("@ScreenType", condition.ScreenType, database, cmd);
            }

            if (!string.IsNullOrEmpty(condition.Name))
            {
                query.Append(" AND Name LIKE @Name");
                // Wrapping the value in % makes this a substring match anywhere in Name.
                DbHelper.AddParameter("@Name", "%" + condition.Name + "%", database, cmd);
            }
        }

        private static string GetConnectionStringName()
        {
            return "RulesConnectionString";
        }
        #endregion
    }

}

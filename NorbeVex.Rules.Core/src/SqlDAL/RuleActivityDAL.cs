/*
 * Reads, inserts and deletes rows of the RuleActivities table through the library's database
 * factory, with every operation opening the database named by GetConnectionStringName.
 * GetRuleActivities builds a filtered SELECT and turns each row into a definition via
 * GetRuleActivityDefinitionFromReader, keyed by Id. Create binds the column values through
 * AddParams plus CreatedBy, then reads back the generated Id. Optional string fields that are null
 * or empty are written as database nulls, and null columns read back leave the matching property
 * unset.
 */
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Rules.Core.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using NorbeVex.Library.Utilities;
namespace NorbeVex.Rules.Core.SqlDAL
{
    public class RuleActivityDAL : IRuleActivityDAL
    {
        /// <summary>
        /// Returns only active rows (Status=1). A null or empty rulesetCode applies no ruleset
        /// filter.
        /// </summary>
        public Dictionary<string, RuleActivityDefinition> GetRuleActivities(string rulesetCode, string tenantId)
        {
            Dictionary<string, RuleActivityDefinition> retVal = null;
            RuleActivityDefinition activityDefinition = null;
            StringBuilder query = new StringBuilder();
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            query.Append("SELECT Id, RulesetCode, TenantId, ActivityType,");
            query.Append(" ServiceEndpointId, ServiceOutputXML, AssemblyTypeName, CreatedBy, CreatedOn, Status");
            query.Append(" FROM RuleActivities WHERE Status=1 ");
            if (!string.IsNullOrEmpty(rulesetCode))
            {
                query.Append(" AND RulesetCode=@RulesetCode");
                DbHelper.AddParameter("@RulesetCode", rulesetCode, database, cmd);
            }
            // A tenant id returns that tenant's rows plus shared rows whose TenantId is NULL. No
            // tenant id returns only the shared rows.
            if (!string.IsNullOrEmpty(tenantId))
            {
                query.Append(" AND (TenantId=@TenantId OR TenantId IS NULL)");
                DbHelper.AddParameter("@TenantId", tenantId, database, cmd);
            }
            else
            {
                query.Append(" AND TenantId IS NULL");
            }

            cmd.CommandText = query.ToString();

            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                // If no rows match, the result is an empty dictionary rather than null. A repeated
                // Id would make Add throw.
                retVal = new Dictionary<string, RuleActivityDefinition>();
                while (reader.Read())
                {
                    activityDefinition = GetRuleActivityDefinitionFromReader(reader);
                    retVal.Add(activityDefinition.Id, activityDefinition);
                }
            }

            return retVal;
        }
        /// <summary>
        /// CreatedOn comes from the server clock through GETDATE() and Status is forced to 1, so
        /// the caller's values for those two fields are ignored. The Id generated by OUTPUT
        /// Inserted.Id is written back onto the passed definition and also returned.
        /// </summary>
        public string Create(RuleActivityDefinition activityDefinition)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO RuleActivities (RulesetCode, TenantId, ActivityType,");
            query.Append(" ServiceEndpointId, ServiceOutputXML, AssemblyTypeName, CreatedBy, CreatedOn, Status)");
            query.Append(" OUTPUT Inserted.Id");
            query.Append(" VALUES (@RulesetCode, @TenantId, @ActivityType,");
            query.Append(" @ServiceEndpointId, @ServiceOutputXML, @AssemblyTypeName, @CreatedBy, GETDATE(), 1)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();

            AddParams(activityDefinition, database, cmd);
            // AddParams does not bind CreatedBy, so Create binds it here.
            DbHelper.AddParameter("@CreatedBy", activityDefinition.CreatedBy, database, cmd);
            activityDefinition.Id = database.ExecuteScalar(cmd).ToString();

            return activityDefinition.Id;
        }
        public void Delete(string id, string rulesetCode, string tenantId)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            // SQL equality never matches NULL, so an empty tenant id must be matched with IS NULL
            // to reach shared rows.
            cmd.CommandText = "DELETE FROM RuleActivities WHERE Id=@Id AND RulesetCode=@RulesetCode AND TenantId " + (string.IsNullOrEmpty(tenantId) ? " IS NULL" : " = @TenantId");

            DbHelper.AddParameter("@Id", id, database, cmd);
            DbHelper.AddParameter("@RulesetCode", rulesetCode, database, cmd);
            DbHelper.AddNullableParameter("@TenantId", tenantId, database, cmd);

            database.ExecuteNonQuery(cmd);
        }
        /// <summary>
        /// Binds every insert column except CreatedBy. A null or empty ServiceEndpointId,
        /// ServiceOutputXML, TenantId or AssemblyType becomes DBNull, so empty strings are stored
        /// as NULL.
        /// </summary>
        private static void AddParams(RuleActivityDefinition activityDefinition, Database database, DbCommand cmd)
        {
            DbHelper.AddParameter("@RulesetCode", activityDefinition.RulesetCode, database, cmd);

            if (string.IsNullOrEmpty(activityDefinition.ServiceEndpointId))
            {
                DbHelper.AddParameter("@ServiceEndpointId", DBNull.Value, database, cmd);
            }
            else
            {
                DbHelper.AddParameter("@ServiceEndpointId", activityDefinition.ServiceEndpointId, database, cmd);
            }

            if (string.IsNullOrEmpty(activityDefinition.ServiceOutputXML))
            {
                DbHelper.AddParameter("@ServiceOutputXML", DBNull.Value, database, cmd);
            }
            else
            {
                DbHelper.AddParameter("@ServiceOutputXML", activityDefinition.ServiceOutputXML, database, cmd);
            }

            if (string.IsNullOrEmpty(activityDefinition.TenantId))
            {
                DbHelper.AddParameter("@TenantId", DBNull.Value, database, cmd);
            }
            else
            {
                DbHelper.AddParameter("@TenantId", activityDefinition.TenantId, database, cmd);
            }
            if (string.IsNullOrEmpty(activityDefinition.AssemblyType))
            {
                DbHelper.AddParameter("@AssemblyTypeName", DBNull.Value, database, cmd);
            }
            else
            {
                DbHelper.AddParameter("@AssemblyTypeName", activityDefinition.AssemblyType, database, cmd);
            }

            // The enum is stored as its member name, which ToEnum parses back when the row is
            // read.
            DbHelper.AddParameter("@ActivityType", activityDefinition.ActivityType.ToString(), database, cmd);
        }
        /// <summary>
        /// Id, RulesetCode and CreatedBy are converted with ToString, so a DBNull in any of them
        /// yields an empty string rather than null.
        /// </summary>
        private RuleActivityDefinition GetRuleActivityDefinitionFromReader(IDataReader reader)
        {
            RuleActivityDefinition activityDefinition = new RuleActivityDefinition()
            {
                Id = reader["Id"].ToString(),
                RulesetCode = reader["RulesetCode"].ToString(),
                CreatedBy = reader["CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(reader, "CreatedOn"),
                Status = DbHelper.ToBool(reader, "Status")
            };

            // Nullable columns are checked for DBNull so the matching properties keep their
            // defaults instead of being set to empty text.
            if ((reader["TenantId"] is DBNull) == false)
            {
                activityDefinition.TenantId = reader["TenantId"].ToString();
            }
            if ((reader["AssemblyTypeName"] is DBNull) == false)
            {
                activityDefinition.AssemblyType = reader["AssemblyTypeName"].ToString();
            }
            if ((reader["ServiceEndpointId"] is DBNull) == false)
            {
                activityDefinition.ServiceEndpointId = reader["ServiceEndpointId"].ToString();
            }
            if ((reader["ServiceOutputXML"] is DBNull) == false)
            {
                activityDefinition.ServiceOutputXML = reader["ServiceOutputXML"].ToString();
            }

            activityDefinition.ActivityType = DbHelper.ToEnum<ActivityType>(reader, "ActivityType");

            return activityDefinition;
        }

        /// <summary>
        /// Every operation in this class opens its database through this one connection string
        /// name.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "RulesConnectionString";
        }
    }
}

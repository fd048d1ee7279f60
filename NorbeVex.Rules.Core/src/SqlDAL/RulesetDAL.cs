/*
 * Stores each rule set as XML in the RuleSet table, keyed by a type id and an optional group id
 * that map to codes through the LookupRuleSetType and LookupRuleSetGroup tables. Reads rebuild a
 * Ruleset with Ruleset.FromXML and then overwrite its identifier ids from the row's columns;
 * GetRulesets then fills in the codes from both lookups in one batched query. Writes go the other
 * way, turning codes on the identifier into ids before the SQL runs, and CreateRuleset writes the
 * generated key back into the identifier. In both read methods an empty tenant id selects rows
 * whose TenantId is NULL, and a given tenant id matches only that tenant's rows, with no fallback
 * to global ones.
 */
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Rules.Core.DAL;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core.SqlDAL
{
    /// <summary>
    /// Has no fields; each method opens its own Database, and the lookups needed to resolve ids or
    /// codes run as separate queries on their own commands.
    /// </summary>
    public class RulesetDAL : IRulesetDAL
    {
        /// <summary>
        /// Get Rulesets
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public RulesetList GetRulesets(string tenantId)
        {
            RulesetList rolesetList = new RulesetList();
            Ruleset ruleset = null;

            #region Query

            StringBuilder query = new StringBuilder();
            query.Append("SELECT rs.RuleSetId, rs.RuleSetTypeId, rs.RulesSetGroupId,");
            query.Append(" rs.RuleContent, rs.TenantId");

            query.Append(" FROM RuleSet rs");
            if (string.IsNullOrEmpty(tenantId))
            {
                query.Append(" WHERE rs.TenantId IS NULL");
            }
            else
            {
                query.Append(" WHERE rs.TenantId = @TenantId");
            }

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            // Bound under the same condition that put @TenantId into the text, so text and
            // parameters stay in step.
            if (!string.IsNullOrEmpty(tenantId))
                AddParameter("@TenantId", tenantId, database, cmd);

            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // The XML is parsed first and the identifier's ids are then set from the row,
                    // so the column values replace whatever ids the parsed identifier held.
                    ruleset = Ruleset.FromXML(reader["RuleContent"].ToString());
                    ruleset.Identifier.DBId = reader["RuleSetId"].ToString();
                    ruleset.Identifier.CodeDBId = reader["RuleSetTypeId"].ToString();
                    ruleset.Identifier.GroupCodeDBId = reader["RulesSetGroupId"].ToString();
                    // A NULL TenantId leaves the tenant as it came from the parsed XML.
                    if (!(reader["TenantId"] is DBNull))
                        ruleset.Identifier.TenantId = reader["TenantId"].ToString();

                    rolesetList.Add(ruleset);
                }
            }

            // RuleSet rows carry only ids, so a second query fills Code and GroupCode from the
            // lookup tables; it is skipped when the list is empty.
            PopulateRulesetCodes(rolesetList);

            return rolesetList;
        }

        /// <summary>
        /// Get Ruleset
        /// </summary>
        /// <param name="rsid"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public Ruleset GetRuleset(RulesetIdentifier rsid, string tenantId)
        {
            Ruleset ruleset = null;

            // Codes are resolved to ids before the query text is built, so a group given only by
            // its code is filtered on and bound as a parameter as well.
            if (string.IsNullOrEmpty(rsid.CodeDBId) && !string.IsNullOrEmpty(rsid.Code))
            {
                rsid.CodeDBId = GetRuleSetTypeId(rsid.Code);
            }

            if (string.IsNullOrEmpty(rsid.GroupCodeDBId) && !string.IsNullOrEmpty(rsid.GroupCode))
            {
                rsid.GroupCodeDBId = GetRuleSetGroupId(rsid.GroupCode);
            }

            #region Query

            StringBuilder query = new StringBuilder();
            query.Append("SELECT rs.RuleSetId, rs.RuleContent, rs.RuleSetTypeId, rs.RulesSetGroupId ");
            query.Append(" ,rs.TenantId FROM RuleSet rs");

            // WHERE 1=1 lets every following filter start with AND.
            query.Append(" WHERE 1=1");
            query.Append(" AND rs.RuleSetTypeId = @RuleSetTypeId");

            if (!string.IsNullOrEmpty(tenantId))
            {
                query.Append(" AND rs.TenantId = @TenantId");
            }
            else
            {
                query.Append(" AND rs.TenantId IS NULL");
            }

            // The group filter and its parameter sit behind the same IsInValid check, so text and
            // parameters match; when the filter is left out, rows of any group match.
            if (!rsid.GroupCodeDBId.IsInValid())
            {
                query.Append(" and rs.RulesSetGroupId = @RulesSetGroupId");
            }

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();

            // If the type lookup found no id, CodeDBId stays null and the raw Code is bound
            // instead; for example, a code X missing from LookupRuleSetType binds X itself as the
            // type id.
            AddParameter("@RuleSetTypeId", rsid.CodeDBId ?? rsid.Code, database, cmd);
            if (!string.IsNullOrEmpty(tenantId))
            {
                AddParameter("@TenantId", tenantId, database, cmd);
            }

            if (!rsid.GroupCodeDBId.IsInValid())
            {
                AddParameter("@RulesSetGroupId", rsid.GroupCodeDBId, database, cmd);
            }

            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                // Only the first matching row is read; with no match the method returns null, so
                // callers must handle a null Ruleset.
                if (reader.Read())
                {
                    ruleset = Ruleset.FromXML(reader["RuleContent"].ToString());
                    ruleset.Identifier.DBId = reader["RuleSetId"].ToString();
                    ruleset.Identifier.CodeDBId = reader["RuleSetTypeId"].ToString();
                    ruleset.Identifier.GroupCodeDBId = reader["RulesSetGroupId"].ToString();
                    // There is no DBNull check here as there is in GetRulesets; a NULL TenantId
                    // becomes an empty string through DBNull.ToString.
                    ruleset.Identifier.TenantId = reader["TenantId"].ToString();
                }
            }

            return ruleset;
        }

        /// <summary>
        /// Update Ruleset
        /// </summary>
        /// <param name="rs"></param>
        /// <param name="userId"></param>
        public void UpdateRuleset(Ruleset rs, string userId)
        {
            #region Query

            StringBuilder query = new StringBuilder();
            // Only the XML content and the update audit change; type, group and tenant stay as
            // stored. The row is found by Identifier.DBId, which GetRuleset, GetRulesets and
            // CreateRuleset fill in.
            query.Append("UPDATE RuleSet SET RuleContent=@RuleContent, UpdatedBy=@UpdatedBy, UpdatedDate=getdate()");
            query.Append(" WHERE RuleSetId = @RuleSetId");

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            AddParameter("@RuleSetId", rs.Identifier.DBId, database, cmd);
            // The whole rule set is serialized again, so this replaces the entire stored content.
            AddParameter("@RuleContent", rs.ToXML(), database, cmd);
            AddParameter("@UpdatedBy", userId, database, cmd);

            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Delete Ruleset
        /// </summary>
        /// <param name="rsid"></param>
        public void DeleteRuleset(RulesetIdentifier rsid)
        {
            if (string.IsNullOrEmpty(rsid.CodeDBId) && !string.IsNullOrEmpty(rsid.Code))
            {
                rsid.CodeDBId = GetRuleSetTypeId(rsid.Code);
            }

            #region Query

            StringBuilder query = new StringBuilder();
            query.Append("DELETE FROM RuleSet ");
            // Matches on type and tenant only, so the rule sets of that type for the tenant are
            // removed whatever their group.
            query.Append(" WHERE RuleSetTypeId = @RuleSetTypeId AND TenantId=@TenantId");

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            // Falls back to the raw Code when no id was resolved, in the same way as GetRuleset.
            AddParameter("@RuleSetTypeId", string.IsNullOrEmpty(rsid.CodeDBId) ? rsid.Code : rsid.CodeDBId, database, cmd);
            AddParameter("@TenantId", rsid.TenantId, database, cmd);

            database.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Create Ruleset
        /// </summary>
        /// <param name="rs"></param>
        /// <param name="userId"></param>
        public void CreateRuleset(Ruleset rs, string userId)
        {
            // Resolves the identifier's codes to lookup ids on rs itself, before the values are
            // bound below.
            PopulateRulesetCodeDBIds(rs);

            #region Query

            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO RuleSet (RuleSetTypeId, RulesSetGroupId,");
            query.Append("RuleContent, TenantId, CreatedBy, CreatedDate)");
            query.Append(" OUTPUT Inserted.RuleSetId");
            query.Append(" VALUES (@RuleSetTypeId, @RulesSetGroupId,");
            query.Append(" @RuleContent, @TenantId, @CreatedBy, GETDATE())");

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            AddParameter("@RuleSetTypeId", string.IsNullOrEmpty(rs.Identifier.CodeDBId) ? rs.Identifier.Code : rs.Identifier.CodeDBId, database, cmd);
            // A missing group id is stored as NULL, so the rule set belongs to no group.
            if (string.IsNullOrEmpty(rs.Identifier.GroupCodeDBId))
                AddParameter("@RulesSetGroupId", DBNull.Value, database, cmd);
            else
                AddParameter("@RulesSetGroupId", rs.Identifier.GroupCodeDBId, database, cmd);

            AddParameter("@RuleContent", rs.ToXML(), database, cmd);
            // Only a null tenant becomes NULL, which makes a global rule set that the read methods
            // return when no tenant is given; an empty string is stored as empty text.
            AddParameter("@TenantId", (object)rs.Identifier.TenantId ?? DBNull.Value, database, cmd);
            // A missing user id is recorded as Admin.
            AddParameter("@CreatedBy", userId ?? "Admin", database, cmd);

            // OUTPUT Inserted.RuleSetId makes the new key the scalar result, and storing it on the
            // identifier lets UpdateRuleset target this row.
            rs.Identifier.DBId = database.ExecuteScalar(cmd).ToString();
        }

        #region Private methods

        private string GetConnectionStringName()
        {
            return "RulesConnectionString";
        }

        /// <summary>
        /// Creates the parameter through the provider factory with only its name and value set,
        /// leaving the provider to infer the database type from the value.
        /// </summary>
        private static void AddParameter(string parameterName, object paramterValue, Database database,
                                         DbCommand dataBaseCommand)
        {
            DbParameter parameter = database.DbProviderFactory.CreateParameter();
            parameter.ParameterName = parameterName;
            parameter.Value = paramterValue;
            dataBaseCommand.Parameters.Add(parameter);
        }

        /// <summary>
        /// GetRuleSetTypeId
        /// </summary>
        /// <param name="rulesetTypeCode"></param>
        /// <returns></returns>
        private string GetRuleSetTypeId(string rulesetTypeCode)
        {
            // Returns the id from the first matching lookup row, or null when the code is unknown.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = "SELECT RuleSetTypeId FROM LookupRuleSetType WHERE RuleSetTypeCode=@RuleSetTypeCode";

            AddParameter("@RuleSetTypeCode", rulesetTypeCode, database, cmd);

            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                if (reader.Read())
                {
                    return reader["RuleSetTypeId"].ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// GetRuleSetGroupId
        /// </summary>
        /// <param name="rulesetGroupCode"></param>
        /// <returns></returns>
        private string GetRuleSetGroupId(string rulesetGroupCode)
        {
            // Same pattern as GetRuleSetTypeId, run against the group lookup table.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = "SELECT RuleSetGroupId FROM LookupRuleSetGroup WHERE RuleSetGroupCode=@RuleSetGroupCode";

            AddParameter("@RuleSetGroupCode", rulesetGroupCode, database, cmd);

            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                if (reader.Read())
                {
                    return reader["RuleSetGroupId"].ToString();
                }
            }

            return null;
        }

        private void PopulateRulesetCodes(RulesetList lst)
        {
            // Returning here avoids a database round trip when there is nothing to fill.
            if (lst == null || lst.Count == 0)
                return;

            string id = null;

            #region Query

            StringBuilder query = new StringBuilder();
            // The two SELECTs are sent as one batch and come back as two result sets read in
            // order, and NextResult below moves from the types to the groups.
            query.Append("SELECT RuleSetTypeId, RuleSetTypeCode FROM LookupRuleSetType; ");
            query.Append("SELECT RuleSetGroupId, RuleSetGroupCode FROM LookupRuleSetGroup");

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                // Each lookup row is compared with every rule set, so the work grows with lookup
                // rows times rule sets; a rule set whose id matches no row keeps the Code it
                // already had.
                while (reader.Read())
                {
                    id = reader["RuleSetTypeId"].ToString();
                    // Every rule set that shares this type id receives the code.
                    foreach (Ruleset item in lst)
                    {
                        if (item.Identifier.CodeDBId.IsEqualTo(id))
                            item.Identifier.Code = reader["RuleSetTypeCode"].ToString();
                    }
                }

                reader.NextResult();
                while (reader.Read())
                {
                    id = reader["RuleSetGroupId"].ToString();
                    foreach (Ruleset item in lst)
                    {
                        if (item.Identifier.GroupCodeDBId.IsEqualTo(id))
                            item.Identifier.GroupCode = reader["RuleSetGroupCode"].ToString();
                    }
                }
            }
        }

        private void PopulateRulesetCodeDBIds(Ruleset rs)
        {
            // Returns early when there is no rule set, so no ids are looked up for it.
            if (rs == null)
                return;

            #region Query

            StringBuilder query = new StringBuilder();
            // Both lookups are loaded in full and the codes are matched in memory rather than
            // filtered in SQL.
            query.Append("SELECT RuleSetTypeId, RuleSetTypeCode FROM LookupRuleSetType; ");
            query.Append("SELECT RuleSetGroupId, RuleSetGroupCode FROM LookupRuleSetGroup;");

            #endregion

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query.ToString();
            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Stops at the first type whose code matches; if none matches, CodeDBId is
                    // left as it was, and CreateRuleset then binds the raw Code when that id is
                    // empty.
                    if (reader["RuleSetTypeCode"].ToString().IsEqualTo(rs.Identifier.Code))
                    {
                        rs.Identifier.CodeDBId = reader["RuleSetTypeId"].ToString();
                        break;
                    }
                }

                reader.NextResult();
                while (reader.Read())
                {
                    // Same for the group: an unmatched code leaves GroupCodeDBId unchanged, and
                    // CreateRuleset stores NULL when that id is empty.
                    if (reader["RuleSetGroupCode"].ToString().IsEqualTo(rs.Identifier.GroupCode))
                    {
                        rs.Identifier.GroupCodeDBId = reader["RuleSetGroupId"].ToString();
                        break;
                    }
                }
            }
        }

        #endregion
    }
}

/*
 * Stores and loads rulesets in the RuleSet table, where each row holds one ruleset serialized as
 * XML along with its type id, group id and tenant. Codes on a RulesetIdentifier are translated
 * into ids through the LookupRuleSetType and LookupRuleSetGroup tables before querying or
 * inserting. After a bulk load, the ids are translated back into codes. Every method opens its
 * Database from ConnectionStringName, so that property has to be set before any call. In both read
 * methods, a null or empty tenant selects only rows whose TenantId is NULL.
 */
using System;
using System.Data;
using System.Data.Common;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorbeVex.Rules.Core.MySqlDAL
{
	/// <summary>
	/// Implements IRulesetDAL with hand-built SQL and provider-created parameters; its only state
	/// is ConnectionStringName.
	/// </summary>
	public class RulesetDAL : IRulesetDAL
	{
		public RulesetList GetRulesets(string tenantId)
		{
			RulesetList rslist = new RulesetList();
			Ruleset ruleset = null;

			StringBuilder sbQuery = new StringBuilder();
			sbQuery.Append("SELECT rs.RuleSetId, rs.RuleSetTypeId, rs.RulesSetGroupId,");
			sbQuery.Append(" rs.RuleContent, rs.TenantId");
			sbQuery.Append(" FROM RuleSet rs");
			
			// Example: with tenantId "" the query ends in "WHERE rs.TenantId IS NULL" and no
			// parameter is bound, so the test below has to repeat this check to keep the SQL and
			// the parameter list in step.
			if (string.IsNullOrEmpty(tenantId))
			{
				sbQuery.Append(" WHERE rs.TenantId IS NULL");
			}
			else
			{
				sbQuery.Append(" WHERE rs.TenantId = @TenantId");
			}

			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = sbQuery.ToString();
			if (!string.IsNullOrEmpty(tenantId))
			{
				AddParameter("@TenantId", tenantId, database, dbCommand);
			}
			using (IDataReader reader = database.ExecuteReader(dbCommand))
			{
				while (reader.Read())
				{
					// Each row's XML is parsed into a new Ruleset and its identifier gets the
					// database ids; codes are filled in from the lookup tables afterwards by
					// PopulateRulesetCodes, once this reader is closed.
					ruleset = Ruleset.FromXML(reader["RuleContent"].ToString());
					ruleset.Identifier.DBId = reader["RuleSetId"].ToString();
					ruleset.Identifier.CodeDBId = reader["RuleSetTypeId"].ToString();
					ruleset.Identifier.GroupCodeDBId = reader["RulesSetGroupId"].ToString();

					// TenantId is copied only when the column is not NULL, so a shared ruleset
					// keeps whatever tenant value FromXML produced.
					if (!(reader["TenantId"] is DBNull))
						ruleset.Identifier.TenantId = reader["TenantId"].ToString();

					rslist.Add(ruleset);
				}
			}

			// fetch codes
			PopulateRulesetCodes(rslist);

			return rslist;
		}

		public Ruleset GetRuleset(RulesetIdentifier rsid, string tenantId)
		{
			Ruleset ruleset = null;

			// The code-to-id lookups run before the SQL is built and the parameters are bound,
			// since the group filter and the bound values depend on the resolved ids.
			if (string.IsNullOrEmpty(rsid.CodeDBId) && !string.IsNullOrEmpty(rsid.Code))
				rsid.CodeDBId = GetRuleSetTypeId(rsid.Code);

			// Both lookups write the resolved ids back into the caller's rsid, so a later call
			// with the same object skips them; a code with no lookup row leaves the id as an empty
			// string.
			if (string.IsNullOrEmpty(rsid.GroupCodeDBId) && !string.IsNullOrEmpty(rsid.GroupCode))
				rsid.GroupCodeDBId = GetRuleSetGroupId(rsid.GroupCode);

			StringBuilder sbQuery = new StringBuilder();
			sbQuery.Append("SELECT rs.RuleSetId, rs.RuleContent, rs.RuleSetTypeId, rs.RulesSetGroupId ");
			sbQuery.Append(" ,rs.TenantId FROM RuleSet rs");
			if (string.IsNullOrEmpty(tenantId))
				sbQuery.Append(" WHERE rs.TenantId IS NULL");
			else
				sbQuery.Append(" WHERE rs.TenantId = @TenantId");
			sbQuery.Append(" AND rs.RuleSetTypeId = @RuleSetTypeId");

			// The group filter and its parameter are added only when the group id passes the
			// IsInValid check; otherwise rulesets of any group with this type can match, and the
			// first row read is returned.
			if (!rsid.GroupCodeDBId.IsInValid())
			{
				sbQuery.Append(" and rs.RulesSetGroupId = @RulesSetGroupId");
			}

			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = sbQuery.ToString();

			AddParameter("@RuleSetTypeId", rsid.CodeDBId, database, dbCommand);
			if (!string.IsNullOrEmpty(tenantId))
				AddParameter("@TenantId", tenantId, database, dbCommand);

			if (!rsid.GroupCodeDBId.IsInValid())
			{
				AddParameter("@RulesSetGroupId", rsid.GroupCodeDBId, database, dbCommand);
			}
			using (IDataReader reader = database.ExecuteReader(dbCommand))
			{
				// Only the first row is read, and the method returns null when nothing matches. A
				// NULL TenantId becomes an empty string here because DBNull.ToString returns
				// String.Empty, unlike GetRulesets, which leaves it unset.
				if (reader.Read())
				{
					ruleset = Ruleset.FromXML(reader["RuleContent"].ToString());
					ruleset.Identifier.DBId = reader["RuleSetId"].ToString();
					ruleset.Identifier.CodeDBId = reader["RuleSetTypeId"].ToString();
					ruleset.Identifier.GroupCodeDBId = reader["RulesSetGroupId"].ToString();
					ruleset.Identifier.TenantId = reader["TenantId"].ToString();
				}
			}

			return ruleset;
		}

		public void UpdateRuleset(Ruleset rs, string user)
		{
			StringBuilder sbQuery = new StringBuilder();
			// The update matches on RuleSetId alone, so rs.Identifier.DBId must come from an
			// earlier load or CreateRuleset; type, group and tenant columns are left unchanged.
			sbQuery.Append("UPDATE RuleSet SET RuleContent=@RuleContent, UpdatedBy=@UpdatedBy, UpdatedDate=NOW()");
			sbQuery.Append(" WHERE RuleSetId = @RuleSetId");

			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = sbQuery.ToString();

			AddParameter("@RuleSetId", rs.Identifier.DBId, database, dbCommand);
			AddParameter("@RuleContent", rs.ToXML(), database, dbCommand);
			AddParameter("@UpdatedBy", user, database, dbCommand);
			database.ExecuteNonQuery(dbCommand);
		}

		public void DeleteRuleset(RulesetIdentifier rsid)
		{
			if (string.IsNullOrEmpty(rsid.CodeDBId) && !string.IsNullOrEmpty(rsid.Code))
				rsid.CodeDBId = GetRuleSetTypeId(rsid.Code);


			StringBuilder sbQuery = new StringBuilder();
			sbQuery.Append("DELETE FROM RuleSet ");
			// The delete matches on type and tenant only, so rows of every group with that type
			// for the tenant are removed.
			sbQuery.Append(" WHERE RuleSetTypeId = @RuleSetTypeId AND TenantId=@TenantId");

			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = sbQuery.ToString();

			// If the code lookup found no id, the raw Code is bound in its place.
			AddParameter("@RuleSetTypeId", string.IsNullOrEmpty(rsid.CodeDBId) ? rsid.Code : rsid.CodeDBId, database, dbCommand);
			AddParameter("@TenantId", rsid.TenantId, database, dbCommand);
			database.ExecuteNonQuery(dbCommand);
		}

		public void CreateRuleset(Ruleset rs, string user)
		{
			// fetch codes if not calculated as yet
			PopulateRulesetCodeDBIds(rs);

			StringBuilder sbQuery = new StringBuilder();
			sbQuery.Append("INSERT INTO RuleSet (RuleSetId,RuleSetTypeId, RulesSetGroupId,");
			sbQuery.Append("RuleContent, TenantId, CreatedBy, CreatedDate)");
			sbQuery.Append(" VALUES (@id,@RuleSetTypeId, @RulesSetGroupId,");
			sbQuery.Append(" @RuleContent, @TenantId, @CreatedBy, NOW())");

			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = sbQuery.ToString();

			// A new GUID is written into the caller's identifier before the insert, so afterwards
			// rs.Identifier.DBId holds the key that UpdateRuleset needs.
			rs.Identifier.DBId = Guid.NewGuid().ToString();

			AddParameter("@id", rs.Identifier.DBId, database, dbCommand);
			// As in DeleteRuleset, an unresolved type code is stored as-is in RuleSetTypeId.
			AddParameter("@RuleSetTypeId", string.IsNullOrEmpty(rs.Identifier.CodeDBId) ? rs.Identifier.Code : rs.Identifier.CodeDBId, database, dbCommand);
			// An empty group id is stored as a database NULL rather than an empty string.
			if (string.IsNullOrEmpty(rs.Identifier.GroupCodeDBId))
				AddParameter("@RulesSetGroupId", DBNull.Value, database, dbCommand);
			else
				AddParameter("@RulesSetGroupId", rs.Identifier.GroupCodeDBId, database, dbCommand);
			AddParameter("@RuleContent", rs.ToXML(), database, dbCommand);
			AddParameter("@TenantId", rs.Identifier.TenantId, database, dbCommand);
			AddParameter("@CreatedBy", user, database, dbCommand);
			database.ExecuteNonQuery(dbCommand);
		}

		/// <summary>
		/// This name is passed to CelloDbFactory on every call, including the private lookups.
		/// </summary>
		public string ConnectionStringName
		{
			get;
			set;
		}

		private string GetConnectionStringName()
		{
			return ConnectionStringName;
		}

		private static void AddParameter(string parameterName, object paramterValue, Database database, DbCommand dataBaseCommand)
		{
			DbParameter param = database.DbProviderFactory.CreateParameter();
			param.ParameterName = parameterName;
			param.Value = paramterValue;
			dataBaseCommand.Parameters.Add(param);
		}

		/// <summary>
		/// Returns the id from the first matching lookup row, or an empty string when there is
		/// none; GetRuleset and DeleteRuleset treat the empty string as unresolved.
		/// </summary>
		private string GetRuleSetTypeId(string rulesetTypeCode)
		{
			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = "SELECT RuleSetTypeId FROM LookupRuleSetType WHERE RuleSetTypeCode=@RuleSetTypeCode";
			AddParameter("@RuleSetTypeCode", rulesetTypeCode, database, dbCommand);
			using (IDataReader reader = database.ExecuteReader(dbCommand))
			{
				if (reader.Read())
					return reader["RuleSetTypeId"].ToString();
			}

			return string.Empty;
		}

		private string GetRuleSetGroupId(string rulesetGroupCode)
		{
			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = "SELECT RuleSetGroupId FROM LookupRuleSetGroup WHERE RuleSetGroupCode=@RuleSetGroupCode";
			AddParameter("@RuleSetGroupCode", rulesetGroupCode, database, dbCommand);
			using (IDataReader reader = database.ExecuteReader(dbCommand))
			{
				if (reader.Read())
					return reader["RuleSetGroupId"].ToString();
			}

			return string.Empty;
		}

		private void PopulateRulesetCodes(RulesetList lst)
		{
			// An empty list returns before any query is sent.
			if (lst.Count <= 0)
				return;

			StringBuilder sbQuery = new StringBuilder();
			// The two statements share one command and come back as two result sets. NextResult
			// switches from type rows to group rows, so the order of these SELECTs must match the
			// order of the two read loops.
			sbQuery.Append("SELECT RuleSetTypeId, RuleSetTypeCode FROM LookupRuleSetType; ");
			sbQuery.Append("SELECT RuleSetGroupId, RuleSetGroupCode FROM LookupRuleSetGroup");

			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = sbQuery.ToString();

			using (IDataReader reader = database.ExecuteReader(dbCommand))
			{
				string id = null;
				
				while (reader.Read())
				{
					// Each lookup row is compared against every ruleset. Example: 3 type rows and
					// 10 rulesets give 30 comparisons, and rulesets whose id matches no row keep
					// their existing code.
					id = reader["RuleSetTypeId"].ToString();
					// Every ruleset that shares this type id receives the code.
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
			if (rs == null)
				return;

			StringBuilder sbQuery = new StringBuilder();
			sbQuery.Clear();
			sbQuery.Append("SELECT RuleSetTypeId, RuleSetTypeCode FROM LookupRuleSetType; ");
			sbQuery.Append("SELECT RuleSetGroupId, RuleSetGroupCode FROM LookupRuleSetGroup");

			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = sbQuery.ToString();

			using (IDataReader reader = database.ExecuteReader(dbCommand))
			{
				while (reader.Read())
				{
					// Every type row is scanned, so if several match, the last one read wins. With
					// no match the id is left as it was, which leads CreateRuleset to fall back to
					// the code.
					if (reader["RuleSetTypeCode"].ToString().IsEqualTo(rs.Identifier.Code))
						rs.Identifier.CodeDBId = reader["RuleSetTypeId"].ToString();
				}

				reader.NextResult();

				while (reader.Read())
				{
					if (reader["RuleSetGroupCode"].ToString().IsEqualTo(rs.Identifier.GroupCode))
						rs.Identifier.GroupCodeDBId = reader["RuleSetGroupId"].ToString();
				}
			}
		}

		public Dictionary<string, RuleSetMetadata> GetRuleSetTypes()
		{
			Dictionary<string, RuleSetMetadata> ruleSets = new Dictionary<string, RuleSetMetadata>();
			Database dbManager = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = dbManager.DbProviderFactory.CreateCommand();
			// Only types with Status=1 are loaded.
			cmd.CommandText = "SELECT * FROM LookUpRuleSetType Where Status=1";
			using (IDataReader reader = dbManager.ExecuteReader(cmd))
			{
				while (reader.Read())
				{
					if (!ruleSets.ContainsKey(reader["RuleSetTypeCode"].ToString()))
					{
						// ScreenType is parsed with Enum.Parse from the column text, which accepts
						// a member name or its number (for example, "1" gives ConditionAction).
						// Any other text throws and aborts the whole load.
						RuleSetMetadata ruleSetMetadata = new RuleSetMetadata
														{
															Id = reader["RuleSetTypeId"].ToString(),
															Code = reader["RuleSetTypeCode"].ToString(),
															Name = reader["RuleSetTypeName"].ToString(),
															ScreenType = (ScreenType)Enum.Parse(typeof(ScreenType), reader["ScreenType"].ToString()),
															Description = reader["RuleSetTypeDescription"].ToString(),
															Status = MySQLConvert.ToBoolean(reader["Status"].ToString()),
														};
						// Entries are keyed by RuleSetTypeId.
						ruleSets.Add(ruleSetMetadata.Id, ruleSetMetadata);
					}
				}
			}
			return ruleSets;
		}
	}
}

/*
 * Reads and writes access-control rows with hand-built SQL: privileges, role-to-privilege links
 * with their data scope, and dynamic data-scope values. Each method that queries opens its own
 * CelloDbFactory database under one fixed connection-string name, binds values as parameters, and
 * maps rows through the private reader helpers, mostly into dictionaries keyed by an id where a
 * repeated key keeps the first row read. Variable-length id lists pass through
 * GetInClausePlaceholders and AddInClauseParameters, which must get the same prefix and array so
 * placeholder names match the bound parameters. Batch writes run inside a ReadCommitted
 * TransactionScope, so a failure partway through rolls back the rows already written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Transactions;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.AccessControlManagement;

namespace NorbeVex.SqlDAL.AccessControlManagement
{
	/// <summary>
	/// Holds no fields; every call builds its own Database and command, so calls do not share state
	/// through the instance.
	/// </summary>
	public class PrivilegeDAL : IPrivilegeDAL
	{
		/// <summary>
		/// Returns active privileges for exactly one tenant, or only the global ones with a null
		/// tenant when tenantId is null or empty; the two sets are never mixed here. A non-empty
		/// searchPrivilege narrows by substring on the name, e.g. "user" becomes the pattern
		/// %user%, so "AddUser" matches. Results are keyed by Privilege_ID.
		/// </summary>
		public Dictionary<string, Privilege> GetPrivileges(string searchPrivilege, string tenantId)
		{
			StringBuilder query = new StringBuilder("select * from Privileges where Privilege_Status=1 and ");
			// The tenant clause is chosen in the text rather than by binding a null, because an
			// equality test against NULL is never true in SQL; @tenantId is therefore bound only
			// when this text references it.
			query.Append(!string.IsNullOrEmpty(tenantId) ? "Privilege_TenantId=@tenantId" : "Privilege_TenantId is null");

			if (!string.IsNullOrEmpty(searchPrivilege))
			{
				query.Append(" and Privilege_Name like @priv");
			}

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			if (!string.IsNullOrEmpty(tenantId))
			{
				DbHelper.AddNullableStringParameter("@tenantId", tenantId, db, cmd, false);  
			}
			// Wrapping in % on both sides makes the LIKE a substring match; a % or _ inside
			// searchPrivilege keeps its wildcard meaning.
			DbHelper.AddNullableStringParameter("@priv", "%" + searchPrivilege + "%", db, cmd, false); 

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				var privileges = new Dictionary<string, Privilege>();
				while (dataReader.Read())
				{
					var privilege = GetPrivilegeDetailsFromReader(dataReader);
					// A repeated Privilege_ID keeps the first row read, and later rows are ignored
					// instead of making Add throw.
					if (!privileges.ContainsKey(privilege.Id))
					{
						privileges.Add(privilege.Id, privilege);
					}
				}
				return privileges;
			}
		}

		/// <summary>
		/// Unlike the search overload, this returns both the tenant's own privileges and the global
		/// ones. With an empty privilegeIds array no id filter is added, so every active privilege
		/// visible to the tenant comes back; a null array throws on Length.
		/// </summary>
		public Dictionary<string, Privilege> GetPrivileges(string[] privilegeIds, string tenantId)
		{
			StringBuilder query = new StringBuilder();
			query.Append("select * from Privileges where Privilege_Status=1 and (Privilege_TenantId=@tenantId OR Privilege_TenantId IS NULL)");

			if (privilegeIds.Length > 0)
			{
				// Produces @privilegeIds0,@privilegeIds1,... one per id; AddInClauseParameters
				// below binds the values under the same names, so the prefix must be identical in
				// both calls.
				var concatenatedPrivIds = GetInClausePlaceholders("@privilegeIds", privilegeIds);
				query.Append(" and Privilege_Id in (" + concatenatedPrivIds + ")");
			}

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			// The OR ... IS NULL branch is what admits global privileges, whatever value tenantId
			// holds.
			DbParameter parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@tenantId";
			parameter.Value = tenantId;
			cmd.Parameters.Add(parameter);
			AddInClauseParameters("@privilegeIds", privilegeIds, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				Dictionary<string, Privilege> privileges = new Dictionary<string, Privilege>();
				while (dataReader.Read())
				{
					var privilege = GetPrivilegeDetailsFromReader(dataReader);
					if (!privileges.ContainsKey(privilege.Id))
					{
						privileges.Add(privilege.Id, privilege);
					}
				}
				return privileges;
			}
		}

		/// <summary>
		/// Passes an empty search so no LIKE clause is added; the search overload's tenant rule
		/// still applies, so an empty tenantId yields only global privileges.
		/// </summary>
		public Dictionary<string, Privilege> GetAllPrivileges(string tenantId)
		{
			return GetPrivileges(string.Empty, tenantId);
		}

		/// <summary>
		/// Looks up one active privilege by id within exactly the given tenant; global rows with a
		/// null tenant are not matched by the equality test. Returns null when no row matches, and
		/// rejects a null or empty id before touching the database.
		/// </summary>
		public Privilege GetPrivilege(string privilegeIdentifier, string tenantId)
		{
			Guard.NullOrEmpty("privilegeIdentifier", privilegeIdentifier);

			var query = new StringBuilder();
			query.Append("select * from Privileges where Privilege_ID=@privilegeId and Privilege_Status=1  and Privilege_TenantId=@tenantId");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			DbParameter parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@privilegeId";
			parameter.Value = privilegeIdentifier;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@tenantId";
			parameter.Value = tenantId;
			cmd.Parameters.Add(parameter);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				// Only the first row is mapped; if several rows match, which one is read first is
				// not fixed because the query has no ORDER BY.
				if (dataReader.Read())
				{
					return GetPrivilegeDetailsFromReader(dataReader);
				}
			}

			return null;
		}

		/// <summary>
		/// Looks up an active privilege by id with no tenant filter at all, returning the first row
		/// read or null when there is none.
		/// </summary>
		public Privilege GetPrivilege(string privilegeIdentifier)
		{
			string query = "select * from Privileges where Privilege_ID=@privilegeId and Privilege_Status=1";

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query;
			cmd.CommandType = CommandType.Text;
			DbHelper.AddParameter("@privilegeId", privilegeIdentifier, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				if (dataReader.Read())
				{
					return GetPrivilegeDetailsFromReader(dataReader);
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the privilege details from reader.
		/// </summary>
		/// <param name="dataReader">The data reader.</param>
		private static Privilege GetPrivilegeDetailsFromReader(IDataReader dataReader)
		{
			// Text columns go through ToString, so a NULL column becomes an empty string, while
			// UpdatedBy keeps null through ToNullableString. Convert.ToDateTime needs a non-null
			// Privilege_CreatedOn, since converting DBNull throws InvalidCastException. The reader
			// must expose every named column, which the select * and P.* queries in this class
			// supply.
			var privilege = new Privilege
			{
				Id = dataReader["Privilege_ID"].ToString(),
				Name = dataReader["Privilege_Name"].ToString(),
				Description = dataReader["Privilege_Description"].ToString(),
				BasePrivilege = dataReader["Privilege_BasePrivilege"].ToString(),
				CreatedBy = dataReader["Privilege_CreatedBy"].ToString(),
				CreatedOn = Convert.ToDateTime(dataReader["Privilege_CreatedOn"]),
				UpdatedBy = DbHelper.ToNullableString(dataReader, "Privilege_UpdatedBy"),
				UpdatedOn = DbHelper.ToDateTime(dataReader, "Privilege_UpdatedOn"),
				Status = DbHelper.ToBool(dataReader, "Privilege_Status"),
			};
			return privilege;
		}

		/// <summary>
		/// Inserts one active link for the tenant with the current user as creator and the server
		/// clock as creation time, and returns the new RolePrivilege_ID as text from the OUTPUT
		/// clause, or an empty string if no row comes back. It does not look for an existing row
		/// for the same role and privilege first; SavePrivilegesToRole and AddPrivilegesToRole do.
		/// </summary>
		public string AddPrivilegeToRole(string tenantIdentifier, RolePrivilege rolePrivilege)
		{
			Guard.NullOrEmpty("tenantIdentifier", tenantIdentifier);

			var query = new StringBuilder();
			query.Append("insert into RolePrivileges(RolePrivilege_PrivilegeID,RolePrivilege_DataScopeID,RolePrivilege_TenantID,RolePrivilege_RoleID,RolePrivilege_CreatedOn,RolePrivilege_CreatedBy,RolePrivilege_Status) OUTPUT Inserted.RolePrivilege_ID ");
			query.Append("values(@privilegeId,@dataScopeId,@tenantId,@roleId,GETDATE(),@createdBy,1);");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			DbHelper.AddParameter("@privilegeId", rolePrivilege.PrivilegeId, db, cmd);
			// An empty DataScopeId is stored as NULL rather than an empty string, so the later
			// left join to DataScope finds no scope for the row.
			if (string.IsNullOrEmpty(rolePrivilege.DataScopeId))
			{
				DbHelper.AddParameter("@dataScopeId", DBNull.Value, db, cmd);
			}
			else
			{
				DbHelper.AddParameter("@dataScopeId", rolePrivilege.DataScopeId, db, cmd);
			}
			DbHelper.AddParameter("@tenantId", tenantIdentifier, db, cmd);
			DbHelper.AddParameter("@roleId", rolePrivilege.RoleId, db, cmd);
			DbHelper.AddParameter("@createdBy", UserIdentity.UserId, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				if (dataReader.Read())
				{
					// GetGuid requires the OUTPUT column to be a uniqueidentifier; the Guid is
					// returned in its default hyphenated text form.
					Guid id = dataReader.GetGuid(0);
					return id.ToString();
				}
				return string.Empty;

			}
		}

		/// <summary>
		/// Upserts each role-privilege pair for the tenant: a count query picks insert or update.
		/// New rows are always active, while existing rows take the new data scope and Status (true
		/// when null), so this call can deactivate a link. The count ignores status, so an inactive
		/// row is updated rather than duplicated.
		/// </summary>
		public void SavePrivilegesToRole(string tenantIdentifier, List<RolePrivilege> rolePrivileges)
		{
			// ReadCommitted replaces the TransactionScope default isolation of Serializable.
			TransactionOptions transactionOptions = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
			using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
			{
				foreach (RolePrivilege rolePrivilege in rolePrivileges)
				{
					// The guards run inside the scope, so a bad entry late in the list throws
					// before Complete and rolls back the rows already written for earlier entries.
					Guard.Null("rolePrivilege", rolePrivilege);
					Guard.NullOrEmpty("rolePrivilege.PrivilegeId", rolePrivilege.PrivilegeId, true);
					Guard.NullOrEmpty("rolePrivilege.RoleId", rolePrivilege.RoleId, true);

					var query = new StringBuilder();
					query.Append("select Count(RolePrivilege_ID) from RolePrivileges where RolePrivilege_TenantID=@tenantId and RolePrivilege_RoleID=@roleId and RolePrivilege_PrivilegeID=@privilegeId");

					Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
					DbCommand cmd = db.DbProviderFactory.CreateCommand();
					cmd.CommandText = query.ToString();
					cmd.CommandType = CommandType.Text;
					DbHelper.AddParameter("@privilegeId", rolePrivilege.PrivilegeId, db, cmd);
					DbHelper.AddParameter("@tenantId", tenantIdentifier, db, cmd);
					DbHelper.AddParameter("@roleId", rolePrivilege.RoleId, db, cmd);
					// COUNT returns an int in SQL Server, which the cast relies on; a count of 0
					// means the pair is new and takes the insert branch.
					int count = (int)db.ExecuteScalar(cmd);
					query = new StringBuilder();
					if (count <= 0)
					{
						query.Append("insert into RolePrivileges(RolePrivilege_PrivilegeID,RolePrivilege_DataScopeID,RolePrivilege_TenantID,RolePrivilege_RoleID,RolePrivilege_CreatedOn,RolePrivilege_CreatedBy,RolePrivilege_Status) ");
						query.Append("values(@privilegeId,@dataScopeId,@tenantId,@roleId,GETDATE(),@createdBy,1);");

					}
					else
					{
						// The update is keyed on tenant, role and privilege, the same triple the
						// count query used, so the existing row is rewritten in place.
						query.Append("Update RolePrivileges set RolePrivilege_DataScopeID=@dataScopeId,RolePrivilege_UpdatedBy=@updatedBy,RolePrivilege_UpdatedOn=GETDATE(),RolePrivilege_Status=@status ");
						query.Append(" where RolePrivilege_TenantID=@tenantId and RolePrivilege_RoleID=@roleId and RolePrivilege_PrivilegeID=@privilegeId ");
					}
					cmd = db.DbProviderFactory.CreateCommand();
					cmd.CommandText = query.ToString();
					cmd.CommandType = CommandType.Text;
					DbHelper.AddParameter("@privilegeId", rolePrivilege.PrivilegeId, db, cmd);
					if (string.IsNullOrEmpty(rolePrivilege.DataScopeId))
					{
						DbHelper.AddParameter("@dataScopeId", DBNull.Value, db, cmd);
					}
					else
					{
						DbHelper.AddParameter("@dataScopeId", rolePrivilege.DataScopeId, db, cmd);
					}
					DbHelper.AddParameter("@tenantId", tenantIdentifier, db, cmd);
					DbHelper.AddParameter("@roleId", rolePrivilege.RoleId, db, cmd);
					// A null Status is written as true, i.e. active.
					DbHelper.AddParameter("@status", rolePrivilege.Status ?? true, db, cmd);
					DbHelper.AddParameter("@createdBy", UserIdentity.UserId, db, cmd);
					DbHelper.AddParameter("@updatedBy", UserIdentity.UserId, db, cmd);
					db.ExecuteNonQuery(cmd);
				}

				// Complete marks the scope to commit when disposed; without it every insert and
				// update from the loop is rolled back.
				transactionScope.Complete();
			}
		}

		/// <summary>
		/// Inserts each privilege unless one with the same id already exists in the same tenant
		/// scope; existing rows are left untouched, so repeating a call with the same list adds
		/// nothing. Each privilege goes to the server as one SQL batch that counts and then
		/// conditionally inserts, and all batches share one transaction.
		/// </summary>
		public void AddPrivileges(List<Privilege> privileges)
		{
			TransactionOptions transactionOptions = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
			using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
			{
				foreach (var privilege in privileges)
				{
					var query = new StringBuilder(" DECLARE @privCount int =0; ");
					query.Append("select @privCount = count(Privilege_ID) from Privileges where Privilege_ID = @privilegeId ");

					// A privilege without a TenantId is checked against global rows through IS
					// NULL, since an equality test against NULL never matches.
					if (string.IsNullOrEmpty(privilege.TenantId))
					{
						query.Append(" AND Privilege_TenantId IS NULL ");
					}
					else
					{
						query.Append(" AND Privilege_TenantId=@tenantId ");
					}

					// The IF governs only the single insert statement after it, so the batch
					// writes nothing when @privCount is positive.
					query.Append(" IF (@privCount <= 0)");
					query.Append(" Insert into Privileges (Privilege_ID,Privilege_Name,Privilege_Description,Privilege_BasePrivilege,Privilege_TenantId,Privilege_CreatedOn,Privilege_CreatedBy,Privilege_Status) ");
					query.Append("values (@privilegeId,@Name,@Description,@BasePrivilege,@tenantId,GETDATE(),@CreatedBy,1)");

					Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
					DbCommand cmd = db.DbProviderFactory.CreateCommand();
					cmd.CommandText = query.ToString();
					cmd.CommandType = CommandType.Text;
					DbHelper.AddParameter("@privilegeId", privilege.Id, db, cmd);
					DbHelper.AddParameter("@Name", privilege.Name, db, cmd);
					DbHelper.AddParameter("@Description", privilege.Description, db, cmd);
					DbHelper.AddParameter("@CreatedBy", UserIdentity.UserId, db, cmd);
					DbHelper.AddNullableStringParameter("@tenantId", privilege.TenantId, db, cmd, true);
					DbHelper.AddNullableStringParameter("@BasePrivilege", privilege.BasePrivilege, db, cmd, true);
					db.ExecuteNonQuery(cmd);
				}
				transactionScope.Complete();
			}
		}

		/// <summary>
		/// Insert-only counterpart of SavePrivilegesToRole: a pair that already exists, in any
		/// status, is skipped and not updated. An empty tenantIdentifier is treated as the global
		/// scope, both in the existence check and by storing NULL as the inserted row's tenant.
		/// </summary>
		public void AddPrivilegesToRole(string tenantIdentifier, List<RolePrivilege> rolePrivileges)
		{
			TransactionOptions transactionOptions = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
			using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
			{
				foreach (RolePrivilege rolePrivilege in rolePrivileges)
				{
					Guard.Null("rolePrivilege", rolePrivilege);
					Guard.NullOrEmpty("rolePrivilege.PrivilegeId", rolePrivilege.PrivilegeId, true);
					Guard.NullOrEmpty("rolePrivilege.RoleId", rolePrivilege.RoleId, true);

					var query = new StringBuilder("select Count(RolePrivilege_ID) from RolePrivileges where RolePrivilege_RoleID=@roleId and RolePrivilege_PrivilegeID=@privilegeId AND ");

					query.Append(string.IsNullOrEmpty(tenantIdentifier) ? "RolePrivilege_TenantID IS NULL " : "RolePrivilege_TenantID = @tenantId ");

					Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
					DbCommand cmd = db.DbProviderFactory.CreateCommand();
					cmd.CommandText = query.ToString();
					cmd.CommandType = CommandType.Text;
					DbHelper.AddParameter("@privilegeId", rolePrivilege.PrivilegeId, db, cmd);
					DbHelper.AddNullableStringParameter("@tenantId", tenantIdentifier, db, cmd);
					DbHelper.AddParameter("@roleId", rolePrivilege.RoleId, db, cmd);
					// Example: role R already linked to privilege P in tenant T through an
					// inactive row gives count 1, so nothing is inserted and that row stays
					// inactive.
					int count = (int)db.ExecuteScalar(cmd);
					if (count <= 0)
					{
						query =
							new StringBuilder("insert into RolePrivileges(RolePrivilege_PrivilegeID,RolePrivilege_DataScopeID,RolePrivilege_TenantID,RolePrivilege_RoleID,RolePrivilege_CreatedOn,RolePrivilege_CreatedBy,RolePrivilege_Status) ");
						query.Append("values(@privilegeId,@dataScopeId,@tenantId,@roleId,GETDATE(),@createdBy,1);");

						cmd = db.DbProviderFactory.CreateCommand();
						cmd.CommandText = query.ToString();
						cmd.CommandType = CommandType.Text;
						DbHelper.AddParameter("@privilegeId", rolePrivilege.PrivilegeId, db, cmd);
						if (string.IsNullOrEmpty(rolePrivilege.DataScopeId))
						{
							DbHelper.AddParameter("@dataScopeId", DBNull.Value, db, cmd);
						}
						else
						{
							DbHelper.AddParameter("@dataScopeId", rolePrivilege.DataScopeId, db, cmd);
						}
						if (string.IsNullOrEmpty(tenantIdentifier))
						{
							DbHelper.AddParameter("@tenantId", DBNull.Value, db, cmd);
						}
						else
						{
							DbHelper.AddParameter("@tenantId", tenantIdentifier, db, cmd);
						}
						DbHelper.AddParameter("@roleId", rolePrivilege.RoleId, db, cmd);
						DbHelper.AddParameter("@createdBy", UserIdentity.UserId, db, cmd);
						db.ExecuteNonQuery(cmd);
					}
				}
				transactionScope.Complete();
			}
		}

		/// <summary>
		/// Returns active links of the given roles for one tenant, keyed by RolePrivilege_ID; the
		/// empty privilege id leaves the privilege filter out.
		/// </summary>
		public Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers)
		{
			return GetRolePrivileges(tenantIdentifier, roleIdentifiers, string.Empty);
		}

		/// <summary>
		/// Multi-tenant form: a null or empty tenant array selects only global links, and results
		/// are grouped by tenant.
		/// </summary>
		public Dictionary<string, Dictionary<string, RolePrivilege>> GetPrivilegesForRolesForTenants(string[] tenantIdentifiers,
		   string[] roleIdentifiers)
		{
			return GetRolePrivileges(tenantIdentifiers, roleIdentifiers, string.Empty);
		}

		/// <summary>
		/// Shared query behind the role-based lookups: active RolePrivileges rows for the listed
		/// roles, left-joined to DataScope so rows without a scope still appear with an empty scope
		/// name. An empty tenantId selects global rows, an empty roleIds array becomes IN (''), and
		/// results are keyed by RolePrivilege_ID.
		/// </summary>
		private static Dictionary<string, RolePrivilege> GetRolePrivileges(string tenantId, string[] roleIds, string privilegeId)
		{
			var query = new StringBuilder();
			query.Append("select RP.*,DS.DataScope_Name from RolePrivileges RP ");
			query.Append(" left outer join DataScope DS on DS.DataScope_ID=RP.RolePrivilege_DataScopeID ");
			query.Append(" where RP.RolePrivilege_Status=1 and RP.RolePrivilege_RoleID in (" + GetInClausePlaceholders("@roleIds", roleIds) + ") ");
			if (!string.IsNullOrEmpty(privilegeId))
			{
				query.Append("and RolePrivilege_PrivilegeID=@privilegeId ");
			}
			query.Append(string.IsNullOrEmpty(tenantId) ? " and RP.RolePrivilege_TenantID is Null " : " and RP.RolePrivilege_TenantID = @tenantId ");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			DbHelper.AddNullableStringParameter("@tenantId", tenantId, db, cmd);
			DbHelper.AddNullableStringParameter("@privilegeId", privilegeId, db, cmd);
			AddInClauseParameters("@roleIds", roleIds, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				Dictionary<string, RolePrivilege> rolePrivileges = new Dictionary<string, RolePrivilege>();
				while (dataReader.Read())
				{
					var rolePrivilege = GetRolePrivilegeFromReader(dataReader);
					if (rolePrivilege != null && !rolePrivileges.ContainsKey(rolePrivilege.Id))
					{
						rolePrivileges.Add(rolePrivilege.Id, rolePrivilege);
					}
				}
				return rolePrivileges;
			}
		}

		/// <summary>
		/// Same query as the single-tenant overload but with an IN list on RolePrivilege_TenantID;
		/// the outer dictionary is keyed by tenant id, the inner by RolePrivilege_ID. Example:
		/// roles {R1} and tenants {T1,T2}, where R1 has one active link in each tenant, give
		/// {T1:{id1}, T2:{id2}}.
		/// </summary>
		private static Dictionary<string, Dictionary<string, RolePrivilege>>
			GetRolePrivileges(string[] tenantIds, string[] roleIds, string privilegeId)
		{
			var query = new StringBuilder();
			query.Append("select RP.*,DS.DataScope_Name from RolePrivileges RP ");
			query.Append(" left outer join DataScope DS on DS.DataScope_ID=RP.RolePrivilege_DataScopeID ");
			query.Append(" where RP.RolePrivilege_Status=1 and RP.RolePrivilege_RoleID in (" + GetInClausePlaceholders("@roleIds", roleIds) + ") ");

			if (!string.IsNullOrEmpty(privilegeId))
			{
				query.Append("and RolePrivilege_PrivilegeID=@privilegeId ");
			}

			query.Append(tenantIds == null || tenantIds.Length < 1 ? " and RP.RolePrivilege_TenantID is Null " : " and RP.RolePrivilege_TenantID in(" + GetInClausePlaceholders("@tenantIds", tenantIds) + ")");


			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			DbHelper.AddNullableStringParameter("@privilegeId", privilegeId, db, cmd);
			AddInClauseParameters("@roleIds", roleIds, db, cmd);
			// An empty array binds nothing as well, since the loop runs zero times, and the text
			// then uses IS NULL instead of the list.
			if (tenantIds != null)
			{
				AddInClauseParameters("@tenantIds", tenantIds, db, cmd);
			}

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				var rolePrivileges = new Dictionary<string, Dictionary<string, RolePrivilege>>();

				while (dataReader.Read())
				{
					var rolePrivilege = GetRolePrivilegeFromReader(dataReader);
					if (rolePrivilege != null)
					{
						// TenantId comes from ToNullableString and can be null for rows with a
						// null tenant; such rows are grouped under an empty string key.
						string tenantKey = rolePrivilege.TenantId ?? string.Empty;
						if (!rolePrivileges.ContainsKey(tenantKey))
						{
							rolePrivileges.Add(tenantKey, new Dictionary<string, RolePrivilege>());
						}

						if (!rolePrivileges[tenantKey].ContainsKey(rolePrivilege.Id))
						{
							rolePrivileges[tenantKey].Add(rolePrivilege.Id, rolePrivilege);
						}
					}
				}
				return rolePrivileges;
			}
		}

		public Dictionary<string, RolePrivilege> GetPrivilegesForRoles(string tenantIdentifier, string[] roleIdentifiers, string privilegeIdentifier)
		{
			return GetRolePrivileges(tenantIdentifier, roleIdentifiers, privilegeIdentifier);
		}

		/// <summary>
		/// Returns the active values attached to one role-privilege, keyed by DynamicVariableId;
		/// when a variable has several active rows, the first one read is kept.
		/// </summary>
		public Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId)
		{
			var query = "SELECT * FROM DynamicDataScopeValue WHERE DynamicDataScopeValue_RolePrivilegeId=@id and DynamicDataScopeValue_Status = @status";

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query;
			cmd.CommandType = CommandType.Text;
			DbHelper.AddParameter("@id", rolePrivilegeId, db, cmd);
			DbHelper.AddParameter("@status", true, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				var dynamicDatascopeValues = new Dictionary<string, DynamicDatascopeValue>();
				while (dataReader.Read())
				{
					DynamicDatascopeValue instance = GetDynamicDataScopeValueFromReader(dataReader);
					if (!dynamicDatascopeValues.ContainsKey(instance.DynamicVariableId))
					{
						dynamicDatascopeValues.Add(instance.DynamicVariableId, instance);
					}
				}
				return dynamicDatascopeValues;
			}
		}

		public Dictionary<string, DynamicDatascopeValue> GetDynamicDatascopeValues(string rolePrivilegeId, string dataScopeId)
		{
			var query = "SELECT DDV.* FROM DynamicDataScopeValue as DDV inner join DynamicVariable as DV on DV.DynamicVariable_Id = DDV.DynamicDataScopeValue_DynamicVariableId and DV.DynamicVariable_Status = @status and DDV.DynamicDataScopeValue_Status = @status WHERE DynamicDataScopeValue_RolePrivilegeId = @id and DV.DynamicVariable_DataScopeId = @datascopeId";

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query;
			cmd.CommandType = CommandType.Text;
			DbHelper.AddParameter("@id", rolePrivilegeId, db, cmd);
			DbHelper.AddParameter("@dataScopeId", dataScopeId, db, cmd);
			DbHelper.AddParameter("@status", true, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				Dictionary<string, DynamicDatascopeValue> dynamicDatascopeValues = new Dictionary<string, DynamicDatascopeValue>();
				while (dataReader.Read())
				{
					var instance = GetDynamicDataScopeValueFromReader(dataReader);
					if (!dynamicDatascopeValues.ContainsKey(instance.DynamicVariableId))
					{
						dynamicDatascopeValues.Add(instance.DynamicVariableId, instance);
					}
				}
				return dynamicDatascopeValues;
			}
		}

		/// <summary>
		/// Batch lookup with one query for many role-privileges, shaped as role-privilege id to
		/// DynamicVariableId to value. Every requested id is present in the result, with an empty
		/// inner dictionary when it has no active values.
		/// </summary>
		public Dictionary<string, Dictionary<string, DynamicDatascopeValue>>
			GetDynamicDatascopeValues(string[] rolePrivilegeIds)
		{
			// An empty array gives IN (''), and because the result is seeded only from the array,
			// the method then returns an empty dictionary; a null array throws on Length.
			var query = "SELECT * FROM DynamicDataScopeValue WHERE DynamicDataScopeValue_Status = 1 and DynamicDataScopeValue_RolePrivilegeId IN (" + GetInClausePlaceholders("@rolePrivilegeIds", rolePrivilegeIds) + ") ORDER BY DynamicDataScopeValue_RolePrivilegeId";

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query;
			cmd.CommandType = CommandType.Text;
			AddInClauseParameters("@rolePrivilegeIds", rolePrivilegeIds, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				var tempResults = new Dictionary<string, Dictionary<string, DynamicDatascopeValue>>();

				// Seeding happens before reading so ids without rows still get an entry; a
				// repeated id in rolePrivilegeIds makes Add throw ArgumentException.
				foreach (var rolePrivilegeId in rolePrivilegeIds)
				{
					tempResults.Add(rolePrivilegeId, new Dictionary<string, DynamicDatascopeValue>());
				}

				while (dataReader.Read())
				{
					var dynamicDatascopeValue = GetDynamicDataScopeValueFromReader(dataReader);

					// A row is kept only when its RolePrivilegeId text equals a requested key
					// exactly, since the dictionary uses the default ordinal, case-sensitive
					// string comparer; the first row per variable wins.
					if (tempResults.ContainsKey(dynamicDatascopeValue.RolePrivilegeId) && !tempResults[dynamicDatascopeValue.RolePrivilegeId].ContainsKey(dynamicDatascopeValue.DynamicVariableId))
					{
						tempResults[dynamicDatascopeValue.RolePrivilegeId].Add(dynamicDatascopeValue.DynamicVariableId,
							dynamicDatascopeValue);
					}
				}

				return tempResults;
			}
		}

		/// <summary>
		/// Overwrites the value, status and audit fields of one DynamicDataScopeValue row chosen by
		/// its id. UpdatedOn is the local clock including time of day, whereas
		/// AddDynamicDatascopeValue stores only the date part for CreatedOn. A null Status is saved
		/// as true.
		/// </summary>
		public void UpdateDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue)
		{
			StringBuilder query = new StringBuilder();
			query.Append("Update DynamicDataScopeValue set DynamicDataScopeValue_Value = @value, DynamicDataScopeValue_UpdatedBy = @updatedBy, DynamicDataScopeValue_UpdatedOn = @updatedOn, DynamicDataScopeValue_Status= @status Where DynamicDataScopeValue_Id = @Id ");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			DbParameter parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@Id";
			parameter.Value = dynamicDatascopeValue.DynamicDatascopeValueId;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@value";
			parameter.Value = dynamicDatascopeValue.Value;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@updatedBy";
			parameter.Value = UserIdentity.UserId;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@updatedOn";
			parameter.Value = DateTime.Now;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@status";
			parameter.Value = dynamicDatascopeValue.Status ?? true;
			cmd.Parameters.Add(parameter);
			db.ExecuteNonQuery(cmd);
		}

		/// <summary>
		/// Inserts one value row and returns its new DynamicDataScopeValue_Id, read as a Guid from
		/// the OUTPUT clause's single column, or an empty string if no row is read. CreatedOn is
		/// DateTime.Now.Date, local midnight of the current day, and a null Status is stored as
		/// true.
		/// </summary>
		public string AddDynamicDatascopeValue(DynamicDatascopeValue dynamicDatascopeValue)
		{
			var query = new StringBuilder();
			query.Append("Insert into DynamicDataScopeValue(DynamicDataScopeValue_RolePrivilegeId,DynamicDataScopeValue_DynamicVariableId,DynamicDataScopeValue_Value,DynamicDataScopeValue_CreatedBy,DynamicDataScopeValue_CreatedOn,DynamicDataScopeValue_Status ) OUTPUT Inserted.DynamicDataScopeValue_Id ");
			query.Append(" values (@rolePrivilegeId, @dynamicVariableId, @value, @createdBy, @createdOn, @status)");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			DbParameter parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@rolePrivilegeId";
			parameter.Value = dynamicDatascopeValue.RolePrivilegeId;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@dynamicVariableId";
			parameter.Value = dynamicDatascopeValue.DynamicVariableId;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@value";
			parameter.Value = dynamicDatascopeValue.Value;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@createdBy";
			parameter.Value = UserIdentity.UserId;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@createdOn";
			parameter.Value = DateTime.Now.Date;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@status";
			if (dynamicDatascopeValue.Status == null)
				parameter.Value = true;
			else
				parameter.Value = dynamicDatascopeValue.Status;
			cmd.Parameters.Add(parameter);
			parameter = db.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "DynamicDataScopeValue_Id";
			parameter.Direction = ParameterDirection.Output;
			parameter.DbType = DbType.Guid;
			cmd.Parameters.Add(parameter);


			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				if (dataReader.Read())
				{
					Guid id = dataReader.GetGuid(0);
					return id.ToString();
				}
				return string.Empty;

			}
		}

		/// <summary>
		/// Returns active role links of the listed privileges, grouped by privilege id and then by
		/// role id; a null or empty tenant array restricts to global rows. With several tenants, a
		/// role holding the same privilege in two of them yields one entry: the first row read
		/// wins, and no ORDER BY fixes which.
		/// </summary>
		public Dictionary<string, Dictionary<string, RolePrivilege>> GetRolePrivilegesForPrivileges(string[] tenantIds, string[] privilegeIds)
		{
			var query = new StringBuilder();
			query.Append("select RP.*,DS.DataScope_Name from RolePrivileges RP ");
			query.Append(" left outer join DataScope DS on DS.DataScope_ID=RP.RolePrivilege_DataScopeID ");
			query.Append(" where RP.RolePrivilege_Status=1 and RP.RolePrivilege_PrivilegeID in (" + GetInClausePlaceholders("@privilegeIds", privilegeIds) + " ) ");
			query.Append(tenantIds == null || tenantIds.Length < 1 ? " and RP.RolePrivilege_TenantID is Null " : " and RP.RolePrivilege_TenantID IN (" + GetInClausePlaceholders("@tenantIds", tenantIds) + ")");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			AddInClauseParameters("@privilegeIds", privilegeIds, db, cmd);
			if (tenantIds != null)
			{
				AddInClauseParameters("@tenantIds", tenantIds, db, cmd);
			}

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				var rolePrivileges = new Dictionary<string, Dictionary<string, RolePrivilege>>();

				while (dataReader.Read())
				{
					var rolePrivilege = GetRolePrivilegeFromReader(dataReader);
					if (!rolePrivileges.ContainsKey(rolePrivilege.PrivilegeId))
					{
						rolePrivileges.Add(rolePrivilege.PrivilegeId,
						   new Dictionary<string, RolePrivilege>());
					}
					if (!rolePrivileges[rolePrivilege.PrivilegeId].ContainsKey(rolePrivilege.RoleId))
					{
						rolePrivileges[rolePrivilege.PrivilegeId].Add(rolePrivilege.RoleId, rolePrivilege);
					}
				}
				return rolePrivileges;
			}
		}

		/// <summary>
		/// An empty tenantId becomes null, which the array overload turns into the global IS NULL
		/// filter; otherwise a one-element array is passed.
		/// </summary>
		public Dictionary<string, Dictionary<string, RolePrivilege>> GetRolePrivilegesForPrivileges(string tenantId, string[] privilegeIds)
		{
			return GetRolePrivilegesForPrivileges(String.IsNullOrEmpty(tenantId) ? null : new[] { tenantId }, privilegeIds);
		}

		/// <summary>
		/// Counts active links per role for one tenant, or for global rows when tenantId is empty.
		/// Every requested role starts at 0, and rows from the query only replace that for roles
		/// they cover. Example: roles {R1,R2}, R1 with three active links in tenant T and R2 with
		/// none, give {R1:3, R2:0}.
		/// </summary>
		public Dictionary<string, int> GetRolePrivilegeCount(string tenantId, string[] roleIds)
		{
			// This one placeholder string appears twice in the text, and both occurrences refer to
			// the single set of @roleIds parameters bound below.
			string concatenatedRoleIds = GetInClausePlaceholders("@roleIds", roleIds);

			StringBuilder query = new StringBuilder();

			// The outer query lists each requested role that appears in RolePrivileges at all, in
			// any status or tenant, and COALESCE turns a missing count from the inner grouping
			// into 0.
			query.Append("SELECT DISTINCT A.RolePrivilege_RoleID as RoleId , COALESCE(B.RoleCount,0) As RoleCount FROM RolePrivileges A ");
			query.Append(" LEFT JOIN ( ");
			query.Append(" SELECT COUNT(RP.RolePrivilege_ID) as RoleCount,RP.RolePrivilege_RoleID  FROM RolePrivileges RP  ");
			query.Append(" WHERE RP.RolePrivilege_Status=1  AND RP.RolePrivilege_RoleID in (" + concatenatedRoleIds + ") ");
			query.Append(string.IsNullOrEmpty(tenantId) ? " and RP.RolePrivilege_TenantID is NULL " : " and RP.RolePrivilege_TenantID = @tenantId ");
			query.Append("GROUP BY RP.RolePrivilege_RoleID ) B ");
			query.Append(" ON B.RolePrivilege_RoleID = A.RolePrivilege_RoleID ");
			query.Append(" WHERE A.RolePrivilege_RoleID in (" + concatenatedRoleIds + ") ORDER BY RoleCount");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			if (!string.IsNullOrEmpty(tenantId))
			{
				DbHelper.AddParameter("@tenantId", tenantId, db, cmd);
			}
			AddInClauseParameters("@roleIds", roleIds, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				Dictionary<string, int> rolePrivilegeCount = new Dictionary<string, int>();
				// Pre-seeding makes roles absent from the table report 0; a repeated role id makes
				// Add throw ArgumentException.
				foreach (string roleid in roleIds)
				{
					rolePrivilegeCount.Add(roleid, 0);
				}
				while (dataReader.Read())
				{
					// Rows are matched to requested roles by exact string equality of the RoleId
					// column's text.
					if (rolePrivilegeCount.ContainsKey(dataReader["RoleId"].ToString()))
					{
						rolePrivilegeCount[dataReader["RoleId"].ToString()] = DbHelper.ToInt(dataReader, "RoleCount"); ;
					}
				}
				return rolePrivilegeCount;
			}
		}

		/// <summary>
		/// Per-tenant counts shaped as tenant id to role id to count. Rows whose tenant comes back
		/// NULL are skipped; that covers roles with no matching active rows, which get a NULL
		/// tenant from the left join, so such roles are absent rather than 0, unlike the
		/// single-tenant overload.
		/// </summary>
		public Dictionary<string, Dictionary<string, int>> GetRolePrivilegeCount(string[] tenantIds, string[] roleIds)
		{
			string concatenatedRoleIds = GetInClausePlaceholders("@roleIds", roleIds);
			StringBuilder query = new StringBuilder();

			query.Append("SELECT DISTINCT A.RolePrivilege_RoleID as RoleId ,B.RolePrivilege_TenantID as TenantId , COALESCE(B.RoleCount,0) As RoleCount FROM RolePrivileges A ");
			query.Append(" LEFT JOIN ( ");
			query.Append(" SELECT COUNT(RP.RolePrivilege_ID) as RoleCount,RP.RolePrivilege_RoleID ,RP.RolePrivilege_TenantID FROM RolePrivileges RP  ");
			query.Append(" WHERE RP.RolePrivilege_Status=1  AND RP.RolePrivilege_RoleID IN (" + concatenatedRoleIds + ") ");
			query.Append(tenantIds == null || tenantIds.Length < 1 ? " AND RP.RolePrivilege_TenantID IS NULL" : " AND RP.RolePrivilege_TenantID IN (" + GetInClausePlaceholders("@tenantIds", tenantIds) + ")");
			query.Append(" GROUP BY RP.RolePrivilege_RoleID,RP.RolePrivilege_TenantID ) B ");
			query.Append(" ON B.RolePrivilege_RoleID = A.RolePrivilege_RoleID ");
			query.Append(" WHERE A.RolePrivilege_RoleID in (" + concatenatedRoleIds + ") ORDER BY RoleCount");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			AddInClauseParameters("@roleIds", roleIds, db, cmd);
			if (tenantIds != null)
			{
				AddInClauseParameters("@tenantIds", tenantIds, db, cmd);
			}

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				Dictionary<string, Dictionary<string, int>> roleinfo = new Dictionary<string, Dictionary<string, int>>();

				while (dataReader.Read())
				{
					// A NULL TenantId reads as an empty string through ToString, which the test
					// below treats as having no tenant.
					string tenantid = dataReader["TenantId"].ToString();
					if (!string.IsNullOrEmpty(tenantid))
					{
						if (!roleinfo.ContainsKey(tenantid))
						{
							roleinfo.Add(tenantid, new Dictionary<string, int>());
						}
						string roleid = dataReader["RoleId"].ToString();
						if (!roleinfo[tenantid].ContainsKey(roleid))
						{
							roleinfo[tenantid].Add(roleid, DbHelper.ToInt(dataReader, "RoleCount"));
						}
						else
						{
							roleinfo[tenantid][roleid] = DbHelper.ToInt(dataReader, "RoleCount");
						}

					}
				}
				return roleinfo;
			}
		}

		/// <summary>
		/// Maps one DynamicDataScopeValue row; UpdatedBy goes through ToString, so a NULL becomes
		/// an empty string here rather than null as in the RolePrivilege mapper.
		/// </summary>
		private static DynamicDatascopeValue GetDynamicDataScopeValueFromReader(IDataReader reader)
		{
			var dynamicDatascopeValue = new DynamicDatascopeValue
			{
				DynamicDatascopeValueId = reader["DynamicDataScopeValue_Id"].ToString(),
				RolePrivilegeId = reader["DynamicDataScopeValue_RolePrivilegeId"].ToString(),
				DynamicVariableId = reader["DynamicDataScopeValue_DynamicVariableId"].ToString(),
				Value = reader["DynamicDataScopeValue_Value"].ToString(),
				CreatedBy = reader["DynamicDataScopeValue_CreatedBy"].ToString(),
				UpdatedBy = reader["DynamicDataScopeValue_UpdatedBy"].ToString(),
				CreatedOn = DbHelper.ToDateTime(reader, "DynamicDataScopeValue_CreatedOn"),
				UpdatedOn = DbHelper.ToDateTime(reader, "DynamicDataScopeValue_UpdatedOn"),
				Status = DbHelper.ToBool(reader, "DynamicDataScopeValue_Status"),
			};

			return dynamicDatascopeValue;
		}
		/// <summary>
		/// Gets the role privilege from reader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		private static RolePrivilege GetRolePrivilegeFromReader(IDataReader reader)
		{
			// Returns null only for a null reader; the callers that test the result for null
			// depend on this.
			if (reader == null)
			{
				return null;
			}

			// The reader must include DataScope_Name, so only the queries joined to DataScope can
			// use this mapper. DataScopeId goes through ToString, so a row without a scope maps to
			// an empty string, while TenantId keeps null through ToNullableString, which the
			// tenant grouping above relies on.
			var rolePrivilege = new RolePrivilege
			{
				Id = reader["RolePrivilege_ID"].ToString(),
				PrivilegeId = reader["RolePrivilege_PrivilegeID"].ToString(),
				PrivilegeName = reader["RolePrivilege_PrivilegeID"].ToString(),
				DataScopeId = reader["RolePrivilege_DataScopeID"].ToString(),
				DataScopeName = reader["DataScope_Name"].ToString(),
				RoleId = reader["RolePrivilege_RoleID"].ToString(),
				TenantId = DbHelper.ToNullableString(reader, "RolePrivilege_TenantID"),
				CreatedBy = reader["RolePrivilege_CreatedBy"].ToString(),
				CreatedOn = DbHelper.ToDateTime(reader, "RolePrivilege_CreatedOn"),
				UpdaetdBy = DbHelper.ToNullableString(reader, "RolePrivilege_UpdatedBy"),
				UpdatedOn = DbHelper.ToDateTime(reader, "RolePrivilege_UpdatedOn"),
				Status = DbHelper.ToBool(reader, "RolePrivilege_Status"),
			};

			return rolePrivilege;
		}

		/// <summary>
		/// Gets the name of the connection string.
		/// </summary>
		private static string GetConnectionStringName()
		{
			// Every query in this class opens its Database under this single name, so all of them
			// run against the connection configured for it.
			return "NorbeVexConnectionString";
		}

		private static string GetInClausePlaceholders(string prefix, string[] values)
		{
			if (values.Length == 0)
			{
				return "''";
			}

			var placeholders = new string[values.Length];
			for (int index = 0; index < values.Length; index++)
			{
				placeholders[index] = prefix + index;
			}
			return string.Join(",", placeholders);
		}

		/// <summary>
		/// Binds values[i] under prefix + i, the same names GetInClausePlaceholders produces; a
		/// null element is bound as an empty string rather than NULL.
		/// </summary>
		private static void AddInClauseParameters(string prefix, string[] values, Database db, DbCommand cmd)
		{
			for (int index = 0; index < values.Length; index++)
			{
				DbHelper.AddParameter(prefix + index, values[index] ?? string.Empty, db, cmd);
			}
		}

		/// <summary>
		/// Removes the row physically, unlike the status flag that the update methods change.
		/// </summary>
		public void DeleteRolePrivilege(string rolePrivilegeId)
		{
			var query = "DELETE FROM RolePrivileges WHERE RolePrivilege_ID=@rolePrivilegeId ";
			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query;
			cmd.CommandType = CommandType.Text;
			DbHelper.AddParameter("@rolePrivilegeId", rolePrivilegeId, db, cmd);

			db.ExecuteNonQuery(cmd);
		}

		/// <summary>
		/// Physically deletes the listed privileges from one role within one tenant, or within the
		/// global scope when tenantId is empty. Status is not checked, so inactive links are
		/// deleted as well; an empty privilegeIds array leaves only IN ('') in the clause.
		/// </summary>
		public void DeletePrivilegesForRole(string tenantId, string roleId, string[] privilegeIds)
		{
			var query = new StringBuilder();
			query.Append("Delete from RolePrivileges where RolePrivilege_RoleID=@roleId and RolePrivilege_PrivilegeID in (" + GetInClausePlaceholders("@privilegeIds", privilegeIds) + ") ");
			query.Append(string.IsNullOrEmpty(tenantId) ? " and RolePrivilege_TenantID is null " : " and RolePrivilege_TenantID=@tenantId ");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			DbHelper.AddParameter("@roleId", roleId, db, cmd);
			if (!string.IsNullOrEmpty(tenantId))
			{
				DbHelper.AddParameter("@tenantId", tenantId, db, cmd);
			}
			AddInClauseParameters("@privilegeIds", privilegeIds, db, cmd);
			db.ExecuteNonQuery(cmd);
		}

		/// <summary>
		/// Active links matching both a role list and a privilege list, for one tenant or the
		/// global scope, keyed by RolePrivilege_ID.
		/// </summary>
		public Dictionary<string, RolePrivilege> GetPrivilegesForRolesAndPrivileges(string tenantId, string[] roleIds, string[] privilegeIds)
		{
			var query = new StringBuilder();
			query.Append("select RP.*,DS.DataScope_Name from RolePrivileges RP ");
			query.Append(" left outer join DataScope DS on DS.DataScope_ID=RP.RolePrivilege_DataScopeID ");
			query.Append(" where RP.RolePrivilege_Status=1 and RP.RolePrivilege_RoleID in (" + GetInClausePlaceholders("@roleIds", roleIds) + ") and RP.RolePrivilege_PrivilegeID in (" + GetInClausePlaceholders("@privilegeIds", privilegeIds) + ")");
			query.Append(string.IsNullOrEmpty(tenantId) ? " and RP.RolePrivilege_TenantID is Null " : " and RP.RolePrivilege_TenantID = @tenantId ");

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query.ToString();
			cmd.CommandType = CommandType.Text;
			DbHelper.AddNullableStringParameter("@tenantId", tenantId, db, cmd);
			AddInClauseParameters("@roleIds", roleIds, db, cmd);
			AddInClauseParameters("@privilegeIds", privilegeIds, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				var privileges = new Dictionary<string, RolePrivilege>();

				while (dataReader.Read())
				{
					var privilege = GetRolePrivilegeFromReader(dataReader);
					if (privilege != null && !privileges.ContainsKey(privilege.Id))
					{
						privileges.Add(privilege.Id, privilege);
					}
				}
				return privileges;
			}
		}

		/// <summary>
		/// Updates one link by RolePrivilege_ID and returns that id when at least one row changed,
		/// or an empty string when no row had that id. Status defaults to true when null.
		/// </summary>
		public string UpdateRolePrivilege(RolePrivilege rolePrivilege)
		{
			const string query = "Update RolePrivileges set RolePrivilege_DataScopeID=@dataScopeId,RolePrivilege_UpdatedBy=@updatedBy,RolePrivilege_UpdatedOn=GETDATE(),RolePrivilege_Status=@status where RolePrivilege_ID=@rolePrivilegeId ";

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			var cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query;
			cmd.CommandType = CommandType.Text;
			DbHelper.AddNullableStringParameter("@dataScopeId", rolePrivilege.DataScopeId, db, cmd, true);
			DbHelper.AddParameter("@rolePrivilegeId", rolePrivilege.Id, db, cmd);
			DbHelper.AddParameter("@updatedBy", UserIdentity.UserId, db, cmd);
			DbHelper.AddParameter("@status", rolePrivilege.Status ?? true, db, cmd);

			if (Convert.ToInt32(db.ExecuteNonQuery(cmd)) <= 0)
			{
				return string.Empty;
			}
			return rolePrivilege.Id;
		}

		/// <summary>
		/// True when the role has at least one active link in any tenant; no tenant filter is
		/// applied.
		/// </summary>
		public bool CheckRoleHasPrivileges(string roleId)
		{
			string query = "Select COUNT(RolePrivilege_ID) from RolePrivileges where RolePrivilege_RoleID=@roleId and RolePrivilege_Status=1";

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query;
			cmd.CommandType = CommandType.Text;
			DbHelper.AddParameter("@roleId", roleId, db, cmd);

			int count = Convert.ToInt32(db.ExecuteScalar(cmd));
			return count > 0;
		}

		/// <summary>
		/// Counts links for the tenant, role and privilege regardless of status, so an inactive
		/// link still counts as a duplicate.
		/// </summary>
		public bool CheckDuplicateRolePrivilege(string tenantId, RolePrivilege rolePrivilege)
		{
			string query = "select Count(RolePrivilege_ID) from RolePrivileges where RolePrivilege_TenantID=@tenantId and RolePrivilege_RoleID=@roleId and RolePrivilege_PrivilegeID=@privilegeId";

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query;
			cmd.CommandType = CommandType.Text;
			DbHelper.AddParameter("@tenantId", tenantId, db, cmd);
			DbHelper.AddParameter("@privilegeId", rolePrivilege.PrivilegeId, db, cmd);
			DbHelper.AddParameter("@roleId", rolePrivilege.RoleId, db, cmd);
			int count = Convert.ToInt32(db.ExecuteScalar(cmd));
			return count > 0;
		}

		/// <summary>
		/// Privileges linked to any of the given features through active FeaturePrivileges rows.
		/// With an empty tenantId no tenant filter is added, so privileges of every tenant and the
		/// global ones are returned; a privilege tied to several features appears once.
		/// </summary>
		public Dictionary<string, Privilege> GetPrivilegeDetailsByFeatureIds(string[] featureIds, string tenantId)
		{
			string query = "select P.* from Privileges as P inner join FeaturePrivileges as FP on FP.FeaturePrivileges_PrivilegeCode = P.Privilege_ID and FP.FeaturePrivileges_FeatureCode in (" +
					GetInClausePlaceholders("@featureIds", featureIds) + ") and FP.FeaturePrivileges_Status = 1 and P.Privilege_Status = 1";
			if (!string.IsNullOrEmpty(tenantId))
			{
				query += " AND P.Privilege_TenantId = @tenantId";
			}

			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText = query;
			cmd.CommandType = CommandType.Text;
			DbHelper.AddNullableStringParameter("@tenantId", tenantId, db, cmd, false);
			AddInClauseParameters("@featureIds", featureIds, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				var privileges = new Dictionary<string, Privilege>();
				while (dataReader.Read())
				{
					var privilege = GetPrivilegeDetailsFromReader(dataReader);
					if (!privileges.ContainsKey(privilege.Id))
					{
						privileges.Add(privilege.Id, privilege);
					}
				}
				return privileges;
			}
		}

		/// <summary>
		/// Active privileges that active RoleAssignablePrivilege rows mark as assignable to the
		/// role, with no tenant filter, keyed by Privilege_ID.
		/// </summary>
		public Dictionary<string, Privilege> GetDefaultAssignablePrivilegesForRole(string roleId)
		{
			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand cmd = db.DbProviderFactory.CreateCommand();
			cmd.CommandText =
			   "SELECT P.* from Privileges P INNER JOIN RoleAssignablePrivilege RAP ON P.Privilege_ID = RAP.RoleAssignablePrivilege_PrivilegeId AND P.Privilege_Status= 1 AND RAP.RoleAssignablePrivilege_Status = 1 WHERE RAP.RoleAssignablePrivilege_RoleId = @roleId";
			cmd.CommandType = CommandType.Text;
			DbHelper.AddParameter("@roleId", roleId, db, cmd);

			using (IDataReader dataReader = db.ExecuteReader(cmd))
			{
				var rolePrivileges = new Dictionary<string, Privilege>();
				while (dataReader.Read())
				{
					var rolePrivilege = GetPrivilegeDetailsFromReader(dataReader);
					if (!rolePrivileges.ContainsKey(rolePrivilege.Id))
					{
						rolePrivileges.Add(rolePrivilege.Id, rolePrivilege);
					}
				}
				return rolePrivileges;
			}
		} 

	}
}

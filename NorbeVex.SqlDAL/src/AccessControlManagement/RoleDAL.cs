/*
 * Stores and reads role records and user-to-role assignments with parameterized SQL text commands
 * that are built per call from the Database factory. Roles whose tenant code is null count as
 * global. User-role rows can have tenant mappings that record a stratified tenant and the tenant
 * that assigned the role, and many queries filter or group on those two columns. Variable-length
 * IN lists are named by GetInClauseParameterNames and filled by AddInClauseParameters, so the two
 * must get the same prefix and the same values. Several multi-row writes run inside ReadCommitted
 * TransactionScopes so that all rows commit together or none do, and role-id lists read for a user
 * pass through GetActiveRoleIds to keep only active roles.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Transactions;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.AccessControlManagement;

#endregion

namespace NorbeVex.SqlDAL.AccessControlManagement
{
    /// <summary>
    /// Has no fields. All state is in the database, plus UserIdentity.UserId, which is read
    /// whenever a row is written so it can fill the created-by and updated-by columns.
    /// </summary>
    public class RoleDAL : IRoleDAL
    {
        #region Connection Strings

        /// <summary>
        /// Connection name for the user-role and mapping queries. It returns the same name as
        /// GetNorbeVexConnectionStringName, so both groups of queries currently use one configured
        /// connection.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Connection name for the Roles, DefaultRoles and RoleService queries. Keep it separate
        /// from GetConnectionStringName if those tables may ever move to their own database.
        /// </summary>
        private static string GetNorbeVexConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        #endregion

        #region Common functionalities

        /// <summary>
        /// Maps the current row of a Roles query into a Role. It needs every Role_* column it
        /// indexes, so callers must select all role columns, as the "select *" and "R.*" queries
        /// do.
        /// </summary>
        private static Role GetRoleDetailsFromReader(IDataReader dataReader)
        {
            // A null column reads as DBNull, and its ToString is an empty string, so missing text
            // columns become "" rather than null.
            Role role = new Role
                {
                    RoleId = dataReader["Role_ID"].ToString(),
                    RoleName = dataReader["Role_Name"].ToString(),
                    Description = dataReader["Role_Description"].ToString(),
                    TenantId = dataReader["Role_TenantCode"].ToString(),
                    CreatedBy = dataReader["Role_CreatedBy"].ToString(),
                    UpdatedBy = dataReader["Role_UpdatedBy"].ToString()
                };
            // A role is global when its tenant code is null or empty. This matches AddRole, which
            // writes DBNull for an empty TenantId.
            role.IsGlobal = string.IsNullOrEmpty(role.TenantId);
            // Status is parsed from the column's text with Convert.ToBoolean, so the value must
            // print as "True" or "False" (invariant culture), which is how a bit column reads.
            role.Status = Convert.ToBoolean(dataReader["Role_Status"].ToString(), CultureInfo.InvariantCulture);
            // Dates are parsed only when the column text is non-empty, so a null CreatedOn or
            // UpdatedOn leaves the Role's property unset instead of throwing in
            // Convert.ToDateTime.
            if (!string.IsNullOrEmpty(dataReader["Role_CreatedOn"].ToString()))
            {
                role.CreatedOn = Convert.ToDateTime(dataReader["Role_CreatedOn"]);
            }

            if (!string.IsNullOrEmpty(dataReader["Role_UpdatedOn"].ToString()))
            {
                role.UpdatedOn = Convert.ToDateTime(dataReader["Role_UpdatedOn"]);
            }
            return role;
        }

        private static List<Role> GetRoleDetails(string tenantCode, bool filterActive)
        {
            // Set the Command text.
            StringBuilder commandText = new StringBuilder("select * from roles where ");
            // A null tenant code cannot be matched with "=", so the global case uses "is null" and
            // adds no parameter.
            commandText.Append(string.IsNullOrEmpty(tenantCode)
                                   ? " Role_TenantCode is null"
                                   : " Role_TenantCode=@tenantCode");
            if (filterActive)
            {
                commandText.Append(" and Role_Status = 1 ");
            }
            commandText.Append(" order by Role_Name ");
            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            // The parameter is added only in the branch whose SQL text references @tenantCode. The
            // text and the parameter list have to match.
            if (!string.IsNullOrEmpty(tenantCode))
            {
                DbHelper.AddParameter("@tenantCode", tenantCode, database, dbCommand);
            }
            var rolesDetail = new List<Role>();
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    rolesDetail.Add(GetRoleDetailsFromReader(dataReader));
                }
                return rolesDetail;
            }
        }

        /// <summary>
        /// Returns true when the user already holds at least one of the given roles. Only role rows
        /// that have a tenant mapping are counted, because of the inner join with UserRoleTenant.
        /// With a tenantId, the matching mapping must also have that stratified tenant. An empty or
        /// null role array becomes "IN (NULL)", matches nothing, and yields false.
        /// </summary>
        public bool CheckDuplicateUserRoleForRoles(string userIdentifier, string[] roleIdentifiers, string tenantId)
        {
            // Check Duplicate for same user with the same roles.
            StringBuilder commandText = new StringBuilder();
            commandText.Append("Select Count(UR.UserRole_ID) from UserRoles as UR inner join UserRoleTenant as URT on UR.UserRole_ID = URT.UserRoleTenant_UserRoleId where UR.UserRole_UserID=@userId and UR.UserRole_RoleID in (" + GetInClauseParameterNames("@roleIdItem", roleIdentifiers) + ")");
            if (!string.IsNullOrEmpty(tenantId))
            {
                commandText.Append(" and URT.UserRoleTenant_StratifiedTenantId = @tenantId");
            }
            Database database =
                CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userIdentifier, database, dbCommand);
            AddInClauseParameters("@roleIdItem", roleIdentifiers, database, dbCommand);
            if (!string.IsNullOrEmpty(tenantId))
            {
                DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            }
            // COUNT returns an int, so the scalar is unboxed directly; any count above zero counts
            // as a duplicate.
            return (int)database.ExecuteScalar(dbCommand) > 0;
        }

        /// <summary>
        /// Returns true when any of the given users already has a UserRoles row for this role,
        /// whatever that row's status and whether or not it has a tenant mapping.
        /// </summary>
        public bool CheckDuplicateUserRoleForUsers(string[] userIdentifiers, string roleIdentifier)
        {
            // Check Duplicate for different users with the same role.
            StringBuilder commandText = new StringBuilder();
            commandText.Append("select Count(UserRole_ID) from UserRoles where UserRole_RoleID=@roleId and UserRole_UserID in (" + GetInClauseParameterNames("@userIdItem", userIdentifiers) + ")");
            Database database =
                CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@roleId", roleIdentifier, database, dbCommand);
            AddInClauseParameters("@userIdItem", userIdentifiers, database, dbCommand);
            return (int)database.ExecuteScalar(dbCommand) > 0;
        }

        /// <summary>
        /// Inserts one active UserRoles row stamped with GETDATE() and the current
        /// UserIdentity.UserId. Each call builds its own Database and command. The AddUsersToRole
        /// and AddUserToRoles loops call it inside a TransactionScope so their inserts commit
        /// together.
        /// </summary>
        private static void InsertUserRole(string userId, string roleId)
        {
            // Insert user role.
            var commandText = new StringBuilder();
            // The rowlock table hint asks SQL Server to lock at row level for the insert.
            commandText.Append("Insert into UserRoles With (rowlock) (UserRole_UserID,UserRole_RoleID,UserRole_CreatedBy,UserRole_CreatedOn,UserRole_Status)");
            commandText.Append(" values (@userId, @roleId, @createdBy, GETDATE(), 1);");
            Database database =
                CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            DbHelper.AddParameter("@roleId", roleId, database, dbCommand);
            DbHelper.AddParameter("@createdBy", UserIdentity.UserId, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Searches roles by a name fragment. When tenantCodes is non-empty, results are limited to
        /// global roles plus roles of the listed tenants. When tenantCodes is null or empty, no
        /// tenant filter is applied and roles of every tenant match. Results are sorted by name.
        /// </summary>
        private static List<Role> SearchRoles(string roleName, string[] tenantCodes, bool filterActive)
        {
            // Set the Command text.
            StringBuilder commandText = new StringBuilder("select * from Roles WHERE 1=1 ");
            // The "1=1" seed lets every optional filter start with " AND " no matter which earlier
            // filters were added.
            if (tenantCodes != null && tenantCodes.Length > 0)
            {
                // Global roles (null tenant code) are always included next to the listed tenants.
                // For example, {"T1","T2"} gives "(Role_TenantCode is null or Role_TenantCode in
                // (@tenantCodeItem0,@tenantCodeItem1))".
                commandText.Append(" AND (Role_TenantCode is null or Role_TenantCode in (" + GetInClauseParameterNames("@tenantCodeItem", tenantCodes) + ")) ");
            }
            if (filterActive)
            {
                commandText.Append(" AND Role_Status = 1 ");
            }
            if (!string.IsNullOrEmpty(roleName))
            {
                // The fragment is matched as a substring by concatenating wildcards in SQL. Any %
                // or _ inside roleName also acts as a LIKE wildcard.
                commandText.Append(" AND Role_Name like '%' + @roleName + '%' ");
            }
            commandText.Append(" order by Role_Name ");

            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            // Called even when no tenant filter was written. A null array adds nothing and an
            // empty array adds no parameters, so the parameters still match the text.
            AddInClauseParameters("@tenantCodeItem", tenantCodes, database, dbCommand);
            if (!string.IsNullOrEmpty(roleName))
            {
                DbHelper.AddParameter("@roleName", roleName, database, dbCommand);
            }

            List<Role> rolesDetail = new List<Role>();
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    rolesDetail.Add(GetRoleDetailsFromReader(dataReader));
                }
            }
            return rolesDetail;
        }

        /// <summary>
        /// Deletes every row that refers to the role in RolePrivileges, RoleFeature, RoleSetting
        /// and UserRoles as one four-statement batch. PermanentDeleteRole runs this inside its
        /// transaction scope before removing the Roles row itself.
        /// </summary>
        private static void PermanentDeleteRoleChild(string roleId)
        {
            // Delete Role database commandText.
            var commandText = new StringBuilder();
            commandText.Append("delete from RolePrivileges where RolePrivilege_RoleID=@roleId; ");
            commandText.Append("delete from RoleFeature where RoleFeature_RoleID=@roleId; ");
            commandText.Append("delete from RoleSetting where RoleSetting_RoleID=@roleId; ");
            commandText.Append("delete from UserRoles where UserRole_RoleID=@roleId; ");
            Database database =
                CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@roleId", roleId, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        private static string GetInClauseParameterNames(string prefix, IEnumerable<string> values)
        {
            var parameterNames = new List<string>();
            if (values != null)
            {
                foreach (string value in values)
                {
                    // The value itself is not used here; only the count of items so far decides
                    // the suffix. That way the numbering matches the index used in
                    // AddInClauseParameters.
                    parameterNames.Add(prefix + parameterNames.Count.ToString(CultureInfo.InvariantCulture));
                }
            }
            return parameterNames.Count > 0 ? string.Join(",", parameterNames) : "NULL";
        }

        /// <summary>
        /// Adds one parameter per value, using the same prefix-plus-index names that
        /// GetInClauseParameterNames wrote into the SQL. Callers must pass the same prefix and a
        /// sequence that enumerates in the same order both times. Passing the same array, as every
        /// caller here does, meets that rule.
        /// </summary>
        private static void AddInClauseParameters(string prefix, IEnumerable<string> values, Database database, DbCommand dbCommand)
        {
            if (values == null)
            {
                return;
            }
            int index = 0;
            foreach (string value in values)
            {
                // A null element is sent as an empty string rather than DBNull. For example, the
                // array {null} used by SearchRolesInCurrentTenant with a null tenant code matches
                // tenant code "".
                DbHelper.AddParameter(prefix + index.ToString(CultureInfo.InvariantCulture), value ?? string.Empty, database, dbCommand);
                index++;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts one role with a caller-supplied Role_ID and returns that id when exactly one row
        /// was inserted, or an empty string otherwise. The database sets Role_CreatedOn, and the
        /// current UserIdentity.UserId becomes Role_CreatedBy.
        /// </summary>
        public string AddRole(Role roleDetail)
        {
            var commandText = new StringBuilder();
            commandText.Append("Insert into Roles(Role_ID,Role_Name,Role_Description,Role_TenantCode,Role_CreatedBy,Role_CreatedOn,Role_Status )");
            commandText.Append(" values (@id, @name, @description, @tenantCode, @createdBy, GETDATE(), @status)");

            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@id", roleDetail.RoleId, database, dbCommand);
            // The name is trimmed before it is stored, so RoleName must not be null or Trim throws
            // a NullReferenceException.
            DbHelper.AddParameter("@name", roleDetail.RoleName.Trim(), database, dbCommand);
            DbHelper.AddParameter("@description", roleDetail.Description, database, dbCommand);
            // An empty TenantId is stored as a database null, which is what the "is null" filters
            // and GetRoleDetailsFromReader treat as a global role.
            if (!string.IsNullOrEmpty(roleDetail.TenantId))
            {
                DbHelper.AddParameter("@tenantCode", roleDetail.TenantId, database, dbCommand);
            }
            else
            {
                DbHelper.AddParameter("@tenantCode", DBNull.Value, database, dbCommand);
            }
            DbHelper.AddParameter("@createdBy", UserIdentity.UserId, database, dbCommand);
            // A role without a status value is created active.
            DbHelper.AddParameter("@status", roleDetail.Status ?? true, database, dbCommand);
            int val = database.ExecuteNonQuery(dbCommand);
            if (val != 1)
            {
                return string.Empty;
            }
            return roleDetail.RoleId;
        }

        /// <summary>
        /// Inserts several roles with one reusable command. It uses the same column rules as
        /// AddRole but ignores the affected-row counts. The method opens no transaction scope of
        /// its own, so each row's insert stands on its own.
        /// </summary>
        public void AddRoles(List<Role> roles)
        {
            string commandText = "Insert into Roles(Role_ID,Role_Name,Role_Description,Role_TenantCode,Role_CreatedBy,Role_CreatedOn,Role_Status ) values (@id, @name, @description, @tenantCode, @createdBy, GETDATE(), @status)";
            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText;
            dbCommand.CommandType = CommandType.Text;
            foreach (Role roleDetail in roles)
            {
                // The parameters from the previous role are cleared before refilling. Without
                // this, adding "@id" again would leave two parameters with the same name on the
                // command.
                dbCommand.Parameters.Clear();
                DbHelper.AddParameter("@id", roleDetail.RoleId, database, dbCommand);
                DbHelper.AddParameter("@name", roleDetail.RoleName.Trim(), database, dbCommand);
                DbHelper.AddParameter("@description", roleDetail.Description, database, dbCommand);
                if (!string.IsNullOrEmpty(roleDetail.TenantId))
                {
                    DbHelper.AddParameter("@tenantCode", roleDetail.TenantId, database, dbCommand);
                }
                else
                {
                    DbHelper.AddParameter("@tenantCode", DBNull.Value, database, dbCommand);
                }
                DbHelper.AddParameter("@createdBy", UserIdentity.UserId, database, dbCommand);
                DbHelper.AddParameter("@status", roleDetail.Status ?? true, database, dbCommand);
                database.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Finds roles matching every criterion that is set in the search condition and returns
        /// them keyed by role id. It returns null for a null condition. If no criterion is set, the
        /// query becomes "where 1 = 1" and every role is returned.
        /// </summary>
        public Dictionary<string, Role> SearchRoleDetails(RoleDetailsSearchCondition roleDetailsSearchCondition)
        {
            if (roleDetailsSearchCondition == null)
            {
                return null;
            }
            // Set the Command text.
            var commandText = new StringBuilder("select * from roles WHERE ");
            var condition = new StringBuilder();
            // isAppend records whether a condition has already been written, so " AND " goes only
            // between conditions and never before the first one.
            bool isAppend = false;
            if (!string.IsNullOrEmpty(roleDetailsSearchCondition.RoleId))
            {
                condition.Append(" Role_ID = @roleId ");
                isAppend = true;
            }
            if (!string.IsNullOrEmpty(roleDetailsSearchCondition.RoleName))
            {
                condition.Append(isAppend ? " AND " : "");
                isAppend = true;
                condition.Append(" Role_Name = @name ");
            }
            // Empty RoleIds or RoleNames lists are skipped here. AddInClauseParameters adds
            // nothing for them later, so the parameters still match the text.
            if (roleDetailsSearchCondition.RoleIds != null && roleDetailsSearchCondition.RoleIds.Count > 0)
            {
                condition.Append(isAppend ? " AND " : "");
                isAppend = true;
                condition.Append(" Role_ID IN (" + GetInClauseParameterNames("@roleIdItem", roleDetailsSearchCondition.RoleIds) + ") ");
            }
            if (roleDetailsSearchCondition.RoleNames != null && roleDetailsSearchCondition.RoleNames.Count > 0)
            {
                condition.Append((isAppend ? " AND " : ""));
                isAppend = true;
                condition.Append(" Role_Name IN (" + GetInClauseParameterNames("@roleNameItem", roleDetailsSearchCondition.RoleNames) + ") ");
            }
            // With a tenant, IsGlobal true widens the match to include global roles. For example,
            // TenantId "T1" with IsGlobal true gives "(Role_TenantCode = @tenantCode OR
            // Role_TenantCode is null)".
            if (!string.IsNullOrEmpty(roleDetailsSearchCondition.TenantId))
            {
                condition.Append((isAppend ? " AND " : ""));
                isAppend = true;
                condition.Append(!roleDetailsSearchCondition.IsGlobal.HasValue || !roleDetailsSearchCondition.IsGlobal.Value // Search for roles created by selected tenant
                    ? " Role_TenantCode = @tenantCode "
                    : " (Role_TenantCode = @tenantCode OR Role_TenantCode is null) "); // Search for roles created by selected tenant and global
            }
            else if (roleDetailsSearchCondition.IsGlobal.HasValue && roleDetailsSearchCondition.IsGlobal.Value)
            {
                condition.Append( (isAppend ? " AND " : ""));
                isAppend = true;
                condition.Append(" Role_TenantCode is null ");
            }

            // A Status of true or null adds no status filter, so active and inactive roles both
            // match. Only an explicit false narrows the search to inactive roles.
            if (roleDetailsSearchCondition.Status.HasValue && !roleDetailsSearchCondition.Status.Value ) // Only when roleDetailsSearchCondition.Status is set to "false", Status(true or false) must be included in search condition
            {
                condition.Append((isAppend ? " AND " : ""));
                isAppend = true;
                condition.Append(" Role_Status = 0 ");
            }

            commandText.Append(condition.Length > 0 ? condition.ToString() : " 1 = 1 ");
            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            // Parameters are added under the same conditions that wrote their names into the SQL
            // above. Any new criterion needs both halves.
            if (!string.IsNullOrEmpty(roleDetailsSearchCondition.RoleId))
            {
                DbHelper.AddParameter("@roleId", roleDetailsSearchCondition.RoleId, database, dbCommand);
            }
            if (!string.IsNullOrEmpty(roleDetailsSearchCondition.RoleName))
            {
                DbHelper.AddParameter("@name", roleDetailsSearchCondition.RoleName, database, dbCommand);
            }
            AddInClauseParameters("@roleIdItem", roleDetailsSearchCondition.RoleIds, database, dbCommand);
            AddInClauseParameters("@roleNameItem", roleDetailsSearchCondition.RoleNames, database, dbCommand);
            if (!string.IsNullOrEmpty(roleDetailsSearchCondition.TenantId))
            {
                DbHelper.AddParameter("@tenantCode", roleDetailsSearchCondition.TenantId, database, dbCommand);
            }
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                Dictionary<string, Role> rolesDetail = new Dictionary<string, Role>();
                while (dataReader.Read())
                {
                    var role = GetRoleDetailsFromReader(dataReader);
                    // Only the first row seen for a role id is kept. Adding a second row with the
                    // same key would make Dictionary.Add throw.
                    if (!rolesDetail.ContainsKey(role.RoleId))
                    {
                        rolesDetail.Add(role.RoleId, role);
                    }
                }
                return rolesDetail;
            }
        }

        /// <summary>
        /// Returns true when another role already uses roleName. With tenantCode, only that
        /// tenant's roles and global roles are checked. Without it, roles of every tenant are
        /// checked. A non-empty roleId leaves that role out of the check, so an update does not
        /// clash with the role's own current name.
        /// </summary>
        public bool CheckDuplicateRoleName(string roleName, string tenantCode, string roleId)
        {
            // Check Duplicate Role Name.
            StringBuilder commandText = new StringBuilder();
            // The name is compared as given. AddRole and UpdateRole trim the name before they
            // store it.
            commandText.Append("Select Count(Role_ID) from Roles where role_Name=@name ");
            if (!string.IsNullOrEmpty(tenantCode))
            {
                commandText.Append(" and (Role_TenantCode=@tenantCode OR Role_TenantCode is null)");
            }
            if (!string.IsNullOrEmpty(roleId))
            {
                commandText.Append(" AND Role_Id <> @roleId");
            }
            Database database =
                CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@name", roleName, database, dbCommand);
            if (!string.IsNullOrEmpty(tenantCode))
            {
                DbHelper.AddParameter("@tenantCode", tenantCode, database, dbCommand);
            }
            if (!string.IsNullOrEmpty(roleId))
            {
                DbHelper.AddParameter("@roleId", roleId, database, dbCommand);
            }
            return (int)database.ExecuteScalar(dbCommand) > 0;
        }

        /// <summary>
        /// Overwrites the name (trimmed), description and status of the role with RoleId, and
        /// stamps Role_UpdatedOn and Role_UpdatedBy. It returns the id when exactly one row
        /// changed, or an empty string when, for example, no role has that id. The tenant code
        /// cannot be changed through this method.
        /// </summary>
        public string UpdateRole(Role roleDetail)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("Update Roles set Role_UpdatedBy=@updatedBy, Role_UpdatedOn=GETDATE(),Role_Name = @roleName, ").Append(
                    " Role_Description = @description, Role_Status = @status  where Role_ID=@id ");
            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@id", roleDetail.RoleId, database, dbCommand);
            DbHelper.AddParameter("@roleName", roleDetail.RoleName.Trim(), database, dbCommand);
            DbHelper.AddParameter("@description", roleDetail.Description, database, dbCommand);
            DbHelper.AddParameter("@updatedBy", UserIdentity.UserId, database, dbCommand);
            // As in AddRole, a missing status is written as active.
            DbHelper.AddParameter("@status", roleDetail.Status ?? true, database, dbCommand);
            int val = database.ExecuteNonQuery(dbCommand);
            if (val != 1)
            {
                return string.Empty;
            }
            return roleDetail.RoleId;
        }

        /// <summary>
        /// Hard-deletes a role and its dependent rows as one unit. An empty tenantCode matches only
        /// a global role with that id, and a given tenantCode matches only that tenant's role.
        /// </summary>
        public void PermanentDeleteRole(string tenantCode, string roleIdentifier)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("Delete  from Roles where Role_ID = @id and ");
            commandText.Append(!string.IsNullOrEmpty(tenantCode) ? "Role_TenantCode=@tenantCode;" : "Role_TenantCode is null;");
            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@id", roleIdentifier, database, dbCommand);
            if (!string.IsNullOrEmpty(tenantCode))
            {
                DbHelper.AddParameter("@tenantCode", tenantCode, database, dbCommand);
            }
            TransactionOptions transactionOptions = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
            // If anything inside the scope throws, Dispose runs without Complete and the child
            // deletes are rolled back together with the role delete.
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
            {
                // The rows that refer to the role are removed before the Roles row, inside the
                // same ambient transaction.
                PermanentDeleteRoleChild(roleIdentifier);
                database.ExecuteNonQuery(dbCommand);
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Soft-deletes a role by setting Role_Status to 0. Privileges, features, settings and user
        /// assignments stay in place. The tenant filter works as in PermanentDeleteRole, so a call
        /// whose tenant does not match changes no rows and raises no error.
        /// </summary>
        public void DeleteRole(string tenantCode, string roleIdentifier)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("Update Roles Set Role_Status = 0 where Role_ID = @id and ");
            commandText.Append(!string.IsNullOrEmpty(tenantCode) ? "Role_TenantCode=@tenantCode;" : "Role_TenantCode is null;");
            Database database =
                CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@id", roleIdentifier, database, dbCommand);
            if (!string.IsNullOrEmpty(tenantCode))
            {
                DbHelper.AddParameter("@tenantCode", tenantCode, database, dbCommand);
            }
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Returns the role with the given id, whatever its status or tenant, or null when no row
        /// matches. Only the first row is read.
        /// </summary>
        public Role GetRoleDetailsByRoleId(string roleId)
        {
            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = "select * from roles  where Role_ID = @roleId";
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@roleId", roleId, database, dbCommand);
            Role roleDetail = null;
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    roleDetail = GetRoleDetailsFromReader(dataReader);
                }
            }
            return roleDetail;
        }

        /// <summary>
        /// True when a role with this id exists and has Role_Status = 1. An inactive or unknown id
        /// gives false.
        /// </summary>
        public bool CheckRoleIsActive(string roleId)
        {
            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = "SELECT COUNT(*) FROM Roles WHERE Role_ID=@roleId AND Role_Status=1";
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@roleId", roleId, database, dbCommand);
            return Convert.ToInt16(database.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) > 0;
        }

        /// <summary>
        /// Returns the ids of all active rows in DefaultRoles, or an empty array if none exist.
        /// </summary>
        public string[] GetAllDefaultRoles()
        {
            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = "select DefaultRole_ID from DefaultRoles where DefaultRole_Status=1;";
            dbCommand.CommandType = CommandType.Text;
            List<string> roleId = new List<string>();
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    roleId.Add(dataReader["DefaultRole_ID"].ToString());
                }
            }
            return roleId.ToArray();
        }

        /// <summary>
        /// Active roles owned by the tenant. Global roles are not included, because GetRoleDetails
        /// filters on the exact tenant code.
        /// </summary>
        public List<Role> GetTenantRoleDetails(string tenantCode)
        {
            return GetRoleDetails(tenantCode, true);
        }

        /// <summary>
        /// All roles owned by the tenant, active and inactive.
        /// </summary>
        public List<Role> GetAllTenantRoleDetails(string tenantCode)
        {
            return GetRoleDetails(tenantCode, false);
        }

        /// <summary>
        /// Active global roles: the empty string sends GetRoleDetails down its "is null" branch.
        /// </summary>
        public List<Role> GetGlobalRoleDetails()
        {
            return GetRoleDetails(string.Empty, true);
        }

        public List<Role> GetAllGlobalRoleDetails()
        {
            return GetRoleDetails(string.Empty, false);
        }

        /// <summary>
        /// Returns the ids of active users who hold this role through an active assignment. The
        /// result is null when the role is missing or inactive, and an empty array when the role is
        /// active but has no such users, so callers can tell the two cases apart. It makes two
        /// round trips: CheckRoleIsActive first, then the user query.
        /// </summary>
        public string[] GetUsersInRole(string roleIdentifier)
        {
            if (!CheckRoleIsActive(roleIdentifier))
            {
                return null;
            }
            StringBuilder commandText = new StringBuilder();
            commandText.Append("select UR.UserRole_UserID from UserRoles UR");
            commandText.Append(" inner join UserDetails U on UR.UserRole_UserId=U.User_UserID and U.User_Status =1 ");
            commandText.Append(" where UR.UserRole_RoleID=@roleid and UR.UserRole_Status=1");
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@roleId", roleIdentifier, database, dbCommand);
            List<string> usersId = new List<string>();
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    usersId.Add(dataReader["UserRole_UserID"].ToString());
                }
            }
            return usersId.ToArray();
        }

        /// <summary>
        /// Returns, for one user, the active role assignments made by the given assigning tenant,
        /// grouped as stratified tenant id mapped to role ids. Only active users, active UserRoles
        /// rows and active mappings count. Rows are read in descending stratified tenant order.
        /// </summary>
        public Dictionary<string, List<string>> GetUsersInRoleTenantByStratification(string userId, string roleAssigningTenantId)
        {
            // Search condition related to tenant stratification
            var sbWhere = new StringBuilder();            
            sbWhere.Append("SELECT UR.UserRole_RoleID, URT.UserRoleTenant_StratifiedTenantId from UserRoles UR ");
            sbWhere.Append("INNER JOIN UserRoleTenant URT on UR.UserRole_ID = URT.UserRoleTenant_UserRoleId ");
            sbWhere.Append("INNER JOIN UserDetails U on UR.UserRole_UserId=U.User_UserID and U.User_Status = 1 ");
            sbWhere.Append("WHERE URT.UserRoleTenant_Status = 1 AND URT.UserRoleTenant_RoleAssigningTenantId = @assignTenantId ");
            sbWhere.Append("AND UR.UserRole_UserID = @userId AND UR.UserRole_Status = 1 ");
            sbWhere.Append("ORDER BY UserRoleTenant_StratifiedTenantId DESC ");

            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            var dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbWhere.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            DbHelper.AddParameter("@assignTenantId", roleAssigningTenantId, database, dbCommand);
            using (var dataReader = database.ExecuteReader(dbCommand))
            {
                var roles = new Dictionary<string, List<string>>();
                while (dataReader.Read())
                {
                    var stratifiedTenantId = dataReader["UserRoleTenant_StratifiedTenantId"].ToString();
                    var roleId = dataReader["UserRole_RoleID"].ToString();
                    // The list for a stratified tenant is created the first time that tenant
                    // appears. Later rows append to it, so a tenant with two roles gives one key
                    // with two ids.
                    if (!roles.ContainsKey(stratifiedTenantId))
                    {
                        roles.Add(stratifiedTenantId, new List<string>());
                    }
                    roles[stratifiedTenantId].Add(roleId);
                }
                return roles;
            }
        }

        /// <summary>
        /// Returns the active users who hold one role through an active mapping for the given
        /// stratified tenant, made by the given assigning tenant. Unlike the two-argument overload,
        /// this query does not check whether the role itself is active.
        /// </summary>
        public string[] GetUsersInRoleByTenantStratification(string roleId, string stratifiedTenantId, string roleAssigningTenantId)
        {
            // Search condition related to tenant stratification
            var sbWhere = new StringBuilder();            
            sbWhere.Append("SELECT UR.UserRole_UserID from UserRoles UR ");
            sbWhere.Append("INNER JOIN UserRoleTenant URT on UR.UserRole_ID = URT.UserRoleTenant_UserRoleId ");
            sbWhere.Append("INNER JOIN UserDetails U on UR.UserRole_UserId=U.User_UserID and U.User_Status = 1 ");
            sbWhere.Append("WHERE UR.UserRole_RoleID = @roleId and UR.UserRole_Status= 1 ");
            sbWhere.Append("and URT.UserRoleTenant_Status = 1 and URT.UserRoleTenant_StratifiedTenantId = @stratTenantId ");
            sbWhere.Append("AND URT.UserRoleTenant_RoleAssigningTenantId = @assignTenantId");

            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            var dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbWhere.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@roleId", roleId, database, dbCommand);
            DbHelper.AddParameter("@stratTenantId", stratifiedTenantId, database, dbCommand);
            DbHelper.AddParameter("@assignTenantId", roleAssigningTenantId, database, dbCommand);
            using (var dataReader = database.ExecuteReader(dbCommand))
            {
                var userInRole = new List<string>();
                while (dataReader.Read())
                {
                    userInRole.Add(dataReader["UserRole_UserID"].ToString());
                }
                return userInRole.ToArray();
            }
        }

        /// <summary>
        /// Returns the active users who hold an active role through an active mapping for the given
        /// stratified tenant, whichever tenant made the assignment. If the role is inactive, the
        /// join removes every row and the result is an empty array.
        /// </summary>
        public string[] GetUsersInRoleByTenantStratification(string roleIdentifier, string tenantId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT  UR.UserRole_UserID from UserRoles UR ");
            commandText.Append("INNER JOIN UserRoleTenant URT on UR.UserRole_ID = URT.UserRoleTenant_UserRoleId ");
            commandText.Append("INNER JOIN UserDetails U on UR.UserRole_UserId=U.User_UserID and U.User_Status = 1 ");
            commandText.Append("INNER JOIN Roles R on UR.UserRole_RoleID=R.Role_ID and R.Role_Status = 1 ");
            commandText.Append("WHERE UR.UserRole_RoleID = @roleId and UR.UserRole_Status= 1 ");
            commandText.Append(" and URT.UserRoleTenant_Status = 1 and URT.UserRoleTenant_StratifiedTenantId = @tenantId ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@roleId", roleIdentifier, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                List<string> usersId = new List<string>();
                while (dataReader.Read())
                {
                    usersId.Add(dataReader["UserRole_UserID"].ToString());
                }
                return usersId.ToArray();
            }
        }
        /// <summary>
        /// For several roles, maps each role id to its active users under the given stratified
        /// tenant. Only active roles, users, user-role rows and mappings count. Roles with no
        /// matching users get no key. A null or empty role array becomes "IN (NULL)" and returns an
        /// empty dictionary.
        /// </summary>
        public Dictionary<string, List<string>> GetUsersInRoleByTenantStratification(string[] roleIdentifiers, string tenantId)
        {
            // Set the Command text.
            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT UR.UserRole_RoleID, UR.UserRole_UserID from UserRoles UR ");
            commandText.Append(" INNER JOIN UserRoleTenant URT on UR.UserRole_ID = URT.UserRoleTenant_UserRoleId ");
            commandText.Append(" INNER JOIN UserDetails U on UR.UserRole_UserId=U.User_UserID and U.User_Status = 1 ");
            commandText.Append(" INNER JOIN Roles R on UR.UserRole_RoleID=R.Role_ID and R.Role_Status = 1 ");
            commandText.Append(" WHERE UR.UserRole_RoleID IN(" + GetInClauseParameterNames("@roleIdItem", roleIdentifiers) + ") and UR.UserRole_Status = 1 ");
            commandText.Append(" and URT.UserRoleTenant_Status = 1 and URT.UserRoleTenant_StratifiedTenantId = @tenantId ");
            commandText.Append(" Order by UserRole_RoleID ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            AddInClauseParameters("@roleIdItem", roleIdentifiers, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                var usersInRole = new Dictionary<string, List<string>>();
                while (dataReader.Read())
                {
                    // The role id is read from the reader three times. Every read gives the same
                    // text, so the key check, the creation and the append all hit one entry.
                    if (!usersInRole.ContainsKey(dataReader["UserRole_RoleID"].ToString()))
                    {
                        usersInRole.Add(dataReader["UserRole_RoleID"].ToString(), new List<string>());
                    }
                    usersInRole[dataReader["UserRole_RoleID"].ToString()].Add(dataReader["UserRole_UserID"].ToString());
                }
                return usersInRole;
            }
        }

        /// <summary>
        /// Same grouping as the two-argument overload, further limited to mappings made by
        /// roleAssigningTenantId. This overload does not join Roles, so inactive roles can appear
        /// as keys.
        /// </summary>
        public Dictionary<string, List<string>> GetUsersInRoleByTenantStratification(string[] roleIdentifiers, string stratifiedTenantId, string roleAssigningTenantId)
        {
            // Set the Command text.
            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT UR.UserRole_RoleID, UR.UserRole_UserID from UserRoles UR ");
            commandText.Append(" INNER JOIN UserRoleTenant URT on UR.UserRole_ID = URT.UserRoleTenant_UserRoleId ");
            commandText.Append(" INNER JOIN UserDetails U on UR.UserRole_UserId=U.User_UserID and U.User_Status = 1 ");
            commandText.Append(" WHERE UR.UserRole_RoleID IN(" + GetInClauseParameterNames("@roleIdItem", roleIdentifiers) + ") and UR.UserRole_Status = 1 ");
            commandText.Append(" and URT.UserRoleTenant_Status = 1 and URT.UserRoleTenant_StratifiedTenantId = @stratifiedTenantId ");
            commandText.Append(" AND URT.UserRoleTenant_RoleAssigningTenantId=@roleAssigningTenantId ");
            commandText.Append(" Order by UserRole_RoleID ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            AddInClauseParameters("@roleIdItem", roleIdentifiers, database, dbCommand);
            DbHelper.AddParameter("@stratifiedTenantId", stratifiedTenantId, database, dbCommand);
            DbHelper.AddParameter("@roleAssigningTenantId", roleAssigningTenantId, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                var usersInRole = new Dictionary<string, List<string>>();
                while (dataReader.Read())
                {
                    if (!usersInRole.ContainsKey(dataReader["UserRole_RoleID"].ToString()))
                    {
                        usersInRole.Add(dataReader["UserRole_RoleID"].ToString(), new List<string>());
                    }
                    usersInRole[dataReader["UserRole_RoleID"].ToString()].Add(dataReader["UserRole_UserID"].ToString());
                }
                return usersInRole;
            }
        }

        /// <summary>
        /// Returns the active users who hold this active role and have an active membership in
        /// tenantId. The tenant comes from the user's Membership row, not from a role-tenant
        /// mapping.
        /// </summary>
        public string[] GetUsersInRole(string roleIdentifier, string tenantId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("select  UR.UserRole_UserID from UserRoles UR");
            commandText.Append(" inner join UserDetails U on UR.UserRole_UserId=U.User_UserID and U.User_Status =1 ");
            commandText.Append(" inner join Membership M on M.Membership_ID = U.User_MembershipID and M.Membership_Status = 1 and M.Membership_TenantID = @tenantId ");
            commandText.Append(" inner join Roles R on UR.UserRole_RoleID=R.Role_ID and R.Role_Status =1 ");
            commandText.Append(" where UR.UserRole_RoleID=@roleid and UR.UserRole_Status=1");
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@roleid", roleIdentifier, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            var usersId = new List<string>();
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    usersId.Add(dataReader["UserRole_UserID"].ToString());
                }
                return usersId.ToArray();
            }
        }

        /// <summary>
        /// Multi-role form of GetUsersInRole(roleId, tenantId). There is no DISTINCT, so a user
        /// holding two of the listed roles appears twice in the array. An empty or null role array
        /// gives an empty result.
        /// </summary>
        public string[] GetUsersInRoles(string[] roleIdentifier, string tenantId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("select  UR.UserRole_UserID from UserRoles UR");
            commandText.Append(" inner join UserDetails U on UR.UserRole_UserId=U.User_UserID and U.User_Status =1 ");
            commandText.Append(" inner join Membership M on M.Membership_ID = U.User_MembershipID and M.Membership_Status = 1 and M.Membership_TenantID = @tenantId ");
            commandText.Append(" inner join Roles R on UR.UserRole_RoleID=R.Role_ID and R.Role_Status =1 ");
            commandText.Append(" where UR.UserRole_RoleID in (" + GetInClauseParameterNames("@roleIdItem", roleIdentifier) + ") and UR.UserRole_Status=1");
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            AddInClauseParameters("@roleIdItem", roleIdentifier, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            var usersId = new List<string>();
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    usersId.Add(dataReader["UserRole_UserID"].ToString());
                }
                return usersId.ToArray();
            }
        }

        /// <summary>
        /// Gives each listed user the role. All inserts share one ReadCommitted transaction, so one
        /// failing insert rolls back the whole batch. A null userIdentifiers array throws in the
        /// foreach before anything is written.
        /// </summary>
        public void AddUsersToRole(string[] userIdentifiers, string roleIdentifier)
        {
            TransactionOptions transactionOptions =
                new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
            {
                foreach (string userId in userIdentifiers)
                {
                    InsertUserRole(userId, roleIdentifier);
                }
                scope.Complete();
            }
        }

        /// <summary>
        /// Like the two-argument overload, but each user also gets a role-tenant mapping through
        /// the ITenantDetailsDAL implementation from DALImplementationFactory. Both writes for
        /// every user run in one transaction scope, so a failure undoes every user row and every
        /// mapping.
        /// </summary>
        public void AddUsersToRole(string[] userIdentifiers, string roleIdentifier, string tenantIdentifier)
        {
            TransactionOptions transactionOptions = new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
            ITenantDetailsDAL tenantDAL = (ITenantDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(ITenantDetailsDAL));
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
            {
                foreach (string userId in userIdentifiers)
                {
                    // The user-role row is written before the mapping call for the same user and
                    // role. That call receives only the user, role and tenant ids, not the new
                    // row's key.
                    InsertUserRole(userId, roleIdentifier);
                    tenantDAL.InsertUserRoleTenantMapping(userId, roleIdentifier, tenantIdentifier);
                }
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Gives one user several roles in a single transaction. No tenant mapping is written,
        /// unlike the three-argument AddUsersToRole.
        /// </summary>
        public void AddUserToRoles(string userIdentifier, string[] roleIdentifiers)
        {
            TransactionOptions transactionOptions =
                new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted };
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions))
            {
                foreach (string roleId in roleIdentifiers)
                {
                    InsertUserRole(userIdentifier, roleId);
                }
                scope.Complete();
            }
        }

        /// <summary>
        /// Hard-deletes the user's UserRoles rows for the listed roles, whatever their status or
        /// tenant mappings. UserRoleTenant rows are not touched by this statement. An empty or null
        /// roleIds array gives "IN (NULL)" and deletes nothing.
        /// </summary>
        public void PermanentDeleteUserRole(string userId, string[] roleIds)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = "Delete from UserRoles where UserRole_UserID=@userId and UserRole_RoleID in (" + GetInClauseParameterNames("@roleIdItem", roleIds) + ")";
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            AddInClauseParameters("@roleIdItem", roleIds, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// For each of the listed roles that the user holds with at least one mapping, reports
        /// whether the role can be removed by roleAssigningTenantId. The value is true when no
        /// mapping for that role was made by a different tenant. For example, if role R1 has
        /// mappings from T1 and T2 and the caller is T1, TotalCount is 1 and R1 maps to false.
        /// Roles with no mapping rows get no key, and mapping status is not considered.
        /// </summary>
        public Dictionary<string, bool> CheckUserRoleDeletability(string userId, string[] roleIds, string roleAssigningTenantId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT UserRole_RoleID,SUM(CASE WHEN UserRoleTenant_RoleAssigningTenantId <> @assignedTenantId THEN 1 ELSE 0 END) AS TotalCount FROM UserRoleTenant ");
            commandText.Append(" inner join UserRoles on UserRole_ID = UserRoleTenant_UserRoleId ");
            commandText.Append(" where UserRoleTenant_UserRoleId IN (SELECT UserRole_ID FROM UserRoles ");
            commandText.Append("WHERE UserRole_UserID=@userId and UserRole_RoleID IN (" + GetInClauseParameterNames("@roleIdItem", roleIds) + ")) ");
            commandText.Append(" GROUP by UserRole_RoleID ");
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            AddInClauseParameters("@roleIdItem", roleIds, database, dbCommand);
            DbHelper.AddParameter("@assignedTenantId", roleAssigningTenantId, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                var canDeleteUserRole = new Dictionary<string, bool>();
                while (dataReader.Read())
                {
                    string roleId = dataReader["UserRole_RoleID"].ToString();
                    string deleteCount = dataReader["TotalCount"].ToString();
                    if (!string.IsNullOrEmpty(roleId) && !canDeleteUserRole.ContainsKey(roleId))
                    {
                        // An empty TotalCount is parsed as zero, and only a zero count means
                        // deletable. The ContainsKey check keeps the first row if a role id
                        // appears twice.
                        canDeleteUserRole.Add(roleId, int.Parse(string.IsNullOrEmpty(deleteCount) ? "0" : deleteCount, CultureInfo.InvariantCulture) == 0);
                    }
                }
                return canDeleteUserRole;
            }
        }

        /// <summary>
        /// Deletes the user's active UserRoles rows for the listed roles that have an active
        /// mapping from roleAssigningTenantId. The delete happens only when no mapping from any
        /// other tenant exists across all the listed roles together. A single role assigned
        /// elsewhere therefore blocks the delete for every role in the call. UserRoleTenant rows
        /// are not deleted by this statement.
        /// </summary>
        public void DeleteUserRoleAssignedByTenant(string userId, string[] roleIds, string roleAssigningTenantId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("DELETE FROM UserRoles WHERE UserRole_ID IN (");
            commandText.Append("SELECT UserRoleTenant_UserRoleId FROM UserRoleTenant ");
            commandText.Append("INNER JOIN UserRoles on UserRoleTenant_UserRoleId = UserRole_ID AND UserRole_Status = 1 ");
            commandText.Append("WHERE UserRole_UserID=@userId and UserRole_RoleID in (" + GetInClauseParameterNames("@roleIdItem", roleIds) + ") ");
            commandText.Append("AND UserRoleTenant_RoleAssigningTenantId=@assignedTenantId AND UserRoleTenant_Status=1) AND ");
            commandText.Append(" (SELECT count(*) FROM UserRoles ");
            commandText.Append("inner JOIN UserRoleTenant on UserRole_ID = UserRoleTenant_UserRoleId ");
            // The same @roleIdItem placeholders appear a second time. SQL Server lets one named
            // parameter be referenced more than once, so AddInClauseParameters adds each value
            // only once below.
            commandText.Append("where UserRole_UserID=@userId and UserRole_RoleID IN (" + GetInClauseParameterNames("@roleIdItem", roleIds) + ") ");
            commandText.Append("and UserRoleTenant_RoleAssigningTenantId <> @assignedTenantId ) = 0 ");
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            AddInClauseParameters("@roleIdItem", roleIds, database, dbCommand);
            DbHelper.AddParameter("@assignedTenantId", roleAssigningTenantId, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Counts users per role and per user status inside one tenant's memberships. The result
        /// maps role id to a dictionary of (User_Status → count). For example, role R1 with three
        /// users of status 1 and two of status 0 gives {"R1": {1: 3, 0: 2}}. UserRoles and
        /// membership status are not filtered, and roles with no users get no key.
        /// </summary>
        public Dictionary<string, Dictionary<int, int>> GetUsersCountByRoleIds(string[] roleIds, string tenantCode)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("select UR.UserRole_RoleID,U.User_Status,COUNT(UserRole_RoleID) as UserCount from UserRoles as UR ");
            commandText.Append(" inner join UserDetails as U on U.User_UserID=UR.UserRole_UserID ");
            commandText.Append(" inner join Membership as M on M.Membership_ID=U.User_MembershipID ");
            commandText.Append(" where M.Membership_TenantID=@tenantId and UR.UserRole_RoleID in (" + GetInClauseParameterNames("@roleIdItem", roleIds) + ") ");
            commandText.Append(" group by UR.UserRole_RoleID,U.User_Status ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantCode, database, dbCommand);
            AddInClauseParameters("@roleIdItem", roleIds, database, dbCommand);
            Dictionary<string, Dictionary<int, int>> countOfUsersByRoles = new Dictionary<string, Dictionary<int, int>>();
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {                        
                    // The GROUP BY on role and status yields each (role, status) pair only once.
                    // Adding to an existing role's inner dictionary therefore never meets a
                    // duplicate status key.
                    if (countOfUsersByRoles != null && countOfUsersByRoles.Count > 0 &&
                        countOfUsersByRoles.ContainsKey(Convert.ToString(dataReader["UserRole_RoleID"],
                        CultureInfo.InvariantCulture)))
                    {
                        countOfUsersByRoles[Convert.ToString(dataReader["UserRole_RoleID"],
                        CultureInfo.InvariantCulture)].Add(Convert.ToInt32(dataReader["User_Status"], 
                        CultureInfo.InvariantCulture), Convert.ToInt32(dataReader["UserCount"], 
                        CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        // The inner dictionary for a role is created, with the first status row's
                        // count in it, the first time that role id is seen.
                        var usercount = new Dictionary<int, int>();
                        usercount.Add(Convert.ToInt32(dataReader["User_Status"], CultureInfo.InvariantCulture),
                            Convert.ToInt32(dataReader["UserCount"], CultureInfo.InvariantCulture));
                        countOfUsersByRoles.Add(Convert.ToString(dataReader["UserRole_RoleID"], CultureInfo.InvariantCulture), usercount);                            
                    }
                }
            }
            return countOfUsersByRoles;
        }

        /// <summary>
        /// Active roles whose name contains searchValue, in the listed tenants or global. A null or
        /// empty tenantCodes array drops the tenant filter and searches every tenant.
        /// </summary>
        public List<Role> SearchRolesInOtherTenants(string searchValue, string[] tenantCodes)
        {
            return SearchRoles(searchValue, tenantCodes, true);
        }

        /// <summary>
        /// As SearchRolesInOtherTenants but includes inactive roles.
        /// </summary>
        public List<Role> SearchAllRolesInOtherTenants(string searchValue, string[] tenantCodes)
        {
            return SearchRoles(searchValue, tenantCodes, false);
        }

        /// <summary>
        /// Wraps the single tenant code in an array, so this tenant's roles plus global roles are
        /// searched. A null tenantCode still makes a one-element array and is sent as "".
        /// </summary>
        public List<Role> SearchRolesInCurrentTenant(string searchValue, string tenantCode)
        {
            return SearchRoles(searchValue, new[] {tenantCode}, true);
        }

        public List<Role> SearchAllRolesInCurrentTenant(string searchValue, string tenantCode)
        {
            return SearchRoles(searchValue, new[] { tenantCode }, false);
        }

        /// <summary>
        /// Returns active roles linked by an active RoleService row to any of the given service
        /// codes, keyed by role id. A role linked to several of the services comes back once per
        /// link from SQL and is kept once here. An empty or null array gives an empty dictionary.
        /// </summary>
        public Dictionary<string, Role> GetRolesByServiceIds(string[] serviceIds)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append(
                "select R.* from Roles R inner join RoleService RS on R.Role_ID = RS.RoleService_RoleId and R.Role_Status = 1 and RS.RoleService_Status = 1 where ");
            commandText.Append(" RS.RoleService_ServiceCode in (" + GetInClauseParameterNames("@serviceIdItem", serviceIds) + ")");
            Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            AddInClauseParameters("@serviceIdItem", serviceIds, database, dbCommand);
            var rolesDetails = new Dictionary<string, Role>();
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    Role roleDetail = GetRoleDetailsFromReader(dataReader);
                    if (!rolesDetails.ContainsKey(roleDetail.RoleId))
                    {
                        rolesDetails.Add(roleDetail.RoleId, roleDetail);
                    }
                }
            }
            return rolesDetails;
        }

        /// <summary>
        /// Returns the ids of the user's active UserRoles rows, limited to active roles by
        /// GetUserRolesFromQuery. The join only requires a UserDetails row for the user, so the
        /// user's own status is not checked.
        /// </summary>
        public string[] GetUserRoles(string userIdentifier)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append(" select UR.UserRole_RoleID from UserRoles UR ");
            commandText.Append(" inner join UserDetails UD on UD.User_UserID=UR.UserRole_UserID ");
            commandText.Append(" where UR.UserRole_UserID=@userId and UR.UserRole_Status=1");
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userIdentifier, database, dbCommand);
            return GetUserRolesFromQuery(database, dbCommand);
        }

        /// <summary>
        /// Gets the user roles from query
        /// </summary>
        /// <param name="db">The db database</param>
        /// <param name="dbCommand">The DB command</param>
        /// <returns>Returns User Roles</returns>
        private string[] GetUserRolesFromQuery(Database db, DbCommand dbCommand)
        {
            var rolesId = new List<string>();
            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    rolesId.Add(dataReader["UserRole_RoleID"].ToString());
                }
            }
            return GetActiveRoleIds(rolesId.ToArray());
        }

        /// <summary>
        /// Returns the active roles held by an active user through active mappings made by
        /// roleAssignedTenantId, whichever stratified tenant each mapping names.
        /// </summary>
        public string[] GetRolesAssignedToUserByTenant(string userId, string roleAssignedTenantId)
        {
            // Get roles based on tenant id from where roles were assigned.
            StringBuilder commandText = new StringBuilder();
            commandText.Append(" select UR.UserRole_RoleID from UserRoles UR ");
            commandText.Append(" inner join UserDetails UD on UD.User_UserID=UR.UserRole_UserID ");
            commandText.Append(" INNER JOIN UserRoleTenant on UserRoleTenant_UserRoleId = UserRole_ID AND UserRoleTenant_Status =1 ");
            commandText.Append(" WHERE UR.UserRole_UserID=@userId and UR.UserRole_Status=1 AND User_Status = 1 ");
            commandText.Append(" AND UserRoleTenant_RoleAssigningTenantId = @tenantId ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            DbHelper.AddParameter("@tenantId", roleAssignedTenantId, database, dbCommand);
            return GetUserRolesFromQuery(database, dbCommand);
        }

        /// <summary>
        /// Returns the active roles of the user that belong to tenantId or are global. It checks
        /// user-role status but not the user's status. Role_Status is already filtered in SQL, so
        /// the GetActiveRoleIds pass mainly collapses repeated ids.
        /// </summary>
        public string[] GetUserRoles(string userId, string tenantId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append(" select UR.UserRole_RoleID from UserRoles UR ");
            commandText.Append(" inner join UserDetails UD on UD.User_UserID=UR.UserRole_UserID ");
            commandText.Append(" inner join Roles on UserRole_RoleID = Role_ID ");
            commandText.Append(" WHERE UR.UserRole_UserID=@userId and UR.UserRole_Status=1 AND Role_Status = 1 ");
            commandText.Append(" AND (Role_TenantCode=@tenantId or Role_TenantCode is null)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            return GetUserRolesFromQuery(database, dbCommand);
        }

        /// <summary>
        /// Returns the active roles an active user holds through active mappings for the stratified
        /// tenant tenantId, from any assigning tenant.
        /// </summary>
        public string[] GetUserRolesForTenant(string userId, string tenantId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append(" select UR.UserRole_RoleID from UserRoles UR ");
            commandText.Append(" inner join UserDetails UD on UD.User_UserID=UR.UserRole_UserID ");
            commandText.Append(" INNER JOIN UserRoleTenant on UserRoleTenant_UserRoleId = UserRole_ID AND UserRoleTenant_Status =1 ");
            commandText.Append(" WHERE UR.UserRole_UserID=@userId and UR.UserRole_Status=1 AND User_Status = 1 ");
            commandText.Append(" AND UserRoleTenant_StratifiedTenantId = @tenantId ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            return GetUserRolesFromQuery(database, dbCommand);
        }

        /// <summary>
        /// As the two-argument GetUserRolesForTenant, but only mappings made by
        /// roleAssigningTenantId count.
        /// </summary>
        public string[] GetUserRolesForTenant(string userId, string tenantId, string roleAssigningTenantId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append(" select UR.UserRole_RoleID from UserRoles UR ");
            commandText.Append(" inner join UserDetails UD on UD.User_UserID=UR.UserRole_UserID ");
            commandText.Append(" INNER JOIN UserRoleTenant on UserRoleTenant_UserRoleId = UserRole_ID AND UserRoleTenant_Status =1 ");
            commandText.Append(" WHERE UR.UserRole_UserID=@userId and UR.UserRole_Status=1 AND User_Status = 1 ");
            commandText.Append(" AND UserRoleTenant_StratifiedTenantId = @tenantId AND UserRoleTenant_RoleAssigningTenantId=@assignedTenantId");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@assignedTenantId", roleAssigningTenantId, database, dbCommand);
            return GetUserRolesFromQuery(database, dbCommand);
        }

        /// <summary>
        /// Returns the active roles the user holds under one stratified tenant, assigned by one
        /// tenant, keyed by the assigning tenant id. Since the WHERE clause fixes that id, the
        /// dictionary holds at most one key. The user's own status is not checked.
        /// </summary>
        public Dictionary<string,List<string>> GetUserRolesForStratifiedTenant(string userId, string stratifiedTenantId, string roleAssigningTenantId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT UR.UserRole_RoleID, URT.UserRoleTenant_RoleAssigningTenantId FROM UserRoles UR ");
            commandText.Append("INNER JOIN Roles R ON R.Role_Id = UR.UserRole_RoleID AND R.Role_Status=1 ");
            commandText.Append("INNER JOIN UserRoleTenant URT on URT.UserRoleTenant_UserRoleId = UR.UserRole_ID AND URT.UserRoleTenant_Status =1 ");
            commandText.Append("WHERE UR.UserRole_UserID=@userId and UR.UserRole_Status=1 ");
            commandText.Append("AND URT.UserRoleTenant_StratifiedTenantId = @tenantId AND URT.UserRoleTenant_RoleAssigningTenantId=@assignedby ");
            commandText.Append(" ORDER BY URT.UserRoleTenant_RoleAssigningTenantId DESC ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            DbHelper.AddParameter("@tenantId", stratifiedTenantId, database, dbCommand);
            DbHelper.AddParameter("@assignedby", roleAssigningTenantId, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                var roles = new Dictionary<string, List<string>>();
                while (dataReader.Read())
                {
                    var assignedby = dataReader["UserRoleTenant_RoleAssigningTenantId"].ToString();
                    var roleid = dataReader["UserRole_RoleID"].ToString();
                    if (!roles.ContainsKey(assignedby))
                    {
                        roles.Add(assignedby, new List<string>());
                    }
                    // Role ids are de-duplicated within the list, so a role reached through
                    // several mapping rows is listed once.
                    if (!roles[assignedby].Contains(roleid))
                    {
                        roles[assignedby].Add(roleid);
                    }
                }
                return roles;
            }
        }

		/// <summary>
		/// Returns the user's active roles under any of the listed stratified tenants, nested as
		/// stratified tenant → assigning tenant → role ids. Rows arrive sorted by both tenant ids
		/// descending, and the inner lists keep that row order. Unlike
		/// GetUserRolesForStratifiedTenant, repeated role ids are not removed. An empty or null
		/// array gives an empty dictionary.
		/// </summary>
		public Dictionary<string,Dictionary<string,List<string>>> GetUserRolesForStratifiedTenants(string userId, string[] stratifiedTenantIds)
        {
            StringBuilder commandText = new StringBuilder();

            commandText.Append("SELECT UR.UserRole_RoleID, URT.UserRoleTenant_RoleAssigningTenantId,URT.UserRoleTenant_StratifiedTenantId FROM UserRoles UR ");
            commandText.Append("INNER JOIN Roles R ON R.Role_Id = UR.UserRole_RoleID AND R.Role_Status=1 ");
            commandText.Append("INNER JOIN UserRoleTenant AS URT on UserRoleTenant_UserRoleId = UserRole_ID AND UserRoleTenant_Status =1 ");
            commandText.Append("WHERE UR.UserRole_UserID=@userId and UR.UserRole_Status=1 ");
            commandText.Append("AND UserRoleTenant_StratifiedTenantId IN(" + GetInClauseParameterNames("@stratifiedTenantIdItem", stratifiedTenantIds) + ") ");
            commandText.Append(" ORDER BY URT.UserRoleTenant_StratifiedTenantId DESC, URT.UserRoleTenant_RoleAssigningTenantId DESC ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            AddInClauseParameters("@stratifiedTenantIdItem", stratifiedTenantIds, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                var roles = new Dictionary<string, Dictionary<string, List<string>>>();
                while (dataReader.Read())
                {
                    var stratifiedTenantId = dataReader["UserRoleTenant_StratifiedTenantId"].ToString();
                    var assignedby = dataReader["UserRoleTenant_RoleAssigningTenantId"].ToString();
                    var roleid = dataReader["UserRole_RoleID"].ToString();
                    // Both levels are created on first sight of a key, so each row needs at most
                    // two creations before its role id is appended.
                    if (!roles.ContainsKey(stratifiedTenantId))
                    {
                        roles.Add(stratifiedTenantId, new Dictionary<string, List<string>>());
                    }
                    if (!roles[stratifiedTenantId].ContainsKey(assignedby))
                    {
                        roles[stratifiedTenantId].Add(assignedby, new List<string>());
                    }
                    roles[stratifiedTenantId][assignedby].Add(roleid);
                }
                return roles;
            }
        }
        /// <summary>
        /// Single-tenant form of the array overload, grouped only by assigning tenant. A null
        /// stratifiedTenantId is sent as an empty string, so it matches mappings whose stratified
        /// tenant id is "" rather than null ones.
        /// </summary>
        public Dictionary<string, List<string>> GetUserRolesForStratifiedTenants(string userId, string stratifiedTenantId)
        {
            StringBuilder commandText = new StringBuilder();

			commandText.Append("SELECT UR.UserRole_RoleID, URT.UserRoleTenant_RoleAssigningTenantId,URT.UserRoleTenant_StratifiedTenantId from UserRoles UR ");
			commandText.Append("INNER JOIN Roles R ON R.Role_Id = UR.UserRole_RoleID AND R.Role_Status=1 ");
			commandText.Append("INNER JOIN UserRoleTenant AS URT on UserRoleTenant_UserRoleId = UserRole_ID AND UserRoleTenant_Status =1 ");
			commandText.Append("WHERE UR.UserRole_UserID=@userId and UR.UserRole_Status=1 ");
			commandText.Append("AND UserRoleTenant_StratifiedTenantId IN (@stratifiedTenantId) ");
			commandText.Append(" ORDER BY URT.UserRoleTenant_StratifiedTenantId DESC, URT.UserRoleTenant_RoleAssigningTenantId DESC ");
			

			Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            DbHelper.AddParameter("@stratifiedTenantId", stratifiedTenantId ?? string.Empty, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                var roles = new Dictionary<string, List<string>>();
                while (dataReader.Read())
                {
                    var assignedby = dataReader["UserRoleTenant_RoleAssigningTenantId"].ToString();
                    var roleid = dataReader["UserRole_RoleID"].ToString();
                    if (!roles.ContainsKey(assignedby))
                    {
                        roles.Add(assignedby, new List<string>());
                    }
                    roles[assignedby].Add(roleid);
                }
                return roles;
            }
        }

        /// <summary>
        /// Returns all of the user's active roles with active mappings, nested as stratified tenant
        /// → assigning tenant → role ids, with no tenant filter. The user's own status is not
        /// checked.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<string>>> GetStratifiedTenantAndRolesForUser(string userId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append("SELECT UR.UserRole_RoleID,URT.UserRoleTenant_StratifiedTenantId, URT.UserRoleTenant_RoleAssigningTenantId from UserRoles UR ");
            commandText.Append("INNER JOIN Roles R on R.Role_Id=UR.UserRole_RoleID AND R.Role_Status=1 ");
            commandText.Append("INNER JOIN UserRoleTenant AS URT on UserRoleTenant_UserRoleId = UserRole_ID AND UserRoleTenant_Status =1 ");
            commandText.Append("WHERE UR.UserRole_UserID=@userId and UR.UserRole_Status=1 ");
            commandText.Append("ORDER BY URT.UserRoleTenant_StratifiedTenantId DESC, URT.UserRoleTenant_RoleAssigningTenantId DESC ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                var roles = new Dictionary<string, Dictionary<string, List<string>>>();
                while (dataReader.Read())
                {
                    var stratifiedTenantId = dataReader["UserRoleTenant_StratifiedTenantId"].ToString();
                    var assignedby = dataReader["UserRoleTenant_RoleAssigningTenantId"].ToString();
                    var roleid = dataReader["UserRole_RoleID"].ToString();
                    if (!roles.ContainsKey(stratifiedTenantId))
                    {
                        roles.Add(stratifiedTenantId, new Dictionary<string, List<string>>());
                    }
                    if (!roles[stratifiedTenantId].ContainsKey(assignedby))
                    {
                        roles[stratifiedTenantId].Add(assignedby, new List<string>());
                    }
                    roles[stratifiedTenantId][assignedby].Add(roleid);
                }
                return roles;
            }
        }

        /// <summary>
        /// Returns those of the given role ids whose role is active, in the order SQL Server
        /// returns them, with each matching role once. A null or empty input returns an empty array
        /// without a query, which also avoids sending an "IN (NULL)" query.
        /// </summary>
        public string[] GetActiveRoleIds(string[] roleIds)
        {
            var activeRoles = new List<string>();
            if (roleIds != null && roleIds.Length > 0)
            {
                Database database = CelloDbFactory.CreateDataBase(GetNorbeVexConnectionStringName());
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = "SELECT Role_Id FROM Roles WHERE Role_Id IN(" + GetInClauseParameterNames("@roleIdItem", roleIds) + ") AND Role_Status=1";
                dbCommand.CommandType = CommandType.Text;
                AddInClauseParameters("@roleIdItem", roleIds, database, dbCommand);
                using (IDataReader dataReader = database.ExecuteReader(dbCommand))
                {
                    if (dataReader != null)
                    {
                        while (dataReader.Read())
                        {
                            // GetString reads the column as a string with no conversion, so
                            // Role_Id must be stored in a character type for this read to work.
                            activeRoles.Add(dataReader.GetString(0));
                        }
                    }
                }
            }
            return activeRoles.ToArray();
        }

        #endregion
    }
}

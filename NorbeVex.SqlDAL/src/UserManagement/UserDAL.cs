/*
 * Persists User entities in the UserDetails table as a SQL implementation of EntityDAL<User>,
 * filling the base class's DoCreate, DoFetch, DoSearch, DoUpdate, DoDelete and DoSoftDelete hooks
 * and adding activation, role-row deletion and a single-user lookup. Activate, create, fetch,
 * update, delete and soft delete go through query objects and DBAccess calls that run without
 * tenant context, each wrapped in Context.ElevatePrivilege with ClearPrivilegeElevation in a
 * finally block. DoSearch instead writes its SQL itself: it joins Membership and approved
 * cross-tenant links, adds filters from GetFilterQuery and its own parameters, pages with
 * ROW_NUMBER and can count matches. Fetch and search rows are both mapped by
 * GetUserDetailsFromReader.
 */
using NorbeVex.DAL;
using NorbeVex.DAL.UserManagement;
using NorbeVex.EL.Common;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.UserManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace NorbeVex.SqlDAL.UserManagement
{
    /// <summary>
    /// Sql user DAL
    /// </summary>
    /// <seealso cref="NorbeVex.DAL.EntityDAL{NorbeVex.Model.UserManagement.User}" />
    /// <seealso cref="NorbeVex.DAL.UserManagement.IUserDAL" />
    public class UserDAL : EntityDAL<User>, IUserDAL
    {
        #region Public Methods

        /// <summary>
        ///  Activate the user
        /// </summary>
        /// <param name="userId">Id of the user</param>
        public void ActivateUser(string userId)
        {
            // Sets User_Status to 1, the value DoSoftDelete sets to 0 and the Status filter in
            // GetFilterQuery requires.
            UpdateQuery query = new UpdateQuery(GetConnectionStringName());
            query.Query = new StringBuilder("Update UserDetails set User_Status=1");
            query.Condition = new StringBuilder("User_UserId=@userId");
            query.AddParameter("@userId", userId);
            DBAccess dataBaseAccess = new DBAccess(GetConnectionStringName());
            // The statement runs outside the tenant context under raised privilege, so the update
            // is not limited to the caller's tenant. The clear is in a finally, so the elevation
            // is removed even if execution throws.
            Context.ElevatePrivilege();
            try
            {
                dataBaseAccess.ExecuteNonQueryWithOutTenantContext(query);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Delete the userChild Row
        /// </summary>
        /// <param name="userId">Id of the user</param>
        public void DeleteUserChild(string userId)
        {
            // Removes every UserRoles row for the user through a plain command, with no privilege
            // elevation or tenant filter; a user with no roles just affects zero rows. DoDelete
            // does not touch UserRoles, so role rows go only through this method.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText =
                @"delete UserRoles where UserRole_UserID=@userId ";
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Gets the user details.
        /// </summary>
        /// <param name="dataSearchRequest">dataSearchRequest data search Request</param>
        /// <returns>The particular user object</returns>
        public User GetUserDetails(DataSearchRequest dataSearchRequest)
        {
            // Search comes from the base class. A null or empty result gives null; otherwise the
            // first entry of the dictionary's Values is returned, so callers should pass a
            // condition that matches one user.
            var users = Search(dataSearchRequest);
            User selectedUser = null;
            if (users != null && users.Count > 0)
            {
                selectedUser = users.Values.First();
            }

            return selectedUser;
        }

        #endregion Public Methods

        #region Protected Method

        /// <summary>
        /// Do the create user actions
        /// </summary>
        /// <param name="dataCreateRequest">DataCreate Request</param>
        /// <returns>Id of the created user</returns>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            // Entity must be a User: the as-cast gives null otherwise, and the first property read
            // then throws.
            User user = dataCreateRequest.Entity as User;
            StringBuilder strInsertQuery = new StringBuilder();
            // OUTPUT Inserted.User_UserID returns the generated id as a result row, and
            // User_CreatedOn is set from the database clock by GETDATE.
            strInsertQuery.Append(
                "Insert into UserDetails With (rowlock) (User_MembershipID,User_FirstName,User_LastName,User_CreatedBy,User_CreatedOn,User_AddressID,User_Status, User_Description, User_TenantId) OUTPUT Inserted.User_UserID ");
            strInsertQuery.Append(
                " values (@membershipId, @firstName,@lastName,@createdBy,GETDATE(),@addressId,@status,@description,@tenantId);");

            InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
            insertQuery.QueryWithCondition = strInsertQuery;
            insertQuery.AddParameter("@membershipId", user.MembershipId);
            insertQuery.AddNullableParameter("@firstName", user.FirstName);
            insertQuery.AddNullableParameter("@lastName", user.LastName);
            // With no CreatedBy on the entity, the id of the current identity is recorded.
            insertQuery.AddParameter("@createdBy", user.CreatedBy ?? UserIdentity.UserId);
            // An empty or null AddressId is stored as database NULL, not as an empty string;
            // DoUpdate follows the same rule.
            if (string.IsNullOrEmpty(user.AddressId))
                insertQuery.AddParameter("@addressId", DBNull.Value);
            else
                insertQuery.AddParameter("@addressId", user.AddressId);
            // A null Status defaults to true, so new users start active.
            insertQuery.AddParameter("@status", user.Status ?? true);
            insertQuery.AddNullableParameter("@description", user.User_Description);
            insertQuery.AddParameter("@tenantId", user.TenantId);
            DBAccess dataBaseAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            try
            {
                // The returned id is written into both UserId and Identifier of the passed entity,
                // so the caller's object carries the new key after the call.
                user.UserId = user.Identifier = dataBaseAccess.InsertAndReturnGUIDWithOutTenantContext(insertQuery, "User_UserID");
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
            return user.Identifier;
        }

        /// <summary>
        /// Do the fetch action
        /// </summary>
        /// <param name="dataFetchRequest">DataFetch Request</param>
        /// <returns>User object matching id</returns>
        protected override User DoFetch(DataFetchRequest dataFetchRequest)
        {
            // The operational tenant goes to the query and to DBAccess; the tenant filter text is
            // added only when a tenant is given, otherwise the id alone selects the row.
            FetchQuery query = new FetchQuery(
                GetConnectionStringName(), dataFetchRequest.OperationalTenantId);
            query.SelectCondition = new StringBuilder("select * from UserDetails  WITH(Nolock) ");
            query.FilterCondition = new StringBuilder(" User_UserID=@userId ");

            if (!string.IsNullOrEmpty(dataFetchRequest.OperationalTenantId))
            {
                query.FilterCondition.Append(" AND User_TenantID=@tenantId");
                query.AddParameter("@tenantId", dataFetchRequest.OperationalTenantId);
            }
            query.AddParameter("@userId", dataFetchRequest.Identifier);
            DBAccess dbAccess = new DBAccess(GetConnectionStringName(), dataFetchRequest.OperationalTenantId);
            Context.ElevatePrivilege();
            // The reader is opened while privilege is raised, and the elevation is cleared before
            // its rows are read. If execution throws, the finally still clears it and the
            // exception leaves before fetchReader is used.
            IDataReader fetchReader;
            try
            {
                fetchReader = dbAccess.ExecuteReaderWithoutTenantContext(query);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
            // The using block disposes the reader on both the found and the not-found return.
            using (IDataReader dataReader = fetchReader)
            {
                if (dataReader.Read())
                {
                    return GetUserDetailsFromReader(dataReader);
                }

                return null;
            }
        }

        /// <summary>
        /// Do the user search action
        /// </summary>
        /// <param name="dataSearchRequest">DataSearch Request</param>
        /// <returns>Dictionary with User objects</returns>
        protected override Dictionary<string, User> DoSearch(DataSearchRequest dataSearchRequest)
        {
            // A direct cast: a condition of any other type throws InvalidCastException.
            UserDetailsSearchCondition userDetailsSearchCondition =
                (UserDetailsSearchCondition)dataSearchRequest.SearchCondition;

            // Empty sort settings fall back to User_FirstName ascending.
            string sortName = String.IsNullOrEmpty(
                userDetailsSearchCondition.SortString) ? "User_FirstName" : userDetailsSearchCondition.SortString;
            string sortOrder = String.IsNullOrEmpty(
                userDetailsSearchCondition.SortExpression) ? "ASC" : userDetailsSearchCondition.SortExpression;

            // The sort column is placed into the SQL text rather than bound as a parameter, so it
            // must pass IsValidSortColumn. Example: "User_LastName" is kept, while "User_LastName
            // DESC" has a space and is replaced by User_FirstName.
            if (!IsValidSortColumn(sortName))
            {
                sortName = "User_FirstName";
            }

            // Order is compared case-insensitively and kept as given: "desc" stays "desc", while
            // "descending" becomes "ASC".
            if (!string.Equals(sortOrder, "ASC", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(sortOrder, "DESC", StringComparison.OrdinalIgnoreCase))
            {
                sortOrder = "ASC";
            }

            StringBuilder whereConditionQuery = new StringBuilder();
            // The literal "UR.*,M.*" is matched later by Replace to build the count query, so both
            // places must change together.
            whereConditionQuery.Append("SELECT UR.*,M.*");
            whereConditionQuery.Append(" FROM UserDetails AS UR WITH(Nolock)");
            whereConditionQuery.Append(" INNER JOIN Membership M WITH(Nolock) on M.Membership_ID = UR.User_MembershipID");
            // A LEFT JOIN with the approval and status tests in its ON clause keeps users that
            // have no approved link, with NULL link columns. A user with several approved links
            // appears in several rows; the dictionary below keeps one.
            whereConditionQuery.Append(" LEFT OUTER JOIN LinkByOtherTenantUsers L WITH(Nolock) ON UR.User_UserID = L.LinkByOtherTenantUsers_UserId");
            whereConditionQuery.Append(" AND L.LinkByOtherTenantUsers_ReqStatus = 'Approved' AND L.LinkByOtherTenantUsers_Status = 1");
            // These tenant tests sit in the ON clause, so they only limit which link rows join;
            // the tenant filtering of users happens in the WHERE clauses from GetFilterQuery.
            if (!string.IsNullOrEmpty(userDetailsSearchCondition.TenantId))
            {
                whereConditionQuery.Append(" AND L.LinkByOtherTenantUsers_TenantId = @tenantId");
            }
            if (userDetailsSearchCondition.TenantIds != null && userDetailsSearchCondition.TenantIds.Count > 0)
            {
                // The ids are written as quoted literals with single quotes doubled. Example:
                // ["a","b"] gives in ('a','b').
                whereConditionQuery.Append(" AND L.LinkByOtherTenantUsers_TenantId in ('" +
                    string.Join("','", userDetailsSearchCondition.TenantIds.Select(EscapeLiteral)) + "')");
            }
            // WHERE 1=1 lets every later filter start with AND, whichever ones are present.
            whereConditionQuery.Append(" WHERE 1=1");

            // GetFilterQuery appends its AND clauses before the text-search and name clauses
            // below; together they form the WHERE part shared by the paged query and the count
            // query.
            GetFilterQuery(dataSearchRequest, userDetailsSearchCondition, whereConditionQuery);

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            // @tenantId is used in both the ON clause and GetFilterQuery's WHERE clause, but it is
            // bound once, and only when the text references it.
            if (!string.IsNullOrEmpty(userDetailsSearchCondition.TenantId))
            {
                DbHelper.AddParameter("@tenantId", userDetailsSearchCondition.TenantId, database, dbCommand);
            }

            if (!string.IsNullOrEmpty(userDetailsSearchCondition.SearchValue))
            {
                whereConditionQuery.Append(" AND (User_FirstName LIKE @val OR User_LastName LIKE @val");
                whereConditionQuery.Append(" OR Membership_EmailID LIKE @val OR Membership_UserName LIKE @val)");
                // The value is wrapped in % on both sides for a contains match; any % or _ inside
                // it keeps its LIKE meaning.
                DbHelper.AddParameter("@val", "%" + userDetailsSearchCondition.SearchValue + "%", database, dbCommand);
            }

            // Each non-empty entry gets its own parameter named by its list index, and the groups
            // are ORed inside one AND ( ... ). Example: ["ann","","bo"] gives AND ( (...@val0...)
            // OR (...@val2...)), binding @val0 and @val2. If all entries are empty, nothing is
            // appended.
            if (userDetailsSearchCondition.SearchValues != null && userDetailsSearchCondition.SearchValues.Count > 0)
            {
                string val = string.Empty;
                for (int i = 0; i < userDetailsSearchCondition.SearchValues.Count; i++)
                {
                    if (!string.IsNullOrEmpty(userDetailsSearchCondition.SearchValues[i]))
                    {
                        val += string.IsNullOrEmpty(val) ? " AND ( " : " OR ";
                        val += " (User_FirstName LIKE @val" + i + " OR User_LastName LIKE @val" + i;
                        val += " OR Membership_EmailID LIKE @val" + i + " OR Membership_UserName LIKE @val" + i + ")";
                        DbHelper.AddParameter("@val" + i, "%" + userDetailsSearchCondition.SearchValues[i] + "%", database, dbCommand);
                    }
                }

                if (!string.IsNullOrEmpty(val))
                {
                    whereConditionQuery.Append(val + ")");
                }
            }

            if (!string.IsNullOrEmpty(userDetailsSearchCondition.UserName))
            {
                // User name and e-mail are exact matches, ANDed with every other filter.
                whereConditionQuery.Append(" AND Membership_UserName = @userName");
                DbHelper.AddParameter("@userName", userDetailsSearchCondition.UserName, database, dbCommand);
            }
            if (!string.IsNullOrEmpty(userDetailsSearchCondition.EmailId))
            {
                whereConditionQuery.Append(" AND Membership_EmailID = @emailId");
                DbHelper.AddParameter("@emailId", userDetailsSearchCondition.EmailId, database, dbCommand);
            }

            StringBuilder rowNoQuery = new StringBuilder();
            // ROW_NUMBER numbers the rows of the filtered query, aliased UserDetails, by the
            // chosen column. That column must exist in the UR.* or M.* output, or the statement
            // fails.
            rowNoQuery.Append("select ROW_NUMBER() over(order by UserDetails." + sortName + " " + sortOrder +
                              ") as RowNumber, * from ( " + whereConditionQuery + " ) as UserDetails ");

            StringBuilder finalSearchQuery =
                new StringBuilder("select * from (" + rowNoQuery + ") as UD WHERE 1=1");

            // Paging applies only when both bounds are above zero and is inclusive: RecordStart 11
            // and RecordEnd 20 give rows 11 to 20. Otherwise all matching rows are returned.
            if (userDetailsSearchCondition.RecordStart > 0 && userDetailsSearchCondition.RecordEnd > 0)
            {
                finalSearchQuery.Append(" AND RowNumber >= @start AND RowNumber <= @end");
                DbHelper.AddParameter("@start", userDetailsSearchCondition.RecordStart, database, dbCommand);
                 DbHelper.AddParameter("@end", userDetailsSearchCondition.RecordEnd, database, dbCommand);
            }

            // The text is set only after every filter and parameter has been added, so the
            // parameters bound above match the final statement.
            dbCommand.CommandText = finalSearchQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            Dictionary<string, User> users = new Dictionary<string, User>();
            using (IDataReader userReader = database.ExecuteReader(dbCommand))
            {
                User selectedUser = null;
                while (userReader.Read())
                {
                    selectedUser = GetUserDetailsFromReader(userReader);
                    // Rows are keyed by Identifier and the first occurrence wins, which folds
                    // repeated rows from the link join into one user.
                    if (!users.ContainsKey(selectedUser.Identifier))
                    {
                        users.Add(selectedUser.Identifier, selectedUser);
                    }
                }
            }

            // The count runs only when SetTotalCount is true; null and false both skip it.
            if (userDetailsSearchCondition.SetTotalCount.HasValue)
            {
                if (userDetailsSearchCondition.SetTotalCount.Value)
                {
                    database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

                    DbCommand dbCommand2 = database.DbProviderFactory.CreateCommand();
                    // StringBuilder.Replace changes whereConditionQuery in place. That is harmless
                    // because the paged text was already built from it, and the count covers all
                    // joined rows before paging.
                    dbCommand2.CommandText = whereConditionQuery.Replace("UR.*,M.*", "COUNT(*)").ToString();
                    dbCommand2.CommandType = CommandType.Text;

                    // New parameters are created with the same names and values instead of moving
                    // the originals, which stay attached to dbCommand. @start and @end are copied
                    // too even though the count text does not use them.
                    foreach (DbParameter param in dbCommand.Parameters)
                    {
                        DbParameter dbCommand2Param = dbCommand2.CreateParameter();
                        dbCommand2Param.ParameterName = param.ParameterName;
                        dbCommand2Param.Value = param.Value;
                        dbCommand2.Parameters.Add(dbCommand2Param);
                    }

                    // The total is reported through the request object, not the return value.
                    dataSearchRequest.TotalCount = Convert.ToInt32(database.ExecuteScalar(dbCommand2));
                }
            }
            return users;
        }

        /// <summary>
        /// Do the Update user actions
        /// </summary>
        /// <param name="dataUpdateRequest">DataUpdate Request</param>
        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            // Only names, status, description, address and the update audit columns change;
            // membership, tenant and creation fields keep their stored values. The row is chosen
            // by the request's Identifier, not by user.UserId.
            User user = (User)dataUpdateRequest.Entity;
            StringBuilder strUpdateQuery = new StringBuilder();
            strUpdateQuery.Append(
                "Update UserDetails set User_FirstName = @firstName,User_LastName = @lastName,User_UpdatedBy= @updatedBy,User_UpdatedOn = GETDATE(), User_Status=@status,User_Description=@description, User_AddressId = @addressId ");
            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            updateQuery.Query = strUpdateQuery;
            updateQuery.Condition = new StringBuilder("User_UserId= @userId");
            updateQuery.AddParameter("@userId", dataUpdateRequest.Identifier);
            updateQuery.AddNullableParameter("@firstName", user.FirstName);
            updateQuery.AddNullableParameter("@lastName", user.LastName);
            updateQuery.AddParameter("@updatedBy", user.UpdatedBy ?? UserIdentity.UserId);
            if (string.IsNullOrEmpty(user.AddressId))
                updateQuery.AddParameter("@addressId", DBNull.Value);
            else
                updateQuery.AddParameter("@addressId", user.AddressId);
            // A null Status is written as true, so an update without a status leaves the user
            // active.
            updateQuery.AddParameter("@status", user.Status ?? true);
            updateQuery.AddNullableParameter("@description", user.User_Description);
            DBAccess dataBaseAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            try
            {
                dataBaseAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Do the Delete user actions
        /// </summary>
        /// <param name="dataDeleteRequest">DataDelete Request</param>
        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            // Hard delete of the UserDetails row only; role rows are removed separately by
            // DeleteUserChild.
            DeleteQuery deleteQuery = new DeleteQuery(GetConnectionStringName());
            deleteQuery.Query = new StringBuilder("Delete UserDetails ");
            deleteQuery.Condition = new StringBuilder("User_UserID = @userId");

            deleteQuery.AddParameter("@userId", dataDeleteRequest.Identifier);
            DBAccess dataBaseAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            try
            {
                dataBaseAccess.ExecuteNonQueryWithOutTenantContext(deleteQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Do the Soft Delete user actions
        /// </summary>
        /// <param name="dataDeleteRequest">DataDelete Request</param>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName());
            // Keeps the row but sets its status to 0, so searches with the Status filter drop it
            // and ActivateUser can restore it.
            updateQuery.Query = new StringBuilder("Update UserDetails set User_Status=0 ");
            updateQuery.Condition = new StringBuilder("User_UserId=@userId");
            updateQuery.AddParameter("@userId", dataDeleteRequest.Identifier);
            DBAccess dataBaseAccess = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            try
            {
                dataBaseAccess.ExecuteNonQueryWithOutTenantContext(updateQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        #endregion

        #region PrivateMethod

        /// <summary>
        /// Gets the filter query.
        /// </summary>
        /// <param name="dataSearchRequest">dataSearchRequest data Request</param>
        /// <param name="userDetailsSearchCondition">The userDetails search condition.</param>
        /// <param name="whereConditionQuery">The where condition query.</param>
        private static void GetFilterQuery(DataSearchRequest dataSearchRequest,
            UserDetailsSearchCondition userDetailsSearchCondition, StringBuilder whereConditionQuery)
        {
            // The Status flag requires both the user and its membership to be active.
            if (userDetailsSearchCondition.Status)
            {
                whereConditionQuery.Append(" AND UR.User_Status=1 and M.Membership_Status=1 ");
            }

            if (!string.IsNullOrEmpty(userDetailsSearchCondition.TenantId))
            {
                // A user matches a tenant through its own membership or through an approved link
                // from that tenant.
                whereConditionQuery.Append(" AND (M.Membership_TenantID = @tenantId " +
                    "OR L.LinkByOtherTenantUsers_TenantId = @tenantId)");
            }

            if (userDetailsSearchCondition.TenantIds != null && userDetailsSearchCondition.TenantIds.Count > 0)
            {
                // Same rule as the single-tenant case, applied to a list of tenants written as
                // quoted literals.
                whereConditionQuery.Append(" AND (M.Membership_TenantID in ('" +
                    string.Join("','", userDetailsSearchCondition.TenantIds.Select(EscapeLiteral)) + "') ");
                whereConditionQuery.Append(" OR L.LinkByOtherTenantUsers_TenantId in ('" +
                    string.Join("','", userDetailsSearchCondition.TenantIds.Select(EscapeLiteral)) + "')) ");
            }

            if (!string.IsNullOrEmpty(userDetailsSearchCondition.MembershipId))
            {
                // MembershipId may hold several ids separated by commas. Quotes are doubled first,
                // then each comma becomes ','. Example: "m1,m2" gives in ('m1','m2'); any spaces
                // after the commas stay part of the values.
                whereConditionQuery.Append(
                    " AND UR.User_MembershipID in ('" +
                    EscapeLiteral(userDetailsSearchCondition.MembershipId).Replace(",", "\',\'") + "') ");
            }

            if (!string.IsNullOrEmpty(userDetailsSearchCondition.AddressId))
            {
                // AddressId follows the same comma-list expansion as MembershipId.
                whereConditionQuery.Append(
                    " AND UR.User_AddressID in ('" + EscapeLiteral(userDetailsSearchCondition.AddressId).Replace(",", "','") + "') ");
            }

            if (dataSearchRequest.Identifiers != null &&
                dataSearchRequest.Identifiers.Length != 0)
            {
                // Restricts the result to the request's explicit user ids, each quoted with single
                // quotes doubled.
                whereConditionQuery.Append(" AND UR.User_UserID in ('" + string.Join("','",
                                                                                     dataSearchRequest.
                                                                                         Identifiers.Select(EscapeLiteral)) + "')");
            }
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes so a value stays inside its quoted literal: O'Neil becomes
            // O''Neil. Null stays null, and string.Join writes a null element as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Checks that the sort column holds only letters, digits and underscores.
        /// </summary>
        /// <param name="column">The column name.</param>
        /// <returns>true if the column name is safe to use.</returns>
        private static bool IsValidSortColumn(string column)
        {
            // char.IsLetterOrDigit accepts any Unicode letter or digit, not just ASCII. An empty
            // name passes, but DoSearch never passes one because it defaults to User_FirstName
            // first.
            foreach (char character in column)
            {
                if (!char.IsLetterOrDigit(character) && character != '_')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        private static string GetConnectionStringName()
        {
            // Same literal as UserActivityDAL's connection string name, so both classes reach the
            // same database.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Gets the user details from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static User GetUserDetailsFromReader(IDataReader dataReader)
        {
            // Shared by DoFetch, which reads only UserDetails columns, and DoSearch, whose rows
            // also carry Membership columns; only User_ columns are read here. UserId and
            // Identifier get the same value, and the ToString reads turn a DBNull into an empty
            // string.
            User user = new User
                        {
                            UserId = dataReader["User_UserID"].ToString(),
                            Identifier = dataReader["User_UserID"].ToString(),
                            TenantId = DbHelper.ToNullableString(dataReader, "User_TenantId"),
                            FirstName = DbHelper.ToNullableString(dataReader, "User_FirstName"),
                            LastName = DbHelper.ToNullableString(dataReader, "User_LastName"),
                            MembershipId =
                                dataReader["User_MembershipID"].ToString(),
                            AddressId = DbHelper.ToNullableString(dataReader, "User_AddressID"),
                            Status =
                                DbHelper.ToBool(dataReader, "User_Status"),
                            User_Description =
                                DbHelper.ToNullableString(dataReader, "User_Description"),
                            CreatedBy = dataReader["User_CreatedBy"].ToString(),
                            CreatedOn = DbHelper.ToDateTime(dataReader, "User_CreatedOn"),
                            UpdatedBy = DbHelper.ToNullableString(dataReader, "User_UpdatedBy"),
                            UpdatedOn = DbHelper.ToDateTime(dataReader, "User_UpdatedOn")
                        };

            return user;
        }

        #endregion
    }
}

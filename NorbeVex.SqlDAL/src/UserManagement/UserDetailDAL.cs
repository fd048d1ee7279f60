/*
 * Reads and writes composite user records, each made of a user row, its membership row and an
 * optional address row. Single-record work is passed to the user, membership and address DALs
 * resolved from DALImplementationFactory, in an order that keeps references valid: address and
 * membership come before the user on create, and the user comes before membership and address on
 * delete. The bulk insert and update methods share one SqlConnection inside a ReadCommitted
 * TransactionScope. They write membership and address tables first, read the generated ids back
 * through stored procedures, and patch those ids into the user rows before writing them. Several
 * raw queries elevate privilege on Context around a call that runs without tenant context.
 */
namespace NorbeVex.SqlDAL.UserManagement
{
    #region Namespace
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text;
    using System.Transactions;
    using NorbeVex.DAL;
    using NorbeVex.DAL.MasterData;
    using NorbeVex.DAL.UserManagement;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Model;
    using NorbeVex.Model.TenantManagement;
    using NorbeVex.Model.UserManagement;
    using System.Collections;
    using System.Configuration;
    using System.Globalization;
    #endregion

    /// <summary>
    /// SQL Implementation for User detail DAL.
    /// </summary>
    public class UserDetailDAL : EntityDAL<UserDetails>, IUserDetailDAL
    {
        /// <summary>
        /// Gets the name of the user details by.
        /// </summary>
        /// <param name="dataSearchRequest">The data search request.</param>
        /// <param name="membershipDetails">The membership details.</param>
        /// <returns></returns>
        public UserDetails GetUserDetailsByName(DataSearchRequest dataSearchRequest, MembershipDetails membershipDetails)
        {
            // Without a membership id there is nothing to look the user up by, so null is returned
            // rather than an empty UserDetails.
            if (membershipDetails == null || string.IsNullOrEmpty(membershipDetails.MembershipId))
            {
                return null;
            }

            // The result always carries the passed membership, even when no user row matches; in
            // that case User holds whatever GetUserDetails returned and Address stays null.
            UserDetails userdetails = new UserDetails();
            userdetails.MembershipDetails = membershipDetails;
            UserDetailsSearchCondition userdetailscondition = new UserDetailsSearchCondition()
            {
                MembershipId = userdetails.MembershipDetails.MembershipId,
                TenantId = userdetails.MembershipDetails.TenantCode
            };
            // The lookup is narrowed to this membership and tenant but keeps the caller's data
            // scope and entity-based scope, so dataSearchRequest must not be null.
            DataSearchRequest userdetailsrequest = new DataSearchRequest(userdetailscondition, dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope);
            IUserDAL userdetailsdal = DALImplementationFactory.Resolve<IUserDAL>();
            userdetails.User = userdetailsdal.GetUserDetails(userdetailsrequest);
            // Address is cleared explicitly so it is null unless the lookup below succeeds.
            userdetails.Address = null;

            // The address is fetched only when the user exists, has an id and points at an
            // address; this fetch request carries no operational tenant id, unlike the one in
            // DoFetch.
            if (userdetails.User != null && !string.IsNullOrEmpty(userdetails.User.UserId) && !string.IsNullOrEmpty(userdetails.User.AddressId))
            {
                IAddressDAL addressdal = DALImplementationFactory.Resolve<IAddressDAL>();
                userdetails.Address = addressdal.Fetch(new DataFetchRequest(userdetails.User.AddressId));
            }

            return userdetails;
        }

        /// <summary>
        ///Get User Names for Auditlogs Bulk 
        ///<param name="userIDs"></param>
        /// </summary>
        public Dictionary<string, string> GetUserNameForAudit(string[] userIDs)
        {
            // Joins user to membership so each user id can be paired with its login name.
            var sbSelect = new System.Text.StringBuilder("SELECT m.Membership_UserName,ud.User_UserID FROM UserDetails ud JOIN Membership m ON m.Membership_Id = ud.User_MembershipId");
            // JoinSqlValues quotes each id and doubles embedded quotes, so ids a and b give
            // ud.User_UserID IN('a','b'); an empty array gives IN(''), and a null array throws
            // from the LINQ Select inside JoinSqlValues.
            var userReq = new System.Text.StringBuilder(" ud.User_UserID IN('" + JoinSqlValues(userIDs) + "')");
            Dictionary<string, string> userDetails = new Dictionary<string, string>();
            FetchQuery query = new FetchQuery(GetConnectionStringName())
            {
                SelectCondition = sbSelect,
                FilterCondition = userReq
            };
            // DBAccess is built without a tenant, matching the query built above, which also has
            // none.
            var dbAccess = new NorbeVex.DAL.DBAccess(GetConnectionStringName());
            // Privilege is raised only while the reader is being opened and is cleared as soon as
            // the reader is returned, before any row is read.
            Context.ElevatePrivilege();
            using (IDataReader reader = dbAccess.ExecuteReaderWithoutTenantContext(query))
            {
                Context.ClearPrivilegeElevation();
                while (reader.Read())
                {
                    // Keys are user ids and values are user names; Dictionary.Add throws
                    // ArgumentException if the same user id comes back twice.
                    userDetails.Add(Convert.ToString(reader["User_UserID"], CultureInfo.InvariantCulture), Convert.ToString(reader["Membership_UserName"], CultureInfo.InvariantCulture));
                }
            }

            // Ids with no matching row are simply absent, so the result can be empty but never
            // null.
            return userDetails;
        }

        /// <summary>
        /// Gets the user id by email id.
        /// </summary>
        /// <param name="emailId">The email id.</param>
        /// <returns></returns>
        public string GetUserIdByEmailId(string emailId)
        {
            // Only the select and join go here; the email predicate is given to the query
            // separately as its filter.
            System.Text.StringBuilder selectCondition = new System.Text.StringBuilder();
            selectCondition.Append("select U.User_UserId " +
                " from UserDetails as U inner join Membership as M on U.User_MembershipID = M.Membership_ID ");
            FetchQuery query = new FetchQuery(GetConnectionStringName())
            {
                SelectCondition = selectCondition
            };

            // A fresh builder is assigned to the same variable, so the select builder already
            // attached to the query stays unchanged.
            selectCondition = new System.Text.StringBuilder();
            selectCondition.Append(" M.Membership_EmailID = @Membership_EmailID ");
            // The email is sent as a parameter, not joined into the SQL text.
            query.AddParameter("@Membership_EmailID", emailId);
            query.FilterCondition = selectCondition;

            var db = new NorbeVex.DAL.DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            // A scalar call yields the first column of the first row, so if several members share
            // the email only one id is returned, and the query sets no order to pick which.
            object result = db.ExecuteScalarWithOutTenantContext(query);
            Context.ClearPrivilegeElevation();

            // No match gives an empty string instead of null; a DBNull value would also become an
            // empty string through ToString.
            return result == null ? string.Empty : result.ToString();
        }

        /// <summary>
        /// Gets User counts for given set of tenantIds
        /// </summary>
        /// <param name="tenantIds"></param>
        public Dictionary<string, Dictionary<int, int>> GetUserCountByTenantIds(string[] tenantIds)
        {
            // Count() here is the LINQ extension on the array; an empty array is rejected the same
            // way as null.
            if (tenantIds == null || tenantIds.Count() <= 0)
            {
                throw new ArgumentException("Tenant Ids are null or empty.", "tenantIds");
            }

            System.Text.StringBuilder selectCondition = new System.Text.StringBuilder();
            selectCondition.Append("select Membership_TenantId, Membership_Status, Count(Membership_ID) as UserCount from Membership ");
            // With tenants T1 and T2 the filter becomes in ('T1','T2'), and grouping yields one
            // row per tenant and status pair.
            selectCondition.Append(" where Membership_TenantID in ('" + JoinSqlValues(tenantIds) + "') group by Membership_TenantID, Membership_Status ");

            // This path builds the command straight from the database factory, without FetchQuery,
            // DBAccess or privilege elevation.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();

            // The command text is set only when the provider factory actually returned a command.
            if (cmd != null)
            {
                cmd.CommandText = selectCondition.ToString();
                cmd.CommandType = CommandType.Text;
            }

            // The outer key is the tenant id; the inner dictionary maps a status value to the
            // number of members with that status.
            Dictionary<string, Dictionary<int, int>> result = new Dictionary<string, Dictionary<int, int>>();

            using (IDataReader rdr = database.ExecuteReader(cmd))
            {
                while (rdr.Read())
                {
                    string tenantId = Convert.ToString(rdr["Membership_TenantID"], CultureInfo.InvariantCulture);
                    // The status column is read through Convert.ToInt32, so a bit value true
                    // becomes 1 and false becomes 0; a tenant with 3 active and 2 inactive members
                    // gives result["T1"] = {1:3, 0:2}.
                    int status = Convert.ToInt32(rdr["Membership_Status"], CultureInfo.InvariantCulture);
                    int userCount = Convert.ToInt32(rdr["UserCount"], CultureInfo.InvariantCulture);

                    // GROUP BY already makes each tenant and status pair unique, so the
                    // duplicate-status check only guards against repeated rows and keeps the first
                    // count.
                    if (result.ContainsKey(tenantId))
                    {
                        if (!result[tenantId].ContainsKey(status))
                        {
                            result[tenantId].Add(status, userCount);
                        }
                    }
                    else
                    {
                        // The first row seen for a tenant creates its inner dictionary with that
                        // one status entry.
                        result.Add(tenantId, new Dictionary<int, int> { { status, userCount } });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the active user count.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <returns>Active User Count</returns>
        public int GetActiveUserCount(string tenantCode)
        {
            // Passing true adds a status filter inside GetUserCount, so only members whose status
            // is true are counted.
            return GetUserCount(tenantCode, true);
        }

        /// <summary>
        /// Returns user count (irrespective of Status)
        /// </summary>
        /// <param name="tenantCode">Tenant Id</param>
        /// <returns>User count</returns>
        public int GetAllUserCount(string tenantCode)
        {
            // Passing false leaves out the status filter, so every membership of the tenant is
            // counted.
            return GetUserCount(tenantCode, false);
        }

        /// <summary>
        /// Inserts the user details in bulk.
        /// </summary>
        /// <param name="membershipDetailsTable">The membership details table.</param>
        /// <param name="addressDetailsTable">The address details table.</param>
        /// <param name="userDetailsTable">The user details table.</param>
        public void UserDetailsBulkInsert(DataTable membershipDetailsTable, DataTable addressDetailsTable, DataTable userDetailsTable)
        {
            // These maps are filled by the insert helpers: user name to generated membership id,
            // and address unique id to generated address id.
            Dictionary<string, string> membershipIds = new Dictionary<string, string>();
            Dictionary<string, string> addressIds = new Dictionary<string, string>();
            // Records whether addresses were written, which decides whether user rows must be
            // given an address id.
            bool isAddressDetails = false;
            // The connection is created outside the scope but opened inside it, so it enlists in
            // the ambient transaction; the finally closes it even if a step throws.
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings[(GetConnectionStringName())].ToString());
            try
            {
                TransactionOptions tranOptions = new TransactionOptions();
                tranOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
                TransactionScope scope;
                // Required joins the caller's ambient transaction if there is one, otherwise
                // starts a new one at ReadCommitted.
                using (scope = new TransactionScope(TransactionScopeOption.Required, tranOptions))
                {
                    connection.Open();
                    // One SqlBulkCopy serves all three tables; each write first clears the column
                    // mappings and resets the destination table. CheckConstraints makes the server
                    // check table constraints for the bulk rows.
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.CheckConstraints, null);

                    // Memberships are written first because every user row needs a generated
                    // membership id.
                    if (membershipDetailsTable != null && membershipDetailsTable.Rows.Count > 0)
                    {
                        InsertBulkMembershipDetails(membershipDetailsTable, membershipIds, connection, bulkCopy);
                    }

                    // Addresses come second for the same reason: user rows may need their
                    // generated ids.
                    if (addressDetailsTable != null && addressDetailsTable.Rows.Count > 0)
                    {
                        isAddressDetails = true;
                        InsertBulkAddressDetails(addressDetailsTable, addressIds, connection, bulkCopy);
                    }

                    if (userDetailsTable != null && userDetailsTable.Rows.Count > 0)
                    {
                        foreach (DataRow row in userDetailsTable.Rows)
                        {
                            // Every user row must carry a user name that sp_GetMembershipIds
                            // returned, otherwise the indexer throws KeyNotFoundException and the
                            // scope is disposed without Complete, undoing the whole batch. If the
                            // membership table was empty, the map is empty and any user row throws
                            // here.
                            row["User_MembershipID"] = membershipIds[row["Membership_UserName"].ToString()];
                            if (isAddressDetails)
                            {
                                // Only done when an address table was written; then every user row
                                // needs an Address_UniqueId that is present in addressIds.
                                row["User_AddressID"] = addressIds[row["Address_UniqueId"].ToString()];
                            }
                        }

                        // Mappings left over from the address or membership write are cleared
                        // before the user table is written.
                        bulkCopy.ColumnMappings.Clear();
                        bulkCopy.DestinationTableName = "UserDetails";
                        BulkCopyColumnMappingForUser(bulkCopy);
                        // With explicit mappings only mapped columns are sent, so helper columns
                        // such as Membership_UserName and Address_UniqueId in the user table never
                        // reach UserDetails.
                        bulkCopy.WriteToServer(userDetailsTable);
                    }

                    // Complete marks the work for commit when the scope is disposed; any exception
                    // thrown before this line leaves it incomplete and the inserts are rolled
                    // back.
                    scope.Complete();
                }
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Updates the user detail in bulk.
        /// </summary>
        /// <param name="membershipDetailsTable">The membership details table.</param>
        /// <param name="updateAddressDetailsTable">The update address details table.</param>
        /// <param name="insertAddressDetailsTable">The insert address details table.</param>
        /// <param name="userDetailsTable">The user details table.</param>
        public void UserDetailsBulkUpdate(DataTable membershipDetailsTable, DataTable updateAddressDetailsTable, DataTable insertAddressDetailsTable, DataTable userDetailsTable)
        {
            // Only addresses inserted during this update get entries here; user rows with existing
            // addresses are not looked up.
            Dictionary<string, string> addressIds = new Dictionary<string, string>();
            // As in the bulk insert, the connection opens inside the scope so the adapter updates
            // and the bulk copy share one transaction.
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings[(GetConnectionStringName())].ToString());
            try
            {
                TransactionOptions tranOptions = new TransactionOptions();
                tranOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;
                TransactionScope scope;
                using (scope = new TransactionScope(TransactionScopeOption.Required, tranOptions))
                {
                    connection.Open();


                    if (membershipDetailsTable != null && membershipDetailsTable.Rows.Count > 0)
                    {
                        // The UPDATE statement is set as InsertCommand, which DataAdapter.Update
                        // runs for rows in Added state, so the caller's rows are expected to be in
                        // that state to be sent through this statement.
                        SqlDataAdapter dadap = new SqlDataAdapter();
                        dadap.InsertCommand = new SqlCommand("Update Membership set Membership_UserName=@username, " +
                            "Membership_EmailID=@emailID, Membership_Status=@status where Membership_ID= @membershipId;", connection);
                        dadap.InsertCommand.Parameters.Add("@username", SqlDbType.VarChar).SourceColumn = "Membership_UserName";
                        dadap.InsertCommand.Parameters.Add("@emailID", SqlDbType.VarChar).SourceColumn = "Membership_EmailID";
                        // Status is sent as a bit; the member id is the only key the statement
                        // matches on.
                        dadap.InsertCommand.Parameters.Add("@status", SqlDbType.Bit).SourceColumn = "Membership_Status";
                        dadap.InsertCommand.Parameters.Add("@membershipId", SqlDbType.UniqueIdentifier).SourceColumn = "Membership_ID";
                        // UpdatedRowSource None means nothing is read back into the rows after
                        // each statement, which lets the adapter batch them.
                        dadap.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                        // Up to 500 rows go per round trip, so 1200 rows are sent in three
                        // batches.
                        dadap.UpdateBatchSize = 500;
                        dadap.Update(membershipDetailsTable);

                    }

                    // New addresses are bulk inserted before the user update so their generated
                    // ids can be set on the user rows.
                    if (insertAddressDetailsTable != null && insertAddressDetailsTable.Rows.Count > 0)
                    {
                        // This bulk copy is local to the address insert; the rest of this method
                        // uses data adapters.
                        SqlBulkCopy bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.CheckConstraints, null);
                        InsertBulkAddressDetails(insertAddressDetailsTable, addressIds, connection, bulkCopy);
                    }

                    // Existing addresses are updated by Address_ID with the same InsertCommand and
                    // batching pattern as the membership update.
                    if (updateAddressDetailsTable != null && updateAddressDetailsTable.Rows.Count > 0)
                    {
                        SqlDataAdapter dadap = new SqlDataAdapter();
                        dadap.InsertCommand = new SqlCommand("update Address set Address_Address1=@address1,Address_Address2=@address2," +
                            "Address_City=@city,Address_State=@state,Address_CountryId=@countryId,Address_PostalCode=@postalcode,Address_UpdatedOn=@updatedOn,Address_UpdatedBy=@updatedBy, " +
                            "Address_Status=@status where Address_ID=@id;", connection);
                        dadap.InsertCommand.Parameters.Add("@address1", SqlDbType.VarChar).SourceColumn = "Address_Address1";
                        dadap.InsertCommand.Parameters.Add("@address2", SqlDbType.VarChar).SourceColumn = "Address_Address2";
                        dadap.InsertCommand.Parameters.Add("@city", SqlDbType.VarChar).SourceColumn = "Address_City";
                        dadap.InsertCommand.Parameters.Add("@state", SqlDbType.VarChar).SourceColumn = "Address_State";
                        dadap.InsertCommand.Parameters.Add("@countryId", SqlDbType.UniqueIdentifier).SourceColumn = "Address_CountryId";
                        dadap.InsertCommand.Parameters.Add("@postalcode", SqlDbType.VarChar).SourceColumn = "Address_PostalCode";
                        dadap.InsertCommand.Parameters.Add("@updatedOn", SqlDbType.DateTime).SourceColumn = "Address_UpdatedOn";
                        dadap.InsertCommand.Parameters.Add("@updatedBy", SqlDbType.VarChar).SourceColumn = "Address_UpdatedBy";
                        dadap.InsertCommand.Parameters.Add("@status", SqlDbType.Bit).SourceColumn = "Address_Status";
                        dadap.InsertCommand.Parameters.Add("@id", SqlDbType.UniqueIdentifier).SourceColumn = "Address_ID";
                        dadap.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                        dadap.UpdateBatchSize = 500;
                        dadap.Update(updateAddressDetailsTable);
                    }

                    if (userDetailsTable != null && userDetailsTable.Rows.Count > 0)
                    {
                        // This pass only fills address ids for rows that lack one; it must run
                        // before the user update so the new ids are written.
                        foreach (DataRow row in userDetailsTable.Rows)
                        {
                            // A row takes a generated address id only when its own User_AddressID
                            // is empty and its unique id was among the addresses just inserted;
                            // rows that already have an address id keep it.
                            if (string.IsNullOrEmpty(row["User_AddressID"].ToString()) && addressIds.ContainsKey(row["Address_UniqueID"].ToString()))
                            {
                                // The stored string id is turned into a Guid to match the
                                // UniqueIdentifier type of the @addressId parameter.
                                row["User_AddressID"] = new Guid(addressIds[row["Address_UniqueId"].ToString()]);
                            }
                        }

                        SqlDataAdapter dadap = new SqlDataAdapter();
                        // Each user row is matched by User_UserId; only names, address id, update
                        // stamp and status are changed.
                        dadap.InsertCommand = new SqlCommand("Update UserDetails set User_FirstName = @firstName,User_LastName = @lastName, User_AddressID = @addressId,"
                                                                     + " User_UpdatedBy= @updatedBy,User_UpdatedOn = @updatedOn, User_Status=@status where User_UserId= @userId;", connection);
                        dadap.InsertCommand.Parameters.Add("@firstName", SqlDbType.VarChar).SourceColumn = "User_FirstName";
                        dadap.InsertCommand.Parameters.Add("@lastName", SqlDbType.VarChar).SourceColumn = "User_LastName";
                        dadap.InsertCommand.Parameters.Add("@addressId", SqlDbType.UniqueIdentifier).SourceColumn = "User_AddressID";
                        dadap.InsertCommand.Parameters.Add("@updatedBy", SqlDbType.VarChar).SourceColumn = "User_UpdatedBy";
                        dadap.InsertCommand.Parameters.Add("@updatedOn", SqlDbType.DateTime).SourceColumn = "User_UpdatedOn";
                        dadap.InsertCommand.Parameters.Add("@status", SqlDbType.Bit).SourceColumn = "User_Status";
                        dadap.InsertCommand.Parameters.Add("@userId", SqlDbType.UniqueIdentifier).SourceColumn = "User_UserID";
                        dadap.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
                        dadap.UpdateBatchSize = 500;
                        dadap.Update(userDetailsTable);
                    }

                    // All four steps commit together; an exception in any of them leaves the scope
                    // incomplete.
                    scope.Complete();
                }
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Gets the user ids from tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public List<string> GetUserIdsFromTenantId(string tenantId)
        {
            // Both null and empty tenant ids raise ArgumentNullException.
            if (string.IsNullOrEmpty(tenantId))
            {
                throw new ArgumentNullException("tenantId", "The tenant ID cannot be empty");
            }

            var selectCondition = new System.Text.StringBuilder();
            selectCondition.Append("SELECT User_UserID FROM UserDetails " +
                                    "inner join Membership on Membership.Membership_ID = User_MembershipID ");
            // Unlike the email lookup, this query and its DBAccess are given the tenant id.
            var query = new FetchQuery(GetConnectionStringName(), tenantId)
            {
                SelectCondition = selectCondition
            };

            selectCondition = new System.Text.StringBuilder();
            // Only members whose status is true are returned; the predicate restates the join
            // condition as well as filtering on tenant.
            selectCondition.Append(" Membership.Membership_TenantID = @tenantid AND Membership.Membership_ID" +
                        " = userdetails.User_MembershipID AND Membership.Membership_Status = @status");
            query.FilterCondition = selectCondition;
            query.AddParameter("@tenantid", tenantId);
            // The status parameter is the boolean true, compared against Membership_Status.
            query.AddParameter("@status", true);
            var db = new NorbeVex.DAL.DBAccess(GetConnectionStringName(), tenantId);
            Context.ElevatePrivilege();

            // The reader starts null so the finally block can tell whether execution got far
            // enough to open it.
            IDataReader reader = null;
            var userIdsPerTenants = new List<string>();
            try
            {
                reader = db.ExecuteReaderWithoutTenantContext(query);

                while (reader.Read())
                {
                    // Ids are added in the order the reader returns them; the query sets no
                    // ordering.
                    userIdsPerTenants.Add(reader["User_UserID"].ToString());
                }
            }
            finally
            {
                // Release reader
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }

                // Privilege is cleared after the reader is closed, in finally, so the elevation
                // ends even when reading throws.
                Context.ClearPrivilegeElevation();
            }

            // An empty list means the tenant has no active members.
            return userIdsPerTenants;
        }

        /// <summary>
        /// Gets the online users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, UserDetails> GetOnlineUsers(string tenantId)
        {
            // Selects the membership ids of users that have an activity row newer than the online
            // cutoff.
            StringBuilder sbQry = new StringBuilder("SELECT Membership_ID FROM Membership m");
            sbQry.Append(" INNER JOIN UserDetails u ON u.User_MembershipID=m.Membership_ID");
            sbQry.Append(" INNER JOIN UserActivity ua ON u.User_UserID=ua.UserActivity_UserId");
            // A user counts as online when the last activity is later than now minus
            // ConfigHelper.OnlineUserActiveMinutes; with 15 minutes at 10:00 the cutoff is 09:45,
            // taken from local time through DateTime.Now.
            sbQry.Append(" WHERE m.Membership_TenantID=@tenantId AND ua.UserActivity_LastActivityTimeStamp > @date");

            // The command goes straight to the database without privilege elevation; tenant and
            // cutoff are both passed as parameters.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = sbQry.ToString();
            DbHelper.AddParameter("@tenantId", tenantId, database, command);
            DbHelper.AddParameter("@date", DateTime.Now.AddMinutes(-ConfigHelper.OnlineUserActiveMinutes), database, command);
            List<string> memberIds = new List<string>();

            using (IDataReader reader = database.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // Only the first column, the membership id, is read from each row.
                    memberIds.Add(reader[0].ToString());
                }
            }

            // With no online members the full search is skipped.
            if (memberIds.Count > 0)
            {

                // All ids are joined into one comma-separated MembershipId such as "a,b", and
                // Status true limits the search to active users of the tenant.
                UserDetailsSearchCondition searchCondition = new UserDetailsSearchCondition()
                {
                    MembershipId = string.Join(",", memberIds.ToArray()),
                    TenantId = tenantId,
                    Status = true
                };

                // The details come from a freshly resolved IUserDetailDAL instead of this
                // instance, using a search request with no data scope.
                return DALImplementationFactory.Resolve<IUserDetailDAL>().Search(new DataSearchRequest(searchCondition));
            }

            // Null, not an empty dictionary, is returned when nobody is online.
            return null;
        }

        /// <summary>
        /// Counts online members per tenant for several tenants in one query, using the same
        /// activity cutoff as GetOnlineUsers.
        /// </summary>
        public Dictionary<string, int> GetOnlineUsersCount(string[] tenantIds)
        {
            // WITH(nolock) reads Membership without shared locks, so counts can include
            // uncommitted changes.
            StringBuilder sbQry = new StringBuilder("SELECT Membership_TenantID, COUNT(Membership_ID) FROM Membership AS m WITH(nolock)");
            sbQry.Append(" INNER JOIN UserDetails u ON u.User_MembershipID=m.Membership_ID");
            sbQry.Append(" INNER JOIN UserActivity ua ON u.User_UserID=ua.UserActivity_UserId");
            // Tenant ids are embedded as quoted literals through JoinSqlValues; only the cutoff
            // date is a parameter.
            sbQry.AppendFormat(" WHERE m.Membership_TenantID IN ('{0}') AND ua.UserActivity_LastActivityTimeStamp > @date", JoinSqlValues(tenantIds));
            sbQry.Append(" GROUP BY Membership_TenantID");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = sbQry.ToString();
            DbHelper.AddParameter("@date", DateTime.Now.AddMinutes(-ConfigHelper.OnlineUserActiveMinutes), database, command);
            Dictionary<string, int> tenantUsers = new Dictionary<string, int>();

            using (IDataReader reader = database.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    string tenantId = reader[0].ToString();
                    // The count is read by converting its string form to int.
                    int onlineUsers = Convert.ToInt32(reader[1].ToString());

                    // GROUP BY gives one row per tenant; tenants with no online users are absent
                    // from the result rather than mapped to 0.
                    if (!tenantUsers.ContainsKey(tenantId))
                    {
                        tenantUsers.Add(tenantId, onlineUsers);
                    }
                }
            }

            return tenantUsers;
        }

        /// <summary>
        /// Do Create Implementation of User Details.
        /// </summary>
        /// <param name="dataCreateRequest">DataCreateRequest.</param>
        /// <returns>Created User Identifier.</returns>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            // The entity must be a UserDetails, otherwise the cast throws InvalidCastException;
            // its User must also be non-null.
            UserDetails userDetails = (UserDetails)dataCreateRequest.Entity;
            // The address is created first so its new id can be stored on the user before the user
            // row is written.
            if (userDetails.Address != null)
            {
                IAddressDAL addrDal = DALImplementationFactory.Resolve<IAddressDAL>();
                userDetails.User.AddressId = addrDal.Create(new DataCreateRequest(userDetails.Address, dataCreateRequest.OperationalTenantId));
            }

            IMembershipDAL memDal = DALImplementationFactory.Resolve<IMembershipDAL>();
            // The membership is created next and its id is stored on the user for the same reason.
            userDetails.User.MembershipId = memDal.Create(new DataCreateRequest(userDetails.MembershipDetails, dataCreateRequest.OperationalTenantId));

            IUserDAL userDal = DALImplementationFactory.Resolve<IUserDAL>();
            // The generated user id is written to both User.UserId and Identifier and is the value
            // returned.
            userDetails.Identifier = userDetails.User.UserId = userDal.Create(new DataCreateRequest(userDetails.User, dataCreateRequest.OperationalTenantId));
            return userDetails.Identifier;
        }

        /// <summary>
        /// Do Fetch Implementation of User Details.
        /// </summary>
        /// <param name="dataFetchRequest">DataFetchRequest.</param>
        /// <returns>Fetchec User Details.</returns>
        protected override UserDetails DoFetch(DataFetchRequest dataFetchRequest)
        {
            UserDetails userDetails = new UserDetails();
            IUserDAL userDal = DALImplementationFactory.Resolve<IUserDAL>();

            // The user is loaded by the request's identifier within the request's operational
            // tenant.
            userDetails.User = userDal.Fetch(new DataFetchRequest(dataFetchRequest.Identifier, dataFetchRequest.OperationalTenantId));
            // A missing user, or one without a membership id, is treated as not found and null is
            // returned.
            if (userDetails.User != null && !string.IsNullOrEmpty(userDetails.User.MembershipId))
            {
                // Identifier is set from the loaded user, not copied from the request.
                userDetails.Identifier = userDetails.User.UserId;
                IMembershipDAL membershipDal = DALImplementationFactory.Resolve<IMembershipDAL>();
                userDetails.MembershipDetails = membershipDal.Fetch(new DataFetchRequest(userDetails.User.MembershipId, dataFetchRequest.OperationalTenantId));
                // A user whose membership row cannot be loaded also yields null, so a fetched
                // record always has membership details.
                if (userDetails.MembershipDetails == null)
                {
                    return null;
                }

                // The address is optional; without an address id, Address stays unset.
                if (!string.IsNullOrEmpty(userDetails.User.AddressId))
                {
                    IAddressDAL addressDal = DALImplementationFactory.Resolve<IAddressDAL>();
                    userDetails.Address = addressDal.Fetch(new DataFetchRequest(userDetails.User.AddressId, dataFetchRequest.OperationalTenantId));
                }
            }
            else
            {
                return null;
            }

            return userDetails;
        }

        /// <summary>
        /// Do Search Implementation of User Details.
        /// </summary>
        /// <param name="dataSearchRequest">DataSearchRequest.</param>
        /// <returns>Searched User Details.</returns>
        protected override Dictionary<string, UserDetails> DoSearch(DataSearchRequest dataSearchRequest)
        {
            // The incoming request is passed unchanged to the user search, so its condition and
            // scopes decide which users are found.
            IUserDAL userDal = DALImplementationFactory.Resolve<IUserDAL>();
            Dictionary<string, User> users = userDal.Search(dataSearchRequest);
            if (users != null && users.Count > 0)
            {
                // Membership and address ids are gathered so each is searched once for all users,
                // instead of one fetch per user.
                List<string> memIds = new List<string>();
                List<string> addIds = new List<string>();
                foreach (User user in users.Values)
                {
                    if (!string.IsNullOrEmpty(user.MembershipId))
                    {
                        memIds.Add(user.MembershipId);
                    }

                    if (!string.IsNullOrEmpty(user.AddressId))
                    {
                        addIds.Add(user.AddressId);
                    }
                }

                if (memIds.Count > 0)
                {
                    IMembershipDAL membershipDal = DALImplementationFactory.Resolve<IMembershipDAL>();
                    // Memberships are searched by id array, keeping the caller's data scope,
                    // entity-based scope and operational tenant.
                    DataSearchRequest membershipSearchRequest = new DataSearchRequest(memIds.ToArray(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope, (dataSearchRequest).OperationalTenantId);
                    Dictionary<string, MembershipDetails> memberships = membershipDal.Search(membershipSearchRequest);

                    Dictionary<string, Address> addresses = null;
                    if (addIds.Count > 0)
                    {
                        IAddressDAL addressDal = DALImplementationFactory.Resolve<IAddressDAL>();
                        // Addresses are searched only when at least one user has an address id,
                        // with the same scopes as the membership search.
                        DataSearchRequest addressSearchRequest = new DataSearchRequest(addIds.ToArray(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope, dataSearchRequest.OperationalTenantId);
                        addresses = addressDal.Search(addressSearchRequest);
                    }

                    // Results are built only when at least one membership came back; otherwise
                    // null is returned even though users were found.
                    if (users != null
                        && users.Count > 0
                        && memberships != null
                        && memberships.Count > 0)
                    {
                        Dictionary<string, UserDetails> details = new Dictionary<string, UserDetails>();
                        foreach (string userId in users.Keys)
                        {
                            UserDetails detail = new UserDetails
                            {
                                User = users[userId]
                            };
                            detail.Identifier = detail.User.UserId;
                            if (!string.IsNullOrEmpty(detail.User.MembershipId))
                            {
                                // A user whose membership was not returned gets null
                                // MembershipDetails here, whereas DoFetch returns null for the
                                // whole record in that case.
                                detail.MembershipDetails = memberships.Keys.Contains(detail.User.MembershipId) ? memberships[detail.User.MembershipId] : null;
                            }

                            // Address is left unset when the address search did not run or the
                            // user has no address id.
                            if (addresses != null && !string.IsNullOrEmpty(detail.User.AddressId))
                            {
                                detail.Address = addresses.Keys.Contains(detail.User.AddressId) ? addresses[detail.User.AddressId] : null;
                            }

                            // Entries are keyed by each user's UserId, not by the key under which
                            // the user search returned it.
                            details.Add(detail.Identifier, detail);
                        }

                        return details;
                    }
                }
            }

            // Null covers three cases: no users found, no user with a membership id, or no
            // memberships returned.
            return null;
        }

        /// <summary>
        /// Do Update Implementation of User Details.
        /// </summary>
        /// <param name="dataUpdateRequest">DataUpdateRequest.</param>
        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            // The entity must be a UserDetails with non-null User and MembershipDetails.
            UserDetails userDetails = (UserDetails)dataUpdateRequest.Entity;
            if (userDetails.Address != null)
            {
                IAddressDAL addressDal = DALImplementationFactory.Resolve<IAddressDAL>();
                // Whether the address is updated or created depends on User.AddressId, while an
                // update identifies the address by Address.AddressId.
                if (!string.IsNullOrEmpty(userDetails.User.AddressId))
                {
                    addressDal.Update(new DataUpdateRequest(userDetails.Address.AddressId, userDetails.Address, dataUpdateRequest.OperationalTenantId));
                }
                else
                {
                    // A new address id is stored on both the address and the user so the user
                    // update below writes the link.
                    userDetails.Address.AddressId = addressDal.Create(new DataCreateRequest(userDetails.Address, dataUpdateRequest.OperationalTenantId));
                    userDetails.User.AddressId = userDetails.Address.AddressId;
                }
            }

            // Membership and then the user are always updated; the user goes last so it carries
            // any address id created above.
            IMembershipDAL membershipDal = DALImplementationFactory.Resolve<IMembershipDAL>();
            membershipDal.Update(new DataUpdateRequest(userDetails.MembershipDetails.MembershipId, userDetails.MembershipDetails, dataUpdateRequest.OperationalTenantId));
            IUserDAL userDal = DALImplementationFactory.Resolve<IUserDAL>();
            userDal.Update(new DataUpdateRequest(userDetails.User.UserId, userDetails.User, dataUpdateRequest.OperationalTenantId));
        }

        /// <summary>
        /// Do Delete Implementation of User Details.
        /// </summary>
        /// <param name="dataDeleteRequest">DataDeleteRequest.</param>
        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            // The user id comes from the request Identifier, while membership and address ids come
            // from the entity, so the entity must be a UserDetails with a loaded User.
            UserDetails userDetails = dataDeleteRequest.Entity as UserDetails;

            IUserDAL userDal = DALImplementationFactory.Resolve<IUserDAL>();
            // Child rows of the user are removed first, then the user itself, so the user row,
            // which refers to membership and address, is gone before they are deleted.
            userDal.DeleteUserChild(dataDeleteRequest.Identifier);
            userDal.Delete(new DataDeleteRequest(dataDeleteRequest.Identifier, null, dataDeleteRequest.OperationalTenantId));

            IMembershipDAL memDal = DALImplementationFactory.Resolve<IMembershipDAL>();
            memDal.Delete(new DataDeleteRequest(userDetails.User.MembershipId, null, dataDeleteRequest.OperationalTenantId));

            // Users without an address stop here after the membership delete.
            if (string.IsNullOrEmpty(userDetails.User.AddressId))
            {
                return;
            }

            IAddressDAL addressDal = DALImplementationFactory.Resolve<IAddressDAL>();
            // The address delete request carries no operational tenant id, unlike the user and
            // membership deletes.
            addressDal.Delete(new DataDeleteRequest(userDetails.User.AddressId, null));
        }

        /// <summary>
        /// Do soft Delete Implementation of User Details.
        /// </summary>
        /// <param name="dataDeleteRequest">DataDeleteRequest.</param>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            // Soft delete marks only the user and membership; the address is left unchanged.
            UserDetails userDetails = dataDeleteRequest.Entity as UserDetails;

            IUserDAL userDal = DALImplementationFactory.Resolve<IUserDAL>();
            // The user id comes from the request, while the membership id comes from the entity's
            // User.
            userDal.SoftDelete(new DataDeleteRequest(dataDeleteRequest.Identifier, null, dataDeleteRequest.OperationalTenantId));

            IMembershipDAL memDal = DALImplementationFactory.Resolve<IMembershipDAL>();
            memDal.SoftDelete(new DataDeleteRequest(userDetails.User.MembershipId, null, dataDeleteRequest.OperationalTenantId));
        }
        #region private
        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringName()
        {
            // Every query and connection in this class uses this one connection string name.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Joins the values as quoted SQL string literals with embedded quotes escaped.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        private static string JoinSqlValues(IEnumerable<string> values)
        {
            // Each value has single quotes doubled and null becomes empty, then values are joined
            // with "','"; callers add the outer quotes, so ["a","o'b"] becomes 'a','o''b' in the
            // SQL.
            return string.Join("','", values.Select(value => (value ?? string.Empty).Replace("'", "''")));
        }

        /// <summary>
        /// Gets the user count.
        /// </summary>
        /// <param name="tenantCode">The tenant code.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        /// <returns></returns>
        private static int GetUserCount(string tenantCode, bool status)
        {
            // Counts memberships of one tenant, read with NoLock.
            System.Text.StringBuilder selectCondition = new System.Text.StringBuilder();
            selectCondition.Append("select Count(Membership_ID) from Membership With (NoLock) ");
            FetchQuery query = new FetchQuery(GetConnectionStringName(), tenantCode)
            {
                SelectCondition = selectCondition
            };

            selectCondition = new System.Text.StringBuilder();
            selectCondition.Append(" Membership_TenantID = @tenantId ");
            // When status is true the filter adds Membership_Status = 'True', since bool.ToString
            // gives "True"; when false no status filter is added at all.
            if (status)
            {
                selectCondition.Append(" and Membership_Status = '" + status.ToString() + "'");
            }

            // The tenant id is bound as a parameter built from the query's own factory.
            DbParameter dbParameter = query.CreateParameter();
            dbParameter.ParameterName = "@tenantId";
            dbParameter.Value = tenantCode;
            query.AddParameter(dbParameter);
            query.FilterCondition = selectCondition;

            var db = new NorbeVex.DAL.DBAccess(GetConnectionStringName(), tenantCode);
            Context.ElevatePrivilege();
            // The scalar is unboxed straight to int; COUNT returns int in SQL Server, so the cast
            // matches.
            int result = (int)db.ExecuteScalarWithOutTenantContext(query);
            Context.ClearPrivilegeElevation();
            return result;
        }

        /// <summary>
        /// Source and destination column names are identical; Membership_ID is not mapped, so the
        /// server assigns it and the ids must be read back afterwards.
        /// </summary>
        private static void BulkCopyColumnMappingForMembership(SqlBulkCopy bulkCopy)
        {
            bulkCopy.ColumnMappings.Add("Membership_UserName", "Membership_UserName");
            bulkCopy.ColumnMappings.Add("Membership_Password", "Membership_Password");
            bulkCopy.ColumnMappings.Add("Membership_EmailID", "Membership_EmailID");
            bulkCopy.ColumnMappings.Add("Membership_TenantID", "Membership_TenantID");
            bulkCopy.ColumnMappings.Add("Membership_PasswordQuestion", "Membership_PasswordQuestion");
            bulkCopy.ColumnMappings.Add("Membership_PasswordAnswer", "Membership_PasswordAnswer");
            bulkCopy.ColumnMappings.Add("Membership_IsApproved", "Membership_IsApproved");
            bulkCopy.ColumnMappings.Add("Membership_Comment", "Membership_Comment");
            bulkCopy.ColumnMappings.Add("Membership_CreationDate", "Membership_CreationDate");
            bulkCopy.ColumnMappings.Add("Membership_LastPasswordChangedDate", "Membership_LastPasswordChangedDate");
            bulkCopy.ColumnMappings.Add("Membership_LastActivityDate", "Membership_LastActivityDate");
            bulkCopy.ColumnMappings.Add("Membership_IsLockedOut", "Membership_IsLockedOut");
            bulkCopy.ColumnMappings.Add("Membership_LastLockedOutDate", "Membership_LastLockedOutDate");
            bulkCopy.ColumnMappings.Add("Membership_FailedPasswordAttemptCount", "Membership_FailedPasswordAttemptCount");
            bulkCopy.ColumnMappings.Add("Membership_FailedPasswordAttemptWindowStart", "Membership_FailedPasswordAttemptWindowStart");
            bulkCopy.ColumnMappings.Add("Membership_FailedPasswordAnswerAttemptCount", "Membership_FailedPasswordAnswerAttemptCount");
            bulkCopy.ColumnMappings.Add("Membership_FailedPasswordAnswerAttemptWindowStart", "Membership_FailedPasswordAnswerAttemptWindowStart");
            bulkCopy.ColumnMappings.Add("Membership_Status", "Membership_Status");
        }

        /// <summary>
        /// Address_UniqueId is mapped so the inserted rows can be found again and their
        /// server-assigned Address_ID read back.
        /// </summary>
        private static void BulkCopyColumnMappingForAddress(SqlBulkCopy bulkCopy)
        {
            bulkCopy.ColumnMappings.Add("Address_Address1", "Address_Address1");
            bulkCopy.ColumnMappings.Add("Address_Address2", "Address_Address2");
            bulkCopy.ColumnMappings.Add("Address_City", "Address_City");
            bulkCopy.ColumnMappings.Add("Address_State", "Address_State");
            bulkCopy.ColumnMappings.Add("Address_CountryId", "Address_CountryId");
            bulkCopy.ColumnMappings.Add("Address_PostalCode", "Address_PostalCode");
            bulkCopy.ColumnMappings.Add("Address_CreatedOn", "Address_CreatedOn");
            bulkCopy.ColumnMappings.Add("Address_CreatedBy", "Address_CreatedBy");
            bulkCopy.ColumnMappings.Add("Address_Status", "Address_Status");
            bulkCopy.ColumnMappings.Add("Address_UniqueId", "Address_UniqueId");
        }

        /// <summary>
        /// User_MembershipID and User_AddressID hold ids patched in just before the write;
        /// User_UserID is not mapped and is left to the server.
        /// </summary>
        private static void BulkCopyColumnMappingForUser(SqlBulkCopy bulkCopy)
        {
            bulkCopy.ColumnMappings.Add("User_MembershipID", "User_MembershipID");
            bulkCopy.ColumnMappings.Add("User_FirstName", "User_FirstName");
            bulkCopy.ColumnMappings.Add("User_LastName", "User_LastName");
            bulkCopy.ColumnMappings.Add("User_CreatedBy", "User_CreatedBy");
            bulkCopy.ColumnMappings.Add("User_CreatedOn", "User_CreatedOn");
            bulkCopy.ColumnMappings.Add("User_AddressID", "User_AddressID");
            bulkCopy.ColumnMappings.Add("User_Status", "User_Status");
        }

        private static void InsertBulkMembershipDetails(DataTable membershipDetailsTable, Dictionary<string, string> membershipIds, SqlConnection connection, SqlBulkCopy bulkCopy)
        {
            // Clearing first removes mappings from any earlier write on this shared bulk copy.
            bulkCopy.ColumnMappings.Clear();
            bulkCopy.DestinationTableName = "Membership";
            BulkCopyColumnMappingForMembership(bulkCopy);
            // Rows go into Membership within the caller's transaction; the lookup below runs on
            // the same connection and can see them.
            bulkCopy.WriteToServer(membershipDetailsTable);

            //Getting newly added membership id.
            DataTable uniqueUserNameTable = new DataView(membershipDetailsTable).ToTable(true, "Membership_UserName");
            // DataView.ToTable with distinct true gives one row per user name and one row per
            // tenant id.
            DataTable uniqueTenantIdTable = new DataView(membershipDetailsTable).ToTable(true, "Membership_TenantID");
            // Only the first tenant id is sent, so the lookup expects every row of the table to
            // belong to one tenant; the caller only calls this with at least one row.
            string tenantId = uniqueTenantIdTable.Rows[0][0].ToString();

            // sp_GetMembershipIds receives the user names as a table-valued parameter of type
            // StringTable and returns Membership_UserName with Membership_ID pairs.
            SqlCommand command = new SqlCommand("sp_GetMembershipIds", connection);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            SqlParameter parameter = new SqlParameter();
            parameter.ParameterName = "@dtUserName";
            parameter.TypeName = "StringTable";
            parameter.Value = uniqueUserNameTable;
            command.Parameters.Add(parameter);

            parameter = new SqlParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = tenantId;
            command.Parameters.Add(parameter);

            using (SqlDataReader result = command.ExecuteReader())
            {
                while (result.Read())
                {
                    // The map is keyed by user name; a name returned twice makes Add throw
                    // ArgumentException.
                    membershipIds.Add(result["Membership_UserName"].ToString(), result["Membership_ID"].ToString());
                }
            }

            // No ids at all means the new rows could not be found again; throwing here stops the
            // caller before scope.Complete, so the inserts roll back.
            if (membershipIds == null || membershipIds.Count == 0)
            {
                throw new ArgumentException("Exception while getting membership ids");
            }
        }

        private static void InsertBulkAddressDetails(DataTable addressDetailsTable, Dictionary<string, string> addressIds, SqlConnection connection, SqlBulkCopy bulkCopy)
        {
            // The shared bulk copy is pointed at Address with only address mappings.
            bulkCopy.ColumnMappings.Clear();
            bulkCopy.DestinationTableName = "Address";
            BulkCopyColumnMappingForAddress(bulkCopy);
            bulkCopy.WriteToServer(addressDetailsTable);

            //Getting newly added address id.
            DataTable uniqueTable = new DataView(addressDetailsTable).ToTable(true, "Address_UniqueId");

            // sp_GetAddressIds receives the unique ids as a table-valued parameter of type
            // UniqueTable and returns Address_UniqueID with Address_ID pairs.
            SqlCommand command = new SqlCommand("sp_GetAddressIds", connection);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            SqlParameter parameter = new SqlParameter();
            parameter.ParameterName = "@dtAddressUniqueId";
            parameter.TypeName = "UniqueTable";
            parameter.Value = uniqueTable;
            command.Parameters.Add(parameter);

            using (SqlDataReader result = command.ExecuteReader())
            {
                while (result.Read())
                {
                    // The map is keyed by the unique id, which user rows carry in Address_UniqueId
                    // to find their address.
                    addressIds.Add(result["Address_UniqueID"].ToString(), result["Address_ID"].ToString());
                }
            }

            // As with memberships, an empty result aborts the caller's transaction before commit.
            if (addressIds == null || addressIds.Count == 0)
            {
                throw new ArgumentException("Exception while getting address ids");
            }
        }
        #endregion

    }
}

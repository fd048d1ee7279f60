/*
 * Reads and writes rows of the LinkByOtherTenantUsers table, where each row links a user to a
 * tenant and carries a request status, audit columns and an active flag. Every public method
 * builds its own SQL text, opens a Database from the same named connection string, binds values
 * through the private parameter helpers and runs the command, so calls share no state and the
 * class holds no fields. The read paths keep only rows whose status flag is 1. They map each row
 * through GetLinkedTenantUsersFromReader into a LinkedTenantUsers object and return it alone or
 * keyed by user id, tenant id or status name. Deactivation clears that flag, which hides a row
 * from every reader here, while the two delete methods remove rows outright.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Data;
using System.Globalization;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.UserManagement;
using NorbeVex.DAL.UserManagement;

namespace NorbeVex.SqlDAL.UserManagement
{
    /// <summary>
    /// The TenantUserAssociationDAL is designed for add the linked user details,
    /// Update the linked tenant details, fetch the linked tenants details,
    /// Delete the linked tenant details.
    /// In addition to that we can check the linked status and get the linked count.
    /// Also we can deactivate the linked tenants users.
    /// </summary>
    public class TenantUserAssociationDAL : ITenantUserAssociationDAL
    {
        #region Public Methods

        /// <summary>
        /// Adds the linked tenant users.
        /// </summary>
        /// <param name="linkedTenantUsers">The instance of linked tenant users.</param>
        /// <returns></returns>
        public string AddLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers)
        {
            // The insert stamps CreatedOn with the database server's Getdate() rather than a
            // client time. The OUTPUT clause returns the new row's id as a one-row, one-column
            // result, which GetOutputParameter reads as a scalar.
            StringBuilder strQuery = new StringBuilder("Insert into LinkByOtherTenantUsers ");

            strQuery.Append("(LinkByOtherTenantUsers_TenantId, LinkByOtherTenantUsers_UserId, LinkByOtherTenantUsers_ReqStatus, ");
            strQuery.Append("LinkByOtherTenantUsers_Comments, LinkByOtherTenantUsers_RequestedBy, LinkByOtherTenantUsers_CreatedBy, LinkByOtherTenantUsers_CreatedOn, LinkByOtherTenantUsers_Status) ");
            strQuery.Append("OUTPUT Inserted.LinkByOtherTenantUsers_Id values (@LinkByOtherTenantUsers_TenantId, @LinkByOtherTenantUsers_UserId, @LinkByOtherTenantUsers_ReqStatus, @LinkByOtherTenantUsers_Comments, @LinkByOtherTenantUsers_RequestBy, ");
            strQuery.Append("@LinkByOtherTenantUsers_CreatedBy, Getdate(), @LinkByOtherTenantUsers_Status)");

            // A fresh Database and command are created on each call, and nothing is cached between
            // methods.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            // Parameter names must match the placeholders in the text above; the RequestBy
            // placeholder fills the RequestedBy column. The request status is stored as its enum
            // name, which GetLinkedTenantUsersFromReader later turns back into the enum with
            // Enum.Parse.
            AddParameter("@LinkByOtherTenantUsers_TenantId", linkedTenantUsers.TenantId, dbCommand, database);
            AddParameter("@LinkByOtherTenantUsers_UserId", linkedTenantUsers.UserId, dbCommand, database);
            AddParameter("@LinkByOtherTenantUsers_ReqStatus", linkedTenantUsers.RequestStatus.ToString(), dbCommand, database);
            // Comments and RequestedBy may be null; AddParameterWithNull sends DBNull for them, so
            // those columns are written as NULL.
            AddParameterWithNull("@LinkByOtherTenantUsers_Comments", linkedTenantUsers.Comments, dbCommand, database);
            AddParameterWithNull("@LinkByOtherTenantUsers_RequestBy", linkedTenantUsers.RequestedBy, dbCommand, database);
            AddParameter("@LinkByOtherTenantUsers_CreatedBy", linkedTenantUsers.CreatedBy, dbCommand, database);
            // Every new link starts active, so the read methods that filter on status 1 can see
            // it.
            AddParameter("@LinkByOtherTenantUsers_Status", true, dbCommand, database);

            // The generated id is written back into the caller's object as well as returned. An
            // empty string comes back if the scalar is null or blank.
            linkedTenantUsers.Id = GetOutputParameter(dbCommand, database);
            return linkedTenantUsers.Id;
        }

        /// <summary>
        /// Updates the linked tenant users.
        /// </summary>
        /// <param name="linkedTenantUsers">The instance of linked tenant users.</param>
        public void UpdateLinkedTenantsUser(LinkedTenantUsers linkedTenantUsers)
        {
            // Only the request status and the updated-by audit values change; TenantId, UserId and
            // the active flag stay as they are. The row is matched purely by its id, whether it is
            // active or not.
            StringBuilder strQuery = new StringBuilder("Update LinkByOtherTenantUsers set LinkByOtherTenantUsers_ReqStatus = @LinkByOtherTenantUsers_ReqStatus, ");
            strQuery.Append("LinkByOtherTenantUsers_UpdatedBy = @LinkByOtherTenantUsers_UpdatedBy, ");
            strQuery.Append("LinkByOtherTenantUsers_UpdatedOn = Getdate() where LinkByOtherTenantUsers_Id = @LinkByOtherTenantUsers_Id");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddParameter("@LinkByOtherTenantUsers_Id", linkedTenantUsers.Id, dbCommand, database);
            AddParameter("@LinkByOtherTenantUsers_ReqStatus", linkedTenantUsers.RequestStatus.ToString(), dbCommand, database);
            // UpdatedBy may be null and is then written as NULL.
            AddParameterWithNull("@LinkByOtherTenantUsers_UpdatedBy", linkedTenantUsers.UpdatedBy, dbCommand, database);

            // The affected-row count is ignored, so an unknown id updates nothing and raises no
            // error.
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deactivates the linked tenant users.
        /// </summary>
        /// <param name="linkIdentifier">The instance of link identifier.</param>
        /// <param name="status">The flag of status.</param>
        public void DeactivateLinkedTenantsUser(string linkIdentifier, bool status)
        {
            // Sets the active flag to the given value. Passing false hides the row from every read
            // here, and passing true makes it visible again; the request status is not touched and
            // UpdatedBy is not set.
            StringBuilder strQuery = new StringBuilder("Update LinkByOtherTenantUsers set LinkByOtherTenantUsers_UpdatedOn = Getdate(), LinkByOtherTenantUsers_Status = @LinkByOtherTenantUsers_Status where LinkByOtherTenantUsers_Id = @LinkByOtherTenantUsers_Id");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddParameter("@LinkByOtherTenantUsers_Id", linkIdentifier, dbCommand, database);
            AddParameter("@LinkByOtherTenantUsers_Status", status, dbCommand, database);

            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the linked tenant users.
        /// </summary>
        /// <param name="linkedTenantUsersId">The linked tenant users id.</param>
        public void DeleteLinkedTenantsUser(string linkedTenantUsersId)
        {
            // Removes the row by id whatever its request status or active flag, unlike
            // RemoveUserLink, which deletes only active approved links.
            StringBuilder strQuery = new StringBuilder("delete from LinkByOtherTenantUsers where LinkByOtherTenantUsers_Id = @LinkByOtherTenantUsers_Id");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddParameter("@LinkByOtherTenantUsers_Id", linkedTenantUsersId, dbCommand, database);

            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Gets the entire linked tenant users.
        /// </summary>
        /// <param name="tenantId">The instance of tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, LinkedTenantUsers> GetAllLinkedTenantUsers(string tenantId)
        {
            // A null status array makes FetchLinkedTenantUsers skip the status filter, so all
            // active links of the tenant are returned, keyed by user id.
            return FetchLinkedTenantUsers(tenantId, null);
        }

        /// <summary>
        /// Gets the linked tenant users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatus">The request status.</param>
        /// <returns></returns>
        public Dictionary<string, LinkedTenantUsers> GetLinkedTenantUsers(string tenantId, RequestStatus requestStatus)
        {
            // Wraps the single status in a one-element array so the shared fetch builds an IN list
            // with one value.
            return FetchLinkedTenantUsers(tenantId, new[] { requestStatus });
        }

        /// <summary>
        /// Gets the linked tenant users by status.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatuses">The request statuses.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, LinkedTenantUsers>> GetLinkedTenantUsersByStatus(string tenantId, RequestStatus[] requestStatuses)
        {
            // A null or empty array returns every active link of the tenant grouped by status
            // name; otherwise only the listed statuses can appear as keys.
            return FetchLinkedTenantUsersByStatus(tenantId, requestStatuses);
        }


        /// <summary>
        /// Gets the all linked tenants details.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        public Dictionary<string, LinkedTenantUsers> GetAllLinkedTenantsDetails(string userId)
        {
            // The empty string tells FetchLinkedTenantsDetails to add no status condition, so
            // every active link of the user is returned, keyed by tenant id.
            return FetchLinkedTenantsDetails(userId, string.Empty);
        }

        /// <summary>
        /// Gets the linked tenants details.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="requestStatus">The request status.</param>
        /// <returns></returns>
        public Dictionary<string, LinkedTenantUsers> GetLinkedTenantsDetails(string userId, string requestStatus)
        {
            // Here the status is a raw string compared against the stored column text, so it must
            // match the enum name written on insert. Null or empty behaves like
            // GetAllLinkedTenantsDetails.
            return FetchLinkedTenantsDetails(userId, requestStatus);
        }

        /// <summary>
        /// Gets the linked tenant user details.
        /// </summary>
        /// <param name="linkedTenantUserId">The linked tenant user id.</param>
        /// <returns></returns>
        public LinkedTenantUsers GetLinkedTenantUserDetails(string linkedTenantUserId)
        {
            // Matches on id and requires the row to be active, so a deactivated link yields null
            // just like a missing one.
            StringBuilder strQuery = new StringBuilder("SELECT * FROM LinkByOtherTenantUsers ");
            strQuery.Append(" WHERE LinkByOtherTenantUsers_Id=@linkId AND LinkByOtherTenantUsers_Status = 1");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddParameter("@linkId", linkedTenantUserId, dbCommand, database);
            IDataReader dataReader = null;

            try
            {
                dataReader = database.ExecuteReader(dbCommand);
                LinkedTenantUsers linkedTenantUsers = null;

                // Only the first row is read; with no matching row the method returns null.
                if (dataReader.Read())
                {
                    linkedTenantUsers = GetLinkedTenantUsersFromReader(dataReader);
                }

                return linkedTenantUsers;
            }
            finally
            {
                // The reader is closed in finally so the connection behind it is released even if
                // mapping the row throws, for example on an unknown status name.
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the linked user count.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatus">The request status.</param>
        /// <returns></returns>
        public int GetLinkedUserCount(string tenantId, RequestStatus requestStatus)
        {
            // COUNT(*) always yields one row, so the scalar is 0 rather than null when nothing
            // matches. int.Parse with the invariant culture then turns its text into the result.
            StringBuilder strQuery = new StringBuilder(" SELECT COUNT(*) FROM LinkByOtherTenantUsers ");
            strQuery.Append(" WHERE LinkByOtherTenantUsers_TenantId=@tenantId AND LinkByOtherTenantUsers_ReqStatus=@requestStatus ");
            strQuery.Append("AND LinkByOtherTenantUsers_Status=1");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddParameter("@tenantId", tenantId, dbCommand, database);
            // For a defined value the "F" format gives the enum's name, the same text ToString()
            // writes on insert, so the comparison lines up with stored rows.
            AddParameter("@requestStatus", requestStatus.ToString("F"), dbCommand, database);
            return int.Parse(database.ExecuteScalar(dbCommand).ToString(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the linked user count.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <param name="requestStatus">The request status.</param>
        /// <returns></returns>
        public Dictionary<string, int> GetLinkedUserCount(string[] tenantIds, RequestStatus requestStatus)
        {
            StringBuilder strQuery = new StringBuilder();
            // The IN list holds generated names such as @tenantId0,@tenantId1, which
            // AddInParameters binds in the same order. For an empty or null array the list becomes
            // '' and no parameters are added.
            strQuery.Append(" SELECT LinkByOtherTenantUsers_TenantId ,COUNT(*) AS UserCount FROM LinkByOtherTenantUsers ");
            strQuery.Append(" WHERE LinkByOtherTenantUsers_TenantId in(" + BuildInParameterNames("@tenantId", tenantIds) + ") AND LinkByOtherTenantUsers_ReqStatus=@requestStatus ");
            strQuery.Append(" AND LinkByOtherTenantUsers_Status=1");
            strQuery.Append(" GROUP BY LinkByOtherTenantUsers_TenantId ORDER BY LinkByOtherTenantUsers_TenantId DESC ");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            // Must use the same prefix as BuildInParameterNames above, or the placeholders in the
            // text would have no values; null entries are bound as empty strings.
            AddInParameters("@tenantId", tenantIds, dbCommand, database);
            AddParameter("@requestStatus", requestStatus.ToString("F"), dbCommand, database);
            IDataReader dataReader = null;

            try
            {
                dataReader = database.ExecuteReader(dbCommand);
                Dictionary<string, int> linkedTenants = new Dictionary<string, int>();

                // Tenants with no matching active rows produce no group and so no key. For
                // tenantIds {"a","b"} where only "a" has two matching links, the result is {"a":
                // 2}, and callers must treat a missing key as zero.
                while (dataReader.Read())
                {
                    // GROUP BY gives one row per tenant id, so this check keeps only the first row
                    // for a key if the same id text ever came back twice.
                    if (!linkedTenants.ContainsKey(dataReader["LinkByOtherTenantUsers_TenantId"].ToString()))
                    {
                        linkedTenants.Add(dataReader["LinkByOtherTenantUsers_TenantId"].ToString(), int.Parse(dataReader["UserCount"].ToString(), CultureInfo.InvariantCulture));
                    }
                }

                return linkedTenants;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Checks the link exists.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatus">The request status.</param>
        /// <returns></returns>
        public bool CheckLinkExists(string userId, string tenantId, RequestStatus requestStatus)
        {
            // Counts active links for the exact user, tenant and status; any count above zero
            // means the link exists.
            StringBuilder strQuery = new StringBuilder(" SELECT COUNT(*) FROM LinkByOtherTenantUsers ");
            strQuery.Append(" WHERE LinkByOtherTenantUsers_UserId=@userId AND LinkByOtherTenantUsers_TenantId=@tenantId AND LinkByOtherTenantUsers_ReqStatus=@requestStatus ");
            strQuery.Append("AND LinkByOtherTenantUsers_Status=1");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddParameter("@userId", userId, dbCommand, database);
            AddParameter("@tenantId", tenantId, dbCommand, database);
            AddParameter("@requestStatus", requestStatus.ToString("F"), dbCommand, database);

            if (int.Parse(database.ExecuteScalar(dbCommand).ToString(), CultureInfo.InvariantCulture) <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Checks the link exists for multiple users.
        /// </summary>
        /// <param name="userIds">Array of user ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatus">The request status.</param>
        /// <returns></returns>
        public Dictionary<string, bool> CheckLinkExists(string[] userIds, string tenantId, RequestStatus requestStatus)
        {
            // The query returns only the user ids that have an active link with the given status,
            // and the loop below fills in false for the rest.
            StringBuilder strQuery = new StringBuilder(" SELECT LinkByOtherTenantUsers_UserId FROM LinkByOtherTenantUsers ");
            strQuery.Append(" WHERE LinkByOtherTenantUsers_UserId in (" + BuildInParameterNames("@userId", userIds) + ") AND LinkByOtherTenantUsers_TenantId=@tenantId AND LinkByOtherTenantUsers_ReqStatus=@requestStatus ");
            strQuery.Append("AND LinkByOtherTenantUsers_Status=1");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddInParameters("@userId", userIds, dbCommand, database);
            AddParameter("@tenantId", tenantId, dbCommand, database);
            AddParameter("@requestStatus", requestStatus.ToString("F"), dbCommand, database);
            IDataReader dataReader = null;
            try
            {
                dataReader = database.ExecuteReader(dbCommand);
                Dictionary<string, bool> setExists = new Dictionary<string, bool>();
                // Indexer assignment rather than Add lets a user id that is returned more than
                // once simply set the same key again.
                while (dataReader.Read())
                {
                    setExists[dataReader["LinkByOtherTenantUsers_UserId"].ToString()] = true;
                }
                // Every requested id ends up as a key. For userIds {"u1","u2","u3"} with a
                // matching row only for "u2", the result is {u2: true, u1: false, u3: false}; an
                // id listed twice in the input is added once.
                foreach (string userId in userIds)
                {
                    if (!setExists.ContainsKey(userId))
                    {
                        setExists.Add(userId, false);
                    }
                }
                return setExists;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Removes the user link.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void RemoveUserLink(string userId, string tenantId)
        {
            // Deletes only links that are active and whose status is the literal text "Approved";
            // pending or deactivated rows for the same user and tenant remain.
            StringBuilder strQuery = new StringBuilder(" DELETE FROM LinkByOtherTenantUsers ");
            strQuery.Append(" WHERE LinkByOtherTenantUsers_UserId=@userId AND LinkByOtherTenantUsers_TenantId=@tenantId AND LinkByOtherTenantUsers_ReqStatus=@requestStatus ");
            strQuery.Append("AND LinkByOtherTenantUsers_Status=1");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddParameter("@userId", userId, dbCommand, database);
            AddParameter("@tenantId", tenantId, dbCommand, database);
            // The status is fixed here rather than taken from the caller, so this method cannot
            // remove links in any other state.
            AddParameter("@requestStatus", "Approved", dbCommand, database);

            database.ExecuteNonQuery(dbCommand);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fetches the linked tenant users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatuses">The request statuses.</param>
        /// <returns></returns>
        private static Dictionary<string, LinkedTenantUsers> FetchLinkedTenantUsers(string tenantId, RequestStatus[] requestStatuses)
        {
            // Shared by GetAllLinkedTenantUsers and GetLinkedTenantUsers. The tenant id is bound
            // as a parameter, while the status names are written straight into the text.
            StringBuilder strQuery = new StringBuilder();

            strQuery.Append("select * from LinkByOtherTenantUsers where LinkByOtherTenantUsers_TenantId = @LinkByOtherTenantUsers_TenantId ");
            strQuery.Append("and LinkByOtherTenantUsers_Status=1");

            // string.Join calls ToString on each enum value, so statuses X and Y produce
            // IN('X','Y'). A null or empty array leaves the clause out, so all active rows of the
            // tenant are returned.
            if (requestStatuses != null && requestStatuses.Length > 0)
            {
                //let us generate the in clause for the request statuses
                strQuery.Append(" and LinkByOtherTenantUsers_ReqStatus IN('" + string.Join("','", requestStatuses) + "')");
            }

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddParameter("@LinkByOtherTenantUsers_TenantId", tenantId, dbCommand, database);

            IDataReader dataReader = null;

            try
            {
                // Keyed by user id; if a user has several active rows for this tenant, only the
                // first row read is kept.
                Dictionary<string, LinkedTenantUsers> linkedDictionary = new Dictionary<string, LinkedTenantUsers>();
                dataReader = database.ExecuteReader(dbCommand);

                while (dataReader.Read())
                {
                    LinkedTenantUsers linkedTenantUsers = GetLinkedTenantUsersFromReader(dataReader);

                    if (!linkedDictionary.ContainsKey(linkedTenantUsers.UserId))
                    {
                        linkedDictionary.Add(linkedTenantUsers.UserId, linkedTenantUsers);
                    }
                }

                return linkedDictionary;
            }
            finally
            {
                // The reader is still null when ExecuteReader itself throws, and the IsClosed
                // check avoids closing it twice.
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Fetches the linked tenant users by status.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="requestStatuses">The request statuses.</param>
        /// <returns></returns>
        private static Dictionary<string, Dictionary<string, LinkedTenantUsers>> FetchLinkedTenantUsersByStatus(string tenantId, RequestStatus[] requestStatuses)
        {
            // Builds the same filtered query as FetchLinkedTenantUsers but groups the rows by
            // status instead of returning a flat map.
            StringBuilder strQuery = new StringBuilder();

            strQuery.Append("select * from LinkByOtherTenantUsers where LinkByOtherTenantUsers_TenantId = @LinkByOtherTenantUsers_TenantId ");
            strQuery.Append("and LinkByOtherTenantUsers_Status=1");

            if (requestStatuses != null && requestStatuses.Length > 0)
            {
                //let us generate the in clause for the request statuses
                strQuery.Append(" and LinkByOtherTenantUsers_ReqStatus IN('" + string.Join("','", requestStatuses) + "')");
            }

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;
            

            AddParameter("@LinkByOtherTenantUsers_TenantId", tenantId, dbCommand, database);

            IDataReader dataReader = null;

            try
            {
                // The outer key is the status name from ToString("F") and the inner key is the
                // user id. Rows (u1, Approved) and (u2, Approved) give {"Approved": {u1, u2}}.
                Dictionary<string, Dictionary<string, LinkedTenantUsers>> statusDictionary = new Dictionary<string, Dictionary<string, LinkedTenantUsers>>();
                dataReader = database.ExecuteReader(dbCommand);

                while (dataReader.Read())
                {
                    LinkedTenantUsers linkedTenantUsers = GetLinkedTenantUsersFromReader(dataReader);

                    // Inner dictionaries are created only when a row needs one, so a status with
                    // no rows has no key at all, even if it was requested.
                    if (!statusDictionary.ContainsKey(linkedTenantUsers.RequestStatus.ToString("F")))
                    {
                        statusDictionary.Add(linkedTenantUsers.RequestStatus.ToString("F"), new Dictionary<string, LinkedTenantUsers>());
                    }

                    // The key is first reserved with null and then assigned below. When a user has
                    // two rows with the same status, the later row read replaces the earlier one,
                    // whereas in FetchLinkedTenantUsers the first row wins.
                    if (!statusDictionary[linkedTenantUsers.RequestStatus.ToString("F")].ContainsKey(linkedTenantUsers.UserId))
                    {
                        statusDictionary[linkedTenantUsers.RequestStatus.ToString("F")].Add(linkedTenantUsers.UserId, null);
                    }

                    statusDictionary[linkedTenantUsers.RequestStatus.ToString("F")][linkedTenantUsers.UserId] = linkedTenantUsers;
                }

                return statusDictionary;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the linked tenant users.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="requestStatus">The request status.</param>
        /// <returns></returns>
        private static Dictionary<string, LinkedTenantUsers> FetchLinkedTenantsDetails(string userId, string requestStatus)
        {
            // Looks up by user rather than by tenant, so the result lists the tenants this user is
            // linked to.
            StringBuilder strQuery = new StringBuilder("select * from LinkByOtherTenantUsers where LinkByOtherTenantUsers_UserId = @LinkByOtherTenantUsers_UserId and LinkByOtherTenantUsers_Status=1");

            // The status condition and its parameter are added under the same test, which keeps
            // the text and the parameter list in step.
            if (!string.IsNullOrEmpty(requestStatus))
            {
                strQuery.Append(" and LinkByOtherTenantUsers_ReqStatus = @LinkByOtherTenantUsers_ReqStatus");
            }

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;

            

            AddParameter("@LinkByOtherTenantUsers_UserId", userId, dbCommand, database);

            if (!string.IsNullOrEmpty(requestStatus))
            {
                AddParameter("@LinkByOtherTenantUsers_ReqStatus", requestStatus, dbCommand, database);
            }

            IDataReader dataReader = null;
            // Created before the try so the method can return it after the finally block has
            // closed the reader.
            Dictionary<string, LinkedTenantUsers> linkedDictionary = new Dictionary<string, LinkedTenantUsers>();

            try
            {
                
                dataReader = database.ExecuteReader(dbCommand);

                while (dataReader.Read())
                {
                    LinkedTenantUsers linkedTenantUsers = GetLinkedTenantUsersFromReader(dataReader);

                    // Keyed by tenant id; when a user has more than one active row for a tenant,
                    // only the first row read is kept.
                    if (!linkedDictionary.ContainsKey(linkedTenantUsers.TenantId))
                    {
                        linkedDictionary.Add(linkedTenantUsers.TenantId, linkedTenantUsers);
                    }
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
            }

            return linkedDictionary;
        }

        /// <summary>
        /// Gets the linked tenant users from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static LinkedTenantUsers GetLinkedTenantUsersFromReader(IDataReader dataReader)
        {
            // Returns null for a missing or closed reader; the callers here always pass an open
            // reader that Read has positioned on a row.
            if (dataReader == null || dataReader.IsClosed)
            {
                return null;
            }

            LinkedTenantUsers linkedTenantUsers = new LinkedTenantUsers();

            // ToString on a DBNull column gives an empty string, so NULL text columns such as
            // Comments, RequestedBy or UpdatedBy come back as "" rather than null.
            linkedTenantUsers.Id = dataReader["LinkByOtherTenantUsers_Id"].ToString();
            linkedTenantUsers.TenantId = dataReader["LinkByOtherTenantUsers_TenantId"].ToString();
            linkedTenantUsers.UserId = dataReader["LinkByOtherTenantUsers_UserId"].ToString();
            // Enum.Parse throws if the stored text is not a defined status name, and that
            // exception ends the whole read.
            linkedTenantUsers.RequestStatus = (RequestStatus)Enum.Parse(typeof(RequestStatus), dataReader["LinkByOtherTenantUsers_ReqStatus"].ToString());
            linkedTenantUsers.Comments = dataReader["LinkByOtherTenantUsers_Comments"].ToString();
            linkedTenantUsers.RequestedBy = dataReader["LinkByOtherTenantUsers_RequestedBy"].ToString();
            linkedTenantUsers.CreatedBy = dataReader["LinkByOtherTenantUsers_CreatedBy"].ToString();
            // CreatedOn is always set by Getdate() on insert, so it is converted directly;
            // Convert.ToDateTime throws on DBNull.
            linkedTenantUsers.CreatedOn = Convert.ToDateTime(dataReader["LinkByOtherTenantUsers_CreatedOn"]);
            linkedTenantUsers.UpdatedBy = dataReader["LinkByOtherTenantUsers_UpdatedBy"].ToString();
            linkedTenantUsers.Status = Convert.ToBoolean(dataReader["LinkByOtherTenantUsers_Status"], CultureInfo.InvariantCulture);
            // UpdatedOn stays NULL until an update, and a NULL column reads as an empty string, so
            // the property keeps its default value for links that were never updated.
            if (!string.IsNullOrEmpty(dataReader["LinkByOtherTenantUsers_UpdatedOn"].ToString()))
                linkedTenantUsers.UpdatedOn = Convert.ToDateTime(dataReader["LinkByOtherTenantUsers_UpdatedOn"]);

            return linkedTenantUsers;
        }

        /// <summary>
        /// Builds the comma separated parameter names for an in clause.
        /// </summary>
        /// <param name="prefix">The parameter name prefix.</param>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        private static string BuildInParameterNames(string prefix, string[] values)
        {
            // Returning "''" keeps the IN clause valid SQL; IN('') then matches only ids equal to
            // the empty string.
            if (values == null || values.Length == 0)
            {
                return "''";
            }

            string[] parameterNames = new string[values.Length];

            for (int index = 0; index < values.Length; index++)
            {
                // Each name is the prefix plus a zero-based index, so prefix "@userId" with three
                // values gives "@userId0,@userId1,@userId2".
                parameterNames[index] = prefix + index.ToString(CultureInfo.InvariantCulture);
            }

            return string.Join(",", parameterNames);
        }

        /// <summary>
        /// Adds the parameters for an in clause.
        /// </summary>
        /// <param name="prefix">The parameter name prefix.</param>
        /// <param name="values">The values.</param>
        /// <param name="dbCommand">The db command.</param>
        /// <param name="database">The database.</param>
        private static void AddInParameters(string prefix, string[] values, DbCommand dbCommand, Database database)
        {
            // A null array adds nothing, which matches the "''" that BuildInParameterNames puts
            // into the text.
            if (values == null)
            {
                return;
            }

            for (int index = 0; index < values.Length; index++)
            {
                // Uses the same index scheme as BuildInParameterNames. A null element is bound as
                // an empty string, so it can match only rows with an empty id.
                AddParameter(prefix + index.ToString(CultureInfo.InvariantCulture), values[index] ?? string.Empty, dbCommand, database);
            }
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="paramterValue">The paramter value.</param>
        /// <param name="dbCommand">The db command.</param>
        /// <param name="database">The database.</param>
        private static void AddParameter(string parameterName, object paramterValue, DbCommand dbCommand, Database database)
        {
            // No DbType is set, so the provider infers the type from the CLR type of the value.
            DbParameter dbParam = database.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = parameterName;
            dbParam.Value = paramterValue;

            dbCommand.Parameters.Add(dbParam);
        }

        /// <summary>
        /// Adds the parameter with null.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="paramterValue">The paramter value.</param>
        /// <param name="dbCommand">The db command.</param>
        /// <param name="database">The database.</param>
        private static void AddParameterWithNull(string parameterName, object paramterValue, DbCommand dbCommand, Database database)
        {
            DbParameter dbParam = database.DbProviderFactory.CreateParameter();

            dbParam.ParameterName = parameterName;
            // A null value is replaced by DBNull.Value, the form ADO.NET providers use for SQL
            // NULL.
            if (paramterValue != null)
            {
                dbParam.Value = paramterValue;
            }
            else
            {
                dbParam.Value = System.DBNull.Value;
            }

            dbCommand.Parameters.Add(dbParam);
        }

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringName()
        {
            // Every method reads this one name, so all queries in the class go to the same
            // configured database.
            return "NorbeVexConnectionString"; 
        }

        /// <summary>
        /// Gets the output parameter.
        /// </summary>
        /// <param name="DbCommand">The db command.</param>
        /// <param name="database">The database.</param>
        /// <returns></returns>
        private static string GetOutputParameter(DbCommand DbCommand, Database database)
        {
            // ExecuteScalar returns the first column of the first row, which here is the id from
            // the insert's OUTPUT clause.
            object objOutId = database.ExecuteScalar(DbCommand);    
            
            // Null or blank becomes String.Empty, so callers get an empty id instead of null when
            // no value comes back.
            if (objOutId == null || String.IsNullOrEmpty(objOutId.ToString()))
                return String.Empty;
            else
                return objOutId.ToString();
        }
        #endregion
    }
}

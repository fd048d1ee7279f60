/*
 * Reads users joined to their membership rows from SQL and returns them as dictionaries keyed by
 * user id. SearchAsync adds an optional filter for each non-empty criterion to a fixed SELECT and
 * reads all rows at once. GetUserAsync and GetUserTenantAsync both go through SearchAsync with an
 * id condition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Models.User;
using NorbeVex.DAL;

namespace NorbeVex.AuthServer.Core.SqlDAL
{
    /// <summary>
    /// Reads users with their membership (tables UserDetails and Membership).
    /// </summary>
    internal class UserDAL : IUserDAL
    {
        private const string ConnectionStringName = "NorbeVexConnectionString";

        /// <summary>
        /// WHERE 1 = 1 lets each optional filter be appended as " AND ..." without checking whether
        /// it is the first condition.
        /// </summary>
        private const string SelectUsers =
            "SELECT U.User_UserID, U.User_MembershipID, M.Membership_TenantID, M.Membership_UserName, M.Membership_EmailID, " +
            "U.User_FirstName, U.User_LastName, U.User_Status FROM UserDetails U " +
            "INNER JOIN Membership M ON U.User_MembershipID = M.Membership_ID WHERE 1 = 1 ";

        public async Task<User> GetUserAsync(string Id)
        {
            var users = await SearchAsync(new UserSearchCondition { Id = Id });
            // The dictionary ignores case, so an Id that differs from the stored id only in letter
            // case still finds its entry.
            return users.Count > 0 ? users[Id] : null;
        }

        public Task<Dictionary<string, User>> SearchAsync(UserSearchCondition searchCondition)
        {
            var query = new StringBuilder(SelectUsers);
            var fetchQuery = new FetchQuery(ConnectionStringName);

            // An empty criterion adds no filter. Values are passed as parameters rather than
            // joined into the SQL text.
            if (!string.IsNullOrEmpty(searchCondition.Id))
            {
                query.Append(" AND U.User_UserID = @userId ");
                fetchQuery.AddParameter("@userId", searchCondition.Id);
            }

            if (!string.IsNullOrEmpty(searchCondition.TenantId))
            {
                query.Append(" AND M.Membership_TenantID = @tenantId ");
                fetchQuery.AddParameter("@tenantId", searchCondition.TenantId);
            }

            fetchQuery.SelectCondition = query;

            // OrdinalIgnoreCase makes keys such as "ABC" and "abc" count as the same user.
            var users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
            using (IDataReader reader = new DBAccess(ConnectionStringName).ExecuteReader(fetchQuery))
            {
                while (reader.Read())
                {
                    // Convert.ToString turns a NULL column into an empty string. Status is false
                    // when its column is NULL.
                    var user = new User
                    {
                        Id = Convert.ToString(reader["User_UserID"]),
                        MembershipId = Convert.ToString(reader["User_MembershipID"]),
                        TenantId = Convert.ToString(reader["Membership_TenantID"]),
                        UserName = Convert.ToString(reader["Membership_UserName"]),
                        Email = Convert.ToString(reader["Membership_EmailID"]),
                        FirstName = Convert.ToString(reader["User_FirstName"]),
                        LastName = Convert.ToString(reader["User_LastName"]),
                        Status = reader["User_Status"] != DBNull.Value && Convert.ToBoolean(reader["User_Status"])
                    };

                    // If the join returns several rows for one user id, the first row read is kept
                    // and the rest are skipped.
                    if (!users.ContainsKey(user.Id))
                        users.Add(user.Id, user);
                }
            }

            // The reader runs synchronously, so the result is returned as an already completed
            // task.
            return Task.FromResult(users);
        }

        /// <summary>
        /// The user's tenant, as a one-entry dictionary of user id to tenant id; empty when the
        /// user is unknown.
        /// </summary>
        public async Task<Dictionary<string, string>> GetUserTenantAsync(string Id)
        {
            var result = new Dictionary<string, string>();
            var user = await GetUserAsync(Id);
            if (user != null)
                result.Add(Id, user.TenantId);

            return result;
        }
    }
}

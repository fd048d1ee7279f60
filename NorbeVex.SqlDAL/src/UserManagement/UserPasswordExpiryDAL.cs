/*
 * Reads and writes password expiration records in SQL, with one parameterised text command per
 * method against the database named by GetConnectionStringName. Records link to memberships
 * through Expiration_Membership_Id, and a record counts only while Expiration_Status is 1.
 * UpdateUserPasswordExpiration writes one membership's record and UpdatePasswordExpiryPerTenant
 * recomputes a tenant's dates. GetExpiryStatus, GetExpiredMembershipIds and
 * UpdatePasswordExpirationStatus judge expiry from the IsExpired flag or from the expiration date
 * against the application's DateTime.Now. No state is kept between calls; each method creates its
 * own Database and command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using NorbeVex.DAL;
using NorbeVex.DAL.UserManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.SqlDAL.UserManagement
{
    /// <summary>
    /// The password expiration record of each membership (UserPasswordExpiration), kept beside the
    /// Membership rows. GetUserMembershipIDs, which nothing calls, is not supported.
    /// </summary>
    public class UserPasswordExpiryDAL : IUserPasswordExpiryDAL
    {
        private static string GetConnectionStringName()
        {
            // Shared by every method, so all of them read and write the same database.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Moves the expiration date of every active record of the tenant's memberships to the
        /// password change date plus the new days, and marks the ones that date has passed.
        /// </summary>
        public void UpdatePasswordExpiryPerTenant(string tenantId, int newExpiryDays)
        {
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            // Both the new date and the flag are computed in SQL from the stored change date.
            // GETDATE() is the database server's clock, not the DateTime.Now the read methods
            // pass. A password changed 100 days ago gets, with @days 90, a date 10 days past and
            // flag 1; with @days 120 it gets a date 20 days ahead and flag 0. Records with another
            // status are left unchanged.
            cmd.CommandText = "UPDATE UserPasswordExpiration SET Expiration_ExpirationDate = DATEADD(day, @days, Expiration_PasswordChangedDate), "
                + "Expiration_IsExpired = CASE WHEN DATEADD(day, @days, Expiration_PasswordChangedDate) <= GETDATE() THEN 1 ELSE 0 END "
                + "WHERE Expiration_Status = 1 AND Expiration_Membership_Id IN (SELECT Membership_ID FROM Membership WHERE Membership_TenantID = @tenantId)";
            DbHelper.AddParameter("@days", newExpiryDays, db, cmd);
            DbHelper.AddParameter("@tenantId", tenantId, db, cmd);
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Gets the user ids of the tenant's active memberships that have no active expiration record.
        /// </summary>
        public List<string> GetNotEnlistedUsers(string tenantId)
        {
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            // The inner join leaves out memberships with no UserDetails row. A membership whose
            // only records are inactive counts as not enlisted, and a membership with several
            // UserDetails rows yields each of their user ids.
            cmd.CommandText = "SELECT U.User_UserID FROM UserDetails U INNER JOIN Membership M ON M.Membership_ID = U.User_MembershipID "
                + "WHERE M.Membership_TenantID = @tenantId AND M.Membership_Status = 1 AND NOT EXISTS "
                + "(SELECT E.Expiration_Id FROM UserPasswordExpiration E WHERE E.Expiration_Membership_Id = M.Membership_ID AND E.Expiration_Status = 1)";
            DbHelper.AddParameter("@tenantId", tenantId, db, cmd);
            List<string> userIds = new List<string>();
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    userIds.Add(reader["User_UserID"].ToString());
                }
            }
            // Empty, not null, when every active membership is enlisted.
            return userIds;
        }

        /// <summary>
        /// Writes the expiration record of the membership: the existing record takes the new dates,
        /// else a record is added.
        /// </summary>
        public bool UpdateUserPasswordExpiration(DataCreateRequest dataCreateRequest)
        {
            // The cast throws if the request carries any other entity type.
            UserPasswordExpiry expiry = (UserPasswordExpiry)dataCreateRequest.Entity;
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            // The existence check ignores status, so an inactive record is overwritten and given
            // the new status rather than a second record being added. If several records share the
            // membership, all of them are updated. Only the insert uses @id and @createdBy, so an
            // existing record keeps its id and creation fields.
            cmd.CommandText = "IF EXISTS (SELECT Expiration_Id FROM UserPasswordExpiration WHERE Expiration_Membership_Id = @membershipId) "
                + "BEGIN UPDATE UserPasswordExpiration SET Expiration_PasswordChangedDate = @changedDate, Expiration_ExpirationDate = @expirationDate, "
                + "Expiration_IsExpired = @isExpired, Expiration_Status = @status WHERE Expiration_Membership_Id = @membershipId; END "
                + "ELSE BEGIN INSERT INTO UserPasswordExpiration (Expiration_Id, Expiration_Membership_Id, Expiration_PasswordChangedDate, Expiration_ExpirationDate, "
                + "Expiration_IsExpired, Expiration_Status, Expiration_CreatedBy, Expiration_CreatedOn) "
                + "VALUES (@id, @membershipId, @changedDate, @expirationDate, @isExpired, @status, @createdBy, GETDATE()); END";
            // A new GUID is made when the entity carries no id; it goes unused when the record
            // already exists.
            DbHelper.AddParameter("@id", string.IsNullOrEmpty(expiry.ExpirationId) ? Guid.NewGuid().ToString() : expiry.ExpirationId, db, cmd);
            DbHelper.AddParameter("@membershipId", expiry.MembershipId, db, cmd);
            DbHelper.AddParameter("@changedDate", expiry.PasswordChangedDate, db, cmd);
            DbHelper.AddParameter("@expirationDate", expiry.ExpirationDate, db, cmd);
            DbHelper.AddParameter("@isExpired", expiry.IsExpired, db, cmd);
            DbHelper.AddParameter("@status", expiry.Status, db, cmd);
            DbHelper.AddNullableStringParameter("@createdBy", expiry.CreatedBy, db, cmd, true);
            db.ExecuteNonQuery(cmd);
            // True whenever the command ran without throwing; the result does not say whether a
            // row was updated or inserted.
            return true;
        }

        // An active record is expired once it is marked so or its expiration date has come.
        private const string Expired = "E.Expiration_Status = 1 AND (E.Expiration_IsExpired = 1 OR E.Expiration_ExpirationDate <= @now)";

        /// <summary>
        /// Whether the password of the membership (the request's first identifier) has expired; a
        /// membership without an active record has no expiry.
        /// </summary>
        public bool GetExpiryStatus(DataSearchRequest request)
        {
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            // Uses the shared Expired predicate. A record whose flag is still 0 but whose date is
            // at or before now already counts, so this answer does not wait for
            // UpdatePasswordExpirationStatus to flag it.
            cmd.CommandText = "SELECT COUNT(*) FROM UserPasswordExpiration E WHERE E.Expiration_Membership_Id = @membershipId AND " + Expired;
            // Only the first identifier is used; an empty Identifiers fails on this index.
            DbHelper.AddParameter("@membershipId", request.Identifiers[0], db, cmd);
            DbHelper.AddParameter("@now", DateTime.Now, db, cmd);
            return Convert.ToInt32(db.ExecuteScalar(cmd)) > 0;
        }

        /// <summary>
        /// The tenant's (the request's identifier) memberships whose password has expired, with
        /// their user, by membership id.
        /// </summary>
        public Dictionary<string, UserDetails> GetExpiredMembershipIds(DataFetchRequest dataFetchRequest)
        {
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            // The LEFT JOIN keeps a membership that has no UserDetails row. Its user columns come
            // back as DBNull, which ToString turns into empty strings.
            cmd.CommandText = "SELECT M.Membership_ID, M.Membership_TenantID, M.Membership_UserName, M.Membership_EmailID, U.User_UserID, U.User_FirstName, U.User_LastName "
                + "FROM UserPasswordExpiration E INNER JOIN Membership M ON M.Membership_ID = E.Expiration_Membership_Id "
                + "LEFT JOIN UserDetails U ON U.User_MembershipID = M.Membership_ID WHERE M.Membership_TenantID = @tenantId AND " + Expired;
            DbHelper.AddParameter("@tenantId", dataFetchRequest.Identifier, db, cmd);
            DbHelper.AddParameter("@now", DateTime.Now, db, cmd);
            var expired = new Dictionary<string, UserDetails>();
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    string membershipId = reader["Membership_ID"].ToString();
                    // Keyed by membership id, so when one membership yields several rows (several
                    // records or users), the last row read wins.
                    expired[membershipId] = new UserDetails
                    {
                        MembershipDetails = new MembershipDetails { MembershipId = membershipId, TenantCode = reader["Membership_TenantID"].ToString(), UserName = reader["Membership_UserName"].ToString(), EmailId = reader["Membership_EmailID"].ToString() },
                        User = new User { UserId = reader["User_UserID"].ToString(), MembershipId = membershipId, TenantId = reader["Membership_TenantID"].ToString(), FirstName = reader["User_FirstName"].ToString(), LastName = reader["User_LastName"].ToString() }
                    };
                }
            }
            return expired;
        }

        /// <summary>
        /// Marks as expired the active records whose expiration date has come, and returns their
        /// memberships (tenant, user name, e-mail address) by membership id.
        /// </summary>
        public Dictionary<string, MembershipDetails> UpdatePasswordExpirationStatus()
        {
            // Unlike Expired, this predicate takes only records not yet flagged. Once the update
            // below flags a record, later runs skip it, so each record is returned by one run. The
            // leading space lets it follow either column list.
            const string Expiring = " FROM UserPasswordExpiration E INNER JOIN Membership M ON M.Membership_ID = E.Expiration_Membership_Id "
                + "WHERE E.Expiration_Status = 1 AND (E.Expiration_IsExpired IS NULL OR E.Expiration_IsExpired = 0) AND E.Expiration_ExpirationDate <= @now";
            // Taken once so the select and the update use the same cutoff; with a fresh time, the
            // update could flag records the select never returned.
            DateTime now = DateTime.Now;
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = "SELECT M.Membership_ID, M.Membership_TenantID, M.Membership_UserName, M.Membership_EmailID" + Expiring;
            DbHelper.AddParameter("@now", now, db, cmd);
            var expired = new Dictionary<string, MembershipDetails>();
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    var membership = new MembershipDetails
                    {
                        MembershipId = reader["Membership_ID"].ToString(),
                        TenantCode = reader["Membership_TenantID"].ToString(),
                        UserName = reader["Membership_UserName"].ToString(),
                        EmailId = reader["Membership_EmailID"].ToString()
                    };
                    expired[membership.MembershipId] = membership;
                }
            }

            // When nothing was found, no update is sent.
            if (expired.Count > 0)
            {
                cmd = db.DbProviderFactory.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The join in Expiring stays inside a subquery that selects Expiration_Id, so the
                // UPDATE touches only UserPasswordExpiration rows.
                cmd.CommandText = "UPDATE UserPasswordExpiration SET Expiration_IsExpired = 1 WHERE Expiration_Id IN (SELECT E.Expiration_Id" + Expiring + ")";
                DbHelper.AddParameter("@now", now, db, cmd);
                db.ExecuteNonQuery(cmd);
            }

            return expired;
        }

        public IList<string> GetUserMembershipIDs(string[] userIds)
        {
            throw new NotSupportedException();
        }
    }
}

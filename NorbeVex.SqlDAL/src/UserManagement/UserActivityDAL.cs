/*
 * Records and reads each user's last-activity time in the UserActivity table. AddUserActivity and
 * AddUserActivityAsync share PrepareUAInsertCommand, which builds one batch that inserts or
 * updates the user's UserActivity row and also stamps Membership_LastActivityDate through the
 * user's UserDetails row. UpdateUserActivity changes existing rows only, and DeleteUserActivity
 * removes the row. The Get methods read the row back as an object, as its id, or as milliseconds
 * since the stored time. Every method opens its Database through CelloDbFactory with the one
 * connection string name and binds the user id as @userid.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using NorbeVex.DAL;
using NorbeVex.DAL.UserManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.SqlDAL.UserManagement
{
    /// <summary>
    /// class UserActivityDAL
    /// </summary>
    public class UserActivityDAL : IUserActivityDAL
    {
        /// <summary>
        /// Name passed to CelloDbFactory by every method in this class; UserDAL returns the same
        /// literal, so both classes reach the same configured database.
        /// </summary>
        private static string NorbeVexConnectionStringName
        {
            get
            {
                return "NorbeVexConnectionString";
            }
        }

        /// <summary>
        /// Adds the user activity (non-async)
        /// </summary>
        /// <param name="userId">The user id</param>
        public DateTime AddUserActivity(string userId)
        {
            Database database;
            DbCommand command;
            // The command comes from the shared helper, so the sync and async paths run exactly
            // the same batch with the same parameters.
            PrepareUAInsertCommand(userId, out database, out command);

            database.ExecuteNonQuery(command);

            // Returns a fresh DateTime.Now read after the batch has run, so it can differ slightly
            // from the @date value written to the tables.
            return DateTime.Now;
        }

        /// <summary>
        /// Adds the user activity (Async)
        /// </summary>
        /// <param name="userId">The user id</param>
        /// <returns>The task</returns>
        public async Task<DateTime> AddUserActivityAsync(string userId)
        {
            Database database;
            DbCommand command;
            PrepareUAInsertCommand(userId, out database, out command);

            // Runs the same batch asynchronously; as in the sync version, the returned time is
            // read only after the command completes.
            await database.ExecuteNonQueryAsync(command);

            return DateTime.Now;
        }

        private static void PrepareUAInsertCommand(string userId, out Database database, out DbCommand command)
        {
            // Upsert batch: if a UserActivity row exists for @userid it is updated, otherwise one
            // is inserted. The membership linked to the user through UserDetails then gets the
            // same timestamp. The Membership subquery must yield at most one row; with no
            // UserDetails row the last statement changes nothing.
            StringBuilder commandText = new StringBuilder();
            commandText.Append(
                "IF EXISTS(SELECT UserActivity_Id FROM UserActivity WHERE UserActivity_UserId=@userid) ")
                .Append(
                    "BEGIN UPDATE UserActivity SET UserActivity_LastActivityTimeStamp = @date WHERE UserActivity_UserId=@userid; END ")
                .Append(
                    " ELSE BEGIN INSERT INTO UserActivity (UserActivity_UserId,UserActivity_LastActivityTimeStamp) VALUES(@userid, @date); END ")
                .Append(
                    "UPDATE Membership SET Membership_LastActivityDate=@date WHERE Membership_Id = (SELECT User_MembershipID FROM UserDetails WHERE User_UserID=@userid);");

            // database and command are out parameters, so the caller gets both and runs the
            // command on the same Database whose provider factory created it.
            database = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            command = database.DbProviderFactory.CreateCommand();
            command.CommandText = commandText.ToString();
            command.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userid", userId, database, command);
            // One @date value feeds every statement in the batch, so UserActivity and Membership
            // get the same stamp, taken from the application's clock rather than the database's.
            DbHelper.AddParameter("@date", DateTime.Now, database, command);
        }

        /// <summary>
        /// Updates the user activity
        /// </summary>
        /// <param name="userId">The user id</param>
        /// <returns>no of rows affected</returns>
        public int UpdateUserActivity(string userId)
        {
            // Unlike the upsert, this batch never inserts. With no UserActivity row the first
            // statement matches nothing, yet the Membership date is still updated.
            StringBuilder updateCommand = new StringBuilder();
            updateCommand.Append(
                "UPDATE UserActivity SET UserActivity_LastActivityTimeStamp = @date WHERE UserActivity_UserId=@userid;")
                .Append(
                    "UPDATE Membership SET Membership_LastActivityDate=@date WHERE Membership_Id = (SELECT User_MembershipID FROM UserDetails WHERE User_UserID=@userid);");

            Database database = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = updateCommand.ToString();
            command.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userid", userId, database, command);
            DbHelper.AddParameter("@date", DateTime.Now, database, command);

            // The count is whatever ExecuteNonQuery reports for the whole two-statement batch, not
            // only the UserActivity rows.
            return database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Deletes the user activity
        /// </summary>
        /// <param name="userId">The user id</param>
        /// <returns>No of rows affected</returns>
        public int DeleteUserActivity(string userId)
        {
            StringBuilder deleteCommand = new StringBuilder();
            // Removes only the UserActivity row; Membership_LastActivityDate keeps its last value.
            deleteCommand.Append("DELETE FROM UserActivity WHERE UserActivity_UserId=@userid ");

            Database database = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = deleteCommand.ToString();
            command.CommandType = CommandType.Text;
            // The parameter is built directly from the provider factory here rather than through
            // DbHelper as in the write methods.
            DbParameter parameter = database.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@userid";
            parameter.Value = userId;
            command.Parameters.Add(parameter);

            return database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Gets the user activity
        /// </summary>
        /// <param name="userId">The user Id</param>
        /// <returns>UserActivity object</returns>
        public UserActivity GetUserActivity(string userId)
        {
            StringBuilder commandText = new StringBuilder();
            // NOLOCK reads without waiting on locks, so the row may reflect changes that are not
            // yet committed.
            commandText.Append(
                "SELECT * FROM UserActivity WITH (nolock) WHERE UserActivity_UserId=@userid");

            Database database = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = commandText.ToString();
            command.CommandType = CommandType.Text;
            DbParameter parameter = database.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@userid";
            parameter.Value = userId;
            command.Parameters.Add(parameter);

            using (IDataReader reader = database.ExecuteReader(command))
            {
                // Only the first row is mapped and no row gives null; the using block closes the
                // reader on both paths.
                return reader.Read() ? GetUserActivityFromReader(reader) : null;
            }
        }

        /// <summary>
        /// Gets the user activity id
        /// </summary>
        /// <param name="userId">The user Id</param>
        /// <returns>if there is an entry for the user id </returns>
        public string GetUserActivityId(string userId)
        {
            StringBuilder commandText = new StringBuilder();
            commandText.Append(
                "SELECT UserActivity_Id FROM UserActivity WITH (NOLOCK) WHERE UserActivity_UserId=@userid");

            Database database = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = commandText.ToString();
            command.CommandType = CommandType.Text;
            DbParameter parameter = database.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@userid";
            parameter.Value = userId;
            command.Parameters.Add(parameter);
            // ExecuteScalar yields null when no row matches, which becomes a null return;
            // otherwise the first column of the first row is returned as text.
            object result = database.ExecuteScalar(command);
            if (result != null)
            {
                return result.ToString();
            }

            return null;
        }

        /// <summary>
        /// Gets the time elapsed since the last activity of the user
        /// </summary>
        /// <param name="userId">The user Id</param>
        /// <returns>Elapsed time in milliseconds</returns>
        public long GetActivitySpan(string userId)
        {
            StringBuilder commandText = new StringBuilder();
            // The span is in milliseconds, from the stored time to the database's current time.
            // The gap is counted in whole seconds as bigint and the millisecond parts are added,
            // so gaps beyond about 24.8 days do not overflow int.
            commandText.Append(
                "SELECT CAST(DATEDIFF(SECOND,UserActivity.UserActivity_LastActivityTimeStamp,GETDATE()) AS BIGINT) * 1000 + DATEPART(MS,GETDATE()) - DATEPART(MS,UserActivity.UserActivity_LastActivityTimeStamp) FROM UserActivity WITH (NOLOCK) WHERE UserActivity_UserId=@userid");

            Database database = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = commandText.ToString();
            command.CommandType = CommandType.Text;
            DbParameter parameter = database.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@userid";
            parameter.Value = userId;
            command.Parameters.Add(parameter);

            // Example: a stored 10:00:00.250 and a database time of 10:00:05.100 give DATEDIFF of
            // 5 seconds, so 5 * 1000 + 100 - 250 = 4850 ms. With no row for the user,
            // ExecuteScalar returns null and Convert.ToInt64 turns it into 0.
            return Convert.ToInt64(database.ExecuteScalar(command), CultureInfo.InvariantCulture);
        }

        private static UserActivity GetUserActivityFromReader(IDataReader dataReader)
        {
            // Reads the three columns by name from the SELECT * row; both ids are kept as strings
            // and the timestamp goes through Convert.ToDateTime.
            UserActivity useractivity = new UserActivity
                                        {
                                            ActivityId =
                                                dataReader["UserActivity_Id"].ToString(),
                                            ActivityTimeStamp =
                                                Convert.ToDateTime(
                                                           dataReader[
                                                               "UserActivity_LastActivityTimeStamp"]),
                                            UserId =
                                                dataReader["UserActivity_UserId"].ToString()
                                        };
            return useractivity;
        }
    }
}

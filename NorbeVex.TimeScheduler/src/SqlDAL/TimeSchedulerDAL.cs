/*
 * Stores and reads time schedule rows in the TimeSchedules table through the library's database
 * factory, using the connection string named by GetConnectionStringName. Create and update share
 * AddTimeScheduleParameters to bind column values, and its flag picks the created-by or updated-by
 * parameter to match each statement. Search turns a TimeScheduleSearchCondition into a
 * parameterised WHERE clause. It then maps each row through PopulateTimeScheduleDetailsFromReader
 * into a dictionary keyed by TimeScheduleId. Readers opened here are closed in finally blocks,
 * whether or not the read succeeds.
 */
namespace NorbeVex.TimeScheduler.SqlDAL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Text;

    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model;
    using NorbeVex.TimeScheduler.DAL;
    using NorbeVex.TimeScheduler.Model;

    /// <summary>
    /// Data Access Layer for time scheduler
    /// </summary>
    public class TimeSchedulerDAL : ITimeSchedulerDAL
    {
        /// <summary>
        /// Create time schedule Details
        /// </summary>
        /// <param name="timeSchedule">TimeSchedule details</param>
        /// <returns>Time Schedule Id</returns>
        public string CreateTimeSchedule(TimeSchedule timeSchedule)
        {
            Guard.Null("timeSchedule", timeSchedule, false);
            Guard.NullOrEmpty("timeSchedule", timeSchedule.JobId, false);

            // OUTPUT Inserted.TimeSchedule_Id returns the id the database generates for the new
            // row, which is read back below. CreatedOn comes from the server clock, and Status
            // always starts as 1.
            const string SqlQuery = "INSERT TimeSchedules (TimeSchedule_ScheduleId, TimeSchedule_JobId , TimeSchedule_JobReferenceName, TimeSchedule_StartDateTime , TimeSchedule_EndDateTime, TimeSchedule_CreatedBy , TimeSchedule_CreatedOn, TimeSchedule_Status) OUTPUT Inserted.TimeSchedule_Id " +
                                          " VALUES(@scheduleId,@jobId,@jobReferenceName ,@startDateTime,@endDateTime,@createdBy,GETDATE(),1)";

            IDataReader reader = null;
            try
            {
                // get database connection
                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

                // create dbcommand
                DbCommand command = database.DbProviderFactory.CreateCommand();
                command.CommandText = SqlQuery;
                command.CommandType = CommandType.Text;

                AddTimeScheduleParameters(timeSchedule, database, command, false);

                //execute the query
                reader = database.ExecuteReader(command);

                // The generated id is read as a Guid and also written onto the passed object. If
                // no row comes back, the TimeScheduleId the object already had is returned.
                if (reader.Read())
                {
                    timeSchedule.TimeScheduleId = reader.GetGuid(0).ToString();
                }

                return timeSchedule.TimeScheduleId;
            }
            finally
            {
                // This also runs when the insert throws; the exception still propagates to the
                // service, which wraps DbException.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Update Time Schedule Details
        /// </summary>
        /// <param name="timeSchedule">Time Schedule Details to be updated in database</param>
        public void UpdateTimeSchedule(TimeSchedule timeSchedule)
        {
            Guard.Null("timeSchedule", timeSchedule, false);
            Guard.NullOrEmpty("timeSchedule", timeSchedule.TimeScheduleId, false);
            Guard.NullOrEmpty("timeSchedule", timeSchedule.JobId, false);

            // SQL query to update timeSchedule detail
            const string SqlQuery = " UPDATE TimeSchedules SET TimeSchedule_jobId=@jobId , TimeSchedule_ScheduleId=@scheduleId , TimeSchedule_JobReferenceName=@jobReferenceName , TimeSchedule_StartDateTime=@startDateTime , TimeSchedule_EndDateTime=@endDateTime , TimeSchedule_UpdatedBy=@updatedBy , TimeSchedule_UpdatedOn=GETDATE() , TimeSchedule_Status=@status " +
                                    " WHERE TimeSchedule_Id=@id";

            // get database connection
            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            // create dbcommand
            DbCommand command = database.DbProviderFactory.CreateCommand();
            // CreatedBy and CreatedOn keep their inserted values. UpdatedOn takes the server time,
            // and Status is written from the object.
            command.CommandText = SqlQuery;
            command.CommandType = CommandType.Text;

            // Passing true binds @updatedBy instead of @createdBy, matching the SET list above.
            AddTimeScheduleParameters(timeSchedule, database, command, true);

            // time schedule id parameter
            DbParameter parameters = database.DbProviderFactory.CreateParameter();
            parameters.ParameterName = "@id";
            parameters.Value = timeSchedule.TimeScheduleId;
            command.Parameters.Add(parameters);

            // A TimeScheduleId that matches no row updates nothing and raises no error.
            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Delete Time Schedule Details
        /// </summary>
        /// <param name="timeScheduleId">Time Schedule Id to be deleted from database</param>
        public void DeleteTimeSchedule(string timeScheduleId)
        {
            Guard.NullOrEmpty("timeSchedule", timeScheduleId, false);

            // SQL query to delete timeschedule detail
            const string SqlQuery = " DELETE FROM TimeSchedules WHERE TimeSchedule_Id=@id";

            // get database connection
            var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            // create dbcommand
            DbCommand command = database.DbProviderFactory.CreateCommand();
            command.CommandText = SqlQuery;
            command.CommandType = CommandType.Text;

            // time schedule id parameter
            DbParameter parameters = database.DbProviderFactory.CreateParameter();
            // An id with no matching row deletes nothing and raises no error.
            parameters.ParameterName = "@id";
            parameters.Value = timeScheduleId;
            command.Parameters.Add(parameters);

            // execute the query
            database.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Search Time Schedule
        /// </summary>
        /// <param name="searchCondition">search conditions</param>
        /// <returns>Time Schedule details</returns>
        public Dictionary<string, TimeSchedule> SearchTimeSchedule(ISearchCondition searchCondition)
        {
            Guard.Null("searchCondition", searchCondition, false);

            var timeSchedules = new Dictionary<string, TimeSchedule>();

            // SQL query to get all time schedule details
            var sqlQuery = " SELECT DISTINCT TimeSchedule_Id, TimeSchedule_JobId, TimeSchedule_ScheduleId ," +
                           "TimeSchedule_JobReferenceName , TimeSchedule_StartDateTime,TimeSchedule_EndDateTime , " +
                           "TimeSchedule_CreatedBy, TimeSchedule_CreatedOn , TimeSchedule_UpdatedBy, " +
                           "TimeSchedule_UpdatedOn , TimeSchedule_Status FROM TimeSchedules ";
            // The cast requires a TimeScheduleSearchCondition; any other ISearchCondition
            // implementation throws InvalidCastException here.
            var condition = (TimeScheduleSearchCondition)searchCondition;

            IDataReader reader = null;
            try
            {
                // get database connection
                var database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

                // create dbcommand
                DbCommand command = database.DbProviderFactory.CreateCommand();
                // The WHERE text and its parameters are built on the same command, so every
                // placeholder in the clause has a bound value. An empty condition adds no WHERE
                // and returns all rows.
                command.CommandText = sqlQuery + GetTimeScheduleSearchQuery(condition, database, command);
                command.CommandType = CommandType.Text;

                // execute the query
                reader = database.ExecuteReader(command);

                // Each row becomes one entry keyed by its TimeScheduleId; Dictionary.Add throws if
                // the same id appears twice.
                while (reader.Read())
                {
                    TimeSchedule timeSchedule = PopulateTimeScheduleDetailsFromReader(reader);
                    if (timeSchedule != null)
                    {
                        timeSchedules.Add(timeSchedule.TimeScheduleId, timeSchedule);
                    }
                }
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }

            // An empty dictionary, not null, comes back when no rows match.
            return timeSchedules;
        }

        /// <summary>
        /// Get connection string name
        /// </summary>
        /// <returns>Connection string name</returns>
        private static string GetConnectionStringName()
        {
            // Name of the connection string entry that every method here opens.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Add parameters for time schedule creation/update
        /// </summary>
        /// <param name="timeSchedule">TimeSchedule details</param>
        /// <param name="db">database instance</param>
        /// <param name="dataBaseCommand">database command</param>
        /// <param name="updateQuery">indicates whether query is update query</param>
        private static void AddTimeScheduleParameters(TimeSchedule timeSchedule, Database db, DbCommand dataBaseCommand, bool updateQuery)
        {
            // Parameter names here must match the placeholders of both the INSERT and the UPDATE
            // statement.
            DbParameter parameters = db.DbProviderFactory.CreateParameter();
            parameters.ParameterName = "@jobId";
            parameters.Value = timeSchedule.JobId;
            dataBaseCommand.Parameters.Add(parameters);

            parameters = db.DbProviderFactory.CreateParameter();
            parameters.ParameterName = "@scheduleId";
            parameters.Value = timeSchedule.ScheduleId;
            dataBaseCommand.Parameters.Add(parameters);

            parameters = db.DbProviderFactory.CreateParameter();
            parameters.ParameterName = "@jobReferenceName";
            parameters.Value = timeSchedule.JobReferenceName;
            dataBaseCommand.Parameters.Add(parameters);

            parameters = db.DbProviderFactory.CreateParameter();
            parameters.ParameterName = "@startDateTime";
            parameters.Value = timeSchedule.StartDateTime;
            dataBaseCommand.Parameters.Add(parameters);

            parameters = db.DbProviderFactory.CreateParameter();
            parameters.ParameterName = "@endDateTime";
            // A schedule without an end date is stored as NULL.
            if (timeSchedule.EndDateTime.HasValue)
            {
                parameters.Value = timeSchedule.EndDateTime.Value;
            }
            else
            {
                // add null if enddatetime is not specified
                parameters.Value = DBNull.Value;
            }

            dataBaseCommand.Parameters.Add(parameters);

            // Update binds @updatedBy and insert binds @createdBy, matching each statement; an
            // empty name is stored as NULL in both.
            if (updateQuery)
            {
                parameters = db.DbProviderFactory.CreateParameter();
                parameters.ParameterName = "@updatedBy";
                if (string.IsNullOrEmpty(timeSchedule.UpdatedBy))
                {
                    parameters.Value = DBNull.Value;
                }
                else
                {
                    parameters.Value = timeSchedule.UpdatedBy;
                }

                dataBaseCommand.Parameters.Add(parameters);
            }
            else
            {
                parameters = db.DbProviderFactory.CreateParameter();
                parameters.ParameterName = "@createdBy";
                if (string.IsNullOrEmpty(timeSchedule.CreatedBy))
                {
                    parameters.Value = DBNull.Value;
                }
                else
                {
                    parameters.Value = timeSchedule.CreatedBy;
                }

                dataBaseCommand.Parameters.Add(parameters);
            }

            // create status parameter
            parameters = db.DbProviderFactory.CreateParameter();
            parameters.ParameterName = "@status";
            parameters.Value = timeSchedule.Status;
            dataBaseCommand.Parameters.Add(parameters);
        }

        /// <summary>
        /// Adds a single parameter to the database command
        /// </summary>
        /// <param name="db">database instance</param>
        /// <param name="dataBaseCommand">database command</param>
        /// <param name="name">parameter name</param>
        /// <param name="value">parameter value</param>
        private static void AddParameter(Database db, DbCommand dataBaseCommand, string name, object value)
        {
            // Used by the search builder so that each WHERE fragment gets a parameter named like
            // its placeholder.
            DbParameter parameter = db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            dataBaseCommand.Parameters.Add(parameter);
        }

        private static string GetTimeScheduleSearchQuery(TimeScheduleSearchCondition condition, Database db, DbCommand dataBaseCommand)
        {
            // create StringBuilder object
            var builder = new StringBuilder();

            // timescheduleid set
            if (!string.IsNullOrEmpty(condition.TimeScheduleId))
            {
                // TimeScheduleId is checked first, so it is the only criterion that can open the
                // clause without testing the builder length.
                builder.Append(" WHERE TimeSchedule_Id=@timeScheduleId");
                AddParameter(db, dataBaseCommand, "@timeScheduleId", condition.TimeScheduleId);
            }

            // job id set
            if (!string.IsNullOrEmpty(condition.JobId))
            {
                if (builder.Length > 0)
                {
                    builder.Append(" AND ");
                }
                else
                {
                    builder.Append(" WHERE ");
                }

                builder.Append(" TimeSchedule_JobId=@jobId");
                AddParameter(db, dataBaseCommand, "@jobId", condition.JobId);
            }

            // job reference name set
            if (!string.IsNullOrEmpty(condition.JobReferenceName))
            {
                if (builder.Length > 0)
                {
                    builder.Append(" AND ");
                }
                else
                {
                    builder.Append(" WHERE ");
                }

                builder.Append(" TimeSchedule_JobReferenceName=@jobReferenceName");
                AddParameter(db, dataBaseCommand, "@jobReferenceName", condition.JobReferenceName);
            }

            // schedule id set
            if (!string.IsNullOrEmpty(condition.ScheduleId))
            {
                if (builder.Length > 0)
                {
                    builder.Append(" AND ");
                }
                else
                {
                    builder.Append(" WHERE ");
                }

                // append where condition to sql query
                builder.Append(" TimeSchedule_ScheduleId=@scheduleId");
                AddParameter(db, dataBaseCommand, "@scheduleId", condition.ScheduleId);
            }

            // start date
            if (condition.StartDateTime != null)
            {
                if (builder.Length > 0)
                {
                    builder.Append(" AND ");
                }
                else
                {
                    builder.Append(" WHERE ");
                }

                builder.Append(" TimeSchedule_StartDateTime >=@startDateTime");
                AddParameter(db, dataBaseCommand, "@startDateTime", condition.StartDateTime.Value);

                // The end bound is applied only together with a start date, so an end date on its
                // own is ignored. Rows with a NULL end date fail the <= comparison.
                if (condition.EndDateTime.HasValue)
                {
                    builder.Append(" AND TimeSchedule_EndDateTime <=@endDateTime");
                    AddParameter(db, dataBaseCommand, "@endDateTime", condition.EndDateTime.Value);
                }
            }

            // Returns an empty string when no criterion is set, leaving the base query unfiltered.
            return builder.ToString();
        }

        private static TimeSchedule PopulateTimeScheduleDetailsFromReader(IDataReader reader)
        {
            // null check for reader not null
            if (reader == null || reader.IsClosed)
            {
                // A null or closed reader yields null, and the search loop skips that row.
                return null;
            }

            // create time schedule instance
            var timeSchedule = new TimeSchedule
            {
                TimeScheduleId = reader["TimeSchedule_Id"].ToString(),
                JobId = reader["TimeSchedule_JobId"].ToString(),
                JobReferenceName = reader["TimeSchedule_JobReferenceName"].ToString(),
                ScheduleId = reader["TimeSchedule_ScheduleId"].ToString()
            };

            // A NULL column comes back as DBNull.Value rather than null; its ToString() is empty,
            // so the IsNullOrEmpty test is what skips NULL dates.
            if (reader["TimeSchedule_StartDateTime"] != null && !string.IsNullOrEmpty(reader["TimeSchedule_StartDateTime"].ToString()))
            {
                timeSchedule.StartDateTime = Convert.ToDateTime(reader["TimeSchedule_StartDateTime"]);
            }

            if (reader["TimeSchedule_EndDateTime"] != null && !string.IsNullOrEmpty(reader["TimeSchedule_EndDateTime"].ToString()))
            {
                timeSchedule.EndDateTime = Convert.ToDateTime(reader["TimeSchedule_EndDateTime"]);
            }

            // The null test does not catch DBNull, so a NULL CreatedBy comes out as an empty
            // string.
            if (reader["TimeSchedule_CreatedBy"] != null)
            {
                timeSchedule.CreatedBy = reader["TimeSchedule_CreatedBy"].ToString();
            }

            if (reader["TimeSchedule_CreatedOn"] != null && !string.IsNullOrEmpty(reader["TimeSchedule_CreatedOn"].ToString()))
            {
                timeSchedule.CreatedOn = Convert.ToDateTime(reader["TimeSchedule_CreatedOn"]);
            }

            // As with CreatedBy, a NULL UpdatedBy comes out as an empty string.
            if (reader["TimeSchedule_UpdatedBy"] != null)
            {
                timeSchedule.UpdatedBy = reader["TimeSchedule_UpdatedBy"].ToString();
            }

            if (reader["TimeSchedule_UpdatedOn"] != null && !string.IsNullOrEmpty(reader["TimeSchedule_UpdatedOn"].ToString()))
            {
                timeSchedule.UpdatedOn = Convert.ToDateTime(reader["TimeSchedule_UpdatedOn"]);
            }

            // A bit column read as bool prints "True", hence the case-insensitive "TRUE" test,
            // while "1" covers numeric storage. Any other value leaves Status unassigned.
            if (reader["TimeSchedule_Status"].ToString().ToUpperInvariant().Equals("TRUE") ||
                reader["TimeSchedule_Status"].ToString().Equals("1"))
            {
                timeSchedule.Status = true;
            }

            return timeSchedule;
        }
    }
}

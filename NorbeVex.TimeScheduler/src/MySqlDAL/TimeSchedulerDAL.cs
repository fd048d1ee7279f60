/*
 * Stores time schedules in a TimeSchedules table through parameterized SQL, one command per call.
 * Each public method asks CelloDbFactory for a Database under the name from
 * GetConnectionStringName, builds a text DbCommand from that database's provider factory, binds
 * values through AddParameter or AddTimeScheduleParameters, and executes it. Create and update
 * share AddTimeScheduleParameters, whose flag decides whether the creator or the updater column is
 * bound. Search builds its WHERE clause and its parameter dictionary together in
 * GetTimeScheduleSearchQuery, then maps each returned row through
 * PopulateTimeScheduleDetailsFromReader into a dictionary keyed by schedule id.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using NorbeVex.TimeScheduler.DAL;
using NorbeVex.TimeScheduler.Model;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.TimeScheduler.MySqlDAL
{
    public class TimeSchedulerDAL : ITimeSchedulerDAL
    {
        /// <summary>
        /// Requires a non-null schedule with a non-empty JobId. The id is generated here, so any
        /// TimeScheduleId already on the object is replaced; the new id is written back onto the
        /// passed object and also returned.
        /// </summary>
        public string CreateTimeSchedule(TimeSchedule timeSchedule)
        {
            if (timeSchedule == null) throw new ArgumentNullException("timeSchedule", "timeSchedule should not be null!");
            if (string.IsNullOrEmpty(timeSchedule.JobId)) throw new ArgumentException("timeSchedule.JobId should not be null or empty!");
            // Status is written as the literal 1, so a new row starts active whatever
            // timeSchedule.Status holds; the updater columns are not set by this insert.
            string sqlCmd = "INSERT TimeSchedules (TimeSchedule_Id,TimeSchedule_ScheduleId, TimeSchedule_JobId , TimeSchedule_JobReferenceName, TimeSchedule_StartDateTime , TimeSchedule_EndDateTime, TimeSchedule_CreatedBy , TimeSchedule_CreatedOn, TimeSchedule_Status) " +
                        "VALUES(@id,@scheduleId,@jobId,@jobReferenceName ,@startDateTime,@endDateTime,@createdBy,@createdOn,1)";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sqlCmd;
            dbCommand.CommandType = CommandType.Text;
            // false selects the @createdBy binding, so an empty or null CreatedBy is stored as
            // NULL.
            AddTimeScheduleParameters(timeSchedule, database, dbCommand, false);
            // The GUID is assigned before @id is bound so the stored id and the returned value are
            // the same string.
            timeSchedule.TimeScheduleId = Guid.NewGuid().ToString();
            AddParameter("@id", timeSchedule.TimeScheduleId, database, dbCommand);
            // Creation time comes from the local clock of this process; CreatedOn on the object is
            // neither read nor filled in.
            AddParameter("@createdOn", DateTime.Now, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
            return timeSchedule.TimeScheduleId;
        }

        /// <summary>
        /// Overwrites job, schedule, reference name, start and end time, updater and status by id.
        /// The creation fields are never changed here. If the id matches no row, nothing happens
        /// and no error is raised.
        /// </summary>
        public void UpdateTimeSchedule(TimeSchedule timeSchedule)
        {
            if (timeSchedule == null) throw new ArgumentNullException("timeSchedule", "timeSchedule should not be null!");
            // The id is the only key in the WHERE clause, so it must be present; JobId is required
            // as it is for create.
            if (string.IsNullOrEmpty(timeSchedule.TimeScheduleId)) throw new ArgumentException("timeSchedule.TimeScheduleId should not be null or empty!");
            if (string.IsNullOrEmpty(timeSchedule.JobId)) throw new ArgumentException("timeSchedule.JobId should not be null or empty!");
            string sqlCmd = " UPDATE TimeSchedules SET TimeSchedule_jobId=@jobId , TimeSchedule_ScheduleId=@scheduleId , " +
                            "TimeSchedule_JobReferenceName=@jobReferenceName , TimeSchedule_StartDateTime=@startDateTime , " +
                            "TimeSchedule_EndDateTime=@endDateTime , " +
                            "TimeSchedule_UpdatedBy=@updatedBy , TimeSchedule_UpdatedOn=@updatedOn , TimeSchedule_Status=@status " +
                            "WHERE TimeSchedule_Id=@id";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sqlCmd;
            dbCommand.CommandType = CommandType.Text;

            // true binds @updatedBy, with an empty UpdatedBy stored as NULL. Unlike create,
            // @status here carries timeSchedule.Status, so an update can set a row inactive.
            AddTimeScheduleParameters(timeSchedule, database, dbCommand, true);
            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@id";
            param.Value = timeSchedule.TimeScheduleId;
            dbCommand.Parameters.Add(param);
            param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@updatedOn";
            // As with the creation time on insert, the update time comes from the local clock, not
            // from timeSchedule.UpdatedOn.
            param.Value = DateTime.Now;
            dbCommand.Parameters.Add(param);
            database.ExecuteNonQuery(dbCommand);
        }

        public void DeleteTimeSchedule(string timeScheduleId)
        {
            // An empty id is also rejected with ArgumentNullException rather than
            // ArgumentException. An id that matches no row deletes nothing and raises no error.
            if (string.IsNullOrEmpty(timeScheduleId)) throw new ArgumentNullException("timeScheduleId", "timeScheduleId cannot be null or empty!");
            string sqlCmd = " DELETE FROM TimeSchedules WHERE TimeSchedule_Id=@id";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sqlCmd;
            dbCommand.CommandType = CommandType.Text;
            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = "@id";
            param.Value = timeScheduleId;
            dbCommand.Parameters.Add(param);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Returns the matching rows keyed by TimeScheduleId, or an empty dictionary when none
        /// match. The condition is cast directly to TimeScheduleSearchCondition, so any other
        /// ISearchCondition fails with InvalidCastException.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, TimeSchedule> SearchTimeSchedule(NorbeVex.Model.ISearchCondition searchCondition)
        {
            if (searchCondition == null) throw new ArgumentNullException("searchCondition", "searchCondition cannot be null!");
            System.Collections.Generic.Dictionary<string, TimeSchedule> timeSchedules = new System.Collections.Generic.Dictionary<string, TimeSchedule>();
            System.Collections.Generic.Dictionary<string, object> searchParameters = new System.Collections.Generic.Dictionary<string, object>();
            string sqlCmd = " SELECT DISTINCT TimeSchedule_Id, TimeSchedule_JobId, TimeSchedule_ScheduleId ," +
                                "TimeSchedule_JobReferenceName , TimeSchedule_StartDateTime,TimeSchedule_EndDateTime , " +
                                "TimeSchedule_CreatedBy, TimeSchedule_CreatedOn , TimeSchedule_UpdatedBy, TimeSchedule_UpdatedOn , " +
                                "TimeSchedule_Status " +
                                " FROM TimeSchedules " + GetTimeScheduleSearchQuery((TimeScheduleSearchCondition)searchCondition, searchParameters);
            IDataReader reader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = sqlCmd.ToString();
                dbCommand.CommandType = CommandType.Text;
                foreach (System.Collections.Generic.KeyValuePair<string, object> searchParameter in searchParameters)
                {
                    AddParameter(searchParameter.Key, searchParameter.Value, database, dbCommand);
                }
                reader = database.ExecuteReader(dbCommand);
                while (reader.Read())
                {
                    TimeSchedule timeSchedule = PopulateTimeScheduleDetailsFromReader(reader);
                    if (timeSchedule != null)
                    {
                        // Dictionary.Add throws ArgumentException if two rows carry the same id,
                        // which ends the whole search with that exception.
                        timeSchedules.Add(timeSchedule.TimeScheduleId, timeSchedule);
                    }
                }
            }
            finally
            {
                // The reader is closed whether the loop finishes or throws; the IsClosed check
                // avoids closing it twice.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
            return timeSchedules;
        }

        #region Private Methods

        /// <summary>
        /// Every database call in this class resolves its connection through this one fixed name.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Binds a value under the given name without setting a DbType, leaving the provider to
        /// infer the type from the value.
        /// </summary>
        private static void AddParameter(string parameterName, object paramterValue, Database database, DbCommand dataBaseCommand)
        {
            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = parameterName;
            param.Value = paramterValue;
            dataBaseCommand.Parameters.Add(param);
        }

        private static void AddTimeScheduleParameters(TimeSchedule timeSchedule, Database db, DbCommand dataBaseCommand, bool updateQuery)
        {
            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@jobId";
            param.Value = timeSchedule.JobId;
            dataBaseCommand.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@scheduleId";
            param.Value = timeSchedule.ScheduleId;
            dataBaseCommand.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@jobReferenceName";
            param.Value = timeSchedule.JobReferenceName;
            dataBaseCommand.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@startDateTime";
            param.Value = timeSchedule.StartDateTime;
            dataBaseCommand.Parameters.Add(param);

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@endDateTime";
            if (timeSchedule.EndDateTime.HasValue)
            {
                param.Value = timeSchedule.EndDateTime.Value;
            }
            else
            {
                param.Value = DBNull.Value;
            }
            dataBaseCommand.Parameters.Add(param);

            if (updateQuery)
            {
                param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@updatedBy";
                if (string.IsNullOrEmpty(timeSchedule.UpdatedBy))
                {
                    param.Value = DBNull.Value;
                }
                else
                {
                    param.Value = timeSchedule.UpdatedBy;
                }
                dataBaseCommand.Parameters.Add(param);
            }
            else
            {
                param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@createdBy";
                if (string.IsNullOrEmpty(timeSchedule.CreatedBy))
                {
                    param.Value = DBNull.Value;
                }
                else
                {
                    param.Value = timeSchedule.CreatedBy;
                }
                dataBaseCommand.Parameters.Add(param);
            }

            param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@status";
            param.Value = timeSchedule.Status;
            dataBaseCommand.Parameters.Add(param);
        }

        private static string GetTimeScheduleSearchQuery(TimeScheduleSearchCondition condition, System.Collections.Generic.Dictionary<string, object> parameters)
        {
            StringBuilder query = new StringBuilder();
            if (!string.IsNullOrEmpty(condition.TimeScheduleId))
            {
                query.Append(" WHERE TimeSchedule_Id=@searchTimeScheduleId");
                parameters.Add("@searchTimeScheduleId", condition.TimeScheduleId);
            }
            if (!string.IsNullOrEmpty(condition.JobId))
            {
                if (query.Length > 0)
                {
                    query.Append(" AND ");
                }
                else
                {
                    query.Append(" WHERE ");
                }
                query.Append(" TimeSchedule_JobId=@searchJobId");
                parameters.Add("@searchJobId", condition.JobId);
            }
            if (!string.IsNullOrEmpty(condition.JobReferenceName))
            {
                if (query.Length > 0)
                {
                    query.Append(" AND ");
                }
                else
                {
                    query.Append(" WHERE ");
                }
                query.Append(" TimeSchedule_JobReferenceName=@searchJobReferenceName");
                parameters.Add("@searchJobReferenceName", condition.JobReferenceName);
            }
            if (!string.IsNullOrEmpty(condition.ScheduleId))
            {
                if (query.Length > 0)
                {
                    query.Append(" AND ");
                }
                else
                {
                    query.Append(" WHERE ");
                }
                query.Append(" TimeSchedule_ScheduleId=@searchScheduleId");
                parameters.Add("@searchScheduleId", condition.ScheduleId);
            }
            // Both date bounds are inclusive. The end bound is applied only together with a start
            // bound, so an EndDateTime given alone is ignored.
            if (condition.StartDateTime != null)
            {
                if (query.Length > 0)
                {
                    query.Append(" AND ");
                }
                else
                {
                    query.Append(" WHERE ");
                }
                query.Append(" TimeSchedule_StartDateTime >=@searchStartDateTime");
                parameters.Add("@searchStartDateTime", condition.StartDateTime.Value);
                if (condition.EndDateTime != null)
                {
                    // Rows whose end column is NULL do not satisfy this comparison in SQL, so they
                    // are left out whenever an end bound is given.
                    query.Append(" AND TimeSchedule_EndDateTime <=@searchEndDateTime");
                    parameters.Add("@searchEndDateTime", condition.EndDateTime.Value);
                }
            }
            return query.ToString();
        }

        /// <summary>
        /// Maps the current row into a new TimeSchedule; returns null for a missing or closed
        /// reader, and SearchTimeSchedule then skips that row.
        /// </summary>
        private static TimeSchedule PopulateTimeScheduleDetailsFromReader(IDataReader reader)
        {
            if (reader == null || reader.IsClosed) return null;
            // These four columns are read without a check, so a NULL in any of them becomes an
            // empty string.
            TimeSchedule timeSchedule = new TimeSchedule()
            {
                TimeScheduleId = reader["TimeSchedule_Id"].ToString(),
                JobId = reader["TimeSchedule_JobId"].ToString(),
                JobReferenceName = reader["TimeSchedule_JobReferenceName"].ToString(),
                ScheduleId = reader["TimeSchedule_ScheduleId"].ToString()
            };

            // A NULL column reads as DBNull, whose text is empty, so parsing is skipped and the
            // property keeps its default: DateTime.MinValue for the start, null for the end.
            // Values are turned into text and parsed back with the current culture.
            if (reader["TimeSchedule_StartDateTime"] != null && !string.IsNullOrEmpty(reader["TimeSchedule_StartDateTime"].ToString()))
            {
                timeSchedule.StartDateTime = DateTime.Parse(reader["TimeSchedule_StartDateTime"].ToString(), System.Globalization.CultureInfo.CurrentCulture);
            }
            if (reader["TimeSchedule_EndDateTime"] != null && !string.IsNullOrEmpty(reader["TimeSchedule_EndDateTime"].ToString()))
            {
                timeSchedule.EndDateTime = DateTime.Parse(reader["TimeSchedule_EndDateTime"].ToString(), System.Globalization.CultureInfo.CurrentCulture);
            }

            // DBNull is not null, so a NULL creator column yields an empty string here rather than
            // null; the same holds for UpdatedBy below.
            if (reader["TimeSchedule_CreatedBy"] != null)
            {
                timeSchedule.CreatedBy = reader["TimeSchedule_CreatedBy"].ToString();
            }

            if (reader["TimeSchedule_CreatedOn"] != null && !string.IsNullOrEmpty(reader["TimeSchedule_CreatedOn"].ToString()))
            {
                timeSchedule.CreatedOn = DateTime.Parse(reader["TimeSchedule_CreatedOn"].ToString(), System.Globalization.CultureInfo.CurrentCulture);
            }

            if (reader["TimeSchedule_UpdatedBy"] != null)
            {
                timeSchedule.UpdatedBy = reader["TimeSchedule_UpdatedBy"].ToString();
            }

            if (reader["TimeSchedule_UpdatedOn"] != null && !string.IsNullOrEmpty(reader["TimeSchedule_UpdatedOn"].ToString()))
            {
                timeSchedule.UpdatedOn = DateTime.Parse(reader["TimeSchedule_UpdatedOn"].ToString(), System.Globalization.CultureInfo.CurrentCulture);
            }

            // Status becomes true only when the column's text is exactly "1"; any other value,
            // NULL included, leaves it false.
            if (reader["TimeSchedule_Status"].ToString().Equals("1"))
            {
                timeSchedule.Status = true;
            }

            return timeSchedule;
        }
        #endregion
    }
}

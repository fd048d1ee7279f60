/*
 * Stores and queries scheduler data (jobs, schedules, events and the ScheduleJobs and
 * EventSchedules link tables) in a SQL database through hand-written SQL text. Every public method
 * opens a Database by the same connection-string name, builds a text DbCommand, and attaches named
 * parameters through AddParameter. It then runs the command with ExecuteNonQuery or, when a value
 * must be read back, with ExecuteReader, closing the reader in a finally block. Inserts get the
 * database-generated id back through an OUTPUT clause. The two search methods first call a private
 * builder that returns a SQL tail of joins and WHERE conditions; as it writes each placeholder,
 * the builder records the matching value in a dictionary that the caller then turns into command
 * parameters. The Populate helpers map reader rows back to Job and Schedule objects.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

using NorbeVex.EventScheduler.Model;
using NorbeVex.Model;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.EventScheduler.DAL;

#endregion

namespace NorbeVex.EventScheduler.SqlDAL
{
    /// <summary>
    /// The class holds no fields, so calls share no state in memory; each one creates its own
    /// Database and command and depends only on what is already in the tables.
    /// </summary>
    public class SchedulerDAL : ISchedulerDAL
    {
        #region Public Methods

        #region Job

        /// <summary>
        /// Creates a job
        /// </summary>
        /// <param name="job">The job</param>
        /// <returns>The Job Id of the new job</returns>
        public string CreateJob(Job job)
        {
            // The OUTPUT clause returns the id the database generates as a one-row result. That is
            // why the insert runs through ExecuteReader rather than ExecuteNonQuery.
            string sqlInsertQuery
                = @" INSERT INTO Jobs (Job_Name,Job_Description ,Job_Type,Job_CreatedBy,Job_CreatedOn,Job_Status)
                    OUTPUT Inserted.Job_Id
                    VALUES (@name,@description,@type,@createdby,@createdon,@status)";
            // The reader is declared outside the try so the finally block can reach it. It stays
            // null if anything fails before ExecuteReader, and CloseReader accepts null.
            IDataReader reader = null;
            try
            {
                //create database and command
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = sqlInsertQuery;
                dbCommand.CommandType = CommandType.Text;

                // add parameters
                AddJobParameters(job, db, dbCommand);
                // AddJobParameters covers name, description, type and status, which insert and
                // update share. The creator column is added here because updates bind @updatedby
                // instead.
                AddParameter("@createdby", job.CreatedBy, db, dbCommand);
                // CreatedOn is written back onto the caller's object so the caller sees the stamp
                // without refetching. The parameter below reads the clock in a separate call.
                job.CreatedOn = DateTime.Now;
                AddParameter("@createdon", DateTime.Now, db, dbCommand);

                // execute query and get job id
                reader = db.ExecuteReader(dbCommand);
                // Only the first row is read. If no row comes back, JobId keeps whatever value it
                // had before the call, and that value is returned.
                if (reader.Read())
                {
                    // GetGuid requires Job_Id to be a uniqueidentifier column. The model keeps ids
                    // as strings, so the value is converted with ToString.
                    job.JobId = reader.GetGuid(0).ToString();
                }
                return job.JobId;
            }
            finally
            {
                // Because this runs in finally, the reader is also closed when Read or GetGuid
                // throws.
                CloseReader(reader);
            }
        }

        /// <summary>
        /// Updates a job
        /// </summary>
        /// <param name="job">The job</param>
        public void UpdateJob(Job job)
        {
            // create a database and db command
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // No reader is involved, so no try/finally is needed. The command runs through
            // ExecuteNonQuery.
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            //create query
            dbCommand.CommandText = @" UPDATE Jobs SET Job_Name=@name,Job_Description=@description 
                ,Job_Type=@type,Job_UpdatedBy=@updatedby 
                ,Job_UpdatedOn=@updatedon,Job_Status=@status WHERE Job_Id=@id";
            // Every column in the SET list is overwritten from the object, so a partially filled
            // Job would blank out the fields it leaves unset. A null or empty description is
            // written as NULL.
            dbCommand.CommandType = CommandType.Text;

            //add parameters
            AddJobParameters(job, db, dbCommand);
            // The row to change is picked by JobId. The affected-row count from ExecuteNonQuery is
            // discarded, so an id that matches nothing raises no error here.
            AddParameter("@id", job.JobId, db, dbCommand);
            AddParameter("@updatedby", job.UpdatedBy, db, dbCommand);
            // UpdatedOn is stamped on the caller's object as well as sent to the database.
            job.UpdatedOn = DateTime.Now;
            AddParameter("@updatedon", DateTime.Now, db, dbCommand);

            //execute query
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes a job
        /// </summary>
        /// <param name="jobId">The job id</param>  
        public void DeleteJob(string jobId)
        {
            // create a database and command
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // Only the Jobs row is deleted. Links in ScheduleJobs are removed through
            // DeleteScheduleJobsRelation, not here.
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            // create query
            dbCommand.CommandText = " DELETE FROM Jobs WHERE Job_Id=@id";
            dbCommand.CommandType = CommandType.Text;

            // add parameters
            AddParameter("@id", jobId, db, dbCommand);

            // execute query
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Fetches a Job
        /// </summary>
        /// <param name="jobId">The Job Id</param>
        /// <returns>The job</returns>
        public Job FetchJob(string jobId)
        {
            // The method returns null when no row has the given id.
            IDataReader reader = null;
            try
            {
                // create database and command
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

                // create query
                dbCommand.CommandText
                    = @" SELECT DISTINCT Job_Id, Job_Name, Job_Type, Job_Description , Job_CreatedBy
                    , Job_CreatedOn, Job_UpdatedBy, Job_UpdatedOn , Job_Status FROM Jobs
                    WHERE Job_Id=@id";
                dbCommand.CommandType = CommandType.Text;

                // add parameters
                AddParameter("@id", jobId, db, dbCommand);

                // execute query
                reader = db.ExecuteReader(dbCommand);
                //read job details
                while (reader.Read())
                {
                    // Returning inside the loop means only the first row is mapped. The finally
                    // block still closes the reader before the value leaves the method.
                    return PopulateJobDetailsFromReader(reader);
                }
            }
            finally
            {
                // close reader
                CloseReader(reader);
            }
            // This is reached only when the reader produced no row.
            return null;
        }

        /// <summary>
        /// Searches Jobs
        /// </summary>
        /// <param name="searchCondition">The search condition</param>
        /// <returns>Dictionary of jobs</returns>
        public Dictionary<string, Job> SearchJobs(ISearchCondition searchCondition)
        {
            // The result is keyed by Job_Id, as read back from each row.
            Dictionary<string, Job> jobs = new Dictionary<string, Job>();
            // GetJobSearchQuery fills this dictionary while it writes the SQL text, so each
            // placeholder in the query has exactly one entry here. The cast below throws
            // InvalidCastException if searchCondition is any other ISearchCondition type.
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // select query
            string selectQuery
                        = @" SELECT DISTINCT Job_Id, Job_Name, Job_Type, Job_Description , Job_CreatedBy
                    , Job_CreatedOn, Job_UpdatedBy, Job_UpdatedOn , Job_Status FROM Jobs "
                    + GetJobSearchQuery((JobSearchCondition)searchCondition, parameters);

            IDataReader reader = null;
            try
            {
                // create database and command
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

                // add query
                dbCommand.CommandText = selectQuery;
                dbCommand.CommandType = CommandType.Text;

                // add search parameters
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    // Each recorded name and value becomes one command parameter. The names
                    // already carry their '@' prefix from the builder.
                    AddParameter(parameter.Key, parameter.Value, db, dbCommand);
                }

                // execute query
                reader = db.ExecuteReader(dbCommand);

                //read the jobs
                while (reader.Read())
                {
                    // Joins in the search tail can repeat a job, for example a job linked to two
                    // schedules that are both in ScheduleIds. Only Jobs columns are selected, so
                    // DISTINCT collapses those duplicate rows into one.
                    Job job = PopulateJobDetailsFromReader(reader);
                    // Dictionary.Add throws ArgumentException if the same Job_Id still arrives
                    // twice.
                    jobs.Add(job.JobId, job);
                }
            }
            finally
            {
                //close reader
                CloseReader(reader);
            }

            // If no row matched, the dictionary is returned empty rather than null.
            return jobs;
        }

        #endregion

        #region Schedule


        /// <summary>
        /// Creates a Schedule
        /// </summary>
        /// <param name="schedule">The schedule</param>
        /// <returns>The ScheduleId of the  Schedule</returns>
        public string CreateSchedule(Schedule schedule)
        {
            // Schedule_TenantId is written on insert, and the tenant filters in both search
            // builders match on that column. OUTPUT returns the generated Schedule_Id as a one-row
            // result.
            string sqlInsertQuery
                = @" INSERT INTO Schedules (Schedule_Name,Schedule_Description
                ,Schedule_TenantId,Schedule_CreatedBy,Schedule_CreatedOn
                ,Schedule_Status)
                    OUTPUT Inserted.Schedule_Id
                    VALUES (@name,@description,@tenantId,@createdby,@createdon,@status)";
            // The reader is kept outside the try so finally can close it; it stays null if
            // creating the command fails.
            IDataReader reader = null;
            try
            {
                // create database and command
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = sqlInsertQuery;
                dbCommand.CommandType = CommandType.Text;

                //add parameters
                AddScheduleParameters(schedule, db, dbCommand);
                // AddScheduleParameters covers name, description, tenant and status. Only the
                // creator and creation time are specific to an insert.
                AddParameter("@createdby", schedule.CreatedBy, db, dbCommand);
                // The creation time is set on the caller's object; the database gets its own
                // DateTime.Now reading.
                schedule.CreatedOn = DateTime.Now;
                AddParameter("@createdon", DateTime.Now, db, dbCommand);

                // execute query
                reader = db.ExecuteReader(dbCommand);
                if (reader.Read())
                {
                    // GetGuid requires Schedule_Id to be a uniqueidentifier. If no row is read,
                    // ScheduleId keeps its previous value.
                    schedule.ScheduleId = reader.GetGuid(0).ToString();
                }
                // The value returned is the one stored on the object, so callers can use either.
                return schedule.ScheduleId;
            }
            finally
            {
                CloseReader(reader);
            }
        }

        /// <summary>
        /// Updates a Schedule
        /// </summary>
        /// <param name="schedule">The schedule</param>
        public void UpdateSchedule(Schedule schedule)
        {
            //create query
            string updateQuery = @" UPDATE Schedules SET Schedule_Name=@name,Schedule_Description=@description "
                + @" ,Schedule_TenantId=@tenantId,Schedule_UpdatedBy=@updatedby"
                + @",Schedule_UpdatedOn=@updatedon,Schedule_Status=@status
                        WHERE Schedule_Id=@id";

            // create a database and command
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // Every SET column, including tenant and status, is overwritten from the object. A
            // schedule passed in here must therefore be fully populated.
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = updateQuery;
            dbCommand.CommandType = CommandType.Text;

            //add parameters
            AddScheduleParameters(schedule, db, dbCommand);
            // The row is matched by ScheduleId. The affected-row count is not checked, so an
            // unknown id changes nothing and raises no error here.
            AddParameter("@id", schedule.ScheduleId, db, dbCommand);
            AddParameter("@updatedby", schedule.UpdatedBy, db, dbCommand);
            schedule.UpdatedOn = DateTime.Now;
            AddParameter("@updatedon", DateTime.Now, db, dbCommand);

            //execute query
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes a Schedule
        /// </summary>
        /// <param name="scheduleId">The Schedule Id</param>
        public void DeleteSchedule(string scheduleId)
        {
            // create a database and command
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // Only the Schedules row is deleted. Its ScheduleJobs and EventSchedules links are
            // removed by their own delete methods.
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            //create query
            dbCommand.CommandText = " DELETE FROM Schedules WHERE Schedule_Id=@id";
            dbCommand.CommandType = CommandType.Text;

            // add parameters
            AddParameter("@id", scheduleId, db, dbCommand);

            // execute query
            db.ExecuteNonQuery(dbCommand);
        }


        /// <summary>
        /// Searches Schedule
        /// </summary>
        /// <param name="searchCondition">The search condition</param>
        /// <returns>Dictionary of Schedules</returns>
        public Dictionary<string, Schedule> SearchSchedule(ISearchCondition searchCondition)
        {
            // The result is keyed by Schedule_Id.
            Dictionary<string, Schedule> schedules = new Dictionary<string, Schedule>();
            // GetScheduleSearchQuery records parameter values here as it builds the SQL tail. The
            // cast below throws InvalidCastException for any other ISearchCondition type.
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // create select query
            string selectQuery = " SELECT DISTINCT * FROM Schedules " + GetScheduleSearchQuery((ScheduleSearchCondition)searchCondition, parameters);

            // If the builder returns an empty string, the query has no WHERE and reads every
            // schedule in the table.
            IDataReader reader = null;
            try
            {
                // create database and command
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = selectQuery;
                dbCommand.CommandType = CommandType.Text;

                // add search parameters
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    // Each placeholder the builder wrote gets its matching value bound here.
                    AddParameter(parameter.Key, parameter.Value, db, dbCommand);
                }

                // execute query and read
                reader = db.ExecuteReader(dbCommand);
                // In the event branches, SELECT DISTINCT * also returns the joined EventSchedules
                // columns. Rows for one schedule can therefore differ in link columns and survive
                // DISTINCT.
                while (reader.Read())
                {
                    Schedule schedule = PopulateScheduleDetailsFromReader(reader);
                    // The ContainsKey check keeps the first row for each Schedule_Id and skips
                    // later repeats instead of letting Add throw.
                    if (schedule != null && !schedules.ContainsKey(schedule.ScheduleId))
                    {
                        schedules.Add(schedule.ScheduleId, schedule);
                    }
                }
            }
            finally
            {
                CloseReader(reader);
            }
            // If no row matched, the dictionary is returned empty rather than null.
            return schedules;
        }

        #endregion

        #region Schedule Job Relation

        /// <summary>
        /// Creates the Schedule Job relation
        /// </summary>
        /// <param name="scheduleId">The schedule id</param>
        /// <param name="jobIds">The job ids</param>
        public void CreateScheduleJobsRelation(string scheduleId, string[] jobIds)
        {
            // create a database and command
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // One command is reused for every job id, with only its parameters swapped. Each pair
            // is inserted by its own ExecuteNonQuery call, so n ids mean n round trips. An empty
            // array inserts nothing, and a null array throws NullReferenceException.
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            // create query
            dbCommand.CommandText = "INSERT INTO ScheduleJobs (ScheduleJobs_ScheduleId,ScheduleJobs_JobId)"
                + " VALUES (@scheduleId,@jobId)";
            dbCommand.CommandType = CommandType.Text;

            // for all the jobs add new schedule job relations
            foreach (string jobId in jobIds)
            {
                // The parameters must be cleared on each pass. Otherwise the second insert would
                // carry a second @scheduleId and @jobId on the same command.
                dbCommand.Parameters.Clear();
                //add parameters
                AddParameter("@scheduleId", scheduleId, db, dbCommand);
                AddParameter("@jobId", jobId, db, dbCommand);

                //execute query
                db.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Deletes the Schedule Job relation
        /// </summary>
        /// <param name="scheduleId">The schedule id</param>
        public void DeleteScheduleJobsRelation(string scheduleId)
        {
            // create the database and command
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // This deletes every ScheduleJobs row for the schedule, whatever jobs they point to.
            // The jobs and the schedule themselves remain.
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            // create query
            dbCommand.CommandText
                = " DELETE FROM ScheduleJobs WHERE ScheduleJobs_ScheduleId=@id";
            dbCommand.CommandType = CommandType.Text;

            // add parameters
            AddParameter("@id", scheduleId, db, dbCommand);

            //execute query
            db.ExecuteNonQuery(dbCommand);
        }
        #endregion

        #region EventSchedule

        /// <summary>
        /// Creates the Event Schedule relation
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="scheduleIds">The schedule ids</param>
        public void CreateEventScheduleRelation(string eventId, string[] scheduleIds)
        {
            // create the database and command
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // As with schedule-job links, one command is reused and one row is inserted per
            // schedule id. An empty array inserts nothing.
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            // create query
            dbCommand.CommandText
                = " INSERT INTO EventSchedules (EventSchedule_EventId,EventSchedule_ScheduleId)"
                    + " VALUES (@eventId,@scheduleId)";
            dbCommand.CommandType = CommandType.Text;

            //create new event schedule relations for all the schedule ids
            foreach (string scheduleId in scheduleIds)
            {
                // Clearing the parameters keeps exactly one @eventId and one @scheduleId on the
                // command for each execution.
                dbCommand.Parameters.Clear();
                // add parameters
                AddParameter("@eventId", eventId, db, dbCommand);
                AddParameter("@scheduleId", scheduleId, db, dbCommand);

                // execute query
                db.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Deletes the Event Schedule relation
        /// </summary>
        /// <param name="eventId">The event id</param>
        public void DeleteEventScheduleRelation(string eventId)
        {
            // create a database and command
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // This removes every EventSchedules link for the event. The event and its schedules
            // stay in their own tables.
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            //create query
            dbCommand.CommandText = " DELETE FROM EventSchedules WHERE EventSchedule_EventId=@id";
            dbCommand.CommandType = CommandType.Text;

            // add parameters
            AddParameter("@id", eventId, db, dbCommand);

            // execute query
            db.ExecuteNonQuery(dbCommand);
        }
        #endregion

        #region Event
        /// <summary>
        /// Gets all events
        /// </summary>
        /// <returns>Dictionary of event id and event name</returns>
        public Dictionary<string, string> GetEvents()
        {
            // The result maps Event_Id to Event_Name for every row in Events, with no filter.
            var events = new Dictionary<string, string>();
            IDataReader reader = null;
            try
            {
                // create database and command
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

                // create query
                dbCommand.CommandText = " SELECT Event_Id, Event_Name  FROM Events ";
                dbCommand.CommandType = CommandType.Text;

                // execute query
                reader = db.ExecuteReader(dbCommand);

                //read the events
                while (reader.Read())
                {
                    // Columns are read by position, so 0 is Event_Id and 1 is Event_Name, matching
                    // the select list order. A repeated Event_Id would make Add throw.
                    events.Add(reader[0].ToString(), reader[1].ToString());
                }
            }
            finally
            {
                CloseReader(reader);
            }
            return events;
        }

        /// <summary>
        /// Gets event by name
        /// </summary>
        /// <param name="eventName">The event name</param>
        /// <returns>The event id</returns>
        public string GetEventByName(string eventName)
        {
            // The id stays empty when no event has the name, so callers get an empty string, never
            // null.
            string eventId = string.Empty;
            IDataReader reader = null;
            try
            {
                // create a database and command
                Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

                // create query
                dbCommand.CommandText = " SELECT Event_Id, Event_Name FROM Events WHERE Event_Name=@name";
                dbCommand.CommandType = CommandType.Text;
                AddParameter("@name", eventName, db, dbCommand);

                //execute query
                reader = db.ExecuteReader(dbCommand);

                // read event and return if exists
                while (reader.Read())
                {
                    // The loop overwrites on each row. When several events share a name, the id
                    // from the last row read is returned.
                    eventId = reader[0].ToString();
                }
            }
            finally
            {
                CloseReader(reader);
            }
            return eventId;
        }

        /// <summary>
        /// Adds event details in the database
        /// </summary>
        /// <param name="eventName">The event name</param>
        /// <returns>The events Id</returns>
        public string AddEventDetails(string eventName)
        {
            // Like the job and schedule inserts, the generated id comes back through OUTPUT, so
            // ExecuteReader is used.
            IDataReader reader = null;
            try
            {
                // create database and command
                var db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

                // create query
                dbCommand.CommandText = " INSERT INTO Events(Event_Name) OUTPUT Inserted.Event_Id VALUES(@name)";
                dbCommand.CommandType = CommandType.Text;

                //add parameter
                AddParameter("@name", eventName, db, dbCommand);

                // execute query and read id
                reader = db.ExecuteReader(dbCommand);
                // Only the first row is used. Returning from inside the loop still runs the
                // finally block.
                while (reader.Read())
                {
                    // GetGuid requires Event_Id to be a uniqueidentifier.
                    Guid eventId = reader.GetGuid(0);
                    return eventId.ToString();
                }
            }
            finally
            {
                CloseReader(reader);
            }
            // An empty string signals that the insert returned no id row.
            return string.Empty;
        }

        /// <summary>
        /// Deletes the event details in the database
        /// </summary>
        /// <param name="eventId">The event id</param>    
        public void DeleteEventDetails(string eventId)
        {
            // create a database and command
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            // Only the Events row is deleted. Its EventSchedules links are removed by
            // DeleteEventScheduleRelation, not here.
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();

            //create query
            dbCommand.CommandText = "DELETE FROM Events WHERE Event_Id = @id";
            dbCommand.CommandType = CommandType.Text;

            // add paramters
            AddParameter("@id", eventId, db, dbCommand);

            //execute query
            db.ExecuteNonQuery(dbCommand);
        }
        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Gets the name of the connection string
        /// </summary>
        /// <returns>The name of the connection string</returns>
        private static string GetConnectionStringName()
        {
            // Every method resolves its database through this one name, so changing it here
            // redirects all queries in the class.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Closes an IDataReader
        /// </summary>
        /// <param name="reader">The IDataReader instance</param>
        private static void CloseReader(IDataReader reader)
        {
            // A null reader means ExecuteReader was never reached. The IsClosed check skips
            // closing a reader a second time.
            if (reader != null && !reader.IsClosed)
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Adds parameters to the command in the database
        /// </summary>
        /// <param name="parameterName">The paramter name</param>
        /// <param name="paramterValue">The parameter value</param>
        /// <param name="database">The database instance</param>
        /// <param name="dataBaseCommand">The database command instance</param>
        private static void AddParameter(string parameterName, object paramterValue, Database database, DbCommand dataBaseCommand)
        {
            // Only name and value are set, and the parameter type is left to the provider to infer
            // from the value. Passing DBNull.Value, as the description helpers do, sends SQL NULL.
            DbParameter param = database.DbProviderFactory.CreateParameter();
            param.ParameterName = parameterName;
            param.Value = paramterValue;
            dataBaseCommand.Parameters.Add(param);
        }

        /// <summary>
        /// Records a search parameter value and returns its name
        /// </summary>
        /// <param name="parameterName">The parameter name</param>
        /// <param name="parameterValue">The parameter value</param>
        /// <param name="parameters">The collected search parameters</param>
        /// <returns>The parameter name</returns>
        private static string AddSearchParameter(string parameterName, string parameterValue, Dictionary<string, object> parameters)
        {
            // The indexer overwrites an entry of the same name instead of throwing, and a null
            // value is stored as an empty string. Only the name is returned, so callers splice the
            // placeholder into the SQL text while the value stays out of it.
            parameters[parameterName] = (object)parameterValue ?? string.Empty;
            return parameterName;
        }

        /// <summary>
        /// Records search parameter values for an IN list and returns their names separated by commas
        /// </summary>
        /// <param name="parameterPrefix">The parameter name prefix</param>
        /// <param name="parameterValues">The parameter values</param>
        /// <param name="parameters">The collected search parameters</param>
        /// <returns>The comma separated parameter names</returns>
        private static string AddSearchParameters(string parameterPrefix, string[] parameterValues, Dictionary<string, object> parameters)
        {
            // Example: prefix "@jobIds" with values ["a","b"] records @jobIds0="a" and
            // @jobIds1="b" and returns "@jobIds0,@jobIds1", ready for an IN (...) list.
            List<string> parameterNames = new List<string>();
            for (int index = 0; index < parameterValues.Length; index++)
            {
                // The index suffix is formatted with the invariant culture so the names are always
                // plain digits. A null array throws here.
                parameterNames.Add(AddSearchParameter(parameterPrefix + index.ToString(CultureInfo.InvariantCulture), parameterValues[index], parameters));
            }
            // An empty array would yield an empty list and so "IN ()", but every caller checks
            // Length > 0 before calling.
            return string.Join(",", parameterNames);
        }

        /// <summary>
        /// Adds the parameters for job insert and update queries
        /// </summary>
        /// <param name="job">The Job containing the parameters</param>
        /// <param name="database">The database</param>
        /// <param name="dataBaseCommand">The database command</param>
        private static void AddJobParameters(Job job, Database database, DbCommand dataBaseCommand)
        {
            //add name
            AddParameter("@name", job.Name, database, dataBaseCommand);
            // add description
            if (!string.IsNullOrEmpty(job.Description))
            {
                // A null or empty description is written as SQL NULL rather than as an empty
                // string.
                AddParameter("@description", job.Description, database, dataBaseCommand);
            }
            else
            {
                AddParameter("@description", DBNull.Value, database, dataBaseCommand);
            }
            // The @createdby, @createdon, @updatedby, @updatedon and @id parameters are left to
            // CreateJob and UpdateJob, which each add the ones their SQL uses.
            AddParameter("@type", job.JobType,database,dataBaseCommand);
            AddParameter("@status", job.Status, database, dataBaseCommand);
        }

        /// <summary>
        /// Adds the parameters for schedule insert and update queries
        /// </summary>
        /// <param name="schedule">The Schedule containing the parameters</param>
        /// <param name="database">The database</param>
        /// <param name="dataBaseCommand">The database command</param>
        private static void AddScheduleParameters(Schedule schedule, Database database, DbCommand dataBaseCommand)
        {
            //add name
            AddParameter("@name", schedule.Name, database, dataBaseCommand);
            // add description
            if (!string.IsNullOrEmpty(schedule.Description) && schedule.Description.Length > 0)
            {
                // This follows the same rule as for jobs: a null or empty description becomes SQL
                // NULL.
                AddParameter("@description", schedule.Description, database, dataBaseCommand);
            }
            else
            {
                AddParameter("@description", DBNull.Value, database, dataBaseCommand);
            }
            // TenantId is bound as given. The search builders later compare Schedule_TenantId
            // against it.
            AddParameter("@tenantId", schedule.TenantId,database,dataBaseCommand);
            //add status
            AddParameter("@status", schedule.Status, database, dataBaseCommand);
        }

        /// <summary>
        /// Populates job details from the reader
        /// </summary>
        /// <param name="reader">The IDataReader</param>
        /// <returns>The Job</returns>
        private static Job PopulateJobDetailsFromReader(IDataReader reader)
        {
            // Columns are read by name, so every select feeding this method must include them. A
            // NULL column comes back as DBNull, not null, so the != null checks pass and ToString
            // gives an empty string. Convert.ToDateTime and Convert.ToBoolean throw on DBNull, so
            // Job_CreatedOn and Job_Status must not be NULL.
            Job job = new Job
            {
                JobId = reader["Job_Id"].ToString(),
                Name = reader["Job_Name"].ToString(),
                JobType = reader["Job_Type"].ToString(),
                Description = reader["Job_Description"] != null ? reader["Job_Description"].ToString() : string.Empty,
                CreatedBy = reader["Job_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(reader["Job_CreatedOn"], CultureInfo.CurrentCulture),
                UpdatedBy = reader["Job_UpdatedBy"] != null ? reader["Job_UpdatedBy"].ToString() : string.Empty,
                Status = Convert.ToBoolean(reader["Job_Status"], CultureInfo.CurrentCulture)
            };
            //set updatedon if present
            if (reader["Job_UpdatedOn"] != null && !string.IsNullOrEmpty(reader["Job_UpdatedOn"].ToString()))
            {
                // A NULL Job_UpdatedOn stringifies as empty, so UpdatedOn keeps the value the Job
                // object starts with until the job has been updated.
                job.UpdatedOn = Convert.ToDateTime(reader["Job_UpdatedOn"], CultureInfo.CurrentCulture);
            }
            return job;
        }

        /// <summary>
        /// Populates schedule details from the reader
        /// </summary>
        /// <param name="reader">The IDataReader</param>
        /// <returns>The Schedule</returns>
        private static Schedule PopulateScheduleDetailsFromReader(IDataReader reader)
        {
            // This applies the same column-by-name and DBNull rules as for jobs. SearchSchedule's
            // SELECT * provides all these columns.
            Schedule schedule = new Schedule
            {
                ScheduleId = reader["Schedule_Id"].ToString(),
                Name = reader["Schedule_Name"].ToString(),
                TenantId = reader["Schedule_TenantId"].ToString(),
                Description = reader["Schedule_Description"] != null ? reader["Schedule_Description"].ToString() : string.Empty,
                CreatedBy = reader["Schedule_CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(reader["Schedule_CreatedOn"], CultureInfo.CurrentCulture),
                UpdatedBy = reader["Schedule_UpdatedBy"] != null ? reader["Schedule_UpdatedBy"].ToString() : string.Empty,
                Status = Convert.ToBoolean(reader["Schedule_Status"], CultureInfo.CurrentCulture)
            };

            //set updatedon if present
            if (reader["Schedule_UpdatedOn"] != null && !string.IsNullOrEmpty(reader["Schedule_UpdatedOn"].ToString()))
            {
                // UpdatedOn is only set when the stored value is not NULL.
                schedule.UpdatedOn = Convert.ToDateTime(reader["Schedule_UpdatedOn"], CultureInfo.CurrentCulture);
            }
            return schedule;
        }

        /// <summary>
        /// Gets the sql search query for jobs
        /// </summary>
        /// <param name="jobSearchConditon">The job search condition</param>
        /// <param name="parameters">The collected search parameters</param>
        /// <returns>The sql search query string</returns>
        private static string GetJobSearchQuery(JobSearchCondition jobSearchConditon, Dictionary<string, object> parameters)
        {
            // Branches are tried in a fixed order and the first match wins: ScheduleIds, then
            // EventIds, then TenantId, then TenantIds, and only then the direct job filters. Every
            // result restricts to Job_Status=1. The text is appended after "FROM Jobs", so it
            // starts with a join or a WHERE.
            StringBuilder query = new StringBuilder();

            //schedule based search
            if (jobSearchConditon.ScheduleIds != null && jobSearchConditon.ScheduleIds.Length > 0)
            {
                // Joining ScheduleJobs keeps only jobs linked to one of the listed schedules. The
                // IN condition sits in the join's ON clause rather than in WHERE.
                query.Append(" INNER JOIN ScheduleJobs _sj  ON  _sj.ScheduleJobs_JobId = Jobs.Job_Id ");
                query.Append(" AND _sj.ScheduleJobs_ScheduleId IN (" + AddSearchParameters("@scheduleIds", jobSearchConditon.ScheduleIds, parameters) + ")");
                // Example: ScheduleIds ["s1","s2"] with TenantId "t" produces "... IN
                // (@scheduleIds0,@scheduleIds1) INNER JOIN Schedules _sc ... _sc.Schedule_TenantId
                // = @tenantId WHERE Job_Status=1" and three entries in parameters.
                if (!string.IsNullOrEmpty(jobSearchConditon.TenantId))
                {
                    query.Append(" INNER JOIN Schedules _sc ON  _sc.Schedule_Id = _sj.ScheduleJobs_ScheduleId");
                    query.Append(" AND _sc.Schedule_TenantId = " + AddSearchParameter("@tenantId", jobSearchConditon.TenantId, parameters));
                }
                if (jobSearchConditon.TenantIds != null && jobSearchConditon.TenantIds.Length > 0)
                {
                    query.Append(" INNER JOIN Schedules _sc  ON _sc.Schedule_Id =_sj.ScheduleJobs_ScheduleId");
                    query.Append(" AND _sc.Schedule_TenantId IN (" + AddSearchParameters("@tenantIds", jobSearchConditon.TenantIds, parameters) + ")");
                }

                query.Append(" WHERE Job_Status=1");

                return query.ToString();
            }
            //event based search
            else if (jobSearchConditon.EventIds != null && jobSearchConditon.EventIds.Length > 0)
            {
                // Event search goes from each job to its schedules through ScheduleJobs, then to
                // events through EventSchedules. It keeps jobs whose schedule is linked to any
                // listed event.
                query.Append(" INNER JOIN ScheduleJobs _sj  ON  _sj.ScheduleJobs_JobId = Jobs.Job_Id ");
                query.Append(" INNER JOIN EventSchedules _es ");
                query.Append(" ON   _es.EventSchedule_EventId IN (" + AddSearchParameters("@eventIds", jobSearchConditon.EventIds, parameters) + ")");
                query.Append(" AND  _es.EventSchedule_ScheduleId = _sj.ScheduleJobs_ScheduleId");
                // In this branch TenantId takes precedence over TenantIds, so at most one
                // Schedules join is added.
                if (!string.IsNullOrEmpty(jobSearchConditon.TenantId))
                {
                    query.Append(" INNER JOIN Schedules _sc  ON _sc.Schedule_Id =_sj.ScheduleJobs_ScheduleId");
                    query.Append(" AND _sc.Schedule_TenantId = " + AddSearchParameter("@tenantId", jobSearchConditon.TenantId, parameters));
                }
                else if (jobSearchConditon.TenantIds != null && jobSearchConditon.TenantIds.Length > 0)
                {
                    query.Append(" INNER JOIN Schedules _sc  ON _sc.Schedule_Id =_sj.ScheduleJobs_ScheduleId");
                    query.Append(" AND _sc.Schedule_TenantId IN (" + AddSearchParameters("@tenantIds", jobSearchConditon.TenantIds, parameters) + ")");
                }

                query.Append(" WHERE Job_Status=1");

                return query.ToString();
            }
            //tenant based search
            else if (!string.IsNullOrEmpty(jobSearchConditon.TenantId))
            {
                // Tenant search needs both joins because the tenant is stored on schedules, not on
                // jobs. A job is kept if any of its schedules belongs to the tenant.
                query.Append(" INNER JOIN ScheduleJobs _sj   ON  _sj.ScheduleJobs_JobId = Jobs.Job_Id INNER JOIN Schedules _sc");
                query.Append(" ON _sc.Schedule_Id =_sj.ScheduleJobs_ScheduleId  AND _sc.Schedule_TenantId = " + AddSearchParameter("@tenantId", jobSearchConditon.TenantId, parameters));
                query.Append(" WHERE Job_Status=1");

                return query.ToString();
            }
            //tenants based search
            else if (jobSearchConditon.TenantIds != null && jobSearchConditon.TenantIds.Length > 0)
            {
                query.Append(" INNER JOIN ScheduleJobs _sj   ON  _sj.ScheduleJobs_JobId = Jobs.Job_Id INNER JOIN Schedules _sc");
                query.Append(" ON _sc.Schedule_Id =_sj.ScheduleJobs_ScheduleId");
                query.Append(" AND _sc.Schedule_TenantId IN (" + AddSearchParameters("@tenantIds", jobSearchConditon.TenantIds, parameters) + ")");

                query.Append(" WHERE Job_Status=1");

                return query.ToString();
            }
            else
            {
                // With no relational filter, the status condition comes first so each optional
                // filter below can start with AND.
                query.Append(" WHERE Job_Status=1");

                // JobId wins over JobIds, which wins over JobName. These are consulted only when
                // no schedule, event or tenant filter is set; if none of them is set either, every
                // active job is returned.
                if (!string.IsNullOrEmpty(jobSearchConditon.JobId))
                {

                    query.Append(" AND Jobs.Job_Id = " + AddSearchParameter("@jobId", jobSearchConditon.JobId, parameters));

                }
                else if (jobSearchConditon.JobIds != null && jobSearchConditon.JobIds.Length > 0)
                {

                    query.Append(" AND Jobs.Job_Id IN(" + AddSearchParameters("@jobIds", jobSearchConditon.JobIds, parameters) + ")");

                }
                else if (!string.IsNullOrEmpty(jobSearchConditon.JobName))
                {
                    // The name is bound as a parameter and wrapped in '%' inside the SQL, giving a
                    // contains-match. Any % or _ characters in JobName still act as LIKE
                    // wildcards.
                    query.Append(" AND Jobs.Job_Name LIKE '%' + " + AddSearchParameter("@jobName", jobSearchConditon.JobName, parameters) + " + '%'");
                }

                return query.ToString();

            }
        }

        /// <summary>
        /// Gets the sql search query for Schedules
        /// </summary>
        /// <param name="searchCondition">The schedule search condition</param>
        /// <param name="parameters">The collected search parameters</param>
        /// <returns>The sql search query string</returns>
        private static string GetScheduleSearchQuery(ScheduleSearchCondition searchCondition, Dictionary<string, object> parameters)
        {
            // After the two schedule-id branches come EventId, EventIds, TenantId, TenantIds and
            // finally Name. Every branch except Name requires Schedule_Status=1. When nothing is
            // set, an empty string is returned and SearchSchedule reads the whole table.
            StringBuilder query = new StringBuilder();

            // A ScheduleId given together with an EventId or EventIds skips this branch and is
            // handled in the event branches below.
            if (!string.IsNullOrEmpty(searchCondition.ScheduleId) && string.IsNullOrEmpty(searchCondition.EventId)
                && (searchCondition.EventIds == null || searchCondition.EventIds.Length == 0))
            {
                // In this branch TenantIds is not consulted; only a single TenantId narrows the
                // match.
                query.Append(" WHERE Schedules.Schedule_Id=" + AddSearchParameter("@scheduleId", searchCondition.ScheduleId, parameters));
                if (!string.IsNullOrEmpty(searchCondition.TenantId))
                {
                    query.Append(" AND Schedules.Schedule_TenantId=" + AddSearchParameter("@tenantId", searchCondition.TenantId, parameters));
                }
                query.Append(" AND Schedules.Schedule_Status=1");
                return query.ToString();
            }
            else if (searchCondition.ScheduleIds != null
                    && searchCondition.ScheduleIds.Length>0
                    && string.IsNullOrEmpty(searchCondition.EventId)
                    && (searchCondition.EventIds == null || searchCondition.EventIds.Length == 0))
            {
                // Example: ScheduleIds ["a","b"] with TenantIds ["t"] gives " WHERE
                // Schedules.Schedule_Id IN(@scheduleIds0,@scheduleIds1) AND
                // Schedules.Schedule_TenantId IN(@tenantIds0) AND Schedules.Schedule_Status=1".
                // TenantId, when set, is used instead of TenantIds.
                query.Append(" WHERE Schedules.Schedule_Id IN(" + AddSearchParameters("@scheduleIds", searchCondition.ScheduleIds, parameters) + ")");
                if (!string.IsNullOrEmpty(searchCondition.TenantId))
                {
                    query.Append(" AND Schedules.Schedule_TenantId=" + AddSearchParameter("@tenantId", searchCondition.TenantId, parameters));
                }
                else if (searchCondition.TenantIds != null
                    && searchCondition.TenantIds.Length > 0)
                {
                    query.Append(" AND Schedules.Schedule_TenantId IN("
                        + AddSearchParameters("@tenantIds", searchCondition.TenantIds, parameters) + ")");
                }
                query.Append(" AND Schedules.Schedule_Status=1");

                return query.ToString();
            }
            else if (!string.IsNullOrEmpty(searchCondition.EventId))
            {
                // The ON clause ties EventSchedules rows to the event and, in each sub-branch
                // below, back to Schedules.Schedule_Id. Without that last equality, every schedule
                // would pair with every matching link row.
                query.Append(" INNER JOIN EventSchedules _es ");
                query.Append(" ON   _es.EventSchedule_EventId = " + AddSearchParameter("@eventId", searchCondition.EventId, parameters));
                // A ScheduleId or ScheduleIds given with an event narrows which link rows count.
                // Otherwise every schedule linked to the event is kept.
                if (!string.IsNullOrEmpty(searchCondition.ScheduleId))
                {
                    query.Append(" AND  _es.EventSchedule_ScheduleId = " + AddSearchParameter("@scheduleId", searchCondition.ScheduleId, parameters)
                        + " AND  _es.EventSchedule_ScheduleId = Schedules.Schedule_Id");
                }
                else if (searchCondition.ScheduleIds != null
                    && searchCondition.ScheduleIds.Length > 0)
                {
                    query.Append(" AND _es.EventSchedule_ScheduleId IN("
                        + AddSearchParameters("@scheduleIds", searchCondition.ScheduleIds, parameters) + ")"
                        + " AND  _es.EventSchedule_ScheduleId = Schedules.Schedule_Id");
                }
                else
                {
                    query.Append(" AND  _es.EventSchedule_ScheduleId = Schedules.Schedule_Id");
                }

                // TenantId wins over TenantIds, and the TenantId form appends its own status
                // check.
                if (!string.IsNullOrEmpty(searchCondition.TenantId))
                {
                    query.Append(" WHERE Schedules.Schedule_TenantId=" + AddSearchParameter("@tenantId", searchCondition.TenantId, parameters) + " AND Schedules.Schedule_Status=1");
                }
                else if (searchCondition.TenantIds != null
                    && searchCondition.TenantIds.Length > 0)
                {
                    query.Append(" WHERE Schedules.Schedule_TenantId IN("
                        + AddSearchParameters("@tenantIds", searchCondition.TenantIds, parameters) + ") ");
                }
                // When no tenant filter was added there is still no WHERE, so this condition
                // extends the join's ON clause. For an inner join, that filters the rows the same
                // way.
                query.Append(" AND Schedules.Schedule_Status=1");

                return query.ToString();
            }
            else if (searchCondition.EventIds != null
                && searchCondition.EventIds.Length > 0)
            {
                // This has the same shape as the EventId branch, but the event condition is an IN
                // list. A schedule linked to several listed events therefore yields several joined
                // rows, and SearchSchedule drops the repeats by id.
                query.Append(" INNER JOIN EventSchedules _es ON   _es.EventSchedule_EventId IN ("
                    + AddSearchParameters("@eventIds", searchCondition.EventIds, parameters) + ")");
                if (!string.IsNullOrEmpty(searchCondition.ScheduleId))
                {
                    query.Append(" AND _es.EventSchedule_ScheduleId = " + AddSearchParameter("@scheduleId", searchCondition.ScheduleId, parameters)
                        + " AND  _es.EventSchedule_ScheduleId = Schedules.Schedule_Id");
                }
                else if (searchCondition.ScheduleIds != null
                    && searchCondition.ScheduleIds.Length > 0)
                {
                    query.Append(" AND _es.EventSchedule_ScheduleId IN("
                        + AddSearchParameters("@scheduleIds", searchCondition.ScheduleIds, parameters) + ")"
                        + " AND  _es.EventSchedule_ScheduleId = Schedules.Schedule_Id");
                }
                else
                {
                    query.Append(" AND  _es.EventSchedule_ScheduleId = Schedules.Schedule_Id");
                }
                // As in the EventId branch, a tenant filter opens the WHERE clause, and TenantId
                // is preferred over TenantIds.
                if (!string.IsNullOrEmpty(searchCondition.TenantId))
                {
                    query.Append(" WHERE Schedules.Schedule_TenantId=" + AddSearchParameter("@tenantId", searchCondition.TenantId, parameters) + " AND Schedules.Schedule_Status=1" );
                }
                else if (searchCondition.TenantIds != null
                    && searchCondition.TenantIds.Length > 0)
                {
                    query.Append(" WHERE Schedules.Schedule_TenantId IN("
                        + AddSearchParameters("@tenantIds", searchCondition.TenantIds, parameters) + ")");
                }
                // Without a tenant filter, this status condition again becomes part of the join's
                // ON clause.
                query.Append(" AND Schedules.Schedule_Status=1");

                return query.ToString();
            }
            else if (!string.IsNullOrEmpty(searchCondition.TenantId))
            {
                // With no schedule or event filter, the tenant alone decides, and only active
                // schedules are returned.
                query.Append(" WHERE Schedules.Schedule_TenantId=" + AddSearchParameter("@tenantId", searchCondition.TenantId, parameters) + " AND Schedules.Schedule_Status=1");

                return query.ToString();
            }
            else if (searchCondition.TenantIds != null
                    && searchCondition.TenantIds.Length > 0)
            {
                query.Append(" WHERE Schedules.Schedule_TenantId IN("
                    + AddSearchParameters("@tenantIds", searchCondition.TenantIds, parameters) + ") AND Schedules.Schedule_Status=1");

                return query.ToString();
            }
            else if (!string.IsNullOrEmpty(searchCondition.Name))
            {
                // This is an exact match on the name, not LIKE, and no Schedule_Status condition
                // is added, so inactive schedules with that name are returned too.
                query.Append(" WHERE Schedules.Schedule_Name = " + AddSearchParameter("@name", searchCondition.Name, parameters));

                return query.ToString();
            }

            // An empty string means no filter. SearchSchedule then runs "SELECT DISTINCT * FROM
            // Schedules" over all rows, active or not.
            return string.Empty;
        }
        #endregion
    }
}

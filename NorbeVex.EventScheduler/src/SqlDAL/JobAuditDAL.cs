/*
 * Stores, updates, deletes and pages through job audit rows, building provider-neutral commands on
 * a Database created from a connection-string name. Create and update share AddJobAuditParameters,
 * which binds the common columns and uses a flag to choose between the created stamps and the
 * updated stamps. Search first normalizes the caller's sort and paging settings. It then wraps a
 * ROW_NUMBER query over audits joined to jobs in an outer SELECT that cuts out one page, and runs
 * a second COUNT query with the same filters. GetJobAuditSearchQuery is called once per command
 * because it adds its parameters to whichever command it is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Linq;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.DAL;

namespace NorbeVex.EventScheduler.SqlDAL
{
    /// <summary>
    /// Contains methods to handle database operations related to JobAudits
    /// </summary>
    public class JobAuditDAL : IJobAuditDAL
    {
        /// <summary>
        /// Creates the job audit.
        /// </summary>
        /// <param name="jobAudit">The job audit.</param>
        public string CreateJobAudit(JobAudit jobAudit)
        {
            // Status is written as the literal 1, and the OUTPUT clause returns the generated
            // JobAudit_Id as a one-row result, which is why the command is run as a reader rather
            // than as a non-query.
            const string query = @" INSERT INTO JobAudits (JobAudit_JobId,JobAudit_TenantId,JobAudit_StartTime 
                ,JobAudit_EndTime,JobAudit_ExecutionStatus,JobAudit_ExceptionDetails 
                ,JobAudit_CreatedBy,JobAudit_CreatedOn,JobAudit_Status) OUTPUT Inserted.JobAudit_Id 
                VALUES (@jobId, @tenantId, @startTime, @endTime, @executionStatus 
                , @exceptionDetails, @createdby, @createdon, 1)";
            // Declared outside the try so the finally block can close it even when creating the
            // database, binding parameters or executing throws before it is assigned.
            IDataReader reader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = query;
                dbCommand.CommandType = CommandType.Text;

                // false selects the created-by and created-on stamps; no @id or @status is bound
                // because the insert has no placeholders for them.
                AddJobAuditParameters(jobAudit, database, dbCommand, false);
                reader = database.ExecuteReader(dbCommand);
                // The id is read as a GUID from the first column; if no row comes back, the
                // JobAuditId already on the input object is returned unchanged.
                if (reader.Read())
                {
                    jobAudit.JobAuditId = reader.GetGuid(0).ToString();
                }
                return jobAudit.JobAuditId;
            }
            finally
            {
                CloseReader(reader);
            }
        }

        /// <summary>
        /// Updates the job audit.
        /// </summary>
        /// <param name="jobAudit">The job audit.</param>
        public void UpdateJobAudit(JobAudit jobAudit)
        {
            // Rewrites the mutable columns of one audit matched by its id; tenant, creator and
            // creation time stay as stored.
            const string query = @" UPDATE JobAudits SET JobAudit_JobId=@jobId 
                , JobAudit_StartTime=@startTime , JobAudit_EndTime=@endTime 
                , JobAudit_ExecutionStatus=@executionStatus 
                , JobAudit_ExceptionDetails = @exceptionDetails 
                , JobAudit_Status = @status , JobAudit_UpdatedBy = @updatedby 
                , JobAudit_UpdatedOn = @updatedon WHERE JobAudit_Id=@id";

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query;
            dbCommand.CommandType = CommandType.Text;

            // true selects the updated-by and updated-on stamps; the shared helper does not bind
            // @id or @status, so they are added right after it.
            AddJobAuditParameters(jobAudit, database, dbCommand, true);
            AddParameter("@id", jobAudit.JobAuditId, database, dbCommand);
            AddParameter("@status", jobAudit.Status, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the job audits.
        /// </summary>
        /// <param name="jobIds">The job ids.</param>
        public void DeleteJobAudits(string[] jobIds)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            // Each job id gets its own numbered parameter, e.g. three ids give IN
            // (@jobId0,@jobId1,@jobId2); an empty array gives IN ('') so the statement still
            // parses.
            dbCommand.CommandText = " DELETE FROM JobAudits WHERE JobAudit_JobId IN (" + AddInParameters("@jobId", jobIds, database, dbCommand) + ")";
            dbCommand.CommandType = CommandType.Text;
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Searches the job audits.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        public JobAuditSearchResult SearchJobAudits(ISearchCondition searchCondition)
        {
            // The cast requires a JobAuditSearchCondition, and any other ISearchCondition throws
            // InvalidCastException; the sort, direction and page number are normalized on the
            // caller's own object.
            JobAuditSearchCondition condition = (JobAuditSearchCondition)searchCondition;
            // The sort column is spliced into ORDER BY as text, so only names that pass
            // IsValidSortColumn are kept; e.g. ja.JobAudit_StartTime stays, while an empty value
            // or one containing a space or comma falls back to JobAudit_CreatedOn.
            condition.SortString = string.IsNullOrEmpty(condition.SortString) || !IsValidSortColumn(condition.SortString) ? "JobAudit_CreatedOn" : condition.SortString;
            // Any value other than ASC, in any letter case, becomes DESC; this includes null.
            condition.SortDirection = "ASC".Equals(condition.SortDirection, StringComparison.OrdinalIgnoreCase) ? "ASC" : "DESC";

            JobAuditSearchResult searchResult = new JobAuditSearchResult();
            searchResult.JobAuditsList = new Dictionary<string, JobAudit>();
            IDataReader reader = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand databaseCommand = database.DbProviderFactory.CreateCommand();
                // ROW_NUMBER numbers the filtered rows in the requested order, so the outer query
                // can select a page by RowNum.
                StringBuilder query = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "SELECT ROW_NUMBER() OVER(ORDER BY {0} {1}) as RowNum,", condition.SortString, condition.SortDirection));
                query.Append(" ja.JobAudit_Id,ja.JobAudit_JobId,Jobs.Job_Name,ja.JobAudit_ExecutionStatus,ja.JobAudit_StartTime,ja.JobAudit_EndTime,ja.JobAudit_CreatedBy,ja.JobAudit_CreatedOn,");
                query.Append(" ja.JobAudit_Status,ja.JobAudit_ExceptionDetails,ja.JobAudit_UpdatedBy,ja.JobAudit_TenantId,ja.JobAudit_UpdatedOn");
                query.Append(" FROM JobAudits ja JOIN Jobs ON Jobs.Job_Id = ja.JobAudit_JobId");
                query.Append(GetJobAuditSearchQuery(condition, database, databaseCommand));

                // The numbered query is wrapped because RowNum cannot be filtered in the WHERE
                // clause of the same SELECT that defines it.
                StringBuilder masterQuery = new StringBuilder("SELECT * FROM (").Append(query.ToString()).Append(") as JobAuditsDetails ");
                // A page size of zero or less adds no RowNum filter, so every matching row is
                // returned.
                if (condition.PageSize > 0)
                {
                    masterQuery.Append(" WHERE RowNum >= @start AND RowNum <= @end");
                    if (condition.PageNo == 0)
                    {
                        condition.PageNo = 1;
                    }
                    // Page n covers rows (n-1)*size+1 through n*size; e.g. page 3 with size 20
                    // gives @start 41 and @end 60, and page 0 is treated as page 1, giving rows 1
                    // through 20.
                    DbHelper.AddParameter("@start", condition.PageNo == 1 ? 1 : ((condition.PageNo - 1) * condition.PageSize) + 1, database, databaseCommand);
                    DbHelper.AddParameter("@end", condition.PageNo * condition.PageSize, database, databaseCommand);
                }

                databaseCommand.CommandText = masterQuery.ToString();
                databaseCommand.CommandType = CommandType.Text;
                reader = database.ExecuteReader(databaseCommand);

                while (reader.Read())
                {
                    JobAudit jobAudit = PopulateJobAuditDetailsFromReader(reader);
                    // When the event joins reach one audit through several schedules, the same
                    // audit id can come back more than once, and only its first row is kept.
                    if (!searchResult.JobAuditsList.ContainsKey(jobAudit.JobAuditId))
                    {
                        searchResult.JobAuditsList.Add(jobAudit.JobAuditId, jobAudit);
                    }
                }

                // A fresh command is needed because the filter parameters belong to the first
                // command; GetJobAuditSearchQuery binds them again on this one.
                databaseCommand = database.DbProviderFactory.CreateCommand();
                StringBuilder countQuery = new StringBuilder("SELECT COUNT(ja.JobAudit_Id) AS TotalCount FROM JobAudits ja");
                countQuery.Append(" JOIN Jobs ON Jobs.Job_Id = ja.JobAudit_JobId");
                countQuery.Append(GetJobAuditSearchQuery(condition, database, databaseCommand));

                databaseCommand.CommandText = countQuery.ToString();
                databaseCommand.CommandType = CommandType.Text;
                // The count uses the same joins and filters but no RowNum limits, so it reports
                // all matching rows rather than only the current page.
                searchResult.TotalCount = Convert.ToInt32(database.ExecuteScalar(databaseCommand), CultureInfo.InvariantCulture);
            }
            finally
            {
                CloseReader(reader);
            }

            return searchResult;
        }

        #region Private Methods

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Closes the reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        private static void CloseReader(IDataReader reader)
        {
            // Accepts a reader that was never assigned, as happens when ExecuteReader throws, and
            // skips a reader that is already closed.
            if (reader != null && !reader.IsClosed)
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="parameterValue">The parameter value.</param>
        /// <param name="database">The database.</param>
        /// <param name="dataBaseCommand">The data base command.</param>
        private static void AddParameter(string parameterName, Object parameterValue, Database database, DbCommand dataBaseCommand)
        {
            DbHelper.AddParameter(parameterName, parameterValue, database, dataBaseCommand);
        }

        /// <summary>
        /// Adds one parameter per value and returns the parameter list for an IN clause.
        /// </summary>
        /// <param name="prefix">The parameter name prefix.</param>
        /// <param name="values">The values.</param>
        /// <param name="database">The database.</param>
        /// <param name="dataBaseCommand">The data base command.</param>
        private static string AddInParameters(string prefix, IEnumerable<string> values, Database database, DbCommand dataBaseCommand)
        {
            List<string> parameterNames = new List<string>();
            foreach (string value in values)
            {
                // Each name is the prefix plus a zero-based index taken from the list size before
                // the add, e.g. @auditJobId0 and then @auditJobId1.
                string parameterName = prefix + parameterNames.Count.ToString(CultureInfo.InvariantCulture);
                // A null value is bound as an empty string rather than as a database null.
                AddParameter(parameterName, value ?? string.Empty, database, dataBaseCommand);
                parameterNames.Add(parameterName);
            }
            return parameterNames.Count > 0 ? string.Join(",", parameterNames) : "''";
        }

        /// <summary>
        /// Determines whether the sort column is a plain column name.
        /// </summary>
        /// <param name="sortString">The sort string.</param>
        private static bool IsValidSortColumn(string sortString)
        {
            // Allows a letter or underscore followed by letters, digits, underscores or dots, so a
            // qualified name such as ja.JobAudit_Id passes; anything with a space, comma, bracket
            // or quote fails, and so does a trailing ASC or DESC.
            return Regex.IsMatch(sortString, @"^[A-Za-z_][A-Za-z0-9_\.]*$");
        }

        /// <summary>
        /// Adds the job audit parameters.
        /// </summary>
        /// <param name="jobAudit">The job audit.</param>
        /// <param name="database">The database.</param>
        /// <param name="dataBaseCommand">The data base command.</param>
        /// <param name="updateParam">if set to <c>true</c> [update param].</param>
        private static void AddJobAuditParameters(JobAudit jobAudit, Database database, DbCommand dataBaseCommand, bool updateParam)
        {
            AddParameter("@jobId", jobAudit.JobId, database, dataBaseCommand);
            // A null or empty tenant is stored as a database null instead of an empty string.
            if (!String.IsNullOrEmpty(jobAudit.TenantId))
            {
                AddParameter("@tenantId", jobAudit.TenantId, database, dataBaseCommand);
            }
            else
            {
                AddParameter("@tenantId", System.DBNull.Value, database, dataBaseCommand);
            }
            AddParameter("@startTime", jobAudit.StartTime, database, dataBaseCommand);
            AddParameter("@endTime", jobAudit.EndTime, database, dataBaseCommand);
            AddParameter("@executionStatus", jobAudit.ExecutionStatus, database, dataBaseCommand);
            // ExceptionDetails is stored as its ToString text, and null becomes a database null.
            if (jobAudit.ExceptionDetails != null)
            {
                AddParameter("@exceptionDetails", jobAudit.ExceptionDetails.ToString(), database, dataBaseCommand);
            }
            else
            {
                AddParameter("@exceptionDetails", System.DBNull.Value, database, dataBaseCommand);
            }

            // Create
            if (!updateParam)
            {
                AddParameter("@createdby", jobAudit.CreatedBy, database, dataBaseCommand);
                AddParameter("@createdon", DateTime.Now, database, dataBaseCommand);
            }
            else
            {
                // Update
                AddParameter("@updatedby", jobAudit.UpdatedBy, database, dataBaseCommand);
                AddParameter("@updatedon", DateTime.Now, database, dataBaseCommand);
            }
        }

        /// <summary>
        /// Populates the job audit details from reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        private static JobAudit PopulateJobAuditDetailsFromReader(IDataReader reader)
        {
            // Text columns read through the indexer's ToString, so a NULL in them becomes an empty
            // string, while UpdatedBy and TenantId go through DbHelper.ToNullableString instead.
            // Job_Name comes from the Jobs join, so the reader must come from a query that selects
            // it.
            JobAudit jobAudit = new JobAudit
            {
                JobAuditId = reader["JobAudit_Id"].ToString(),
                JobId = reader["JobAudit_JobId"].ToString(),
                JobName = reader["Job_Name"].ToString(),
                ExecutionStatus = DbHelper.ToBool(reader, "JobAudit_ExecutionStatus"),
                StartTime = DbHelper.ToDateTime(reader, "JobAudit_StartTime"),
                EndTime = DbHelper.ToDateTime(reader, "JobAudit_EndTime"),
                CreatedBy = reader["JobAudit_CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(reader, "JobAudit_CreatedOn"),
                Status =  DbHelper.ToBool(reader,"JobAudit_Status"),
                ExceptionDetails = DbHelper.ToObject(reader, "JobAudit_ExceptionDetails"),
                UpdatedBy = DbHelper.ToNullableString(reader, "JobAudit_UpdatedBy"),
                TenantId = DbHelper.ToNullableString(reader, "JobAudit_TenantId"),
                UpdatedOn = DbHelper.ToDateTime(reader, "JobAudit_UpdatedOn")
            };
            return jobAudit;
        }

        /// <summary>
        /// Gets the job audit search query.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <param name="database">The database.</param>
        /// <param name="databaseCommand">The database command.</param>
        private static string GetJobAuditSearchQuery(JobAuditSearchCondition condition, Database database, DbCommand databaseCommand)
        {
            StringBuilder query = new StringBuilder();
            // The schedule and event joins are added only for an event filter, since only the
            // es.EventSchedule_EventId test below needs them. They come before WHERE because the
            // whole string is appended straight after the FROM clause.
            if (!string.IsNullOrEmpty(condition.EventId))
            {
                query.Append(" LEFT JOIN ScheduleJobs As sj ON sj.ScheduleJobs_JobId = JobAudit_JobId LEFT JOIN Schedules As s ON s.Schedule_Id = sj.ScheduleJobs_ScheduleId");
                query.Append(" LEFT JOIN EventSchedules As es ON es.EventSchedule_ScheduleId = s.Schedule_Id AND s.Schedule_TenantId = @tenantId");
            }
            // Only audits with status 1 for the condition's tenant are returned; the one @tenantId
            // binding also serves the schedule-tenant test in the event join above.
            query.Append(" WHERE JobAudit_Status = 1 AND JobAudit_TenantId = @tenantId");
            AddParameter("@tenantId", condition.TenantId, database, databaseCommand);
            if (!string.IsNullOrEmpty(condition.JobName))
            {
                query.Append(" AND Jobs.Job_Name LIKE @jobName");
                // The name is wrapped in % so it matches anywhere within Job_Name; any % or _
                // typed by the caller keeps its LIKE meaning.
                AddParameter("@jobName", "%" + condition.JobName + "%", database, databaseCommand);
            }

            if (!string.IsNullOrEmpty(condition.EventId))
            {
                query.Append(" AND es.EventSchedule_EventId= @eventId");
                AddParameter("@eventId", condition.EventId, database, databaseCommand);
            }
            // The IN list uses its own @auditJobId prefix for its numbered parameters.
            if (condition.JobIds != null && condition.JobIds.Count() > 0)
            {
                query.Append(" AND JobAudit_JobId IN (" + AddInParameters("@auditJobId", condition.JobIds, database, databaseCommand) + ")");
            }
            // The two bounds test different columns: audits that started at or after StartTime and
            // ended at or before EndTime.
            if (condition.StartTime.HasValue)
            {
                query.Append(" AND JobAudit_StartTime >= @startTime");
                AddParameter("@startTime", condition.StartTime.Value, database, databaseCommand);
            }

            if (condition.EndTime.HasValue)
            {
                query.Append(" AND JobAudit_EndTime <= @endTime");
                AddParameter("@endTime", condition.EndTime.Value, database, databaseCommand);
            }

            if (condition.ExecutionStatus != null)
            {
                // Written as a literal 1 or 0 rather than as a parameter; a null ExecutionStatus
                // applies no filter.
                query.Append(condition.ExecutionStatus.Value ? " AND JobAudit_ExecutionStatus = 1" : " AND JobAudit_ExecutionStatus = 0");
            }

            return query.ToString();
        }
        #endregion
    }
}

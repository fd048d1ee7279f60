/*
 * Reads and writes job parameter rows that tie an event, a job and a tenant to an optional
 * serialized parameter object. Inserts and deletes by id go through the InsertQuery, DeleteQuery
 * and DBAccess helpers. Updates, lookups and deletes by event, job and tenant build DbCommands
 * directly on a Database created from the same connection-string name. Both lookups map rows
 * through ReadJobParameterFromReader and return null when no row matches.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Globalization;
using NorbeVex.DAL;
using NorbeVex.EventScheduler.DAL;
using NorbeVex.EventScheduler.Model;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;

namespace NorbeVex.EventScheduler.SqlDAL
{
    /// <summary>
    /// Contains methods to handle database operations related to JobParameter
    /// </summary>
    public class JobParameterDAL : IJobParameterDAL
    {
        /// <summary>
        /// Adds the job parameter.
        /// </summary>
        /// <param name="jobParameter">The job parameter.</param>
        public string AddJobParameter(JobParameters jobParameter)
        {
            InsertQuery insertQuery = null;
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();
            columns.Append(" (JobParameter_EventId,JobParameter_TenantId,JobParameter_JobId,JobParameter_ParameterXML,JobParameter_CreatedBy,JobParameter_CreatedOn,JobParameter_Status) OUTPUT Inserted.JobParameter_Id");
            // CreatedOn is stamped by the database through GETDATE() rather than sent from the
            // application.
            values.Append(" (@JobParameter_EventId,@JobParameter_TenantId,@JobParameter_JobId,@JobParameter_ParameterXML,@JobParameter_CreatedBy,GETDATE(),@JobParameter_Status) ");

            insertQuery = new InsertQuery(getConnectionStringName());
            insertQuery.Columns = columns;
            insertQuery.Values = values;
            insertQuery.PrimaryTableName = "JobParameter";
            insertQuery.AddParameter("@JobParameter_EventId", jobParameter.EventId);
            insertQuery.AddParameter("@JobParameter_TenantId", jobParameter.TenantId);
            insertQuery.AddParameter("@JobParameter_JobId", jobParameter.JobId);
            // A missing parameter object is stored as a database null; otherwise it is serialized
            // with CelloXmlSerializer.SerializeWithType before binding.
            if (jobParameter.EventJobParameter == null)
                insertQuery.AddParameter("@JobParameter_ParameterXML", DBNull.Value);
            else
                insertQuery.AddParameter("@JobParameter_ParameterXML", CelloXmlSerializer.SerializeWithType(jobParameter.EventJobParameter));
            insertQuery.AddParameter("@JobParameter_CreatedBy", jobParameter.CreatedBy);
            insertQuery.AddParameter("@JobParameter_Status", jobParameter.Status);
            DBAccess dataAccess = new DBAccess(getConnectionStringName());
            // The new key is read back from JobParameter_Id as a GUID string, copied onto the
            // passed object and returned.
            jobParameter.JobParameterId = dataAccess.InsertAndReturnGUID(insertQuery, "JobParameter_Id");
            return jobParameter.JobParameterId;
        }

        /// <summary>
        /// Updates the job parameter.
        /// </summary>
        /// <param name="jobParameter">The job parameter.</param>
        public void UpdateJobParameter(JobParameters jobParameter)
        {
            // Only the XML, the updater and the status change; event, job, tenant and creation
            // values stay as stored, and UpdatedOn is not set here.
            string query = "UPDATE JobParameter SET JobParameter_ParameterXML=@xml, JobParameter_UpdatedBy=@updatedBy, JobParameter_Status=@status " +
                           " WHERE JobParameter_Id=@id;";
            Database db = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@id", jobParameter.JobParameterId, db, cmd);
            if (jobParameter.EventJobParameter == null)
                DbHelper.AddParameter("@xml", DBNull.Value, db, cmd);
            else
                DbHelper.AddParameter("@xml", CelloXmlSerializer.SerializeWithType(jobParameter.EventJobParameter), db, cmd);
            DbHelper.AddParameter("@updatedBy", jobParameter.UpdatedBy, db, cmd);
            DbHelper.AddParameter("@status", jobParameter.Status, db, cmd);
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Gets the job parameter by job parameter id.
        /// </summary>
        /// <param name="jobParameterId">The job parameter id.</param>
        public JobParameters GetJobParameterByJobParameterId(string jobParameterId)
        {
            IDataReader reader = null;
            JobParameters jobParameter = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(getConnectionStringName());
                DbCommand databaseCommand = database.DbProviderFactory.CreateCommand();
                // The inner join to Events means a parameter row without a matching event row is
                // not returned, so the method yields null for it.
                StringBuilder sqlCommand = new StringBuilder(@" SELECT * FROM JobParameter jp inner join Events e on jp.JobParameter_EventId=e.Event_Id WHERE JobParameter_Id=@jobParameter_Id"
                    );
                // The id parameter is bound only when a non-empty id is given.
                if (!string.IsNullOrEmpty(jobParameterId))
                    AddParameter("@JobParameter_Id", jobParameterId, database, databaseCommand);

                databaseCommand.CommandText = sqlCommand.ToString();
                databaseCommand.CommandType = CommandType.Text;

                reader = database.ExecuteReader(databaseCommand);

                // If several rows come back, each one overwrites the previous result and the last
                // is returned; with no rows, null is returned.
                while (reader.Read())
                {
                    jobParameter = ReadJobParameterFromReader(reader);
                }
                return jobParameter;
            }
            finally
            {
                // Closing in finally releases the reader even when mapping a row throws; a null
                // reader means execution never produced one.
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="paramterValue">The paramter value.</param>
        /// <param name="database">The database.</param>
        /// <param name="dataBaseCommand">The data base command.</param>
        private static void AddParameter(string parameterName, object paramterValue, Database database, DbCommand dataBaseCommand)
        {
            // The parameter is built from the Database's provider factory so it matches that
            // provider, and its value is stored as given, with no null conversion.
            DbParameter dataParameter = database.DbProviderFactory.CreateParameter();
            dataParameter.ParameterName = parameterName;
            dataParameter.Value = paramterValue;
            dataBaseCommand.Parameters.Add(dataParameter);
        }

        /// <summary>
        /// Gets the job parameter details.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="jobId">The job id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public JobParameters GetJobParameterDetails(string eventId, string jobId, string tenantId)
        {
            IDataReader reader = null;
            JobParameters jobParameter = null;
            try
            {
                Database database = CelloDbFactory.CreateDataBase(getConnectionStringName());
                DbCommand databaseCommand = database.DbProviderFactory.CreateCommand();
                StringBuilder sqlCommand = new StringBuilder
                                (" SELECT JobParameter_Id,JobParameter_EventId,JobParameter_TenantId,JobParameter_JobId,JobParameter_ParameterXML,JobParameter_CreatedBy,JobParameter_CreatedOn,JobParameter_UpdatedBy,JobParameter_UpdatedOn,JobParameter_Status "
                                + "FROM JobParameter WHERE JobParameter_JobId = @jobId AND JobParameter_EventId = @eventId");
                // A row must match all three of job, event and tenant.
                sqlCommand.Append(" AND JobParameter_TenantId = @tenantId");

                AddParameter("@tenantId", tenantId, database, databaseCommand);
                AddParameter("@eventId", eventId, database, databaseCommand);
                AddParameter("@jobId", jobId, database, databaseCommand);

                databaseCommand.CommandText = sqlCommand.ToString();
                databaseCommand.CommandType = CommandType.Text;

                reader = database.ExecuteReader(databaseCommand);

                // Only the first matching row is mapped, and null is returned when none match.
                if (reader.Read())
                {
                    jobParameter = ReadJobParameterFromReader(reader);
                }
                return jobParameter;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the job parameter.
        /// </summary>
        /// <param name="jobParameterId">The job parameter id.</param>
        public void DeleteJobParameter(string jobParameterId)
        {
            StringBuilder query = new StringBuilder();
            StringBuilder condition = new StringBuilder();
            query.Append("Delete From JobParameter");
            // The condition is kept apart from the DELETE text and handed to DeleteQuery, which is
            // then run through DBAccess.
            condition.Append("JobParameter_Id = @JobParameter_Id");
            DeleteQuery deleteQuery = new DeleteQuery(getConnectionStringName());
            deleteQuery.Query = query;
            deleteQuery.Condition = condition;
            deleteQuery.PrimaryTableName = "JobParameter";
            DbParameter jobParameterParam = deleteQuery.CreateParameter();
            jobParameterParam.ParameterName = "@JobParameter_Id";
            jobParameterParam.Value = jobParameterId;
            deleteQuery.AddParameter(jobParameterParam);
            DBAccess dataAccess = new DBAccess(getConnectionStringName());
            dataAccess.ExecuteNonQuery(deleteQuery);
        }

        /// <summary>
        /// Deletes the job parameter details.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="jobId">The job id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void DeleteJobParameterDetails(string eventId, string jobId, string tenantId)
        {
            Database db = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            // Removes every row for this event, job and tenant combination, which may be none, one
            // or several.
            cmd.CommandText = "DELETE FROM JobParameter WHERE JobParameter_EventId = @eventId AND JobParameter_JobId = @jobId AND JobParameter_TenantId = @tenantId";
            cmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@eventId", eventId, db, cmd);
            DbHelper.AddParameter("@jobId", jobId, db, cmd);
            DbHelper.AddParameter("@tenantId", tenantId, db, cmd);
            db.ExecuteNonQuery(cmd);
        }

        #region Private Methods

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        private static string getConnectionStringName()
        {
            // Every method in this class connects through this same connection-string name.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Reads the job parameter from reader.
        /// </summary>
        /// <param name="dbDataReader">The db data reader.</param>
        private static JobParameters ReadJobParameterFromReader(IDataReader dbDataReader)
        {
            JobParameters jobParameter = new JobParameters();
            jobParameter.JobParameterId = dbDataReader["JobParameter_Id"].ToString();
            jobParameter.EventId = dbDataReader["JobParameter_EventId"].ToString();
            // A NULL column reads back as an empty string through ToString, so TenantId and
            // ParameterXML keep their defaults when the stored value is NULL or empty.
            if (!string.IsNullOrEmpty(dbDataReader["JobParameter_TenantId"].ToString()))
                jobParameter.TenantId = dbDataReader["JobParameter_TenantId"].ToString();
            jobParameter.JobId = dbDataReader["JobParameter_JobId"].ToString();
            if (!string.IsNullOrEmpty(dbDataReader["JobParameter_ParameterXML"].ToString()))
                jobParameter.ParameterXML = dbDataReader["JobParameter_ParameterXML"].ToString();
            jobParameter.CreatedBy = dbDataReader["JobParameter_CreatedBy"].ToString();
            // CreatedOn is converted without a null check, so the column is expected to always
            // hold a value.
            jobParameter.CreatedOn = Convert.ToDateTime(dbDataReader["JobParameter_CreatedOn"], CultureInfo.InvariantCulture);
            if (!(dbDataReader["JobParameter_UpdatedBy"] is DBNull))
                jobParameter.UpdatedBy = dbDataReader["JobParameter_UpdatedBy"].ToString();
            // UpdatedOn is set only when the column holds a non-NULL, non-empty value.
            if (!(dbDataReader["JobParameter_UpdatedOn"] is DBNull) && !String.IsNullOrEmpty(dbDataReader["JobParameter_UpdatedOn"].ToString()))
                jobParameter.UpdatedOn = Convert.ToDateTime(dbDataReader["JobParameter_UpdatedOn"], CultureInfo.InvariantCulture);
            // Status is parsed from its text form, which must read True or False in any letter
            // case; a boxed bit value prints this way.
            jobParameter.Status = Convert.ToBoolean(dbDataReader["JobParameter_Status"].ToString(), CultureInfo.InvariantCulture);
            return jobParameter;
        }
        #endregion
    }
}

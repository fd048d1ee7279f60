/*
 * Reads and writes rows of the Activities table with ADO.NET and maps them to ActivityDetails
 * objects. Each public method builds its SQL text, switching WHERE clauses on whether the workflow
 * and tenant ids are empty, and binds values through AddParameter. It then opens a new connection
 * from the WorkFlowConnectionString entry and closes it in a finally block, so calls share no
 * connection or reader. Reads return only rows with Status 1 and treat a NULL WorkflowId or
 * TenantId as shared, while update and delete match the tenant exactly. Writing and reading use
 * the same comma-joined form for outcomes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Configuration;
using System.Runtime.InteropServices;
using NorbeVex.Library;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.Library.Helpers;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// Provides SQL DAL functionality for activity details.
    /// </summary>
    public class ActivityDetailsDAL : IActivityDetailsDAL
    {
        /// <summary>
        /// Gets the activity.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="activityId">The activity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public ActivityDetails GetActivity(string workflowId, string activityId, string tenantId)
        {
            // Declared outside the try so the finally block can close whatever was opened, even
            // when building the command or opening the connection throws.
            SqlConnection connection = null;
            IDataReader dataReader = null;
            try
            {
                // For workflowId "W1" and tenantId "T1" the text ends "AND (WorkflowId is NULL OR
                // WorkflowId=@workflowId) AND (TenantId is NULL  OR TenantId = @tenantId)", so a
                // row matches when it is shared or belongs to that workflow and tenant. With both
                // ids empty, only rows whose WorkflowId and TenantId are both NULL match.
                string sqlCmd = "SELECT * FROM Activities WHERE ActivityId=@id AND Status=1"
                    + (String.IsNullOrEmpty(workflowId) ? " AND WorkflowId is NULL"
                    : " AND (WorkflowId is NULL OR WorkflowId=@workflowId)")
                    + " AND (TenantId is NULL "
                    + (String.IsNullOrEmpty(tenantId) ? " )" : " OR TenantId = @tenantId)");

                connection = new SqlConnection(GetConnectionString());
                SqlCommand command = new SqlCommand(sqlCmd, connection);
                AddParameter(command, "@id", activityId);
                AddParameter(command, "@workflowId", workflowId);
                // The @tenantId parameter is bound only in the case where the SQL text above
                // refers to it, mirroring the empty-tenant branch of the query.
                if (!String.IsNullOrEmpty(tenantId))
                {
                    AddParameter(command, "@tenantId", tenantId);
                }

                connection.Open();
                dataReader = command.ExecuteReader();
                // Only the first row read is mapped; when no row matches, the method returns null
                // rather than throwing.
                if (dataReader != null && dataReader.Read())
                {
                    return GetActivityDetailsFromReader(dataReader);
                }
                return null;
            }
            finally
            {
                // The reader is closed before its connection, the reverse of the order in which
                // they were opened.
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }

        }

        /// <summary>
        /// Gets the activity.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public ActivityDetails GetActivity(string workflowId, string typeName, string assemblyName, string tenantId)
        {
            SqlConnection connection = null;
            IDataReader dataReader = null;
            try
            {
                // Uses the same workflow and tenant scoping as the lookup by activity id, keyed
                // instead by type name and assembly name. Several rows can match, so the
                // workflow's own row comes first, then the tenant's, and shared rows last.
                string sqlCmd = "SELECT * FROM Activities WHERE TypeName=@typeName AND AssemblyName=@assemblyName AND Status=1"
                    + (String.IsNullOrEmpty(workflowId) ? " AND WorkflowId is NULL"
                    : " AND (WorkflowId is NULL OR WorkflowId=@workflowId)")
                    + " AND (TenantId is NULL " 
                    + (String.IsNullOrEmpty(tenantId) ? " )" : " OR TenantId = @tenantId)")
                    + " ORDER BY WorkflowId DESC, TenantId DESC";

                connection = new SqlConnection(GetConnectionString());
                SqlCommand command = new SqlCommand(sqlCmd, connection);
                // Type name and assembly name must both match; under the default ANSI_NULLS
                // setting a null value bound here compares as unknown, so no row matches.
                AddParameter(command, "@typeName", typeName);
                AddParameter(command, "@assemblyName", assemblyName);
                AddParameter(command, "@workflowId", workflowId);
                if (!String.IsNullOrEmpty(tenantId))
                {
                    AddParameter(command, "@tenantId", tenantId);
                }

                connection.Open();
                dataReader = command.ExecuteReader();
                if (dataReader != null && dataReader.Read())
                {
                    return GetActivityDetailsFromReader(dataReader);
                }
                return null;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Gets the activities.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public List<ActivityDetails> GetActivities(string workflowId, string tenantId)
        {
            // Stays null only if ExecuteReader returns null; otherwise the caller gets a list,
            // which is empty when no row matches.
            List<ActivityDetails> lstDetails = null;
            SqlConnection connection = null;
            IDataReader dataReader = null;
            try
            {
                // Unlike GetActivity, the workflow clause always takes the OR form. A null
                // workflowId is bound as DBNull below, and WorkflowId=NULL is never true, so the
                // result then holds only the shared rows. A workflowId "W1" adds that workflow's
                // rows to the shared ones.
                string sqlCmd = "SELECT * FROM Activities WHERE (WorkflowId is NULL OR WorkflowId=@workflowId) AND Status=1 "
                  + "AND ( TenantId is NULL " + (String.IsNullOrEmpty(tenantId) ? ")" : " OR TenantId = @tenantId )");
                connection = new SqlConnection(GetConnectionString());
                SqlCommand command = new SqlCommand(sqlCmd, connection);
                AddParameter(command, "@workflowId", (object)workflowId ?? System.DBNull.Value);
                if (!String.IsNullOrEmpty(tenantId))
                {
                    AddParameter(command, "@tenantId", tenantId);
                }

                connection.Open();
                dataReader = command.ExecuteReader();
                if (dataReader != null)
                {
                    lstDetails = new List<ActivityDetails>();
                    // Every matching row is mapped, shared and specific rows alike, in whatever
                    // order the server returns them, since the query has no ORDER BY.
                    while (dataReader.Read())
                    {
                        lstDetails.Add(GetActivityDetailsFromReader(dataReader));
                    }
                }
                return lstDetails;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Creates the activity.
        /// </summary>
        /// <param name="activityDetails">The activity details.</param>
        /// <returns></returns>
        public Guid CreateActivity(ActivityDetails activityDetails)
        {
            SqlConnection connection = null;

            try
            {
                string sqlCmd = "INSERT INTO Activities (ActivityId,TenantId,Outcomes,Name,Description,Type,WorkflowId,TypeName,AssemblyName,CreatedBy,CreatedOn,Status) "
                    + "VALUES(@id,@tenantId,@outcomes,@name,@description,@type,@workflowId,@typeName,@assemblyName,@createdBy,@createdOn,1)";

                connection = new SqlConnection(GetConnectionString());

                SqlCommand command = new SqlCommand(sqlCmd, connection);
                // The key is generated here rather than by the database, so the method can return
                // it without reading the row back.
                Guid activityId = Guid.NewGuid();
                AddParameter(command, "@id", activityId);
                AddParameter(command, "@name", activityDetails.Name);
                AddParameter(command, "@description", activityDetails.Description);
                AddParameter(command, "@type", activityDetails.ActivityType.ToString());
                // Guid.Empty is stored as NULL, which the read queries treat as an activity shared
                // by all workflows; any other id ties the row to that workflow.
                if (activityDetails.WorkflowId == Guid.Empty)
                {
                    AddParameter(command, "@workflowId", System.DBNull.Value);
                }
                else
                {
                    AddParameter(command, "@workflowId", activityDetails.WorkflowId);
                }

                AddParameter(command, "@typeName", activityDetails.TypeName);
                AddParameter(command, "@assemblyName", activityDetails.AssemblyName);
                AddParameter(command, "@createdBy", activityDetails.CreatedBy);
                AddParameter(command, "@createdOn", DateTimeHelper.GetDatabaseDateTime());
                // An empty or null TenantId is stored as NULL, which makes the row visible to
                // every tenant in the reads.
                if (String.IsNullOrEmpty(activityDetails.TenantId))
                {
                    AddParameter(command, "@tenantId", System.DBNull.Value);
                }
                else
                {
                    AddParameter(command, "@tenantId", activityDetails.TenantId);
                }

                // Outcomes are stored as one comma-joined string that the reader splits on the
                // same comma, so ["Approve","Reject"] becomes "Approve,Reject" and reads back as
                // two entries. A null list is stored as an empty string rather than NULL, and
                // reads back as a single empty entry.
                AddParameter(command, "@outcomes", activityDetails.Outcomes != null ? string.Join(",", activityDetails.Outcomes) : string.Empty);
                connection.Open();
                command.ExecuteNonQuery();
                // Id is set on the passed object only after the insert succeeds; if
                // ExecuteNonQuery throws, the object keeps its previous Id.
                activityDetails.Id = activityId;
                return activityDetails.Id;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Updates the activity.
        /// </summary>
        /// <param name="activityDetails">The activity details.</param>
        public void UpdateActivity(ActivityDetails activityDetails)
        {
            SqlConnection connection = null;
            try
            {
                // Only the row with this ActivityId and the exact tenant is changed, with NULL
                // used when TenantId is empty. TenantId, CreatedBy and CreatedOn are not in the
                // SET list and keep their stored values. Status is written from the object, so an
                // update can also set a row's Status to a value other than 1, which hides it from
                // the reads.
                string sqlCmd = "UPDATE Activities SET Name=@name,Description=@description,Type=@type,"
                    + " WorkflowId=@workflowId,TypeName=@typeName,AssemblyName=@assemblyName, Outcomes=@outcomes, "
                    + "UpdatedBy=@updatedBy,UpdatedOn=@updatedOn,Status=@status WHERE ActivityId=@id"
                    + (String.IsNullOrEmpty(activityDetails.TenantId) ? " AND TenantId is NULL" : " AND TenantId = @tenantId");
                connection = new SqlConnection(GetConnectionString());

                SqlCommand command = new SqlCommand(sqlCmd, connection);
                AddParameter(command, "@id", activityDetails.Id);
                AddParameter(command, "@name", activityDetails.Name);
                AddParameter(command, "@description", activityDetails.Description);
                AddParameter(command, "@type", activityDetails.ActivityType.ToString());
                // Uses the same Guid.Empty-to-NULL mapping as CreateActivity, so an update can
                // move a row between workflow-specific and shared.
                if (activityDetails.WorkflowId == Guid.Empty)
                {
                    AddParameter(command, "@workflowId", System.DBNull.Value);
                }
                else
                {
                    AddParameter(command, "@workflowId", activityDetails.WorkflowId);
                }

                AddParameter(command, "@typeName", activityDetails.TypeName);
                AddParameter(command, "@assemblyName", activityDetails.AssemblyName);
                AddParameter(command, "@updatedBy", activityDetails.UpdatedBy);
                AddParameter(command, "@updatedOn", DateTimeHelper.GetDatabaseDateTime());
                AddParameter(command, "@status", activityDetails.Status);
                if (!String.IsNullOrEmpty(activityDetails.TenantId))
                {
                    AddParameter(command, "@tenantId", activityDetails.TenantId);
                }

                // Uses the same comma-joined outcome format as CreateActivity; the stored Outcomes
                // value is replaced as a whole.
                AddParameter(command, "@outcomes", activityDetails.Outcomes != null ? string.Join(",", activityDetails.Outcomes) : string.Empty);
                connection.Open();
                command.ExecuteNonQuery();
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Deletes the activity.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="activityId">The activity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void DeleteActivity(string workflowId, string activityId, string tenantId)
        {
            SqlConnection connection = null;

            try
            {
                // Unlike the reads, both workflow and tenant must match exactly. An empty
                // workflowId deletes only rows whose WorkflowId is NULL, and workflowId "W1" with
                // an empty tenant deletes only rows for W1 that have no tenant. The row is removed
                // outright rather than given another Status.
                string sqlCmd = "DELETE FROM Activities WHERE ActivityId=@id "
                    + (String.IsNullOrEmpty(workflowId) ? "AND WorkflowId is NULL "
                    : " AND WorkflowId=@workflowId")
                    + (String.IsNullOrEmpty(tenantId) ? " AND TenantId is NULL" : " AND TenantId = @tenantId");
                connection = new SqlConnection(GetConnectionString());

                SqlCommand command = new SqlCommand(sqlCmd, connection);
                AddParameter(command, "@id", activityId);
                AddParameter(command, "@workflowId", workflowId);
                if (!String.IsNullOrEmpty(tenantId))
                {
                    AddParameter(command, "@tenantId", tenantId);
                }

                connection.Open();
                command.ExecuteNonQuery();
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        #region Private Methods
        /// <summary>
        /// Gets the activity details from reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        private static ActivityDetails GetActivityDetailsFromReader(IDataReader reader)
        {
            // Maps the row the reader is positioned on, so the caller must have called Read()
            // first. The Type column must hold an ActivityType member name, as written by
            // ActivityType.ToString() in create and update, or Enum.Parse throws. Status is parsed
            // from the text of the value, so a bit column reads as "True" or "False". WorkflowId,
            // TenantId, Outcomes, KeyValues, UpdatedBy and UpdatedOn are checked for DBNull below
            // and are left unassigned when NULL.
            ActivityDetails details = new ActivityDetails
            {
                Id = new Guid(reader["ActivityId"].ToString()),
                Name = reader["Name"].ToString(),
                Description = reader["Description"].ToString(),
                ActivityType = (ActivityType)Enum.Parse(typeof(ActivityType), reader["Type"].ToString()),
                AssemblyName = reader["AssemblyName"].ToString(),
                TypeName = reader["TypeName"].ToString(),
                CreatedBy = reader["CreatedBy"].ToString(),
                CreatedOn = Convert.ToDateTime(reader["CreatedOn"]),
                Status = Boolean.Parse(reader["Status"].ToString())
            };

            // WorkflowId is assigned only when the column holds a value; a NULL column leaves
            // whatever the new object already has.
            if (!(reader["WorkflowId"] is DBNull))
            {
                details.WorkflowId = new Guid(reader["WorkflowId"].ToString());
            }

            if (!(reader["TenantId"] is DBNull))
            {
                details.TenantId = reader["TenantId"].ToString();
            }

            if (!(reader["Outcomes"] is DBNull))
            {
                // Splits the comma-joined text written by CreateActivity and UpdateActivity back
                // into separate outcomes.
                details.SetOutcomes(reader["Outcomes"].ToString().Split(','));
            }

            // KeyValues is read in the same comma-separated form, but no method in this class
            // writes that column.
            if (!(reader["KeyValues"] is DBNull))
            {
                details.SetKeyValues(reader["KeyValues"].ToString().Split(','));
            }

            if (!(reader["UpdatedBy"] is DBNull))
            {
                details.UpdatedBy = reader["UpdatedBy"].ToString();
            }

            if (!(reader["UpdatedOn"] is DBNull))
            {
                details.UpdatedOn = Convert.ToDateTime(reader["UpdatedOn"]);
            }

            return details;
        }

        /// <summary>
        /// Adds the parameter.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="value">The value.</param>
        private static void AddParameter(DbCommand command, String paramName, object value)
        {
            // A null value is bound as DBNull, so the parameter is still sent and compares or
            // stores as SQL NULL. The SQL type is inferred from the value's runtime type: a Guid
            // binds as uniqueidentifier and a string as nvarchar.
            command.Parameters.Add(new SqlParameter(paramName, value ?? System.DBNull.Value));
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionString()
        {
            // The connection string is read from configuration on every call, so each method opens
            // its connection from the current WorkFlowConnectionString entry.
            return System.Configuration.ConfigurationManager.ConnectionStrings["WorkFlowConnectionString"].ToString();
        }
        #endregion
    }

}

/*
 * Reads and writes workflow instance records in SQL Server through ADO.NET. Each public method
 * creates its own SqlConnection from the configured connection string and closes it in a finally
 * block. The main instance row lives in WFInstance, while the serialized input and state live in a
 * separate WFInstanceDetails row keyed by the same instance id. Loads read the main row first and
 * then fill in the details; saves and creates write the main row first and then the details. The
 * four map-id lookups validate their arguments and share one query builder that adds optional
 * workflow and status filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// Implements the same IWorkFlowInstanceDAL as WorkFlowInstanceDAL, which creates a new
    /// instance of this class for every call it does not route to its own BatchRepository.
    /// </summary>
    public class WorkFlowInstanceDBRepository : IWorkFlowInstanceDAL
    {
        /// <summary>
        /// Gets or sets the repository.
        /// </summary>
        /// <value>The repository.</value>
        public BatchRepository Repository {get;set;}
        /// <summary>
        /// Gets the workflow instance by id.
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <returns></returns>
        public WorkflowInstance GetWorkflowInstanceById(string wfInstanceId)
        {
            Guard.NullOrEmpty("WorkflowInstanceId", wfInstanceId, true);
            // The inner joins drop any instance whose definition or workflow row is missing, so
            // such an id returns null. The instance's own TenantId is aliased WFITenantId so that
            // it does not clash with the definition's TenantId column.
            const string getWorkflowInstanceQuery = "SELECT WFI.WfInstanceId, WFI.WfDefinitionId,WFI.TenantId AS WFITenantId, WFI.InstanceStatus, WFI.MapId, WFD.WfId, WFD.TenantId, WFD.DefinitionXml, WFD.Version,  WFD.WfDefinitionStatus, WF.Name, WF.Description FROM WFInstance WFI INNER JOIN WFDefinition WFD ON WFI.WfDefinitionId =  WFD.WfDefinitionId INNER JOIN WorkFlow WF ON WFD.WfId=WF.WfId WHERE WFI.WfInstanceId = @wfInstanceId";

            SqlConnection connection = new SqlConnection(GetConnectionString());
            SqlCommand cmd = new SqlCommand(getWorkflowInstanceQuery.ToString(), connection);
            cmd.Parameters.Add(new SqlParameter("@wfInstanceId", wfInstanceId));
            IDataReader dataReader = null;

            WorkflowInstance workflowInstance = null;
            try
            {
                connection.Open();
                dataReader = cmd.ExecuteReader();

                if (dataReader.Read())
                {
                    // Only the first matching row is mapped; any further rows are ignored.
                    workflowInstance = GetWorkflowInstanceFromReader(dataReader);
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                // The connection is closed before the details are loaded;
                // FillWorkflowInstanceDetails receives the same SqlConnection object and reopens
                // it for its own query.
                connection.Close();
            }

            // When no row matched, the method returns null without touching WFInstanceDetails.
            if (workflowInstance != null)
            {
                FillWorkflowInstanceDetails(workflowInstance, connection);
            }

            return workflowInstance;
        }
        /// <summary>
        /// Gets the workflow instance id for map id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <returns></returns>
        public String GetWorkflowInstanceIdForMapId(String mapId)
        {
            Guard.NullOrEmpty("mapId", mapId, false);
            // An empty wfId makes the shared builder leave out the WfId filter, and omitting the
            // status list leaves out the status filter, so an instance in any state matches.
            return GetWorkflowInstanceId(mapId, string.Empty);
        }
        /// <summary>
        /// Gets the active instance id for map id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <returns></returns>
        public string GetActiveWorkflowInstanceIdForMapId(string mapId)
        {
            Guard.NullOrEmpty("mapId", mapId, false);
            // Only instances whose InstanceStatus is Created or Started count as active. Each
            // value is sent as its own parameter, @status0 and @status1.
            List<string> status = new List<string>() { "Created", "Started" };
            return GetWorkflowInstanceId(mapId, string.Empty, status);
        }
        /// <summary>
        /// Gets the active instance id for map id and wf id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="wfId">The wf id.</param>
        /// <returns></returns>
        public string GetActiveWorkflowInstanceIdForMapIdAndWfId(string mapId, string wfId)
        {
            Guard.NullOrEmpty("mapId", mapId, false);
            Guard.NullOrEmpty("wfId", wfId, false);
            List<string> status = new List<string>() { "Created", "Started" };
            return GetWorkflowInstanceId(mapId, wfId, status);
        }
        /// <summary>
        /// Gets the workflow instance id for map id and wf id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="wfId">The wf id.</param>
        /// <returns></returns>
        public string GetWorkflowInstanceIdForMapIdAndWfId(string mapId, string wfId)
        {
            Guard.NullOrEmpty("mapId", mapId, false);
            Guard.NullOrEmpty("wfId", wfId, false);
            return GetWorkflowInstanceId(mapId, wfId);
        }
        /// <summary>
        /// Saves the workflow instance.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        public void SaveWorkflowInstance(WorkflowInstance workflowInstance)
        {
            // UpdatedOn is set from the database server's clock through GETDATE(), not from the
            // instance object. Only the status and the updater are written; the other columns keep
            // their stored values.
            const String updateWorkflowInstanceQuery = "UPDATE [WFInstance] SET [WFInstance].InstanceStatus=@instanceStatus, " +
                "[WFInstance].UpdatedOn = GETDATE(), " +
                "[WFInstance].[UpdatedBy] = @UpdatedBy " +
                "WHERE [WFInstance].[WfInstanceId] =  @wfInstanceId";

            SqlConnection connection = new SqlConnection(GetConnectionString());
            SqlCommand cmd = new SqlCommand(updateWorkflowInstanceQuery, connection);

            cmd.Parameters.Add(new SqlParameter("@instanceStatus", workflowInstance.Status));
            cmd.Parameters.Add(new SqlParameter("@UpdatedBy", workflowInstance.UpdatedBy));
            cmd.Parameters.Add(new SqlParameter("@wfInstanceId", workflowInstance.Id));

            try
            {
                connection.Open();
                cmd.ExecuteNonQuery();
            }
            finally
            {
                connection.Close();
            }

            // The detail row is written only when there is something to store. With both
            // WorkflowInput and WFState null, any existing WFInstanceDetails row is left as it is.
            if (workflowInstance.WorkflowInput != null || workflowInstance.WFState != null)
            {
                SaveWorkflowInstanceDetails(workflowInstance, connection);
            }
        }
        /// <summary>
        /// Saves the workflow instance audit.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        public void SaveWorkflowInstanceAudit(WorkflowInstance workflowInstance)
        {
        }
        /// <summary>
        /// Creates the workflow instance.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        /// <returns></returns>
        public Guid CreateWorkflowInstance(WorkflowInstance workflowInstance)
        {
            Guard.Null("workflowInstance", workflowInstance, false);
            // Status must be present because it goes straight into InstanceStatus.
            Guard.NullOrEmpty("workflowInstance.Status", workflowInstance.Status, true);

            const String insertWorkflowInstanceQuery
                = "INSERT INTO [WFInstance]([WfInstanceId],TenantId,[WfDefinitionId],[InstanceStatus],[WfId],[WfName],[MapId],[CreatedOn],[CreatedBy],[Status]) VALUES(@wfInstanceId,@tenantId,@wfDefinitionId,@instanceStatus,@wfId,@wfName,@mapId,@createdOn,@createdBy,1)";

            SqlConnection connection = new SqlConnection(GetConnectionString());
            SqlCommand cmd = new SqlCommand(insertWorkflowInstanceQuery, connection);
            // create a unique guid for this instance;
            workflowInstance.Id = Guid.NewGuid();
            // The caller's object now carries the new id, so the caller can use
            // workflowInstance.Id after the insert as well as the return value.
            cmd.Parameters.Add(new SqlParameter("@wfInstanceId", workflowInstance.Id));
            cmd.Parameters.Add(new SqlParameter("@tenantId", workflowInstance.TenantId));
            // DefinitionId is sent as its string form rather than as a Guid parameter.
            cmd.Parameters.Add(new SqlParameter("@wfDefinitionId", workflowInstance.DefinitionId.ToString()));
            cmd.Parameters.Add(new SqlParameter("@instanceStatus", workflowInstance.Status));
            // WorkflowDefinition and its WfModel must both be set; the workflow id and name are
            // copied into the instance row from them.
            cmd.Parameters.Add(new SqlParameter("@wfId", workflowInstance.WorkflowDefinition.WfModel.Id));
            cmd.Parameters.Add(new SqlParameter("@wfName", workflowInstance.WorkflowDefinition.WfModel.Name));
            cmd.Parameters.Add(new SqlParameter("@mapId", workflowInstance.MapId));
            cmd.Parameters.Add(new SqlParameter("@createdOn", workflowInstance.CreatedOn));
            cmd.Parameters.Add(new SqlParameter("@createdBy", workflowInstance.CreatedBy));
            bool status = true;
            try
            {
                connection.Open();
                // ExecuteNonQuery returns the number of rows affected, so a single successful
                // insert yields 1 and status stays true.
                status = cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                connection.Close();
            }

            if (status && workflowInstance.WorkflowInput != null || workflowInstance.WFState != null)
            {
                SaveWorkflowInstanceDetails(workflowInstance, connection);
            }
            // Guid.Empty tells the caller that no row was inserted, even though
            // workflowInstance.Id has already been overwritten with the new Guid.
            if (!status)
            {
                return Guid.Empty;
            }

            return workflowInstance.Id;
        }
        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionString()
        {
            // The configuration must contain an entry named WorkFlowConnectionString; the indexer
            // returns null for an unknown name, and calling ToString on that null throws.
            return ConfigurationManager.ConnectionStrings["WorkFlowConnectionString"].ToString();
        }
        /// <summary>
        /// Gets the workflow instance from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static WorkflowInstance GetWorkflowInstanceFromReader(IDataReader dataReader)
        {
            // A null or already closed reader yields null instead of an exception.
            if (dataReader == null || dataReader.IsClosed)
            {
                return null;
            }

            // Only the instance columns are mapped here. The definition and workflow columns
            // selected by the query are not read, and Guid.Parse throws if either id column does
            // not hold GUID text.
            return new WorkflowInstance
            {
                Id = Guid.Parse(dataReader["WfInstanceId"].ToString()),
                Status = dataReader["InstanceStatus"].ToString(),
                TenantId = dataReader["WFITenantId"].ToString(),
                MapId = dataReader["MapId"].ToString(),
                DefinitionId = Guid.Parse(dataReader["WfDefinitionId"].ToString())
            };
        }
        /// <summary>
        /// Saves the workflow instance details.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        /// <param name="connection">The connection.</param>
        private void SaveWorkflowInstanceDetails(WorkflowInstance workflowInstance, SqlConnection connection)
        {
            // Only WFXmlInput input is persisted; without input, WFState alone is. Any other
            // input type returns here; a save without input writes NULL to Input.
            if (!(workflowInstance.WorkflowInput is WFXmlInput) && (workflowInstance.WorkflowInput != null || workflowInstance.WFState == null))
            {
                return;
            }

            // This is an upsert in a single batch: it counts the existing detail rows for the
            // instance, then updates them if there are any and inserts one otherwise. Saving twice
            // for the same id therefore updates the existing row instead of adding a second one.
            const String InsertInstanceDetailsQuery = "" +
                "declare @instanceCount int; " +
                "set @instanceCount =(SELECT COUNT(WFInstanceId) FROM [WFInstanceDetails] where [WFInstanceId] = @WFInstanceId); " +
                " if @instanceCount >0 " +
                    "UPDATE [WFInstanceDetails] SET [Input] = @Input,[WFState] = @WFState WHERE [WFInstanceId] = @WFInstanceId ; " +
                " else " +
                    "INSERT INTO [WFInstanceDetails]([WFInstanceId],[Input],[WFState])" +
                        "VALUES(@WFInstanceId,@Input,@WFState);";


            // The connection passed in was closed by the caller; it is reopened below and closed
            // again in the finally block.
            SqlCommand cmd = new SqlCommand(InsertInstanceDetailsQuery, connection);
            cmd.Parameters.Add(new SqlParameter("@WFInstanceId", workflowInstance.Id));

            if (workflowInstance.WFState != null)
            {
                // SerializeWithType produces the text that FillWorkflowInstanceDetails later turns
                // back into an object with DeserializeWithType.
                cmd.Parameters.Add(new SqlParameter("@WFState", CelloXmlSerializer.SerializeWithType(workflowInstance.WFState)));
            }
            else
            {
                // DBNull.Value is needed because a parameter whose Value is null counts as not
                // supplied, and the batch would then fail. DBNull sends SQL NULL instead.
                cmd.Parameters.Add(new SqlParameter("@WFState", DBNull.Value));
            }

            if (workflowInstance.WorkflowInput != null)
            {
                cmd.Parameters.Add(new SqlParameter("@Input", CelloXmlSerializer.SerializeWithType(workflowInstance.WorkflowInput)));
            }
            else
            {
                // With no input, the Input column is set to NULL, so an update erases any
                // previously stored input for this instance.
                cmd.Parameters.Add(new SqlParameter("@Input", DBNull.Value));
            }
            try
            {
                connection.Open();
                cmd.ExecuteNonQuery();
            }
            finally
            {
                connection.Close();
            }
        }
        /// <summary>
        /// Fills the workflow instance details.
        /// </summary>
        /// <param name="wfInstance">The wf instance.</param>
        /// <param name="connection">The connection.</param>
        private void FillWorkflowInstanceDetails(WorkflowInstance wfInstance, SqlConnection connection)
        {
            const String FillInstanceDetailsQuery = "SELECT [WFInstanceId],[Input],[WFState] FROM [WFInstanceDetails] WHERE [WFInstanceId] = @WFInstanceId";

            SqlCommand cmd = new SqlCommand(FillInstanceDetailsQuery.ToString(), connection);

            // The id is bound as a string here, while SaveWorkflowInstanceDetails binds it as a
            // Guid.
            cmd.Parameters.Add(new SqlParameter("@WFInstanceId", wfInstance.Id.ToString()));

            IDataReader dataReader = null;
            try
            {
                connection.Open();
                dataReader = cmd.ExecuteReader();

                if (dataReader.Read())
                {
                    // A NULL column comes back as DBNull, whose ToString is an empty string, so
                    // NULL detail columns are skipped and the instance keeps whatever value it
                    // already had.
                    if (!String.IsNullOrEmpty(dataReader["Input"].ToString()))
                    {
                        // The cast throws InvalidCastException if the stored type does not
                        // implement IWorkflowInput; the same holds for WFState below.
                        wfInstance.WorkflowInput = (IWorkflowInput)CelloXmlSerializer.DeserializeWithType(dataReader["Input"].ToString());
                    }
                    if (!String.IsNullOrEmpty(dataReader["WFState"].ToString()))
                    {
                        wfInstance.WFState = (WFState)CelloXmlSerializer.DeserializeWithType(dataReader["WFState"].ToString());
                    }
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                connection.Close();
            }
        }
        /// <summary>
        /// Gets the workflow instance id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="wfId">The wf id.</param>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        private string GetWorkflowInstanceId(String mapId, String wfId, List<string> status = null)
        {
            // For mapId "m1", wfId "w1" and statuses [Created, Started], the builder produces
            // "SELECT WfInstanceId FROM WFInstance WHERE MapId = @mapId  AND WfId = @wfId And
            // InstanceStatus in (@status0,@status1) ".
            StringBuilder getWorkflowInstanceIdQuery = new StringBuilder("SELECT WfInstanceId FROM WFInstance WHERE MapId = @mapId ");
            if (!string.IsNullOrEmpty(wfId))
            {
                getWorkflowInstanceIdQuery.Append(" AND WfId = @wfId");
            }
            List<string> statusParameterNames = new List<string>();
            if (status != null && status.Count > 0)
            {
                for (int index = 0; index < status.Count; index++)
                {
                    // Parameter names are generated by index so that the status values are bound
                    // as parameters, not concatenated into the SQL. Index i in
                    // statusParameterNames matches index i in status in the binding loop below.
                    statusParameterNames.Add("@status" + index);
                }
                getWorkflowInstanceIdQuery.Append(" And InstanceStatus in (" + string.Join(",", statusParameterNames) + ") ");
            }

            SqlConnection connection = new SqlConnection(GetConnectionString());
            SqlCommand cmd = new SqlCommand(getWorkflowInstanceIdQuery.ToString(), connection);
            cmd.Parameters.Add(new SqlParameter("@mapId", mapId));
            if (!string.IsNullOrEmpty(wfId))
            {
                // This check must match the one that added "AND WfId = @wfId", so that the
                // parameter exists exactly when the query refers to it.
                cmd.Parameters.Add(new SqlParameter("@wfId", wfId));
            }
            for (int index = 0; index < statusParameterNames.Count; index++)
            {
                // A null entry in the status list is sent as SQL NULL, and an IN test against NULL
                // never matches.
                cmd.Parameters.Add(new SqlParameter(statusParameterNames[index], (object)status[index] ?? DBNull.Value));
            }
            IDataReader dataReader = null;
            try
            {
                connection.Open();
                dataReader = cmd.ExecuteReader();
                // The query has no ORDER BY, so when several instances match, the id returned is
                // whichever row the server yields first.
                if (dataReader.Read())
                {
                    // Returning from inside the try still runs the finally block, which closes the
                    // reader and the connection.
                    return dataReader["WfInstanceId"].ToString();
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                connection.Close();
            }

            // An empty string, not null, signals that no instance matched.
            return string.Empty;
        }
    }
}

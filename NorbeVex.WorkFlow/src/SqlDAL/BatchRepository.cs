/*
 * Buffers workflow instances, task runs, task actors, dynamic-actor deletions, tracking rows and
 * tracking audits in memory, and writes them to SQL Server only when Commit is called. Most reads
 * answer from these buffers; dynamic actor lookups go to the database, and several interface
 * methods return null, an empty string or nothing at all. Commit runs a fixed sequence of bulk
 * copies and adapter-batched statements, each on its own connection, so no single transaction
 * covers the writes. If a step throws, RevertDetails issues compensating deletes and re-upserts
 * built from the same buffers, and the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;
using System.Globalization;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// BatchRepository that contains methods to batch save workflow data in db.
    /// </summary>
    public class BatchRepository :    IWorkFlowInstanceDAL,
                                      IWorkFlowTaskInstanceDAL,
                                      IWFTrakingDAL,
                                      IWFTrackAuditDAL
    {
        // List to hold saving workflow instances
        private List<WorkflowInstance> _workFlowInstanceList;

        // List to hold updating workflow instances
        private List<WorkflowInstance> _workFlowInstanceUpdateList;

        // List to hold saving workflow task instances
        private List<WorkflowTaskInstance> _workflowTaskInstanceList;

        // Dictionary to hold saving task actor details
        private Dictionary<Guid, List<string>> _taskActorsList;

        // List to hold deleting dynamic task actors by workflow instance id
        private List<DynamicTaskActor> _dynamicTaskActorDetails;

        // List to hold saving WF track details
        private List<WFTrack> _wfTrackList;

        // List to hold saving WF track audit details
        private List<WFTrackAudit> _wfTrackAuditList;

        // Private prop to hold the batch size
        private readonly Int32 _batchSize = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["BatchSize"])
                                                ? Convert.ToInt32(ConfigurationManager.AppSettings["BatchSize"])
                                                : BatchWorkFlowConstants.DefaultBulkCopyBatchSize;

        // Private prop to hold the bulk copy time out
        private readonly Int32 _bulkCopyTimeOut = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["BulkCopyTimeOut"])
                                                ? Convert.ToInt32(ConfigurationManager.AppSettings["BulkCopyTimeOut"])
                                                : 0;

        /// <summary>
        /// Gets or sets BatchRepository
        /// </summary>
        /// <value>BatchRepository</value>
        public BatchRepository Repository { get; set; }

        /// <summary>
        /// Gets or Sets ActorRepository
        /// </summary>
        /// <value>ActorRepository</value>
        public ActorRepository ActorRepository { get; set; }

        /// <summary>
        /// Initiliazes BatchRepository
        /// </summary>
        public BatchRepository()
        {
            // Every buffer starts empty and non-null, so the lookups and the Commit steps can call
            // FindAll, Where or Count on them without null checks. Nothing in this class clears
            // them, so they keep growing for as long as this object is used.
            _workFlowInstanceList = new List<WorkflowInstance>();
            _workflowTaskInstanceList = new List<WorkflowTaskInstance>();
            _taskActorsList = new Dictionary<Guid, List<string>>();
            _dynamicTaskActorDetails = new List<DynamicTaskActor>();
            ActorRepository = new ActorRepository();
            _wfTrackList = new List<WFTrack>();
            _wfTrackAuditList = new List<WFTrackAudit>();
            _workFlowInstanceUpdateList = new List<WorkflowInstance>();
        }

        /// <summary>
        /// GetWorkflowInstanceById method which is used to get the workflow instance.
        /// </summary>
        /// <param name="wfInstanceId">WF instance Id</param>
        /// <returns>workflow instance</returns>
        public WorkflowInstance GetWorkflowInstanceById(String wfInstanceId)
        {
            // Only instances added through CreateWorkflowInstance are searched, not the update
            // buffer. The match is by string, and Guid.ToString() gives the lowercase hyphenated
            // form, so an id passed in uppercase or wrapped in braces finds nothing and null is
            // returned.
            List<WorkflowInstance> wfInstance = _workFlowInstanceList.FindAll(x => x.Id.ToString() == wfInstanceId);

            if (wfInstance != null && wfInstance.Count > 0)
            {
                return wfInstance.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Gets workflow instance id for the specified map Id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <returns>Id of the workflow instance with the given map id, or an empty string.</returns>
        public String GetWorkflowInstanceIdForMapId(String mapId)
        {
            // Returns the first instance created in this batch whose MapId is exactly equal, in
            // creation order. Instances held only in the update buffer are not searched, and no
            // match gives String.Empty rather than null.
            List<WorkflowInstance> wfInstanceMapDetails = _workFlowInstanceList.FindAll(x => x.MapId == mapId);

            if (wfInstanceMapDetails != null && wfInstanceMapDetails.Count > 0)
            {
               return wfInstanceMapDetails.FirstOrDefault().Id.ToString();
            }
            return String.Empty;
        }

        /// <summary>
        /// Gets active workflow instance id for the specified map Id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <returns>Id of the workflow instance with the given map id, or an empty string.</returns>
        public String GetActiveWorkflowInstanceIdForMapId(String mapId)
        {
            // No status filter is applied, so this returns whatever GetWorkflowInstanceIdForMapId
            // returns, whatever the buffered instance's status is.
            return GetWorkflowInstanceIdForMapId(mapId);
        }

        /// <summary>
        /// Gets workflow instance id for the specified map Id and workflow Id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="wfId">Workflow Id</param>    
        /// <returns>Always an empty string in batch mode.</returns>
        public String GetActiveWorkflowInstanceIdForMapIdAndWfId(String mapId, string wfId)
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets workflow instance id for the specified map Id and workflow Id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="wfId">Workflow Id</param>    
        /// <returns>Always an empty string in batch mode.</returns>
        public String GetWorkflowInstanceIdForMapIdAndWfId(String mapId, string wfId)
        {
            return string.Empty;
        }       

        /// <summary>
        /// Saves a workflow instance to db.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance to be saved.</param>
        public void SaveWorkflowInstance(WorkflowInstance workflowInstance)
        {
            // Three cases keep each id in only one buffer. An instance created in this batch is
            // changed in place, so the later bulk insert writes the new values. One already queued
            // for update is also changed in place. Any other instance is queued for update. Only
            // Status, WorkflowInput, WFState, UpdatedOn and UpdatedBy are carried over in the
            // first two cases.
            WorkflowInstance existWorkFlow = _workFlowInstanceList.FindAll(x => x.Id == workflowInstance.Id).FirstOrDefault();
            
            if (existWorkFlow != null)
            {
                existWorkFlow.Status = workflowInstance.Status;
                existWorkFlow.WorkflowInput = workflowInstance.WorkflowInput;
                existWorkFlow.WFState = workflowInstance.WFState;
                existWorkFlow.UpdatedOn = workflowInstance.UpdatedOn;
                existWorkFlow.UpdatedBy = workflowInstance.UpdatedBy;                
                return;
            }

            // This is reached only when the id was not created in this batch. Repeated saves of
            // the same id change the one queued entry, so WorkFlowInstanceBulkUpdate issues a
            // single UPDATE per id.
            WorkflowInstance updateWorkflow = _workFlowInstanceUpdateList.FindAll(x => x.Id == workflowInstance.Id).FirstOrDefault();

            if (updateWorkflow != null)
            {
                updateWorkflow.Status = workflowInstance.Status;
                updateWorkflow.WorkflowInput = workflowInstance.WorkflowInput;
                updateWorkflow.WFState = workflowInstance.WFState;
                updateWorkflow.UpdatedOn = workflowInstance.UpdatedOn;
                updateWorkflow.UpdatedBy = workflowInstance.UpdatedBy;
                return;
            }

            // The passed instance itself is queued, so WFInstanceDetailsBulkSave later reads its
            // WorkflowInput and WFState as they stand when Commit runs.
            _workFlowInstanceUpdateList.Add(workflowInstance);
        }

        /// <summary>
        /// Audit copies of the workflow instance are not created in batch mode.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        public void SaveWorkflowInstanceAudit(WorkflowInstance workflowInstance)
        {            
        }

        /// <summary>
        /// Creates a  workflow instance.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        /// <returns>Guid which denotes Instance id.</returns>
        public Guid CreateWorkflowInstance(WorkflowInstance workflowInstance)
        { 
            // Any Id already on the instance is replaced by a new Guid before buffering. The
            // returned id is the key that GetWorkflowInstanceById, SaveWorkflowInstance and the
            // bulk insert all use.
            workflowInstance.Id = Guid.NewGuid();            
            _workFlowInstanceList.Add(workflowInstance);
            return workflowInstance.Id;
        }

        /// <summary>
        /// Commit all data to DB
        /// </summary>
        public void Commit()
        {
            // The steps run in a set order. Instances are written before the task runs that carry
            // their id. Tracking rows are written before audits because the audit statement checks
            // WFTracking for Completed entries. Every step opens its own connection and commits on
            // its own, so a failure midway leaves the earlier steps written until RevertDetails
            // undoes them.
            try
            {
                // To save workflow instances in bulk.
                WorkFlowInstanceBulkInsert(_workFlowInstanceList);

                // To update  workflow instances in bulk.
                WorkFlowInstanceBulkUpdate(_workFlowInstanceUpdateList);
                    
                // To save  workflow task instances in bulk.
                WorkFlowTaskInstanceBulkSave(_workflowTaskInstanceList);

                // To save workflow task instance outcomes in bulk.
                WorkFlowTaskInstanceOutComeBulkSave(_workflowTaskInstanceList);

                // To save WF task instance execution status in bulk.
                WorkFlowTaskInstanceExecutionStatusBulkSave(_workflowTaskInstanceList);

                // To save workflow task actors in bulk.
                WorkflowTaskActorBulkSave(_taskActorsList);

                // To delete dynamic task actors in bulk.
                BatchDeleteDynamicTaskActors(_dynamicTaskActorDetails);

                // To save WF track details in bulk.
                WFTrackBulkSave(_wfTrackList);

                // To save WF track audit details in bulk.
                WFTrackAuditBulkInsert(_wfTrackAuditList);

                // To save WF instance details in bulk.
                WFInstanceDetailsBulkSave();
            }
            catch (Exception ex)
            {
                // The exception is logged, then the compensating writes run from the same buffers
                // before it is rethrown. If the revert itself throws, that newer exception
                // propagates instead.
                LogService.Write("WFTrackAudit", "Batch Repository Exception: " + ex);
                RevertDetails();
                throw ex;
            }
        }

        /// <summary>
        /// Reverts the saved details to old one
        /// </summary>
        private void RevertDetails()
        {
            // To revert WF track details
            UpdateWFTrackBulk(_wfTrackList);

            // To revert dynamic task actor details
            UpdateDynamicTaskActors(_dynamicTaskActorDetails);

            // To revert task actor details in bulk.
            UpdateWorkflowTaskActor(_taskActorsList);
            
            // To revert workflow task execution status in bulk.
            UpdateWorkFlowTaskInstanceExecutionStatus(_workflowTaskInstanceList);

            // To revert workflow task outcome details in bulk.
            UpdateWorkFlowTaskInstanceOutCome(_workflowTaskInstanceList);

            // To revert workflow task instance details in bulk.
            UpdateWorkFlowTaskInstance(_workflowTaskInstanceList);
            
            // To revert workflow instance in bulk.
            UpdateWorkFlowInstance(_workFlowInstanceList);
        }

        /// <summary>
        /// Update the WFTrack second time
        /// </summary>
        /// <param name="wfTrackList">WFTrackList</param>
        private void UpdateWFTrackBulk(List<WFTrack> wfTrackList)
        {
            // Undoes WFTrackBulkSave track by track. A track whose WFTrackingPreviousStatus has a
            // value is written back with that status. A track without one is deleted by its task
            // run id.
            if (wfTrackList == null || wfTrackList.Count < 1)
            {
                return;
            }

            DataTable deleteWfTrackTable = new DataTable();
            deleteWfTrackTable.Locale = CultureInfo.InvariantCulture;
            deleteWfTrackTable.Columns.Add(new DataColumn("WFTaskInstanceRunId", typeof(Guid)));
            List<WFTrack> editWfTrackList = new List<WFTrack>();

            /// Added for Continuous or a loop based tasks.
            foreach (WFTrack track in wfTrackList)
            {
                // This overwrites WFTrackingStatus on the buffered object itself, so after a
                // revert the buffer no longer holds the status Commit wrote. Example: previous
                // status A and current status B lead to the row being upserted back to A.
                if (track.WFTrackingPreviousStatus.HasValue)
                {
                    track.WFTrackingStatus = track.WFTrackingPreviousStatus.Value;
                    editWfTrackList.Add(track);                  
                }
                else
                {
                    // Rows are keyed by task run id only, so every WFTracking row for that run is
                    // removed.
                    DataRow row = deleteWfTrackTable.NewRow();
                    row["WFTaskInstanceRunId"] = track.WFtaskInstanceId;
                    deleteWfTrackTable.Rows.Add(row);
                }
            }

            // Restored tracks go through WFTrackBulkSave. Its UPDATE branch applies when Commit
            // wrote the row. If the row is missing and the restored status is Completed, nothing
            // is inserted.
            if (editWfTrackList.Count > 0)
            {
                WFTrackBulkSave(editWfTrackList);
            }

            // SqlDataAdapter.Update runs InsertCommand once for each row in Added state, and every
            // row added through Rows.Add is in that state. A DELETE placed in InsertCommand
            // therefore runs once per row, and every adapter-based write in this class uses the
            // same pattern.
            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            string insertStr = string.Concat(
                        "DELETE FROM WFTracking where ",
                        "WFTaskInstanceRunId = @wfTaskInstanceRunId;");

            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(insertStr, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfTaskInstanceRunId", SqlDbType.UniqueIdentifier).SourceColumn = "WFTaskInstanceRunId";
            // ADO.NET throws when UpdateBatchSize is not 1 unless UpdatedRowSource is None or
            // OutputParameters, so this setting is what allows batching.
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            // The value comes from BatchSize in config. A value of 0 lets the adapter pack as many
            // statements per round trip as it can, and 1 sends them one at a time.
            sqlAdapter.UpdateBatchSize = _batchSize;
            // The adapter opens the closed connection itself and closes it afterwards. An empty
            // table produces no statements.
            sqlAdapter.Update(deleteWfTrackTable);
        }

        /// <summary>
        /// Update dynamic task actor details
        /// </summary>
        /// <param name="dynamicTaskActorDetails">dynamicTaskActorDetails</param>
        private void UpdateDynamicTaskActors(List<DynamicTaskActor> dynamicTaskActorDetails)
        {
            if (dynamicTaskActorDetails == null || dynamicTaskActorDetails.Count < 1)
            {
                return;
            }

            // The delete list starts empty and the add list starts with every captured entry, so
            // if no instance was created in this batch nothing is deleted here and every captured
            // actor set is re-inserted.
            List<DynamicTaskActor> deleteDynamicActorDetails = new List<DynamicTaskActor>();
            List<DynamicTaskActor> addDynamicActorDetails = dynamicTaskActorDetails;

            if (dynamicTaskActorDetails != null && dynamicTaskActorDetails.Count() > 0 && 
                _workFlowInstanceList != null && _workFlowInstanceList.Count() > 0)
            {                
                // Ids are compared as strings because DynamicTaskActor.WfInstanceId is a string.
                // Guid.ToString() gives the lowercase form, so only entries stored in that same
                // form land in the delete list.
                var wfInstanceId = _workFlowInstanceList.Select(c => c.Id.ToString()).ToList();

                if (wfInstanceId != null && wfInstanceId.Count() > 0)
                {
                    // Entries for instances created in this batch are deleted again rather than
                    // restored; those instances are themselves deleted from WFInstance at the end
                    // of RevertDetails. All other entries go to the re-insert list.
                    deleteDynamicActorDetails = dynamicTaskActorDetails.Where(c => wfInstanceId.Contains(c.WfInstanceId)).ToList();
                    addDynamicActorDetails = dynamicTaskActorDetails.Where(c => !wfInstanceId.Contains(c.WfInstanceId)).ToList();
                }
            }

            if (deleteDynamicActorDetails != null && deleteDynamicActorDetails.Count() > 0)
            {
                BatchDeleteDynamicTaskActors(deleteDynamicActorDetails);
            }

            // Fill dynamic actor details in data table.
            DataTable dynamicActorTable = GetDynamicTaskActorDataTable();
            // The rows re-inserted here are the actor ids that DeleteDynamicTaskActors read from
            // the database before the delete was buffered, which restores what
            // BatchDeleteDynamicTaskActors removed during Commit. Entries with no actor ids add no
            // rows.
            FillDynamicActorDataTable(dynamicActorTable, addDynamicActorDetails);

            if (dynamicActorTable.Rows == null || dynamicActorTable.Rows.Count < 1)
            {
                return;
            }

            // Bulk copy built from a connection string opens its own connection in WriteToServer
            // and releases it on Close.
            SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(GetConnectionString());

            sqlBulkCopy.ColumnMappings.Clear();
            // Explicit mappings pair columns by name, so the DataTable's column order does not
            // have to match WFDynamicTaskActor.
            sqlBulkCopy.ColumnMappings.Add("WFInstanceId", "WFInstanceId");
            sqlBulkCopy.ColumnMappings.Add("TaskCode", "TaskCode");
            sqlBulkCopy.ColumnMappings.Add("ActorId", "ActorId");
            sqlBulkCopy.ColumnMappings.Add("CreatedOn", "CreatedOn");
            sqlBulkCopy.ColumnMappings.Add("CreatedBy", "CreatedBy");
            sqlBulkCopy.ColumnMappings.Add("UpdatedOn", "UpdatedOn");
            sqlBulkCopy.ColumnMappings.Add("UpdatedBy", "UpdatedBy");
            sqlBulkCopy.ColumnMappings.Add("Status", "Status");
            sqlBulkCopy.DestinationTableName = "WFDynamicTaskActor";
            // A BatchSize of 0 sends all rows as one batch. A positive value commits every that
            // many rows, so a failure partway through can leave earlier batches written.
            sqlBulkCopy.BatchSize = _batchSize;

            // A configured BulkCopyTimeOut of 0 or below leaves SqlBulkCopy's default of 30
            // seconds in place. A positive value is taken as seconds.
            if (_bulkCopyTimeOut > 0)
            {
                sqlBulkCopy.BulkCopyTimeout = _bulkCopyTimeOut;
            }

            sqlBulkCopy.WriteToServer(dynamicActorTable);
            sqlBulkCopy.Close();
        }

        /// <summary>
        /// Update task actor details
        /// </summary>
        /// <param name="taskActorsList">taskActorsList</param>
        private void UpdateWorkflowTaskActor(Dictionary<Guid, List<string>> taskActorsList)
        {
            // Deletes every WFTaskActor row for each buffered task run id. This removes the rows
            // WorkflowTaskActorBulkSave inserted, together with any other rows for that run.
            if (taskActorsList == null || taskActorsList.Count < 1)
            {
                return;
            }

            DataTable taskActorTable = new DataTable();
            taskActorTable.Locale = CultureInfo.InvariantCulture;
            taskActorTable.Columns.Add(new DataColumn("WfInstanceTaskRunId", typeof(Guid)));

            // Fill WF instance id in data table
            foreach (var wfInstanceId in taskActorsList.Select(x => x.Key).ToList())
            {
                DataRow row = taskActorTable.NewRow();
                row["WfInstanceTaskRunId"] = wfInstanceId;

                taskActorTable.Rows.Add(row);
            }

            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            string insertStr = string.Concat(
                        "DELETE FROM WFTaskActor where ",
                        "WfInstanceTaskRunId = @wfTaskInstanceRunId;");

            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(insertStr, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfTaskInstanceRunId", SqlDbType.UniqueIdentifier).SourceColumn = "WfInstanceTaskRunId";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(taskActorTable);
        }

        /// <summary>
        /// update chained routing execution status
        /// </summary>
        /// <param name="workflowTaskInstanceList">The workflow task instance list.</param>
        private void UpdateWorkFlowTaskInstanceExecutionStatus(List<WorkflowTaskInstance> workflowTaskInstanceList)
        {
            // Removes only the audit rows that match a buffered pair of task run id and execution
            // status, so rows for other statuses on the same run stay. Null or empty statuses are
            // skipped.
            if (workflowTaskInstanceList == null || workflowTaskInstanceList.Count < 1)
            {
                return;
            }

            DataTable instanceExecutionTable = new DataTable();
            instanceExecutionTable.Locale = CultureInfo.InvariantCulture;
            instanceExecutionTable.Columns.Add(new DataColumn("WfInstanceTaskRunId", typeof(Guid)));
            instanceExecutionTable.Columns.Add(new DataColumn("ExecutionStatus", typeof(String)));

            // Fill WF instance execution status in a data table.
            foreach (var task in workflowTaskInstanceList)
            {
                // Tasks without AffectedExecutionStatus add no rows. If no task has any, Update
                // runs on an empty table and sends nothing.
                if (task != null && task.AffectedExecutionStatus != null && 
                    task.AffectedExecutionStatus.Count >= 1)
                {
                    foreach (var executionStatus in task.AffectedExecutionStatus)
                    {
                        if (!String.IsNullOrEmpty(executionStatus))
                        {
                            DataRow instanceExecutionRow = instanceExecutionTable.NewRow();
                            instanceExecutionRow["WfInstanceTaskRunId"] = task.Id;
                            instanceExecutionRow["ExecutionStatus"] = executionStatus;
                            instanceExecutionTable.Rows.Add(instanceExecutionRow);                           
                        }                    
                    }
                }
            }

            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            // Both parameters bind from the table, so each statement deletes by run id and status
            // together, with the status sent as VarChar.
            string delStr = string.Concat(
                        "DELETE FROM WFInstanceTaskRunExecutionAudit where ",
                        "WfInstanceTaskRunId = @wfTaskInstanceRunId and ExecutionStatus = @executionStatus;");

            sqlAdapter.InsertCommand = new SqlCommand(delStr, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfTaskInstanceRunId", SqlDbType.UniqueIdentifier).SourceColumn = "WfInstanceTaskRunId";
            sqlAdapter.InsertCommand.Parameters.Add("@executionStatus", SqlDbType.VarChar).SourceColumn = "ExecutionStatus";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(instanceExecutionTable);
        }

        /// <summary>
        /// Update workflow task instance outcomes
        /// </summary>
        /// <param name="workflowTaskInstanceList">The workflow task instance list.</param>
        private void UpdateWorkFlowTaskInstanceOutCome(List<WorkflowTaskInstance> workflowTaskInstanceList)
        {
            // Deletes outcome rows by pairs of task run id and outcome, taken from
            // AffectedOutComes. Empty strings are skipped.
            if (workflowTaskInstanceList == null || workflowTaskInstanceList.Count < 1)
            {
                return;
            }

            DataTable instanceOutcomeTable = new DataTable();
            instanceOutcomeTable.Locale = CultureInfo.InvariantCulture;
            instanceOutcomeTable.Columns.Add(new DataColumn("WfInstanceTaskRunId", typeof(Guid)));
            instanceOutcomeTable.Columns.Add(new DataColumn("Outcome", typeof(String)));

            // Fill WF instance outcome status in a data table
            foreach (var task in workflowTaskInstanceList)
            {
                if (task != null && task.AffectedOutComes != null && task.AffectedOutComes.Count >= 1)
                {
                    foreach (var outcome in task.AffectedOutComes)
                    {
                        if (!String.IsNullOrEmpty(outcome))
                        {
                            DataRow instanceExecutionRow = instanceOutcomeTable.NewRow();
                            instanceExecutionRow["WfInstanceTaskRunId"] = task.Id;
                            instanceExecutionRow["Outcome"] = outcome;
                            instanceOutcomeTable.Rows.Add(instanceExecutionRow);  
                        }
                    }
                }
            }

            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            string delStr = string.Concat(
                        "DELETE FROM WFInstanceTaskRunOutcomes where ",
                        "WfInstanceTaskRunId = @wfTaskInstanceRunId and Outcome = @outcome;");

            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(delStr, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfTaskInstanceRunId", SqlDbType.UniqueIdentifier).SourceColumn = "WfInstanceTaskRunId";
            sqlAdapter.InsertCommand.Parameters.Add("@outcome", SqlDbType.VarChar).SourceColumn = "Outcome";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(instanceOutcomeTable);
        }

        /// <summary>
        /// Update workflow task instance
        /// </summary>
        /// <param name="workflowTaskInstanceList">The workflow task instance list.</param>
        private void UpdateWorkFlowTaskInstance(List<WorkflowTaskInstance> workflowTaskInstanceList)
        {
            // Undoes WorkFlowTaskInstanceBulkSave task by task. A run with no
            // PreviousExecutionStatus is deleted by id. A run that has one is written back through
            // the same upsert after the status swap below.
            if (workflowTaskInstanceList == null || workflowTaskInstanceList.Count < 1)
            {
                return;
            }

            DataTable workflowTaskInstanceTable = new DataTable();
            workflowTaskInstanceTable.Locale = CultureInfo.InvariantCulture;
            workflowTaskInstanceTable.Columns.Add(new DataColumn("WfInstanceTaskRunId", typeof(Guid)));

            List<WorkflowTaskInstance> editTaskInstance = new List<WorkflowTaskInstance>();

            /// Added for Continuous or a loop based tasks.
            foreach (WorkflowTaskInstance taskInstance in workflowTaskInstanceList)
            {
                if (String.IsNullOrEmpty(taskInstance.PreviousExecutionStatus))
                {
                    DataRow row = workflowTaskInstanceTable.NewRow();
                    row["WfInstanceTaskRunId"] = taskInstance.Id;

                    workflowTaskInstanceTable.Rows.Add(row);
                }
                else
                {
                    // This swaps the statuses on the buffered task instance in memory, so the
                    // upsert matches the committed value and CurrentExecutionStatus no longer
                    // holds it after a revert.
                    var committedStatus = taskInstance.CurrentExecutionStatus;
                    taskInstance.CurrentExecutionStatus = taskInstance.PreviousExecutionStatus;
                    taskInstance.PreviousExecutionStatus = committedStatus;
                    editTaskInstance.Add(taskInstance);
                }
            }

            // The upsert's guard, CurrentExecutionStatus = @previousExecutionStatus, now compares
            // against the status Commit wrote. Example: committed Completed and previous Started
            // become current Started and previous Completed after the swap, so the UPDATE matches
            // rows at Completed and sets them to Started.
            if (editTaskInstance.Count > 0)
            {
                WorkFlowTaskInstanceBulkSave(editTaskInstance);
            }

            // The delete runs after the re-upsert, but its table holds only runs without a
            // previous status, so the two sets never overlap.
            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            string insertStr = string.Concat(
                        "DELETE FROM WFInstanceTaskRun where ",
                        "WfInstanceTaskRunId = @wfTaskInstanceRunId;");

            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(insertStr, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfTaskInstanceRunId", SqlDbType.UniqueIdentifier).SourceColumn = "WfInstanceTaskRunId";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(workflowTaskInstanceTable);
        }

        /// <summary>
        /// Update WF instance
        /// </summary>
        /// <param name="workFlowInstanceList">workFlowInstanceList</param>
        private void UpdateWorkFlowInstance(List<WorkflowInstance> workFlowInstanceList)
        {
            // Deletes every WFInstance row for instances created in this batch. Instances from the
            // update buffer are left as Commit wrote them.
            if (workFlowInstanceList == null || workFlowInstanceList.Count < 1)
            {
                return;
            }

            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());

            DataTable workflowInstanceTable = new DataTable();
            workflowInstanceTable.Locale = CultureInfo.InvariantCulture;
            workflowInstanceTable.Columns.Add(new DataColumn("WfInstanceId", typeof(Guid)));

            // Fill workflow instance details in a data table.
            foreach (var workFlowInstanceId in workFlowInstanceList.Select(x => x.Id).Distinct().ToList())
            {
                // Ids are de-duplicated first, so a repeated entry yields only one DELETE.
                DataRow workflowInstanceRow = workflowInstanceTable.NewRow();
                workflowInstanceRow["WfInstanceId"] = workFlowInstanceId;

                workflowInstanceTable.Rows.Add(workflowInstanceRow);
            }

            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            string delStr = string.Concat(
                        "DELETE FROM WFInstance where ",
                        "WfInstanceId = @wfInstanceId;");

            sqlAdapter.InsertCommand = new SqlCommand(delStr, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfInstanceId", SqlDbType.UniqueIdentifier).SourceColumn = "WfInstanceId";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(workflowInstanceTable);
        }

        /// <summary>
        /// Saves workflow instance in bulk
        /// </summary>
        /// <param name="workFlowInstanceList">The workflow instance list.</param>
        private void WorkFlowInstanceBulkInsert(List<WorkflowInstance> workFlowInstanceList)
        {
            // Inserts only instances created in this batch; changes to existing instances go
            // through WorkFlowInstanceBulkUpdate.
            if (workFlowInstanceList == null || workFlowInstanceList.Count < 1)
            {
                return;
            }

            DataTable workflowInstanceTable = GetWorkflowInstanceDataTable();
            // Each instance needs WorkflowDefinition and its WfModel set, and UserIdentity.UserId
            // must parse as a Guid. Otherwise filling throws before anything is sent.
            FillWorkflowInstanceDataTable(workflowInstanceTable, workFlowInstanceList);

            SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(GetConnectionString());

            sqlBulkCopy.ColumnMappings.Clear();
            sqlBulkCopy.ColumnMappings.Add("WfInstanceId", "WfInstanceId");
            sqlBulkCopy.ColumnMappings.Add("WfDefinitionId", "WfDefinitionId");
            sqlBulkCopy.ColumnMappings.Add("InstanceStatus", "InstanceStatus");
            sqlBulkCopy.ColumnMappings.Add("WfId", "WfId");
            sqlBulkCopy.ColumnMappings.Add("WfName", "WfName");
            sqlBulkCopy.ColumnMappings.Add("MapId", "MapId");
            sqlBulkCopy.ColumnMappings.Add("CreatedOn", "CreatedOn");
            sqlBulkCopy.ColumnMappings.Add("CreatedBy", "CreatedBy");
            sqlBulkCopy.ColumnMappings.Add("UpdatedOn", "UpdatedOn");
            sqlBulkCopy.ColumnMappings.Add("UpdatedBy", "UpdatedBy");
            sqlBulkCopy.ColumnMappings.Add("Status", "Status");
            sqlBulkCopy.ColumnMappings.Add("TenantId", "TenantId");
            sqlBulkCopy.DestinationTableName = "WFInstance";
            sqlBulkCopy.BatchSize = _batchSize;
        
            if (_bulkCopyTimeOut > 0)
            {
                sqlBulkCopy.BulkCopyTimeout = _bulkCopyTimeOut;
            }

            sqlBulkCopy.WriteToServer(workflowInstanceTable);
            sqlBulkCopy.Close();
        }

        /// <summary>
        /// Updates workflow instance in bulk
        /// </summary>
        /// <param name="workFlowInstanceUpdateList">The workflow instance update list.</param>
        private void WorkFlowInstanceBulkUpdate(List<WorkflowInstance> workFlowInstanceUpdateList)
        {
            // Only the id, InstanceStatus and UpdatedBy are bound. UpdatedOn is set on the server
            // by GETDATE(), and Input and WFState are written by WFInstanceDetailsBulkSave.
            if (workFlowInstanceUpdateList == null || workFlowInstanceUpdateList.Count < 1)
            {
                return;
            }

            DataTable workflowInstanceTable = GetWorkflowInstanceDataTable();
            FillWorkflowInstanceDataTableForUpdate(workflowInstanceTable, workFlowInstanceUpdateList);

            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            // An id with no WFInstance row updates nothing and raises no error.
            string str = "UPDATE [WFInstance] SET [WFInstance].InstanceStatus=@instanceStatus, [WFInstance].UpdatedOn = GETDATE(), [WFInstance].[UpdatedBy] = @UpdatedBy WHERE [WFInstance].[WfInstanceId] =  @wfInstanceId";
            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(str, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfInstanceId", SqlDbType.UniqueIdentifier).SourceColumn = "WfInstanceId";
            sqlAdapter.InsertCommand.Parameters.Add("@instanceStatus", SqlDbType.VarChar).SourceColumn = "InstanceStatus";
            sqlAdapter.InsertCommand.Parameters.Add("@updatedBy", SqlDbType.UniqueIdentifier).SourceColumn = "UpdatedBy";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(workflowInstanceTable); 
        }

        /// <summary>
        /// Saves WorkFlow Task instance in bulk
        /// </summary>
        /// <param name="taskInstanceList">The task instance list.</param>
        private void WorkFlowTaskInstanceBulkSave(List<WorkflowTaskInstance> taskInstanceList)
        {
            // Serves both Commit and the revert path. The same statement inserts new runs and
            // updates existing ones.
            if (taskInstanceList == null || taskInstanceList.Count < 1)
            {
                return;
            }

            DataTable workflowTaskInstanceTable = GetWorkflowTaskInstanceDataTable();
            FillWorkflowTaskInstanceDataTable(workflowTaskInstanceTable, taskInstanceList);

            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            // The row count picks the branch. An existing run is updated only when
            // @previousExecutionStatus is the '1' marker or equals the stored
            // CurrentExecutionStatus; otherwise nothing changes and no error is raised. A missing
            // run is inserted with Status 1 and CreatedOn from GETDATE(). Example: stored Started,
            // previous Started and new Completed give an update, while stored Expired is skipped.
            string str = string.Concat(
                "declare @count int; set @count = (select count(WfInstanceTaskRunId) from WFInstanceTaskRun where WfInstanceTaskRunId = @wfInstanceTaskRunId); ",
                "if @count>0 UPDATE [WFInstanceTaskRun] ",
                "Set [CurrentExecutionStatus] = @currentExecutionStatus, [ActorId] = @actorId, [DateTimeUpdated] = @dateTimeUpdated, ",
                "[UpdatedOn] = GETDATE(), [UpdatedBy] = @updatedBy, ",
                "[DateTimeStarted] = @dateTimeStarted,[DateTimeCompleted] = @dateTimeCompleted,[DateTimeExpired] = @dateTimeExpired ",
                "where [WfInstanceTaskRunId] = @wfInstanceTaskRunId AND (@previousExecutionStatus = '1' OR [CurrentExecutionStatus] = @previousExecutionStatus) ",
                "else INSERT INTO [WFInstanceTaskRun](",
                "   [WfInstanceTaskRunId],[WfInstanceId],[WfTaskDefinitionId],[TaskCode],[CurrentExecutionStatus],[ActorId],[DateTimeUpdated],",
                "   [DateTimeStarted],[DateTimeCompleted],[DateTimeExpired],[InvokedTaskDefinitionRouterId],[CreatedOn],[CreatedBy],[Status])",
                "VALUES(@wfInstanceTaskRunId,@wfInstanceId,@wfTaskDefinitionId,@taskCode,@currentExecutionStatus,@actorId,@dateTimeUpdated,",
                "       @dateTimeStarted,@dateTimeCompleted,@dateTimeExpired,@invokedTaskDefinitionRouterId,GETDATE(),@createdBy,1);");
            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(str, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfInstanceTaskRunId", SqlDbType.UniqueIdentifier).SourceColumn = "WfInstanceTaskRunId";
            sqlAdapter.InsertCommand.Parameters.Add("@currentExecutionStatus", SqlDbType.VarChar).SourceColumn = "CurrentExecutionStatus";
            sqlAdapter.InsertCommand.Parameters.Add("@actorId", SqlDbType.VarChar).SourceColumn = "ActorId";
            sqlAdapter.InsertCommand.Parameters.Add("@dateTimeUpdated", SqlDbType.DateTime).SourceColumn = "DateTimeUpdated";
            sqlAdapter.InsertCommand.Parameters.Add("@dateTimeStarted", SqlDbType.DateTime).SourceColumn = "DateTimeStarted";
            sqlAdapter.InsertCommand.Parameters.Add("@dateTimeCompleted", SqlDbType.DateTime).SourceColumn = "DateTimeCompleted";
            sqlAdapter.InsertCommand.Parameters.Add("@dateTimeExpired", SqlDbType.DateTime).SourceColumn = "DateTimeExpired";
            sqlAdapter.InsertCommand.Parameters.Add("@invokedTaskDefinitionRouterId", SqlDbType.UniqueIdentifier).SourceColumn = "InvokedTaskDefinitionRouterId";
            sqlAdapter.InsertCommand.Parameters.Add("@wfInstanceId", SqlDbType.UniqueIdentifier).SourceColumn = "WfInstanceId";
            sqlAdapter.InsertCommand.Parameters.Add("@wfTaskDefinitionId", SqlDbType.UniqueIdentifier).SourceColumn = "WfTaskDefinitionId";
            sqlAdapter.InsertCommand.Parameters.Add("@taskCode", SqlDbType.VarChar).SourceColumn = "TaskCode";
            sqlAdapter.InsertCommand.Parameters.Add("@createdBy", SqlDbType.UniqueIdentifier).SourceColumn = "CreatedBy";
            sqlAdapter.InsertCommand.Parameters.Add("@updatedBy", SqlDbType.UniqueIdentifier).SourceColumn = "UpdatedBy";
            // This column carries the task's previous status, or '1' when it has none, as set in
            // FillWorkflowTaskInstanceDataTable.
            sqlAdapter.InsertCommand.Parameters.Add("@previousExecutionStatus", SqlDbType.VarChar).SourceColumn = "PreviousExecutionStatus";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(workflowTaskInstanceTable);       
        }

        /// <summary>
        /// Bulk save workflow instance out come
        /// </summary>
        /// <param name="workflowTaskInstanceList">List of workflow task instance</param>
        private void WorkFlowTaskInstanceOutComeBulkSave(List<WorkflowTaskInstance> workflowTaskInstanceList)
        {
            // Outcomes come from each task's OutComes list, as set by SaveWFInstanceOutcome. Rows
            // are only appended and never matched against existing ones.
            if (workflowTaskInstanceList == null || workflowTaskInstanceList.Count < 1)
            {
                return;
            }

            DataTable instanceOutcomeTable = GetInstanceOutComeDataTable();
            // FillInstanceOutcomeDataTable loops over OutComes without a null check, so every
            // buffered task needs a non-null OutComes list by the time Commit runs.
            FillInstanceOutcomeDataTable(instanceOutcomeTable, workflowTaskInstanceList);

            // If every task has only empty outcomes, the table stays empty and the bulk copy is
            // skipped.
            if (instanceOutcomeTable.Rows == null || instanceOutcomeTable.Rows.Count < 1)
            {
                return;
            }
            
            SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(GetConnectionString());

            sqlBulkCopy.ColumnMappings.Clear();
            sqlBulkCopy.ColumnMappings.Add("WfInstanceTaskRunId", "WfInstanceTaskRunId");
            sqlBulkCopy.ColumnMappings.Add("Outcome", "Outcome");
            sqlBulkCopy.ColumnMappings.Add("DateTime", "DateTime");
            sqlBulkCopy.ColumnMappings.Add("CreatedOn", "CreatedOn");
            sqlBulkCopy.ColumnMappings.Add("CreatedBy", "CreatedBy");
            sqlBulkCopy.ColumnMappings.Add("UpdatedOn", "UpdatedOn");
            sqlBulkCopy.ColumnMappings.Add("UpdatedBy", "UpdatedBy");
            sqlBulkCopy.ColumnMappings.Add("Status", "Status");
            sqlBulkCopy.DestinationTableName = "WFInstanceTaskRunOutcomes";

            if (_bulkCopyTimeOut > 0)
            {
                sqlBulkCopy.BulkCopyTimeout = _bulkCopyTimeOut;
            }

            sqlBulkCopy.BatchSize = _batchSize;
            sqlBulkCopy.WriteToServer(instanceOutcomeTable);
            sqlBulkCopy.Close();
        }

        /// <summary>
        /// Bulk save WF task instance execution status
        /// </summary>
        /// <param name="workflowTaskInstanceList">List of Workflow task instance</param>
        private void WorkFlowTaskInstanceExecutionStatusBulkSave(List<WorkflowTaskInstance> workflowTaskInstanceList)
        {
            // Writes one audit row for each entry in each task's AffectedExecutionStatus, as set
            // by SaveWFInstanceExecutionStatus.
            if (workflowTaskInstanceList == null || workflowTaskInstanceList.Count < 1)
            {
                return;
            }

            DataTable instanceExecutionStatusTable = GetInstanceExecutionStatusDataTable();
            // The fill loop does not check for null, so every buffered task needs a non-null
            // AffectedExecutionStatus here.
            FillInstanceExecutionStatusDataTable(instanceExecutionStatusTable, workflowTaskInstanceList);

            if (instanceExecutionStatusTable.Rows == null || instanceExecutionStatusTable.Rows.Count < 1)
            {
                return;
            }

            SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(GetConnectionString());

            sqlBulkCopy.ColumnMappings.Clear();
            sqlBulkCopy.ColumnMappings.Add("WfInstanceTaskRunId", "WfInstanceTaskRunId");
            sqlBulkCopy.ColumnMappings.Add("ExecutionStatus", "ExecutionStatus");
            sqlBulkCopy.ColumnMappings.Add("DateTime", "DateTime");
            sqlBulkCopy.ColumnMappings.Add("CreatedOn", "CreatedOn");
            sqlBulkCopy.ColumnMappings.Add("CreatedBy", "CreatedBy");
            sqlBulkCopy.ColumnMappings.Add("UpdatedOn", "UpdatedOn");
            sqlBulkCopy.ColumnMappings.Add("UpdatedBy", "UpdatedBy");
            sqlBulkCopy.ColumnMappings.Add("Status", "Status");
            sqlBulkCopy.DestinationTableName = "WFInstanceTaskRunExecutionAudit";

            if (_bulkCopyTimeOut > 0)
            {
                sqlBulkCopy.BulkCopyTimeout = _bulkCopyTimeOut;
            }

            sqlBulkCopy.BatchSize = _batchSize;
            sqlBulkCopy.WriteToServer(instanceExecutionStatusTable);
            sqlBulkCopy.Close();
        }

        /// <summary>
        /// Workflow task actor bulk save
        /// </summary>
        /// <param name="taskActorsList"></param>
        private void WorkflowTaskActorBulkSave(Dictionary<Guid ,List<string>> taskActorsList)
        {
            // Writes one WFTaskActor row for each actor id under each task run id.
            if (taskActorsList == null || taskActorsList.Count < 1)
            {
                return;
            }

            DataTable instanceActorTable = GetInstanceActorDataTable();
            FillInstanceActorDataTable(instanceActorTable, taskActorsList);

            if (instanceActorTable.Rows == null || instanceActorTable.Rows.Count < 1)
            {
                return;
            }

            SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(GetConnectionString());

            // With no column mappings, SqlBulkCopy pairs source and destination columns by
            // position. The column order in GetInstanceActorDataTable must therefore match
            // WFTaskActor's column order.
            sqlBulkCopy.ColumnMappings.Clear();
            sqlBulkCopy.DestinationTableName = "WFTaskActor";
            sqlBulkCopy.BatchSize = _batchSize;

            if (_bulkCopyTimeOut > 0)
            {
                sqlBulkCopy.BulkCopyTimeout = _bulkCopyTimeOut;
            }

            sqlBulkCopy.WriteToServer(instanceActorTable);
            sqlBulkCopy.Close();
        }

        /// <summary>
        /// BacthDeleteDynamicTaskActors method which is used to delete the dynamic task actors  for the specified wfinstanceIds and taskCode in bulk.
        /// </summary>
        /// <param name="dynamicTaskActorDetails">DynamicTaskActorsdetails</param>
        private void BatchDeleteDynamicTaskActors(List<DynamicTaskActor> dynamicTaskActorDetails)
        {
            // Commit calls this with every buffered entry, and the revert path calls it with
            // entries for instances created in this batch. Each entry produces one DELETE for its
            // instance and task code.
            if (dynamicTaskActorDetails == null || dynamicTaskActorDetails.Count < 1)
            {
                return;
            }

            // Get data table
            DataTable dynamicActorTable = new DataTable();
            dynamicActorTable.Locale = CultureInfo.InvariantCulture;
            dynamicActorTable.Columns.Add(new DataColumn("WfInstanceId", typeof(Guid)));
            dynamicActorTable.Columns.Add(new DataColumn("TaskCode", typeof(String)));

            // Fill fields in data table            
            foreach (var dynamicTaskActor in dynamicTaskActorDetails)
            {
                DataRow workflowInstanceRow = dynamicActorTable.NewRow();
                workflowInstanceRow["WfInstanceId"] = dynamicTaskActor.WfInstanceId;
                workflowInstanceRow["TaskCode"] = dynamicTaskActor.TaskCode;
                
                dynamicActorTable.Rows.Add(workflowInstanceRow);
            }

            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            // Rows are deleted by instance and task code together, so actors of other tasks on the
            // same instance remain.
            string str = "DELETE FROM WFDynamicTaskActor WHERE WfInstanceId = @wfInstanceId AND TaskCode=@taskCode";
            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(str, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfInstanceId", SqlDbType.UniqueIdentifier).SourceColumn = "WfInstanceId";
            sqlAdapter.InsertCommand.Parameters.Add("@taskCode", SqlDbType.VarChar).SourceColumn = "TaskCode";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(dynamicActorTable);            
        }

        /// <summary>
        /// Save a WF track details in bulk.
        /// </summary>
        /// <param name="wfTrackDetails">List of wf track details</param>
        private void WFTrackBulkSave(List<WFTrack> wfTrackDetails)
        {
            // Commit calls this with all buffered tracks, and UpdateWFTrackBulk calls it with the
            // tracks being restored.
            if (wfTrackDetails == null || wfTrackDetails.Count < 1)
            {
                return;
            }

            DataTable wfTrackTable = new DataTable();
            wfTrackTable.Locale = CultureInfo.InvariantCulture;
            // Parameters bind by SourceColumn name, so the order of these columns does not affect
            // the statement.
            wfTrackTable.Columns.Add(new DataColumn("WFTaskInstanceRunId", typeof(Guid)));
            wfTrackTable.Columns.Add(new DataColumn("WFInstanceId", typeof(Guid)));
            wfTrackTable.Columns.Add(new DataColumn("Status", typeof(String)));
            wfTrackTable.Columns.Add(new DataColumn("DateTime", typeof(DateTime)));
            wfTrackTable.Columns.Add(new DataColumn("MapId", typeof(String)));
            wfTrackTable.Columns.Add(new DataColumn("TrackingId", typeof(Guid)));
            
            foreach (var wfTrackDetail in wfTrackDetails)
            {
                DataRow wtTrackRow = wfTrackTable.NewRow();
                wtTrackRow["WFTaskInstanceRunId"] = wfTrackDetail.WFtaskInstanceId;
                wtTrackRow["WFInstanceId"] = wfTrackDetail.WFInstanceId;
                wtTrackRow["Status"] = wfTrackDetail.WFTrackingStatus;
                wtTrackRow["DateTime"] = wfTrackDetail.UpdatedTime;
                wtTrackRow["MapId"] = wfTrackDetail.MapId;

                // A missing TrackingId, or one equal to Guid.Empty, is stored as NULL.
                if (wfTrackDetail.TrackingId != null && wfTrackDetail.TrackingId != Guid.Empty)
                {
                    wtTrackRow["TrackingId"] = wfTrackDetail.TrackingId;
                }
                else
                {
                    wtTrackRow["TrackingId"] = DBNull.Value;
                }

                wfTrackTable.Rows.Add(wtTrackRow);
            }

            // An existing row for the run gets its status, time and TrackingId updated. A run with
            // no row is inserted only when its status is not Completed, so a run that starts and
            // completes within one batch gets no WFTracking row. The INSERT names no columns, so
            // the values must follow WFTracking's column order.
            string str = string.Concat(
                "declare @count int; set @count = (SELECT count(WFTaskInstanceRunId) FROM WFTracking where WFTaskInstanceRunId = @wfTaskInstanceRunId); ",
                "if @count>0 Update WFTracking set Status = @status, DateTime = @dateTime, TrackingId = @trackingId where WFTaskInstanceRunId = @wfTaskInstanceRunId; ",
                " else if @status <> '" + WFTrackingStatus.Completed.ToString() + "' INSERT INTO WFTracking VALUES(@wfTaskInstanceRunId, @wfInstanceId, @status, @dateTime, @mapId, @trackingId);");

            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(str, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@wfTaskInstanceRunId", SqlDbType.UniqueIdentifier).SourceColumn = "WFTaskInstanceRunId";
            sqlAdapter.InsertCommand.Parameters.Add("@wfInstanceId", SqlDbType.UniqueIdentifier).SourceColumn = "WFInstanceId";
            sqlAdapter.InsertCommand.Parameters.Add("@status", SqlDbType.VarChar).SourceColumn = "Status";
            sqlAdapter.InsertCommand.Parameters.Add("@dateTime", SqlDbType.DateTime).SourceColumn = "DateTime";
            sqlAdapter.InsertCommand.Parameters.Add("@mapId", SqlDbType.VarChar).SourceColumn = "MapId";
            sqlAdapter.InsertCommand.Parameters.Add("@trackingId", SqlDbType.UniqueIdentifier).SourceColumn = "TrackingId";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(wfTrackTable);
        }

        /// <summary>
        /// Save audit details of WF track in bulk.
        /// </summary>
        /// <param name="wfTrackAuditList">The list of WF track audit</param>
        private void WFTrackAuditBulkInsert(List<WFTrackAudit> wfTrackAuditList)
        {
            // Audit rows are only ever inserted, never updated, and each one gets a fresh Guid as
            // its id.
            if (wfTrackAuditList == null || wfTrackAuditList.Count < 1)
            {
                return;
            }

            // Get WF track audit details in a data table.
            DataTable wfTrackAuditTable = new DataTable();
            wfTrackAuditTable.Locale = CultureInfo.InvariantCulture;
            wfTrackAuditTable.Columns.Add(new DataColumn("Id", typeof(Guid)));
            wfTrackAuditTable.Columns.Add(new DataColumn("WFTaskInstanceRunId", typeof(Guid)));
            wfTrackAuditTable.Columns.Add(new DataColumn("PreviousStatus", typeof(String)));
            wfTrackAuditTable.Columns.Add(new DataColumn("CurrentStatus", typeof(String)));
            wfTrackAuditTable.Columns.Add(new DataColumn("DateTime", typeof(DateTime)));

            foreach (var wfTrackAudit in wfTrackAuditList)
            {
                DataRow wfTrackAuditRow = wfTrackAuditTable.NewRow();

                wfTrackAuditRow["Id"] = Guid.NewGuid();
                wfTrackAuditRow["WFTaskInstanceRunId"] = wfTrackAudit.WfTaskInstanceRunId;

                // A track with no previous status stores NULL in PreviousStatus.
                if (!wfTrackAudit.PreviousStatus.HasValue)
                {
                    wfTrackAuditRow["PreviousStatus"] = DBNull.Value;
                }
                else
                {
                    wfTrackAuditRow["PreviousStatus"] = wfTrackAudit.PreviousStatus;
                }
                wfTrackAuditRow["CurrentStatus"] = wfTrackAudit.CurrentStatus;
                wfTrackAuditRow["DateTime"] = wfTrackAudit.UpdatedTime;
                
                wfTrackAuditTable.Rows.Add(wfTrackAuditRow);
            }

            // @count starts at 1, so non-Completed audits are always inserted. For a Completed
            // audit, the count of WFTracking rows for that run replaces it, and the audit is
            // written only when such a row exists. Example: a run whose Completed track was
            // skipped by WFTrackBulkSave has no row, so its Completed audit is dropped too.
            string str = " declare @count int;set @count = 1; if @CurrentStatus = '" + WFTrackingStatus.Completed.ToString() + "' set @count = (SELECT count(WFTaskInstanceRunId) FROM WFTracking where WFTaskInstanceRunId = @WFTaskInstanceRunId); if @count>0 INSERT INTO WFTrackAudit VALUES(@Id, @WFTaskInstanceRunId, @PreviousStatus, @CurrentStatus, @DateTime);";
            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(str, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@Id", SqlDbType.UniqueIdentifier).SourceColumn = "Id";
            sqlAdapter.InsertCommand.Parameters.Add("@WFTaskInstanceRunId", SqlDbType.UniqueIdentifier).SourceColumn = "WFTaskInstanceRunId";
            sqlAdapter.InsertCommand.Parameters.Add("@PreviousStatus", SqlDbType.VarChar).SourceColumn = "PreviousStatus";
            sqlAdapter.InsertCommand.Parameters.Add("@CurrentStatus", SqlDbType.VarChar).SourceColumn = "CurrentStatus";
            sqlAdapter.InsertCommand.Parameters.Add("@DateTime", SqlDbType.DateTime).SourceColumn = "DateTime";            
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(wfTrackAuditTable);
        }

        /// <summary>
        /// Save WF instance details in bulk.
        /// </summary>
        private void WFInstanceDetailsBulkSave()
        {
            // Upserts the serialized input and state of every buffered instance, created or
            // updated, whose WorkflowInput is a WFXmlInput. Instances with other input types are
            // not written here.
            DataTable wfInstanceTable = new DataTable();
            wfInstanceTable.Locale = CultureInfo.InvariantCulture;
            wfInstanceTable.Columns.Add(new DataColumn("WFInstanceId", typeof(Guid)));
            wfInstanceTable.Columns.Add(new DataColumn("Input", typeof(String)));
            wfInstanceTable.Columns.Add(new DataColumn("WFState", typeof(String)));

            // Get a list of WF instance details.
            List<WorkflowInstance> wfInstanceList = new List<WorkflowInstance>();

            if (_workFlowInstanceList != null && _workFlowInstanceList.Count > 0)
            {
                wfInstanceList.AddRange(_workFlowInstanceList);
            }

            // SaveWorkflowInstance never puts an id in both buffers, so each instance appears at
            // most once in the combined list.
            if (_workFlowInstanceUpdateList != null && _workFlowInstanceUpdateList.Count > 0)
            {
                wfInstanceList.AddRange(_workFlowInstanceUpdateList);
            }

            foreach (var wfInstanceDetail in wfInstanceList)
            {
                // The is test is also false for a null WorkflowInput, so such instances are
                // skipped.
                if (wfInstanceDetail.WorkflowInput is WFXmlInput)
                {
                    DataRow wfInstanceRow = wfInstanceTable.NewRow();
                    wfInstanceRow["WFInstanceId"] = wfInstanceDetail.Id;

                    if (wfInstanceDetail.WFState != null)
                    {
                        // State and input are stored as the strings returned by
                        // CelloXmlSerializer.SerializeWithType, and a null state becomes NULL.
                        wfInstanceRow["WFState"] = CelloXmlSerializer.SerializeWithType(wfInstanceDetail.WFState);
                    }
                    else
                    {
                        wfInstanceRow["WFState"] = DBNull.Value;
                    }
                    
                    if (wfInstanceDetail.WorkflowInput != null)
                    {
                        wfInstanceRow["Input"] = CelloXmlSerializer.SerializeWithType(wfInstanceDetail.WorkflowInput);
                    }
                    else
                    {
                        wfInstanceRow["Input"] = DBNull.Value;
                    }
                    
                    wfInstanceTable.Rows.Add(wfInstanceRow);
                }
            }

            // When no instance qualifies, the table is empty and no statement is sent.
            if (wfInstanceTable.Rows == null || wfInstanceTable.Rows.Count < 1)
            {
                return;
            }

            // Counts the detail rows for the instance, updates Input and WFState when any exist,
            // and otherwise inserts one row.
            string str = @"declare @instanceCount int; set @instanceCount =(SELECT COUNT(WFInstanceId) FROM [WFInstanceDetails] where [WFInstanceId] = @WFInstanceId); " +
                          " if @instanceCount >0 UPDATE [WFInstanceDetails] SET [Input] = @Input,[WFState] = @WFState WHERE [WFInstanceId] = @WFInstanceId " +
                          " ;   else INSERT INTO [WFInstanceDetails]([WFInstanceId],[Input],[WFState])VALUES(@WFInstanceId,@Input,@WFState);";
            SqlDataAdapter sqlAdapter = new SqlDataAdapter();
            SqlConnection sqlConnection = new SqlConnection(GetConnectionString());
            sqlAdapter.InsertCommand = new SqlCommand(str, sqlConnection);
            sqlAdapter.InsertCommand.Parameters.Add("@WFInstanceId", SqlDbType.UniqueIdentifier).SourceColumn = "WFInstanceId";
            sqlAdapter.InsertCommand.Parameters.Add("@Input", SqlDbType.VarChar).SourceColumn = "Input";
            sqlAdapter.InsertCommand.Parameters.Add("@WFState", SqlDbType.VarChar).SourceColumn = "WFState";
            sqlAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
            sqlAdapter.UpdateBatchSize = _batchSize;
            sqlAdapter.Update(wfInstanceTable);  
        }

        /// <summary>
        /// Defines Dynamic Task Actor class which contains a list of actors who overrides the role of task.
        /// </summary>
        private class DynamicTaskActor
        {
            /// <summary>
            /// Workflow Instance Id
            /// </summary>
            public string WfInstanceId { get; set; }

            /// <summary>
            /// Task code
            /// </summary>
            public string TaskCode { get; set; }

            /// <summary>
            /// List of actors who overrides the role of the task.
            /// </summary>
            public List<string> ActorIds { get; set; }
        }

        #region Private methods

        /// <summary>
        /// Get DataTable for Instance Actor
        /// </summary>
        /// <returns>DataTable with WF task instance actor details</returns>
        private static DataTable GetInstanceActorDataTable()
        {
            // Column order matters here: WorkflowTaskActorBulkSave copies this table without
            // mappings, so it lines up with WFTaskActor by position.
            return new DataTable
                {
                    Locale = CultureInfo.InvariantCulture,
                    Columns =
                        {
                            new DataColumn("WfInstanceTaskRunId", typeof(Guid)),
                            new DataColumn("ActorId", typeof(string)),
                            new DataColumn("CreatedBy", typeof(Guid)),
                            new DataColumn("CreatedOn", typeof(DateTime)),
                            new DataColumn("UpdatedBy", typeof(Guid)),
                            new DataColumn("UpdatedOn", typeof(DateTime)),
                            new DataColumn("Status", typeof(bool))
                        }
                };
        }

        /// <summary>
        /// Get DataTable for Workflow Instance
        /// </summary>
        /// <returns>DataTable with workflow instance details</returns>
        private static DataTable GetWorkflowInstanceDataTable()
        {
            // Shared by the insert and update paths. The update fill sets only the id, the status
            // and the two Updated columns, and leaves the rest null.
            return new DataTable
                {
                    Locale = CultureInfo.InvariantCulture,
                    Columns =
                        {
                            new DataColumn("WfInstanceId", typeof(Guid)),
                            new DataColumn("WfDefinitionId", typeof(Guid)),
                            new DataColumn("InstanceStatus", typeof(String)),
                            new DataColumn("WfId", typeof(Guid)),
                            new DataColumn("WfName", typeof(String)),
                            new DataColumn("MapId", typeof(String)),
                            new DataColumn("CreatedOn", typeof(DateTime)),
                            new DataColumn("CreatedBy", typeof(Guid)),
                            new DataColumn("UpdatedOn", typeof(DateTime)),
                            new DataColumn("UpdatedBy", typeof(Guid)),
                            new DataColumn("Status", typeof(bool)),
                            new DataColumn("TenantId",typeof(Guid))
                        }
                };
        }

        /// <summary>
        /// Get DataTable for Workflow Task Instance
        /// </summary>
        /// <returns>DataTable with workflow task instance details</returns>
        private static DataTable GetWorkflowTaskInstanceDataTable()
        {
            // Includes the PreviousExecutionStatus column that feeds the upsert's status guard.
            return new DataTable
                {
                    Locale = CultureInfo.InvariantCulture,
                    Columns =
                        {
                            new DataColumn("WfInstanceTaskRunId", typeof(Guid)),
                            new DataColumn("WfInstanceId", typeof(Guid)),
                            new DataColumn("WfTaskDefinitionId", typeof(Guid)),
                            new DataColumn("TaskCode", typeof(String)),
                            new DataColumn("CurrentExecutionStatus", typeof(String)),
                            new DataColumn("ActorId", typeof(String)),
                            new DataColumn("DateTimeUpdated", typeof(DateTime)),
                            new DataColumn("DateTimeStarted", typeof(DateTime)),
                            new DataColumn("DateTimeCompleted", typeof(DateTime)),
                            new DataColumn("DateTimeExpired", typeof(DateTime)),
                            new DataColumn("InvokedTaskDefinitionRouterId", typeof(Guid)),
                            new DataColumn("CreatedOn", typeof(DateTime)),
                            new DataColumn("CreatedBy", typeof(Guid)),
                            new DataColumn("UpdatedOn", typeof(DateTime)),
                            new DataColumn("UpdatedBy", typeof(Guid)),
                            new DataColumn("Status", typeof(bool)),
                            new DataColumn("PreviousExecutionStatus",typeof(string))
                        }
                };
        }

        /// <summary>
        /// Get DataTable for Instance Out Come.
        /// </summary>
        /// <returns>DataTable with instance out come</returns>
        private static DataTable GetInstanceOutComeDataTable()
        {
            // Columns declared without a type default to string. Values assigned to DateTime,
            // CreatedOn, UpdatedOn and Status are held as text, and SqlBulkCopy converts them to
            // the destination types when writing.
            return new DataTable
                {
                    Locale = CultureInfo.InvariantCulture,
                    Columns =
                        {
                            new DataColumn("WfInstanceTaskRunId", typeof(Guid)),
                            new DataColumn("Outcome"),
                            new DataColumn("DateTime"),
                            new DataColumn("CreatedOn"),
                            new DataColumn("CreatedBy", typeof(Guid)),
                            new DataColumn("UpdatedOn"),
                            new DataColumn("UpdatedBy", typeof(Guid)),
                            new DataColumn("Status")
                        }
                };       
        }

        /// <summary>
        /// Get DataTable for Task Instance Execution Status
        /// </summary>
        /// <returns>DataTable with task instance execution status</returns>
        private static DataTable GetInstanceExecutionStatusDataTable()
        {
            // Same shape as the outcome table, but every column is typed.
            return new DataTable
                {
                    Locale = CultureInfo.InvariantCulture,
                    Columns = 
                        { 
                            new DataColumn("WfInstanceTaskRunId", typeof(Guid)),
                            new DataColumn("ExecutionStatus",typeof(string)),
                            new DataColumn("DateTime",typeof(DateTime)),
                            new DataColumn("CreatedOn",typeof(DateTime)),
                            new DataColumn("CreatedBy", typeof(Guid)),
                            new DataColumn("UpdatedOn",typeof(DateTime)),
                            new DataColumn("UpdatedBy", typeof(Guid)),
                            new DataColumn("Status", typeof(bool))
                        }                                            
                };
        }

        /// <summary>
        /// GetDynamicTaskActorDataTable
        /// </summary>
        /// <returns>DataTable with dynamic task instance details</returns>
        private DataTable GetDynamicTaskActorDataTable()
        {
            // UpdateDynamicTaskActors maps these columns by name, so their order need not match
            // WFDynamicTaskActor.
            return new DataTable
                {
                    Locale = CultureInfo.InvariantCulture,
                    Columns =
                        {
                            new DataColumn("WFInstanceId", typeof(Guid)),
                            new DataColumn("TaskCode", typeof(String)),
                            new DataColumn("ActorId", typeof(string)),
                            new DataColumn("CreatedOn", typeof(DateTime)),
                            new DataColumn("CreatedBy", typeof(Guid)),
                            new DataColumn("UpdatedOn", typeof(DateTime)),
                            new DataColumn("UpdatedBy", typeof(Guid)),
                            new DataColumn("Status", typeof(bool))
                        }
                };
        }

        /// <summary>
        /// Fill instance actor details in the data table.
        /// </summary>
        /// <param name="instanceActorTable">The instance actor data table</param>
        /// <param name="taskActorList">Task actor details in a dictionary</param>
        private void FillInstanceActorDataTable(DataTable instanceActorTable, Dictionary<Guid, List<string>> taskActorList)
        {
            // The database time is fetched once per fill, so every row from one call shares the
            // same CreatedOn.
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();

            // Fill task actors
            foreach (var key in taskActorList)
            {
                Guid wfInstanceTaskRunId = key.Key;

                // Each actor id becomes its own row. SaveWorkFlowTaskActors appends without
                // removing duplicates, so a key holding a, b and a produces three rows.
                foreach (var actor in key.Value)
                {
                    DataRow instanceActorRow = instanceActorTable.NewRow();
                    instanceActorRow["WfInstanceTaskRunId"] = wfInstanceTaskRunId;
                    instanceActorRow["ActorId"] = actor;
                    // Guid.Parse throws FormatException if UserIdentity.UserId is not a Guid. That
                    // aborts this step, and Commit moves to the revert path.
                    instanceActorRow["CreatedBy"] = Guid.Parse(UserIdentity.UserId);
                    instanceActorRow["CreatedOn"] = dateTimeNow;
                    instanceActorRow["UpdatedBy"] = DBNull.Value;
                    instanceActorRow["UpdatedOn"] = DBNull.Value;
                    instanceActorRow["Status"] = true;

                    instanceActorTable.Rows.Add(instanceActorRow);
                }
            }
        }

        /// <summary>
        /// Fill workflow instance details in the data table.
        /// </summary>
        /// <param name="workflowInstanceTable">The workflow instance data table</param>
        /// <param name="workFlowInstanceList">List of WF instances</param>
        private void FillWorkflowInstanceDataTable(DataTable workflowInstanceTable, List<WorkflowInstance> workFlowInstanceList)
        {
            // CreatedOn comes from the database clock for every row rather than from the instance,
            // and UpdatedOn and UpdatedBy are left NULL for new instances.
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();

            // Fill workflow instance details
            foreach (var workFlowInstance in workFlowInstanceList)
            {
                DataRow workflowInstanceRow = workflowInstanceTable.NewRow();
                workflowInstanceRow["WfInstanceId"] = workFlowInstance.Id;
                // Each created instance must have WorkflowDefinition and WfModel set, or this line
                // or the WfId line throws.
                workflowInstanceRow["WfDefinitionId"] = workFlowInstance.WorkflowDefinition.DefinitionId;
                workflowInstanceRow["InstanceStatus"] = workFlowInstance.Status;
                workflowInstanceRow["WfId"] = workFlowInstance.WorkflowDefinition.WfModel.Id;
                workflowInstanceRow["WfName"] = workFlowInstance.WorkflowDefinition.WfModel.Name;
                workflowInstanceRow["MapId"] = workFlowInstance.MapId;
                workflowInstanceRow["CreatedOn"] = dateTimeNow;
                workflowInstanceRow["CreatedBy"] = Guid.Parse(UserIdentity.UserId);
                workflowInstanceRow["UpdatedOn"] = DBNull.Value;
                workflowInstanceRow["UpdatedBy"] = DBNull.Value;
                workflowInstanceRow["Status"] = true;
                workflowInstanceRow["TenantId"] = workFlowInstance.TenantId;
                
                workflowInstanceTable.Rows.Add(workflowInstanceRow); 
            }
        }

        /// <summary>
        /// Fill updated workflow instance details in the data table.
        /// </summary>
        /// <param name="workflowInstanceTable">The updated workflow instance data table</param>
        /// <param name="workFlowInstanceUpdateList">List of updated WF instances</param>
        private void FillWorkflowInstanceDataTableForUpdate(DataTable workflowInstanceTable, List<WorkflowInstance> workFlowInstanceUpdateList)
        {
            // Fallbacks apply per row: an UpdatedOn equal to DateTime.MinValue becomes the
            // database time, and an empty UpdatedBy becomes the current user.
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();

            // Fill WF instance details in a data table
            foreach (var workFlowInstance in workFlowInstanceUpdateList)
            {
                DataRow workflowInstanceRow = workflowInstanceTable.NewRow();
                workflowInstanceRow["WfInstanceId"] = workFlowInstance.Id;
                workflowInstanceRow["InstanceStatus"] = workFlowInstance.Status;
                workflowInstanceRow["UpdatedOn"] = (workFlowInstance.UpdatedOn == DateTime.MinValue) ? dateTimeNow : workFlowInstance.UpdatedOn;
                // A non-empty UpdatedBy must parse as a Guid, or Guid.Parse throws.
                workflowInstanceRow["UpdatedBy"] = (String.IsNullOrEmpty(workFlowInstance.UpdatedBy)) ? Guid.Parse(UserIdentity.UserId) : Guid.Parse(workFlowInstance.UpdatedBy);
                
                workflowInstanceTable.Rows.Add(workflowInstanceRow);
            }
        }

        /// <summary>
        /// Fill workflow task instance in a data table.
        /// </summary>
        /// <param name="workflowTaskInstanceTable">Workflow task instance data table</param>
        /// <param name="taskInstanceList">List of task instance</param>
        private void FillWorkflowTaskInstanceDataTable(DataTable workflowTaskInstanceTable, List<WorkflowTaskInstance> taskInstanceList)
        {
            // Each date column prefers the task's own value, then the database time when
            // ExecutionStatus contains the matching word, then NULL. DateTime.MinValue counts as
            // unset.
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();

            // Fill task instance details
            foreach (var task in taskInstanceList)
            {
                DataRow workflowTaskRow = workflowTaskInstanceTable.NewRow();
                workflowTaskRow["WfInstanceTaskRunId"] = task.Id;
                workflowTaskRow["WfInstanceId"] = task.WorkFlowInstanceId;
                workflowTaskRow["WfTaskDefinitionId"] = task.Task.TaskDefinition.TaskId;
                workflowTaskRow["TaskCode"] = task.Task.TaskDefinition.TaskCode;
                workflowTaskRow["CurrentExecutionStatus"] = task.CurrentExecutionStatus;
                workflowTaskRow["ActorId"] = task.ActorId;

                // DateTimeUpdated has no status fallback, so an unset value is stored as NULL.
                if (task.DateTimeUpdated != null && task.DateTimeUpdated.Value != DateTime.MinValue)
                {
                    workflowTaskRow["DateTimeUpdated"] = task.DateTimeUpdated;
                }
                else
                {
                    workflowTaskRow["DateTimeUpdated"] = DBNull.Value;
                }

                if (task.StartTime != null && task.StartTime.Value != DateTime.MinValue)
                {
                    workflowTaskRow["DateTimeStarted"] = task.StartTime;
                }
                else if (task.ExecutionStatus != null && task.ExecutionStatus.Contains("Started"))
                {
                    // Example: a task with no StartTime whose ExecutionStatus contains Started
                    // gets the database time fetched at the top of this method.
                    workflowTaskRow["DateTimeStarted"] = dateTimeNow;
                }
                else
                {
                    workflowTaskRow["DateTimeStarted"] = DBNull.Value;
                }

                if (task.DateTimeCompleted != null && task.DateTimeCompleted.Value != DateTime.MinValue)
                {
                    workflowTaskRow["DateTimeCompleted"] = task.DateTimeCompleted;
                }
                else if (task.ExecutionStatus != null && task.ExecutionStatus.Contains("Completed"))
                {
                    workflowTaskRow["DateTimeCompleted"] = dateTimeNow;
                }
                else
                {
                    workflowTaskRow["DateTimeCompleted"] = DBNull.Value;
                }

                if (task.DateTimeExpired != null && task.DateTimeExpired.Value != DateTime.MinValue)
                {
                    workflowTaskRow["DateTimeExpired"] = task.DateTimeExpired;
                }
                else if (task.ExecutionStatus != null && task.ExecutionStatus.Contains("Expired"))
                {
                    workflowTaskRow["DateTimeExpired"] = dateTimeNow;
                }
                else
                {
                    workflowTaskRow["DateTimeExpired"] = DBNull.Value;
                }

                // The router id is always NULL on this path.
                workflowTaskRow["InvokedTaskDefinitionRouterId"] = DBNull.Value;
                workflowTaskRow["CreatedBy"] = Guid.Parse(UserIdentity.UserId);
                workflowTaskRow["UpdatedBy"] = Guid.Parse(UserIdentity.UserId);
                workflowTaskRow["Status"] = true;
                // '1' marks a task with no previous status and tells the upsert's UPDATE branch to
                // skip the status comparison.
                workflowTaskRow["PreviousExecutionStatus"] = String.IsNullOrEmpty(task.PreviousExecutionStatus) ? "1" : task.PreviousExecutionStatus;

                workflowTaskInstanceTable.Rows.Add(workflowTaskRow);             
            }
        }

        /// <summary>
        /// Fill instance out come in a data table.
        /// </summary>
        /// <param name="instanceOutcomeTable"></param>
        /// <param name="workflowTaskInstanceList"></param>
        private void FillInstanceOutcomeDataTable(DataTable instanceOutcomeTable, List<WorkflowTaskInstance> workflowTaskInstanceList)
        {
            // Reads OutComes, which SaveWFInstanceOutcome replaces as a whole list. A task whose
            // OutComes is null makes this loop throw.
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();

            // Fill Instance outcome details
            foreach (var task in workflowTaskInstanceList)
            {
                foreach (var outcome in task.OutComes)
                {
                    if (!String.IsNullOrEmpty(outcome))
                    {
                        DataRow instnaceOutcomeRow = instanceOutcomeTable.NewRow();
                        instnaceOutcomeRow["WfInstanceTaskRunId"] = task.Id;
                        instnaceOutcomeRow["Outcome"] = outcome;
                        instnaceOutcomeRow["DateTime"] = dateTimeNow;
                        instnaceOutcomeRow["CreatedOn"] = dateTimeNow;
                        instnaceOutcomeRow["CreatedBy"] = Guid.Parse(UserIdentity.UserId);
                        instnaceOutcomeRow["UpdatedOn"] = dateTimeNow;
                        instnaceOutcomeRow["UpdatedBy"] = Guid.Parse(UserIdentity.UserId);
                        instnaceOutcomeRow["Status"] = true;

                        instanceOutcomeTable.Rows.Add(instnaceOutcomeRow);
                    }
                }                
            }
        }

        /// <summary>
        /// Fill instance execution status in a data table.
        /// </summary>
        /// <param name="instanceExecutionStatusTable">Instance execution data table</param>
        /// <param name="workflowTaskInstanceList">List of workflow task instance</param>
        private void FillInstanceExecutionStatusDataTable(DataTable instanceExecutionStatusTable, List<WorkflowTaskInstance> workflowTaskInstanceList)
        {
            // Unlike the outcome fill, this method does not filter out empty status strings, so
            // they are written as audit rows.
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();
            
            // Fill Task Instance Execution status details
            foreach (var task in workflowTaskInstanceList)
            {  
                foreach (var executionStatus in task.AffectedExecutionStatus)
                {
                    DataRow instnaceExecutionStatusRow = instanceExecutionStatusTable.NewRow();
                    instnaceExecutionStatusRow["WfInstanceTaskRunId"] = task.Id;
                    instnaceExecutionStatusRow["ExecutionStatus"] = executionStatus;
                    instnaceExecutionStatusRow["DateTime"] = dateTimeNow;
                    instnaceExecutionStatusRow["CreatedOn"] = dateTimeNow;
                    instnaceExecutionStatusRow["CreatedBy"] = Guid.Parse(UserIdentity.UserId);
                    instnaceExecutionStatusRow["UpdatedOn"] = dateTimeNow;
                    instnaceExecutionStatusRow["UpdatedBy"] = Guid.Parse(UserIdentity.UserId);
                    instnaceExecutionStatusRow["Status"] = true;

                    instanceExecutionStatusTable.Rows.Add(instnaceExecutionStatusRow);
                }                
            }
        }

        /// <summary>
        /// Fill dynamic actor in a data table.
        /// </summary>
        /// <param name="dynamicActorTable">Dynamic actor data table</param>
        /// <param name="dynamicTaskActorDetails">Dynamic task actor details</param>
        private void FillDynamicActorDataTable(DataTable dynamicActorTable, List<DynamicTaskActor> dynamicTaskActorDetails)
        {
            // Entries whose ActorIds is null or empty add nothing, so a task that had no dynamic
            // actors before its delete gets none restored.
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();

            // Fill dynamic task actor details
            foreach (var dynamicTaskActor in dynamicTaskActorDetails)
            {
                if (dynamicTaskActor.ActorIds != null && dynamicTaskActor.ActorIds.Count >= 1)
                {
                    foreach (var actor in dynamicTaskActor.ActorIds)
                    {
                        DataRow dynamicActorRow = dynamicActorTable.NewRow();
                        dynamicActorRow["WFInstanceId"] = dynamicTaskActor.WfInstanceId;
                        dynamicActorRow["TaskCode"] = dynamicTaskActor.TaskCode;
                        dynamicActorRow["ActorId"] = actor;
                        dynamicActorRow["CreatedBy"] = Guid.Parse(UserIdentity.UserId);
                        dynamicActorRow["CreatedOn"] = dateTimeNow;
                        dynamicActorRow["UpdatedBy"] = DBNull.Value;
                        dynamicActorRow["UpdatedOn"] = DBNull.Value;
                        dynamicActorRow["Status"] = true;

                        dynamicActorTable.Rows.Add(dynamicActorRow);
                    }
                }
            }          
        }

        #endregion

        /// <summary>
        /// Gets the workflow task instances for the given workflow instance id.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <returns>List of Workflow Task Instance.</returns>
        public List<WorkflowTaskInstance> GetWorkFlowTaskInstancesByWorkflowInstanceId(string workflowInstanceId)
        {
            // Only task runs buffered through SaveWFInstanceTaskRun are searched, and they are
            // compared by the lowercase string form of the instance Guid.
            return _workflowTaskInstanceList.FindAll(x => x.WorkFlowInstanceId.ToString() == workflowInstanceId);
        }

        /// <summary>
        /// Save a workflow task instance.
        /// </summary>
        /// <param name="workflowTaskInstance">The workflow task instance to be saved.</param>
        /// <returns>Guid which denotes Instance id.</returns>
        public Guid SaveWFInstanceTaskRun(WorkflowTaskInstance workflowTaskInstance)
        {
            // There is no duplicate check. Saving the same run twice buffers it twice, and Commit
            // upserts it twice in order, with the second write going through the UPDATE branch and
            // its guard. The id is returned as given; none is generated here.
            _workflowTaskInstanceList.Add(workflowTaskInstance);
            return workflowTaskInstance.Id;
        }

        /// <summary>
        /// Save a list of instance outcome.
        /// </summary>
        /// <param name="wfInstanceTaskRunId">The workflow task instance id.</param>
        /// <param name="outCome">The list of outcomes for the instance id.</param>
        public void SaveWFInstanceOutcome(Guid wfInstanceTaskRunId, List<string> outCome)
        {
            // Replaces the outcome list on the first buffered task with this id. If that task has
            // not been buffered yet, the outcomes are dropped, so SaveWFInstanceTaskRun must come
            // first.
            List<WorkflowTaskInstance> workflowTask = _workflowTaskInstanceList.FindAll(x => x.Id == wfInstanceTaskRunId);
            if (workflowTask != null && workflowTask.Count > 0)
            {
                workflowTask.FirstOrDefault().OutComes = outCome;
            }
        }

        /// <summary>
        /// Updating dynamic task actors directly is not done in batch mode.
        /// </summary>
        /// <param name="wfInstanceId">The workflow Instance Id.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="actorIds">The actor Ids.</param>
        public void UpdateDynamicTaskActors(Guid wfInstanceId, string taskCode, List<string> actorIds)
        {
        }

        /// <summary>
        ///  Saves the execution status of the task
        /// </summary>
        /// <param name="wfInstanceTaskRunId"></param>
        /// <param name="executionStatus"></param>
        public void SaveWFInstanceExecutionStatus(Guid wfInstanceTaskRunId, List<string> executionStatus)
        {
            // Must follow SaveWFInstanceTaskRun for the same id, or the statuses are discarded.
            // The new list replaces any earlier one and is used both for the audit insert and for
            // the revert delete.
            List<WorkflowTaskInstance> workflowTask = _workflowTaskInstanceList.FindAll(x => x.Id == wfInstanceTaskRunId);
            if (workflowTask != null && workflowTask.Count > 0)
            {
                workflowTask.FirstOrDefault().AffectedExecutionStatus = executionStatus;
            }
        }

        /// <summary>
        /// Gets the dynamic task actor Ids for the given input.
        /// </summary>
        /// <param name="wfInstanceId">WF instance id</param>
        /// <param name="taskCode">Task code</param>
        /// <returns>List of actor ids</returns>
        public List<string> GetDynamicTaskActorIds(string wfInstanceId, string taskCode)
        {
            // Reads straight from the database through WorkFlowTaskInstanceDAL, so actor changes
            // buffered here but not yet committed are not reflected.
            WorkFlowTaskInstanceDAL workFlowTaskInstanceDAL = new WorkFlowTaskInstanceDAL();

            return workFlowTaskInstanceDAL.GetDynamicTaskActorIds(wfInstanceId, taskCode);
        }

        /// <summary>
        /// Delete Dynamic task actors
        /// </summary>
        /// <param name="wfInstanceId">WF instance id</param>
        /// <param name="taskCode">Task code</param>
        public void DeleteDynamicTaskActors(string wfInstanceId, string taskCode)
        {
            // The current actor ids are read before the delete is buffered, so RevertDetails can
            // re-insert them if Commit fails.
            List<String> actorIds = GetDynamicTaskActorIds(wfInstanceId, taskCode);
            // Each call adds its own entry; entries are not merged by instance and task code.
            _dynamicTaskActorDetails.Add(new DynamicTaskActor { WfInstanceId = wfInstanceId, TaskCode = taskCode, ActorIds = actorIds });            
        }

        /// <summary>
        ///  Deleting task actor details directly is not done in batch mode.
        /// </summary>
        /// <param name="actorIdWithTaskInstanceId"></param>
        public void DeleteTaskActorDetails(Dictionary<Guid,string> actorIdWithTaskInstanceId)
        {
        }

        /// <summary>
        /// Chained routing of task actors is not done in batch mode.
        /// </summary>
        /// <param name="wfInstanceId"></param>
        /// <param name="taskCode"></param>
        /// <param name="actorId"></param>
        public void DeleteDynamicTaskActors(string wfInstanceId, string taskCode, string[] actorId)
        {
        }

        /// <summary>
        /// Saves the WF instance Task Actor details.
        /// </summary>
        /// <param name="wfTaskInstanceId">WF task instance id</param>
        /// <param name="actorIds">List of actor ids</param>
        public void SaveWorkFlowTaskActors(Guid wfTaskInstanceId, List<String> actorIds)
        {
            // Actor ids accumulate per task run across calls. A null actorIds makes AddRange
            // throw.
            if (!_taskActorsList.ContainsKey(wfTaskInstanceId))
            {
                _taskActorsList.Add(wfTaskInstanceId, new List<string>());
            }           

            _taskActorsList[wfTaskInstanceId].AddRange(actorIds);
        }

        /// <summary>
        /// Gets the allocated task actors.
        /// </summary>
        /// <param name="wfInstanceIds">List of workflow instance ids</param>
        /// <param name="taskCode">Task code</param>
        /// <returns>Always null in batch mode.</returns>
        public Dictionary<string, Dictionary<string, List<String>>> GetAllocatedTaskActors(List<string> wfInstanceIds, string taskCode)
        {
            return null;
        }
        
        /// <summary>
        /// Gets the task actors.
        /// </summary>
        /// <param name="taskInstanceId">The task instance id.</param>
        public List<ITaskActor> GetTaskActors(string taskInstanceId)
        {
            List<ITaskActor> actorDetails = new List<ITaskActor>();

            // Only actors buffered in this batch are returned, each wrapped as a TaskActor with
            // only UserId set. An unknown id gives an empty list, and a string that is not a Guid
            // makes Guid.Parse throw.
            if (_taskActorsList.ContainsKey(Guid.Parse(taskInstanceId)))
            {
                _taskActorsList[Guid.Parse(taskInstanceId)].ForEach(x => actorDetails.Add(new TaskActor { UserId = x }));
            }

            return actorDetails;
        }

        /// <summary>
        /// Saves the WF Track details
        /// </summary>
        /// <param name="wfTrack">track details.</param>
        public void SaveWFTracking(WFTrack wfTrack)
        {
            // Only one track per task run is kept. A later save replaces the earlier one, but an
            // existing previous status is carried forward, so the first one recorded survives.
            // Example: saving (previous A, current B) and then (previous B, current C) leaves
            // (previous A, current C).
            WFTrack existingWfTrack = _wfTrackList.Where(x => x.WFtaskInstanceId == wfTrack.WFtaskInstanceId).FirstOrDefault();
            if (existingWfTrack != null)
            {
                 if (existingWfTrack.WFTrackingPreviousStatus.HasValue)
                {
                    wfTrack.WFTrackingPreviousStatus = existingWfTrack.WFTrackingPreviousStatus;
                }
                 _wfTrackList.Remove(existingWfTrack);
            }
            _wfTrackList.Add(wfTrack);
            
        }

        /// <summary>
        /// Saves the WF Track details
        /// </summary>
        /// <param name="wfTracList"> </param>        
        public void SaveWFTracking(List<WFTrack> wfTracList)
        {
            // Each element goes through the single-track overload, so the same replace-and-carry
            // rules apply. A null list throws.
            foreach (WFTrack wfTrack in wfTracList)
            {
                SaveWFTracking(wfTrack);
            }
        }

        /// <summary>
        /// Gets the task instances for the given status.
        /// </summary>
        /// <param name="status">The status to get the task instances.</param>
        /// <param name="maxCount">Max count of the Task Instances.</param>
        /// <returns>Always null in batch mode.</returns>
        public Dictionary<string, WorkflowTaskInstance> GetTaskInstances(WFTrackingStatus status , int maxCount)
        {
            return null;
        }

        /// <summary>
        /// GetWFTrackDetails method which is used to get the WF Track details based on the load balancer
        /// </summary>
        /// <param name="status">WF TrackingStatus array</param>
        /// <param name="maxCount">Max count </param>
        /// <param name="trackingId">webAppId used for load balancer</param>
        /// <returns>Always null in batch mode.</returns>
        public List<WFTrack> GetWFTrackDetails(WFTrackingStatus[] status, int maxCount, String trackingId)
        {
            return null;
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns>Gets the connection string from app or web config.</returns>
        private static String GetConnectionString()
        {
            // A missing WorkFlowConnectionString entry makes the indexer return null and ToString
            // throw NullReferenceException. Every write method calls this to build its own
            // connection.
            return ConfigurationManager.ConnectionStrings["WorkFlowConnectionString"].ToString();
        }

        /// <summary>
        /// Save WF Track Audit details.
        /// </summary>
        /// <param name="wfTrackAuditDetails">List of workflow track audit.</param>
        public void SaveWFTrackAuditDetails(List<WFTrackAudit> wfTrackAuditDetails)
        {
            // Null or empty input is ignored. Otherwise the audits are appended without removing
            // duplicates and are written only at Commit.
            if (wfTrackAuditDetails == null || wfTrackAuditDetails.Count < 1)
            {
                return;
            }

            _wfTrackAuditList.AddRange(wfTrackAuditDetails);
        }

        /// <summary>
        /// Searching WF Track Audit details is not supported in batch mode.
        /// </summary>
        /// <param name="searchParameter">WF Track Audit search parameters</param>
        /// <returns>List of WF Track Audit</returns>
        public List<WFTrackAudit> SearchWFTrackAuditDetails(WFTrackAuditSearchParameter searchParameter)
        {
            throw new NotSupportedException();
        }
    }
}

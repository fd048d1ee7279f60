/*
 * Reads and writes the task runs of a workflow instance and their audit rows in the workflow
 * database, each statement going through WorkflowDbHelper.Execute. Loading an instance's runs
 * takes one joined query for the runs, their instance and their definition. It deserializes the
 * definition once to find each run's task definition and type, then runs per-run queries for
 * execution statuses, outcomes and, for manual tasks, actors. Saving a run is a single upsert
 * batch, while outcomes, execution statuses and actors are appended one row per value. Dynamic
 * task actors are kept per instance and task code and replaced as a set, while task actors are
 * kept per run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// Reads and writes the task runs of workflow instances, their outcomes, execution statuses
    /// and actors straight in the workflow database (the batch repository queues the same writes).
    /// </summary>
    public class WorkFlowTaskInstanceDBRepository
    {
        public List<WorkflowTaskInstance> GetWorkFlowTaskInstancesByWorkflowInstanceId(string workflowInstanceId)
        {
            Guard.NullOrEmpty("workflowInstanceId", workflowInstanceId, false);
            // Every row shares the same instance and so the same definition. Rows come in creation
            // order, which sets each run's order number.
            const string query = "SELECT R.WfInstanceTaskRunId, R.WfInstanceId, R.WfTaskDefinitionId, R.TaskCode, R.CurrentExecutionStatus, R.ActorId, " +
                "R.DateTimeUpdated, R.DateTimeStarted, R.DateTimeCompleted, R.DateTimeExpired, R.InvokedTaskDefinitionRouterId, " +
                "I.WfDefinitionId, I.MapId, D.WfId, D.DefinitionXml FROM WFInstanceTaskRun R INNER JOIN WFInstance I ON R.WfInstanceId = I.WfInstanceId " +
                "INNER JOIN WFDefinition D ON I.WfDefinitionId = D.WfDefinitionId WHERE R.WfInstanceId = @wfInstanceId AND R.Status = 1 ORDER BY R.CreatedOn";
            var taskInstances = new List<WorkflowTaskInstance>();
            WorkflowDefinition definition = null;
            Execute(query, cmd => cmd.Parameters.AddWithValue("@wfInstanceId", workflowInstanceId), reader =>
            {
                // The definition XML is deserialized from the first row only and reused for the
                // rest.
                if (definition == null)
                {
                    definition = new WorkflowDefinition();
                    definition.DeSerailizeFromXML(reader["DefinitionXml"] as string);
                }
                Guid taskDefinitionId = (Guid)reader["WfTaskDefinitionId"];
                // A task id not found in the definition leaves taskDefinition null, so the run
                // becomes a plain WorkflowTaskInstance with a null TaskDefinition.
                TaskDefinition taskDefinition = definition.WorkflowItemDefinitions.OfType<TaskDefinition>().FirstOrDefault(t => t.TaskId == taskDefinitionId);
                Guid id = (Guid)reader["WfInstanceTaskRunId"];
                // Order is 1-based, so the third row read gets 3.
                int order = taskInstances.Count + 1;
                // A ManualTaskDefinition gives a manual run and an AutoTaskDefinition an auto run;
                // anything else, including null, gives the base type.
                WorkflowTaskInstance taskInstance = taskDefinition is ManualTaskDefinition ? new ManualWorkflowTaskInstance(id, order)
                    : taskDefinition is AutoTaskDefinition ? new AutoWorkflowTaskInstance(id, order) : new WorkflowTaskInstance(id, order);
                taskInstance.Task = new WorkflowTask { TaskId = taskDefinitionId, TaskDefinition = taskDefinition };
                taskInstance.WorkFlowInstanceId = (Guid)reader["WfInstanceId"];
                taskInstance.WorkFlowDefinitionId = (Guid)reader["WfDefinitionId"];
                taskInstance.WFId = (Guid)reader["WfId"];
                taskInstance.MapId = reader["MapId"] as string;
                taskInstance.CurrentExecutionStatus = reader["CurrentExecutionStatus"] as string;
                // The previous status starts equal to the loaded current status.
                taskInstance.PreviousExecutionStatus = taskInstance.CurrentExecutionStatus;
                taskInstance.ActorId = reader["ActorId"] as string;
                taskInstance.DateTimeUpdated = reader["DateTimeUpdated"] as DateTime?;
                taskInstance.StartTime = reader["DateTimeStarted"] as DateTime?;
                taskInstance.DateTimeCompleted = reader["DateTimeCompleted"] as DateTime?;
                taskInstance.DateTimeExpired = reader["DateTimeExpired"] as DateTime?;
                taskInstance.InvokedTaskDefinitionRouterId = reader["InvokedTaskDefinitionRouterId"] as Guid?;
                taskInstances.Add(taskInstance);
            });

            // These lookups run after the reader callback has handled every row, with one query
            // per list per run.
            foreach (WorkflowTaskInstance taskInstance in taskInstances)
            {
                // Execution statuses and outcomes come back oldest first, and the Affected lists
                // start empty.
                taskInstance.ExecutionStatus = ReadList("SELECT ExecutionStatus FROM WFInstanceTaskRunExecutionAudit WHERE WfInstanceTaskRunId = @id AND Status = 1 ORDER BY DateTime", taskInstance.Id);
                taskInstance.OutComes = ReadList("SELECT Outcome FROM WFInstanceTaskRunOutcomes WHERE WfInstanceTaskRunId = @id AND Status = 1 ORDER BY DateTime", taskInstance.Id);
                taskInstance.AffectedExecutionStatus = new List<string>();
                taskInstance.AffectedOutComes = new List<string>();
                // Only manual runs load their actors.
                if (taskInstance is ManualWorkflowTaskInstance)
                {
                    ((ManualWorkflowTaskInstance)taskInstance).Actors = GetTaskActors(taskInstance.Id.ToString());
                }
            }
            return taskInstances;
        }

        public Guid SaveWFInstanceTaskRun(WorkflowTaskInstance workflowTaskInstance)
        {
            Guard.Null("workflowTaskInstance", workflowTaskInstance, false);
            // This is an upsert on the run id. An update changes only the status, actor, the four
            // times and the updater. The instance, task definition, code, router and creator are
            // written only on insert.
            const string query = "declare @count int; set @count = (select count(WfInstanceTaskRunId) from WFInstanceTaskRun where WfInstanceTaskRunId = @wfInstanceTaskRunId); " +
                "if @count>0 UPDATE [WFInstanceTaskRun] Set [CurrentExecutionStatus] = @currentExecutionStatus, [ActorId] = @actorId, [DateTimeUpdated] = @dateTimeUpdated, " +
                "[UpdatedOn] = GETDATE(), [UpdatedBy] = @updatedBy, [DateTimeStarted] = @dateTimeStarted, [DateTimeCompleted] = @dateTimeCompleted, [DateTimeExpired] = @dateTimeExpired " +
                "where [WfInstanceTaskRunId] = @wfInstanceTaskRunId " +
                "else INSERT INTO [WFInstanceTaskRun]([WfInstanceTaskRunId],[WfInstanceId],[WfTaskDefinitionId],[TaskCode],[CurrentExecutionStatus],[ActorId],[DateTimeUpdated]," +
                "[DateTimeStarted],[DateTimeCompleted],[DateTimeExpired],[InvokedTaskDefinitionRouterId],[CreatedOn],[CreatedBy],[Status]) " +
                "VALUES(@wfInstanceTaskRunId,@wfInstanceId,@wfTaskDefinitionId,@taskCode,@currentExecutionStatus,@actorId,@dateTimeUpdated," +
                "@dateTimeStarted,@dateTimeCompleted,@dateTimeExpired,@invokedTaskDefinitionRouterId,GETDATE(),@createdBy,1);";
            // A run without a task, or whose task has no definition, stores NULL for the
            // definition id and task code.
            TaskDefinition taskDefinition = workflowTaskInstance.Task != null ? workflowTaskInstance.Task.TaskDefinition : null;
            Execute(query, cmd =>
            {
                cmd.Parameters.AddWithValue("@wfInstanceTaskRunId", workflowTaskInstance.Id);
                cmd.Parameters.AddWithValue("@wfInstanceId", workflowTaskInstance.WorkFlowInstanceId);
                cmd.Parameters.AddWithValue("@wfTaskDefinitionId", taskDefinition != null ? (object)taskDefinition.TaskId : DBNull.Value);
                cmd.Parameters.AddWithValue("@taskCode", taskDefinition != null ? (object)taskDefinition.TaskCode : DBNull.Value);
                cmd.Parameters.AddWithValue("@currentExecutionStatus", (object)workflowTaskInstance.CurrentExecutionStatus ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@actorId", (object)workflowTaskInstance.ActorId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@dateTimeUpdated", (object)workflowTaskInstance.DateTimeUpdated ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@dateTimeStarted", (object)workflowTaskInstance.StartTime ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@dateTimeCompleted", (object)workflowTaskInstance.DateTimeCompleted ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@dateTimeExpired", (object)workflowTaskInstance.DateTimeExpired ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@invokedTaskDefinitionRouterId", (object)workflowTaskInstance.InvokedTaskDefinitionRouterId ?? DBNull.Value);
                // The current user id goes into both audit parameters; the batch uses CreatedBy on
                // insert and UpdatedBy on update.
                cmd.Parameters.AddWithValue("@createdBy", (object)UserIdentity.UserId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@updatedBy", (object)UserIdentity.UserId ?? DBNull.Value);
            }, null);
            // The returned id is the one the run already carries; nothing is generated here.
            return workflowTaskInstance.Id;
        }

        public void SaveWFInstanceOutcome(Guid wfInstanceTaskRunId, List<string> outCome)
        {
            // Each value becomes its own row stamped with the server time, and a null list writes
            // nothing.
            SaveRows("INSERT INTO WFInstanceTaskRunOutcomes (WfInstanceTaskRunId, Outcome, DateTime, CreatedOn, CreatedBy, Status) VALUES (@id, @value, GETDATE(), GETDATE(), @user, 1)", wfInstanceTaskRunId, outCome);
        }

        public void SaveWFInstanceExecutionStatus(Guid wfInstanceTaskRunId, List<string> executionStatus)
        {
            SaveRows("INSERT INTO WFInstanceTaskRunExecutionAudit (WfInstanceTaskRunId, ExecutionStatus, DateTime, CreatedOn, CreatedBy, Status) VALUES (@id, @value, GETDATE(), GETDATE(), @user, 1)", wfInstanceTaskRunId, executionStatus);
        }

        /// <summary>
        /// Replaces the set: every actor row for the instance and task code is deleted, then one
        /// row per given id is inserted. A null list leaves none.
        /// </summary>
        public void UpdateDynamicTaskActors(Guid wfInstanceId, string taskCode, List<string> actorIds)
        {
            // The delete is a hard DELETE, not a Status change, so earlier actors leave no row.
            DeleteDynamicTaskActors(wfInstanceId.ToString(), taskCode);
            foreach (string actorId in actorIds ?? new List<string>())
            {
                Execute("INSERT INTO WFDynamicTaskActor (WFInstanceId, TaskCode, ActorId, CreatedOn, CreatedBy, Status) VALUES (@wfInstanceId, @taskCode, @actorId, GETDATE(), @user, 1)", cmd =>
                {
                    cmd.Parameters.AddWithValue("@wfInstanceId", wfInstanceId);
                    cmd.Parameters.AddWithValue("@taskCode", taskCode);
                    cmd.Parameters.AddWithValue("@actorId", actorId);
                    cmd.Parameters.AddWithValue("@user", (object)UserIdentity.UserId ?? DBNull.Value);
                }, null);
            }
        }

        public List<string> GetDynamicTaskActorIds(string wfInstanceId, string taskCode)
        {
            var actorIds = new List<string>();
            // Only rows with Status 1 are read, and the inserts here always write 1.
            Execute("SELECT ActorId FROM WFDynamicTaskActor WHERE WFInstanceId = @wfInstanceId AND TaskCode = @taskCode AND Status = 1", cmd =>
            {
                cmd.Parameters.AddWithValue("@wfInstanceId", wfInstanceId);
                cmd.Parameters.AddWithValue("@taskCode", taskCode);
            }, reader => actorIds.Add(reader["ActorId"].ToString()));
            return actorIds;
        }

        public void DeleteDynamicTaskActors(string wfInstanceId, string taskCode)
        {
            Execute("DELETE FROM WFDynamicTaskActor WHERE WFInstanceId = @wfInstanceId AND TaskCode = @taskCode", cmd =>
            {
                cmd.Parameters.AddWithValue("@wfInstanceId", wfInstanceId);
                cmd.Parameters.AddWithValue("@taskCode", taskCode);
            }, null);
        }

        /// <summary>
        /// Removes just the listed actors, one statement each; a null array removes nothing.
        /// </summary>
        public void DeleteDynamicTaskActors(string wfInstanceId, string taskCode, string[] actorIds)
        {
            foreach (string actorId in actorIds ?? new string[0])
            {
                Execute("DELETE FROM WFDynamicTaskActor WHERE WFInstanceId = @wfInstanceId AND TaskCode = @taskCode AND ActorId = @actorId", cmd =>
                {
                    cmd.Parameters.AddWithValue("@wfInstanceId", wfInstanceId);
                    cmd.Parameters.AddWithValue("@taskCode", taskCode);
                    cmd.Parameters.AddWithValue("@actorId", actorId);
                }, null);
            }
        }

        /// <summary>
        /// Inserts one row per actor id, with no check for an existing pair, and a null list
        /// inserts none.
        /// </summary>
        public void SaveWorkFlowTaskActors(Guid wfTaskInstanceId, List<string> actorIds)
        {
            foreach (string actorId in actorIds ?? new List<string>())
            {
                Execute("INSERT INTO WFTaskActor (WfInstanceTaskRunId, ActorId, CreatedOn, CreatedBy, Status) VALUES (@id, @actorId, GETDATE(), @user, 1)", cmd =>
                {
                    cmd.Parameters.AddWithValue("@id", wfTaskInstanceId);
                    cmd.Parameters.AddWithValue("@actorId", actorId);
                    cmd.Parameters.AddWithValue("@user", (object)UserIdentity.UserId ?? DBNull.Value);
                }, null);
            }
        }

        /// <summary>
        /// Because the dictionary is keyed by run id, one call can remove at most one actor per
        /// run.
        /// </summary>
        public void DeleteTaskActorDetails(Dictionary<Guid, string> actorIdWithTaskInstanceId)
        {
            foreach (KeyValuePair<Guid, string> actor in actorIdWithTaskInstanceId ?? new Dictionary<Guid, string>())
            {
                Execute("DELETE FROM WFTaskActor WHERE WfInstanceTaskRunId = @id AND ActorId = @actorId", cmd =>
                {
                    cmd.Parameters.AddWithValue("@id", actor.Key);
                    cmd.Parameters.AddWithValue("@actorId", actor.Value);
                }, null);
            }
        }

        /// <summary>
        /// The result maps instance id to run id to actor ids. Instance X with runs R1 (actors a,
        /// b) and R2 (actor c) of the task code gives {X: {R1: [a, b], R2: [c]}}. An instance with
        /// no rows gets an empty inner map, and a repeated instance id is queried again and
        /// overwrites its entry.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<string>>> GetAllocatedTaskActors(List<string> wfInstanceIds, string taskCode)
        {
            var allocated = new Dictionary<string, Dictionary<string, List<string>>>();
            foreach (string wfInstanceId in wfInstanceIds ?? new List<string>())
            {
                var byTaskRun = new Dictionary<string, List<string>>();
                Execute("SELECT A.WfInstanceTaskRunId, A.ActorId FROM WFTaskActor A INNER JOIN WFInstanceTaskRun R ON A.WfInstanceTaskRunId = R.WfInstanceTaskRunId " +
                    "WHERE R.WfInstanceId = @wfInstanceId AND R.TaskCode = @taskCode AND A.Status = 1", cmd =>
                {
                    cmd.Parameters.AddWithValue("@wfInstanceId", wfInstanceId);
                    cmd.Parameters.AddWithValue("@taskCode", taskCode);
                }, reader =>
                {
                    string taskRunId = reader["WfInstanceTaskRunId"].ToString();
                    // A run's list is created at its first row.
                    if (!byTaskRun.ContainsKey(taskRunId)) byTaskRun[taskRunId] = new List<string>();
                    byTaskRun[taskRunId].Add(reader["ActorId"].ToString());
                });
                allocated[wfInstanceId] = byTaskRun;
            }
            return allocated;
        }

        public List<ITaskActor> GetTaskActors(string wfTaskInstanceId)
        {
            var actors = new List<ITaskActor>();
            Execute("SELECT ActorId FROM WFTaskActor WHERE WfInstanceTaskRunId = @id AND Status = 1", cmd => cmd.Parameters.AddWithValue("@id", wfTaskInstanceId),
                reader => actors.Add(new TaskActor { UserId = reader["ActorId"].ToString() }));
            return actors;
        }

        private void SaveRows(string query, Guid wfInstanceTaskRunId, List<string> values)
        {
            foreach (string value in values ?? new List<string>())
            {
                Execute(query, cmd =>
                {
                    cmd.Parameters.AddWithValue("@id", wfInstanceTaskRunId);
                    cmd.Parameters.AddWithValue("@value", value);
                    cmd.Parameters.AddWithValue("@user", (object)UserIdentity.UserId ?? DBNull.Value);
                }, null);
            }
        }

        private List<string> ReadList(string query, Guid id)
        {
            var values = new List<string>();
            // Reads the first column as text, and a NULL value becomes "" through DBNull.ToString.
            Execute(query, cmd => cmd.Parameters.AddWithValue("@id", id), reader => values.Add(reader[0].ToString()));
            return values;
        }

        private static void Execute(string query, Action<SqlCommand> addParameters, Action<IDataReader> readRow)
        {
            WorkflowDbHelper.Execute(query, addParameters, readRow);
        }
    }
}

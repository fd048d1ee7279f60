/*
 * Reads and writes workflow rows, workflow exception records and instance and task-run searches
 * through WorkflowDbHelper.Execute. That helper opens a connection for each call and hands each
 * result row to a callback. All workflow reads share one column list and one row mapper, and they
 * see only rows with Status 1, the flag DeleteWorkflowModel clears. Searches build their WHERE
 * clause and numbered SQL parameters from a WfSearchParameter, join task runs and actors only when
 * a filter refers to them, read every match and then page in memory. Count and grouping methods
 * rerun the same search on a shallow copy with paging cleared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// Workflows, their instances' searches and the exceptions of their task runs in the workflow
    /// database.
    /// </summary>
    public class WorkflowDAL : IWorkflowDAL
    {
        /// <summary>
        /// Base query for every workflow read; callers append " AND ..." conditions to it, so it
        /// must keep ending inside its WHERE clause. Status = 1 hides the rows that
        /// DeleteWorkflowModel soft-deletes.
        /// </summary>
        private const string WorkflowColumns = "SELECT WfId, Name, Description, TenantId, ActiveVersion, WFInputFinderType FROM WorkFlow WHERE Status = 1";

        /// <summary>
        /// Looks up one active workflow by id that belongs to the tenant or is shared (TenantId
        /// NULL or empty). A null tenantId becomes '' and so matches only shared rows; no match
        /// gives null.
        /// </summary>
        public WorkflowModel GetWorkflow(string workflowId, string tenantId, string filterId)
        {
            Guard.NullOrEmpty("workflowId", workflowId, false);
            return ReadWorkflows(WorkflowColumns + " AND WfId = @wfId AND (TenantId = @tenantId OR TenantId IS NULL OR TenantId = '')",
                cmd => { cmd.Parameters.AddWithValue("@wfId", workflowId); cmd.Parameters.AddWithValue("@tenantId", tenantId ?? string.Empty); }).FirstOrDefault();
        }

        /// <summary>
        /// Prefers the tenant's own workflow over a shared one of the same name. ORDER BY TenantId
        /// DESC puts a non-empty tenant id before '' and NULL, and FirstOrDefault takes the first
        /// row. With rows for tenant "T" and for NULL, the "T" row wins.
        /// </summary>
        public WorkflowModel GetWorkflowByName(string workflowName, string tenantId, string filterId)
        {
            Guard.NullOrEmpty("workflowName", workflowName, false);
            return ReadWorkflows(WorkflowColumns + " AND Name = @name AND (TenantId = @tenantId OR TenantId IS NULL OR TenantId = '') ORDER BY TenantId DESC",
                cmd => { cmd.Parameters.AddWithValue("@name", workflowName); cmd.Parameters.AddWithValue("@tenantId", tenantId ?? string.Empty); }).FirstOrDefault();
        }

        /// <summary>
        /// Returns the tenant's own and the shared active workflows together, ordered by name, or
        /// an empty list when there are none.
        /// </summary>
        public List<WorkflowModel> GetWorkflows(string tenantId)
        {
            return ReadWorkflows(WorkflowColumns + " AND (TenantId = @tenantId OR TenantId IS NULL OR TenantId = '') ORDER BY Name",
                cmd => cmd.Parameters.AddWithValue("@tenantId", tenantId ?? string.Empty));
        }

        public Guid AddWorkflowModel(WorkflowModel workflowModel)
        {
            // Guid.Empty counts as "no id yet". The model's Id is not updated, so the caller must
            // keep the returned id.
            Guid id = workflowModel.Id == Guid.Empty ? Guid.NewGuid() : workflowModel.Id;
            // CreatedOn comes from the database server's clock, and CreatedBy is the current user
            // or NULL.
            Execute("INSERT INTO WorkFlow (WfId, Name, Description, TenantId, ActiveVersion, WFInputFinderType, CreatedOn, CreatedBy, Status) " +
                "VALUES (@wfId, @name, @description, @tenantId, @activeVersion, @finderType, GETDATE(), @user, 1)", cmd => AddWorkflowParameters(cmd, workflowModel, id), null);
            return id;
        }

        /// <summary>
        /// Overwrites every editable column of the row keyed by workflowModel.Id. An id that
        /// matches no row changes nothing and does not raise an error.
        /// </summary>
        public void UpdateWorkflowModel(WorkflowModel workflowModel)
        {
            Execute("UPDATE WorkFlow SET Name = @name, Description = @description, TenantId = @tenantId, ActiveVersion = @activeVersion, " +
                "WFInputFinderType = @finderType, UpdatedOn = GETDATE(), UpdatedBy = @user WHERE WfId = @wfId", cmd => AddWorkflowParameters(cmd, workflowModel, workflowModel.Id), null);
        }

        /// <summary>
        /// Soft delete: the row stays, but Status 0 removes it from every read in this class and
        /// from the duplicate-name check.
        /// </summary>
        public void DeleteWorkflowModel(string workflowId)
        {
            Execute("UPDATE WorkFlow SET Status = 0, UpdatedOn = GETDATE(), UpdatedBy = @user WHERE WfId = @wfId", cmd =>
            {
                cmd.Parameters.AddWithValue("@wfId", workflowId);
                cmd.Parameters.AddWithValue("@user", (object)UserIdentity.UserId ?? DBNull.Value);
            }, null);
        }

        /// <summary>
        /// Returns true when another active workflow in the same tenant already has this name.
        /// Stored NULL tenants compare as '', the same value a null tenantId argument becomes. When
        /// workflowId is given, that workflow's own row is excluded, so saving a workflow under its
        /// current name does not count as a duplicate.
        /// </summary>
        public bool CheckDuplicateWorkflowName(string workflowId, string workflowName, string tenantId)
        {
            int count = 0;
            Execute("SELECT COUNT(WfId) FROM WorkFlow WHERE Status = 1 AND Name = @name AND ISNULL(TenantId, '') = @tenantId AND (@wfId = '' OR WfId <> @wfId)", cmd =>
            {
                cmd.Parameters.AddWithValue("@name", workflowName);
                cmd.Parameters.AddWithValue("@tenantId", tenantId ?? string.Empty);
                cmd.Parameters.AddWithValue("@wfId", workflowId ?? string.Empty);
            }, reader => count = Convert.ToInt32(reader[0]));
            return count > 0;
        }

        /// <summary>
        /// Records one exception of a task run. A null message or null details are stored as NULL,
        /// and the caller's dateTime is kept separate from the server-side CreatedOn.
        /// </summary>
        public void SaveWorkFlowExceptionDetails(Guid wfInstanceId, Guid wfTaskInstanceId, string exceptionMessage, string exceptionDetails, DateTime dateTime)
        {
            Execute("INSERT INTO WFExceptionDetails (WfInstanceId, WfInstanceTaskRunId, ExceptionMessage, ExceptionDetails, DateTime, CreatedOn, CreatedBy, Status) " +
                "VALUES (@wfInstanceId, @taskRunId, @message, @details, @dateTime, GETDATE(), @user, 1)", cmd =>
            {
                cmd.Parameters.AddWithValue("@wfInstanceId", wfInstanceId);
                cmd.Parameters.AddWithValue("@taskRunId", wfTaskInstanceId);
                cmd.Parameters.AddWithValue("@message", (object)exceptionMessage ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@details", (object)exceptionDetails ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@dateTime", dateTime);
                cmd.Parameters.AddWithValue("@user", (object)UserIdentity.UserId ?? DBNull.Value);
            }, null);
        }

        /// <summary>
        /// Returns the messages of one task run, oldest first by the recorded DateTime. A NULL
        /// message comes back as an empty string, because DBNull.ToString returns "". An unknown id
        /// gives an empty list.
        /// </summary>
        public List<string> GetWorkflowExceptionDetails(string wfTaskInstanceId)
        {
            var details = new List<string>();
            Execute("SELECT ExceptionMessage FROM WFExceptionDetails WHERE WfInstanceTaskRunId = @taskRunId AND Status = 1 ORDER BY DateTime", cmd =>
                cmd.Parameters.AddWithValue("@taskRunId", wfTaskInstanceId), reader => details.Add(reader[0].ToString()));
            return details;
        }

        /// <summary>
        /// Reads every matching instance and then cuts the page in memory, so the full match set is
        /// fetched even when only one page is wanted.
        /// </summary>
        public List<WorkflowInstance> SearchWorkflowInstances(WfSearchParameter wfSearchParameter)
        {
            var instances = new List<WorkflowInstance>();
            var parameters = new List<SqlParameter>();
            // The filter is built first because it fills parameters. TaskJoin below supplies the R
            // and A aliases that its task and actor conditions name.
            string where = InstanceFilter(wfSearchParameter, parameters);
            // DISTINCT collapses the repeats that the task-run and actor joins produce when an
            // instance has several matching runs or actors. Ordering by creation time gives Page a
            // fixed order to cut.
            Execute("SELECT DISTINCT I.WfInstanceId, I.WfDefinitionId, I.TenantId, I.InstanceStatus, I.MapId, I.CreatedOn, I.UpdatedOn FROM WFInstance I " +
                "INNER JOIN WFDefinition D ON I.WfDefinitionId = D.WfDefinitionId INNER JOIN WorkFlow W ON D.WfId = W.WfId " + TaskJoin(wfSearchParameter) + where + " ORDER BY I.CreatedOn",
                cmd => cmd.Parameters.AddRange(parameters.ToArray()), reader => instances.Add(new WorkflowInstance
                {
                    // A NULL TenantId becomes null, and a NULL CreatedOn or UpdatedOn becomes
                    // DateTime.MinValue.
                    Id = (Guid)reader["WfInstanceId"],
                    DefinitionId = (Guid)reader["WfDefinitionId"],
                    TenantId = reader["TenantId"] == DBNull.Value ? null : reader["TenantId"].ToString(),
                    Status = reader["InstanceStatus"] as string,
                    MapId = reader["MapId"] as string,
                    CreatedOn = reader["CreatedOn"] as DateTime? ?? DateTime.MinValue,
                    UpdatedOn = reader["UpdatedOn"] as DateTime? ?? DateTime.MinValue
                }));
            return Page(instances, wfSearchParameter);
        }

        /// <summary>
        /// Total for a pager: runs the full search on an unpaged copy and counts the rows, so it
        /// costs as much as the search itself.
        /// </summary>
        public int GetTotalCountSearchDetails(WfSearchParameter wfSearchParameter)
        {
            var copy = CopyWithoutPaging(wfSearchParameter);
            return SearchWorkflowInstances(copy).Count;
        }

        /// <summary>
        /// Same as the instance total, but counts task-run rows.
        /// </summary>
        public int GetTotalCountWFTInstanceSearchDetails(WfSearchParameter wfSearchParameter)
        {
            var copy = CopyWithoutPaging(wfSearchParameter);
            return SearchWorkflowTaskInstances(copy).Count;
        }

        /// <summary>
        /// Uses the same filter as the instance search but returns one row per task run. The R join
        /// is always present; the A join is added only when HasActor is true, which is also the
        /// only case in which InstanceFilter emits A.ActorId.
        /// </summary>
        public List<WorkflowTaskInstance> SearchWorkflowTaskInstances(WfSearchParameter wfSearchParameter)
        {
            var parameters = new List<SqlParameter>();
            string where = InstanceFilter(wfSearchParameter, parameters);
            var taskInstances = new List<WorkflowTaskInstance>();
            Execute("SELECT DISTINCT R.WfInstanceTaskRunId, R.WfInstanceId, R.TaskCode, R.CurrentExecutionStatus, R.ActorId, R.DateTimeUpdated, R.DateTimeStarted, " +
                "R.DateTimeCompleted, R.DateTimeExpired, R.WfTaskDefinitionId, I.WfDefinitionId, I.MapId, D.WfId, R.CreatedOn FROM WFInstance I " +
                "INNER JOIN WFDefinition D ON I.WfDefinitionId = D.WfDefinitionId INNER JOIN WorkFlow W ON D.WfId = W.WfId " +
                "INNER JOIN WFInstanceTaskRun R ON R.WfInstanceId = I.WfInstanceId " + (HasActor(wfSearchParameter) ? "INNER JOIN WFTaskActor A ON A.WfInstanceTaskRunId = R.WfInstanceTaskRunId AND A.Status = 1 " : string.Empty) +
                where + " ORDER BY R.CreatedOn", cmd => cmd.Parameters.AddRange(parameters.ToArray()), reader =>
                {
                    // The second argument is the row's 1-based position in read order, counted
                    // before paging. The first row of page two therefore keeps its overall number.
                    var taskInstance = new WorkflowTaskInstance((Guid)reader["WfInstanceTaskRunId"], taskInstances.Count + 1)
                    {
                        WorkFlowInstanceId = (Guid)reader["WfInstanceId"],
                        WorkFlowDefinitionId = (Guid)reader["WfDefinitionId"],
                        WFId = (Guid)reader["WfId"],
                        MapId = reader["MapId"] as string,
                        CurrentExecutionStatus = reader["CurrentExecutionStatus"] as string,
                        ActorId = reader["ActorId"] as string,
                        DateTimeUpdated = reader["DateTimeUpdated"] as DateTime?,
                        StartTime = reader["DateTimeStarted"] as DateTime?,
                        DateTimeCompleted = reader["DateTimeCompleted"] as DateTime?,
                        DateTimeExpired = reader["DateTimeExpired"] as DateTime?,
                        Task = new WorkflowTask { TaskId = (Guid)reader["WfTaskDefinitionId"], TaskDefinition = new TaskDefinition { TaskId = (Guid)reader["WfTaskDefinitionId"], TaskCode = reader["TaskCode"] as string } }
                    };
                    taskInstances.Add(taskInstance);
                });
            return Page(taskInstances, wfSearchParameter);
        }

        /// <summary>
        /// Keeps runs that have neither a completion nor an expiry time. The search has already
        /// paged, so with paging set a page can hold fewer rows than RecordEnd - RecordStart + 1.
        /// </summary>
        public List<WorkflowTaskInstance> GetActiveTaskInstanceForActor(WfSearchParameter wfSearchParameter)
        {
            return SearchWorkflowTaskInstances(wfSearchParameter).Where(t => t.DateTimeCompleted == null && t.DateTimeExpired == null).ToList();
        }

        /// <summary>
        /// Groups all matching task runs by the text of their instance id, ignoring paging.
        /// Instances without a matching run get no key.
        /// </summary>
        public Dictionary<string, List<WorkflowTaskInstance>> GetWorkFlowTaskInstancesForWorkFlowInstances(WfSearchParameter wfSearchParameter)
        {
            return SearchWorkflowTaskInstances(CopyWithoutPaging(wfSearchParameter)).GroupBy(t => t.WorkFlowInstanceId.ToString()).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// Returns each task run's execution status history, oldest first; ReadTaskRunValues
        /// decides which ids are queried.
        /// </summary>
        public Dictionary<string, List<string>> GetWorkFlowTaskInstancesExecutionStatus(WfSearchParameter wfSearchParameter)
        {
            return ReadTaskRunValues("SELECT ExecutionStatus FROM WFInstanceTaskRunExecutionAudit WHERE WfInstanceTaskRunId = @id AND Status = 1 ORDER BY DateTime", wfSearchParameter);
        }

        /// <summary>
        /// Returns each task run's recorded outcomes, oldest first, for the same ids as the status
        /// history.
        /// </summary>
        public Dictionary<string, List<string>> GetWorkFlowTaskInstancesOutcomes(WfSearchParameter wfSearchParameter)
        {
            return ReadTaskRunValues("SELECT Outcome FROM WFInstanceTaskRunOutcomes WHERE WfInstanceTaskRunId = @id AND Status = 1 ORDER BY DateTime", wfSearchParameter);
        }

        /// <summary>
        /// Returns the distinct map ids of the actor's active task runs, taken from the same paged
        /// result as GetActiveTaskInstanceForActor. A null MapId can appear once in the list.
        /// </summary>
        public List<string> GetMapIdsForActor(WfSearchParameter wfSearchParameter)
        {
            return GetActiveTaskInstanceForActor(wfSearchParameter).Select(t => t.MapId).Distinct().ToList();
        }

        /// <summary>
        /// Loads each instance separately through WorkFlowInstanceDBRepository. Ids that load as
        /// null are left out, a null list gives an empty dictionary, and a repeated id just
        /// overwrites its own entry.
        /// </summary>
        public Dictionary<string, WorkflowInstance> GetWorkflowInstanceDetails(List<string> instanceIds)
        {
            var details = new Dictionary<string, WorkflowInstance>();
            var instanceDAL = new WorkFlowInstanceDBRepository();
            foreach (string instanceId in instanceIds ?? new List<string>())
            {
                WorkflowInstance instance = instanceDAL.GetWorkflowInstanceById(instanceId);
                if (instance != null)
                {
                    details[instanceId] = instance;
                }
            }
            return details;
        }

        private Dictionary<string, List<string>> ReadTaskRunValues(string query, WfSearchParameter wfSearchParameter)
        {
            var values = new Dictionary<string, List<string>>();
            List<string> taskRunIds = wfSearchParameter.TaskInstanceIds ?? new List<string>();
            if (!string.IsNullOrEmpty(wfSearchParameter.TaskInstanceId))
            {
                taskRunIds = taskRunIds.Concat(new[] { wfSearchParameter.TaskInstanceId }).ToList();
            }
            foreach (string taskRunId in taskRunIds.Distinct())
            {
                var list = new List<string>();
                Execute(query, cmd => cmd.Parameters.AddWithValue("@id", taskRunId), reader => list.Add(reader[0].ToString()));
                values[taskRunId] = list;
            }
            return values;
        }

        /// <summary>
        /// Returns true when either a single actor id or a non-empty actor list is set; this
        /// decides whether the A alias is joined.
        /// </summary>
        private static bool HasActor(WfSearchParameter p)
        {
            return !string.IsNullOrEmpty(p.ActorId) || (p.ActorIds != null && p.ActorIds.Count > 0);
        }

        /// <summary>
        /// Joins task runs (R) when any task or actor filter is set, and also joins actors (A) when
        /// an actor filter is set. Without these joins, the R and A conditions from InstanceFilter
        /// would name unknown aliases. With no such filter, the instance search stays at one row
        /// per instance.
        /// </summary>
        private static string TaskJoin(WfSearchParameter p)
        {
            bool byTask = !string.IsNullOrEmpty(p.TaskCode) || (p.TaskCodes != null && p.TaskCodes.Count > 0) || !string.IsNullOrEmpty(p.TaskCurrentExecutionStatus)
                || (p.TaskCurrentExecutionStatusDetails != null && p.TaskCurrentExecutionStatusDetails.Count > 0) || !string.IsNullOrEmpty(p.TaskInstanceId)
                || (p.TaskInstanceIds != null && p.TaskInstanceIds.Count > 0) || HasActor(p);
            return !byTask ? string.Empty : "INNER JOIN WFInstanceTaskRun R ON R.WfInstanceId = I.WfInstanceId " +
                (HasActor(p) ? "INNER JOIN WFTaskActor A ON A.WfInstanceTaskRunId = R.WfInstanceTaskRunId AND A.Status = 1 " : string.Empty);
        }

        /// <summary>
        /// The WHERE clause of a search: each value the parameter sets becomes one condition with
        /// its own SQL parameters.
        /// </summary>
        private static string InstanceFilter(WfSearchParameter p, List<SqlParameter> parameters)
        {
            // Only instances with Status 1 are searched. This condition is always present, so the
            // clause is never empty.
            var conditions = new List<string> { "I.Status = 1" };
            AddCondition(conditions, parameters, "D.WfId", p.WFId, null);
            AddCondition(conditions, parameters, "W.Name", p.WFName, null);
            AddCondition(conditions, parameters, "I.MapId", p.MapId, p.MapIds);
            AddCondition(conditions, parameters, "I.InstanceStatus", p.WFInstanceStatus, p.WFInstanceStatusDetails);
            AddCondition(conditions, parameters, "I.WfInstanceId", p.WFInstanceId, p.WFInstanceIds);
            AddCondition(conditions, parameters, "I.TenantId", p.TenantId, null);
            AddCondition(conditions, parameters, "R.TaskCode", p.TaskCode, p.TaskCodes);
            AddCondition(conditions, parameters, "R.CurrentExecutionStatus", p.TaskCurrentExecutionStatus, p.TaskCurrentExecutionStatusDetails);
            AddCondition(conditions, parameters, "R.WfInstanceTaskRunId", p.TaskInstanceId, p.TaskInstanceIds);
            AddCondition(conditions, parameters, "A.ActorId", p.ActorId, p.ActorIds);
            // Prefix match: "%" is appended to the value itself. The name is taken after Add, so
            // with three parameters already present it becomes @p3.
            if (!string.IsNullOrEmpty(p.StartsWithMapId))
            {
                parameters.Add(new SqlParameter("@p" + parameters.Count, p.StartsWithMapId + "%"));
                conditions.Add("I.MapId LIKE @p" + (parameters.Count - 1));
            }
            return " WHERE " + string.Join(" AND ", conditions);
        }

        private static void AddCondition(List<string> conditions, List<SqlParameter> parameters, string column, string value, List<string> values)
        {
            List<string> all = (values ?? new List<string>()).Concat(string.IsNullOrEmpty(value) ? new string[0] : new[] { value }).Distinct().ToList();
            if (all.Count == 0)
            {
                return;
            }
            var names = new List<string>();
            foreach (string item in all)
            {
                string name = "@p" + parameters.Count;
                parameters.Add(new SqlParameter(name, item));
                names.Add(name);
            }
            conditions.Add(column + " IN (" + string.Join(", ", names) + ")");
        }

        /// <summary>
        /// Pages in memory with 1-based, inclusive bounds, and RecordEnd of 0 or less returns every
        /// row. RecordStart 11 with RecordEnd 20 skips 10 rows and takes 10, and RecordStart 0
        /// counts as 1. A RecordEnd below the start makes Take return nothing.
        /// </summary>
        private static List<T> Page<T>(List<T> rows, WfSearchParameter p)
        {
            if (p.RecordEnd <= 0)
            {
                return rows;
            }
            int start = Math.Max(p.RecordStart, 1);
            return rows.Skip(start - 1).Take(p.RecordEnd - start + 1).ToList();
        }

        /// <summary>
        /// Makes a shallow copy through the protected MemberwiseClone, reached by reflection, so
        /// the caller's paging stays untouched. List members such as MapIds are shared with the
        /// original, not copied.
        /// </summary>
        private static WfSearchParameter CopyWithoutPaging(WfSearchParameter p)
        {
            var copy = (WfSearchParameter)p.GetType().GetMethod("MemberwiseClone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(p, null);
            // With both bounds at zero, Page returns every row.
            copy.RecordStart = 0;
            copy.RecordEnd = 0;
            return copy;
        }

        /// <summary>
        /// Holds the parameters shared by insert and update. The id is passed separately so that an
        /// insert can use a newly created Guid; null description, tenant and finder type are sent
        /// as NULL.
        /// </summary>
        private static void AddWorkflowParameters(SqlCommand cmd, WorkflowModel workflowModel, Guid id)
        {
            cmd.Parameters.AddWithValue("@wfId", id);
            cmd.Parameters.AddWithValue("@name", workflowModel.Name);
            cmd.Parameters.AddWithValue("@description", (object)workflowModel.Description ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@tenantId", (object)workflowModel.TenantId ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@activeVersion", workflowModel.ActiveVersion);
            cmd.Parameters.AddWithValue("@finderType", (object)workflowModel.WFInputFinderType ?? DBNull.Value);
            cmd.Parameters.AddWithValue("@user", (object)UserIdentity.UserId ?? DBNull.Value);
        }

        /// <summary>
        /// Maps each row to a WorkflowModel: a NULL ActiveVersion reads as 0 and NULL strings read
        /// as null.
        /// </summary>
        private static List<WorkflowModel> ReadWorkflows(string query, Action<SqlCommand> addParameters)
        {
            var workflows = new List<WorkflowModel>();
            Execute(query, addParameters, reader => workflows.Add(new WorkflowModel
            {
                Id = (Guid)reader["WfId"],
                Name = reader["Name"] as string,
                Description = reader["Description"] as string,
                TenantId = reader["TenantId"] as string,
                ActiveVersion = reader["ActiveVersion"] == DBNull.Value ? 0 : Convert.ToInt32(reader["ActiveVersion"]),
                WFInputFinderType = reader["WFInputFinderType"] as string
            }));
            return workflows;
        }

        /// <summary>
        /// The only database entry point of this class; a null readRow runs the command as a
        /// non-query.
        /// </summary>
        private static void Execute(string query, Action<SqlCommand> addParameters, Action<IDataReader> readRow)
        {
            WorkflowDbHelper.Execute(query, addParameters, readRow);
        }
    }
}

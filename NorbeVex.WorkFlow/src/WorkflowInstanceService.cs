#region namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.WorkFlow.SqlDAL;
using NorbeVex.WorkFlow.Service;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
#endregion

namespace NorbeVex.WorkFlow
{
    [Serializable]
    public class WorkflowInstanceService
    {
        /// <summary>
        /// Gets the work flow input.
        /// </summary>
        /// <value>
        /// The work flow input.
        /// </value>
        public IWorkflowInput workFlowInput
        {
            get
            {
                // Returns null until an instance is loaded or created.
                if (Instance == null)
                {
                    return null;
                }

                return Instance.WorkflowInput;
            }
        }

        /// <summary>
        /// Gets or sets the workflow instance Id.
        /// </summary>
        /// <value>The workflow instance id.</value>
        public string InstanceId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the workflow is completed.
        /// </summary>
        /// <value><c>true</c> if this instance is completed; otherwise, <c>false</c>.</value>
        public bool IsCompleted
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the definition.
        /// </summary>
        /// <value>The definition.</value>
        public WorkflowDefinition Definition
        {
            get
            {
                // Returns null while no instance is loaded.
                if (Instance == null)
                {
                    return null;
                }

                return Instance.WorkflowDefinition;
            }
        }

        /// <summary>
        /// Gets or sets the instance.
        /// </summary>
        /// <value>The instance.</value>
        [DataMember]
        public WorkflowInstance Instance { get; set; }

        /// <summary>
        /// Gets or sets the repository.
        /// </summary>
        /// <value>The repository.</value>
        [DataMember]
        public BatchRepository Repository { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        /// <value>The user id.</value>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowInstanceService"/> class.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="input">The input.</param>
        /// <param name="batchRepository">The batch repository.</param>
        private WorkflowInstanceService(string instanceId, IWorkflowInput input, BatchRepository batchRepository)
        {
            InstanceId = instanceId;

            // A null repository leaves Repository as it was, which is null on a new object.
            if (batchRepository != null)
            {
                Repository = batchRepository;
            }


            // Loads by id through the repository, if one was given. The routed tasks are loaded
            // separately and then merged with the instance's own task lists in Initialize.
            IWorkFlowInstanceDAL wfInstanceDAL = (IWorkFlowInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowInstanceDAL));

            wfInstanceDAL.Repository = Repository;

            // UserId always comes from the current identity here, because this path takes no user.
            Instance = wfInstanceDAL.GetWorkflowInstanceById(InstanceId);
            UserId = UserIdentity.UserId;
            if (Instance != null)
            {
                if (input != null)
                {
                    Instance.WorkflowInput = input;
                }

                IWorkFlowTaskInstanceDAL taskInstanceServ = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));

                taskInstanceServ.Repository = Repository;
                Instance.RoutedTasks = taskInstanceServ.GetWorkFlowTaskInstancesByWorkflowInstanceId(InstanceId);

            }
            else
            {
                // An unknown id fails with a WorkFlowException rather than returning null.
                throw new WorkFlowException(string.Format("Invalid workflow instance id. Instance Id : {0}", InstanceId));
            }

            Initialize();

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowInstanceService"/> class.
        /// </summary>
        /// <param name="wfInstance">The workflow instance.</param>
        /// <param name="input">The input.</param>
        /// <param name="batchRepository">The batch repository.</param>
        private WorkflowInstanceService(WorkflowInstance wfInstance, IWorkflowInput input, BatchRepository batchRepository)
            : this(wfInstance, input, batchRepository, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowInstanceService"/> class.
        /// </summary>
        /// <param name="wfInstance">The workflow instance.</param>
        /// <param name="input">The input.</param>
        private WorkflowInstanceService(WorkflowInstance wfInstance, IWorkflowInput input, BatchRepository batchRepository, string userId)
        {
            Instance = wfInstance;
            if (input != null)
            {
                Instance.WorkflowInput = input;
            }

            // wfInstance must not be null, or the id read above fails.
            InstanceId = wfInstance.Id.ToString();

            if (batchRepository != null)
            {
                Repository = batchRepository;
            }

            // An empty or whitespace user falls back to the current identity.
            UserId = string.IsNullOrWhiteSpace(userId) ? UserIdentity.UserId : userId;

            Initialize();
        }

        #region Static methods for construction

        /// <summary>
        /// Creates a new instance of workflow instance service.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="mapId">The map id.</param>
        /// <param name="input">The input.</param>
        /// <param name="userId">User who started the instance</param>
        /// <returns>Workflow instance serivce for the given tenantId and workflowId.</returns>
        public static WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, string userId)
        {
            return CreateInstance(tenantId, workflowId, mapId, input, null, userId, string.Empty);
        }

        /// <summary>
        /// Creates a new instance of workflow instance service.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="mapId">The map id.</param>
        /// <param name="input">The input.</param>
        /// <param name="batchRepository">Batch repository</param>
        /// <param name="userId">User who started the instance</param>
        /// <returns>Workflow instance serivce for the given tenantId and workflowId.</returns>
        public static WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, BatchRepository batchRepository, string userId)
        {
            return CreateInstance(tenantId, workflowId, mapId, input, batchRepository, userId, string.Empty);
        }

        /// <summary>
        /// Creates a new instance of workflow instance service.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="mapId">The map id.</param>
        /// <param name="input">The input.</param>
        /// <param name="batchRepository">Batch repository</param>
        /// <param name="userId">User who started the instance</param>
        /// <param name="filterId">The filterId.</param>
        /// <returns>Workflow instance serivce for the given tenantId and workflowId.</returns>
        public static WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, BatchRepository batchRepository, string userId, string filterId)
        {
            // All four ids are required. The filter id may be empty.
            Guard.NullOrEmpty("tenantId", tenantId, false);
            Guard.NullOrEmpty("userId", userId, false);
            Guard.NullOrEmpty("workflowId", workflowId, false);
            Guard.NullOrEmpty("mapId", mapId, false);

            try
            {
                WorkflowInstance wInstance = new WorkflowInstance();
                wInstance.TenantId = tenantId;
                // New instances start as "Created", and Start later moves them to "Started".
                wInstance.Status = "Created";
                wInstance.MapId = mapId;

                WorkflowDefinitionService wDefinitionService = new WorkflowDefinitionService();
                wInstance.WorkflowDefinition = wDefinitionService.GetWorkflowDefinition(workflowId, tenantId, filterId);

                if (wInstance.WorkflowDefinition == null)
                {
                    throw new WorkFlowException("Workflow definition is not found for the given workflow.");
                }
                wInstance.DefinitionId = wInstance.WorkflowDefinition.DefinitionId;


                IWorkFlowInstanceDAL wInstanceDAL = (IWorkFlowInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowInstanceDAL));

                wInstanceDAL.Repository = batchRepository;

                wInstance.CreatedBy = userId;
                // Both created time and updated time use the database clock, so timestamps agree
                // with rows written elsewhere.
                wInstance.CreatedOn = DateTimeHelper.GetDatabaseDateTime();

                wInstance.Id = wInstanceDAL.CreateWorkflowInstance(wInstance);
                // An empty Guid from the data layer means the insert did not happen, so it is
                // treated as a failure.
                if (wInstance.Id.Equals(Guid.Empty))
                {
                    throw new WorkFlowException(string.Format("Exception while creating new instance. WorkflowId : {0}, TenantId : {1}", workflowId, tenantId));
                }

                return new WorkflowInstanceService(wInstance, input, batchRepository, userId);
            }
            catch (System.Data.Common.DbException exp)
            {
                throw new WorkFlowException(string.Format("Exception while creating new instance. WorkflowId : {0}, TenantId : {1}", workflowId, tenantId), exp);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <returns>Workflow instance for the given instance id.</returns>
        public static WorkflowInstanceService GetInstance(Guid instanceId, IWorkflowInput input)
        {
            try
            {
                return new WorkflowInstanceService(instanceId.ToString(), input, null);
            }
            catch (System.Data.Common.DbException exp)
            {
                throw new WorkFlowException("Exception while getting workflow instance service.", exp);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="batchRepository">The batch repository.</param>
        /// <returns>
        /// Workflow instance for the given instance id.
        /// </returns>
        public static WorkflowInstanceService GetInstance(Guid instanceId, IWorkflowInput input, BatchRepository batchRepository)
        {
            try
            {
                return new WorkflowInstanceService(instanceId.ToString(), input, batchRepository);
            }
            catch (System.Data.Common.DbException exp)
            {
                throw new WorkFlowException("Exception while getting workflow instance service.", exp);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <returns></returns>
        public static WorkflowInstanceService GetInstance(string mapId, IWorkflowInput input)
        {
            try
            {
                // This overload uses no repository, so the lookup runs outside any batch.
                string instanceId = ((IWorkFlowInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowInstanceDAL))).GetActiveWorkflowInstanceIdForMapId(mapId);

                // With no active instance for the map, this returns null instead of throwing.
                if (string.IsNullOrEmpty(instanceId))
                {
                    return null;
                }
                return new WorkflowInstanceService(instanceId, input, null);
            }
            catch (System.Data.Common.DbException exp)
            {
                throw new WorkFlowException("Exception while getting workflow instance service.", exp);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="wfId">The workflow Id.</param>
        /// <param name="input">The input workflow data.</param>
        /// <returns></returns>
        public static WorkflowInstanceService GetInstance(string mapId, string wfId, IWorkflowInput input)
        {
            try
            {
                string instanceId = ((IWorkFlowInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowInstanceDAL))).GetActiveWorkflowInstanceIdForMapIdAndWfId(mapId, wfId);

                // With no active instance for the map and workflow pair, this returns null.
                if (string.IsNullOrEmpty(instanceId))
                {
                    return null;
                }
                return new WorkflowInstanceService(instanceId, input, null);
            }
            catch (System.Data.Common.DbException exp)
            {
                throw new WorkFlowException("Exception while getting workflow instance service.", exp);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="batchRepository">The batch repository.</param>
        /// <returns>
        /// Workflow instance for the given map id.
        /// </returns>
        public static WorkflowInstanceService GetInstance(string mapId, IWorkflowInput input, BatchRepository batchRepository)
        {
            try
            {
                IWorkFlowInstanceDAL wInstanceDAL = (IWorkFlowInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowInstanceDAL));

                wInstanceDAL.Repository = batchRepository;
                string instanceId = wInstanceDAL.GetActiveWorkflowInstanceIdForMapId(mapId);

                // With no active instance for the map, this returns null instead of throwing.
                if (string.IsNullOrEmpty(instanceId))
                {
                    return null;
                }
                return new WorkflowInstanceService(instanceId, input, batchRepository);
            }
            catch (System.Data.Common.DbException exp)
            {
                throw new WorkFlowException("Exception while getting workflow instance service.", exp);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="wfId">The workflow Id.</param>
        /// <param name="input">The input workflow data.</param>
        /// <param name="batchRepository">The batch repository.</param>
        /// <returns>
        /// Workflow instance for the given map id.
        /// </returns>
        public static WorkflowInstanceService GetInstance(string mapId, string wfId, IWorkflowInput input, BatchRepository batchRepository)
        {
            try
            {
                IWorkFlowInstanceDAL wInstanceDAL = (IWorkFlowInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowInstanceDAL));

                wInstanceDAL.Repository = batchRepository;
                string instanceId = wInstanceDAL.GetActiveWorkflowInstanceIdForMapIdAndWfId(mapId, wfId);

                // With no active instance for the map and workflow pair, this returns null.
                if (string.IsNullOrEmpty(instanceId))
                {
                    return null;
                }
                return new WorkflowInstanceService(instanceId, input, batchRepository);
            }
            catch (System.Data.Common.DbException exp)
            {
                throw new WorkFlowException("Exception while getting workflow instance service.", exp);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="wfInstance">The workflow instance.</param>
        /// <param name="input">The input.</param>
        /// <param name="batchRepository">The batch repository.</param>
        /// <returns></returns>
        public static WorkflowInstanceService GetInstance(WorkflowInstance wfInstance, IWorkflowInput input, BatchRepository batchRepository)
        {
            try
            {
                return new WorkflowInstanceService(wfInstance, input, batchRepository);
            }
            catch (System.Data.Common.DbException exp)
            {
                throw new WorkFlowException("Exception while getting workflow instance service.", exp);
            }
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="wfInstance">The wf instance.</param>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static WorkflowInstanceService GetInstance(WorkflowInstance wfInstance, IWorkflowInput input)
        {
            try
            {
                return new WorkflowInstanceService(wfInstance, input, null);
            }
            catch (System.Data.Common.DbException exp)
            {
                throw new WorkFlowException("Exception while getting workflow instance service.", exp);
            }
        }

        #endregion

        #region Instance methods

        /// <summary>
        /// Gets the active task instance service.
        /// </summary>
        /// <param name="taskCode">The task.</param>
        /// <param name="taskActor">The task actor.</param>
        /// <returns>Returns task instance service for the given task code.</returns>
        public WorkflowTaskInstanceService GetActiveTaskInstanceService(string taskCode, ITaskActor taskActor)
        {
            // Status is checked with Contains, so any status text that includes "Completed" or
            // "Expired" counts as closed. Only the first open match for the code is considered. A
            // match is returned only for a manual task whose assigned actors include the given
            // user, so a null actor or an auto task always yields null.
            WorkflowTaskInstance taskInstance = Instance.RoutedTasks.Where(taskInstanceDetail => taskInstanceDetail.Task.TaskDefinition.TaskCode.Equals(taskCode) &&
                                                                          !taskInstanceDetail.ExecutionStatus.Contains("Completed") &&
                                                                          !taskInstanceDetail.ExecutionStatus.Contains("Expired")).FirstOrDefault();

            if (taskInstance == null)
            {
                return null;
            }

            if (taskActor != null && taskInstance is ManualWorkflowTaskInstance)
            {
                WorkflowTaskActorService wfTaskActorService = new WorkflowTaskActorService(Repository);
                List<ITaskActor> taskActors = wfTaskActorService.GetTaskActors(taskInstance.Id.ToString());

                if (taskActors != null && taskActors.Count > 0 && taskActors.Count(tActor => tActor.UserId.Equals(taskActor.UserId)) > 0)
                {
                    return new WorkflowTaskInstanceService(this, taskInstance, taskActor);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the active task instance service.
        /// </summary>
        /// <param name="taskActor">The task actor.</param>
        /// <returns>Returns task instance services for the given task actor.</returns>
        public List<WorkflowTaskInstanceService> GetActiveTaskInstanceService(ITaskActor taskActor)
        {
            List<WorkflowTaskInstanceService> result = new List<WorkflowTaskInstanceService>();

            List<IWorkflowItemDefinition> taskDefinitions = Instance.WorkflowDefinition.WorkflowItemDefinitions.Where(itemDefinition => itemDefinition is ManualTaskDefinition).ToList();

            //Get active tasks for the given task actor

            WorkflowTaskActorService wfTaskActorService = new WorkflowTaskActorService(Repository);
            foreach (ManualTaskDefinition taskDefinition in taskDefinitions)
            {
                // Like the lookups by code, this one excludes completed and expired tasks. The cast
                // throws if the matched routed task is not a manual instance.
                ManualWorkflowTaskInstance taskInstance = (ManualWorkflowTaskInstance)Instance.RoutedTasks.Where(taskInstanceDetail => taskInstanceDetail.Task.TaskDefinition.TaskId == taskDefinition.TaskId &&
                                                                              !taskInstanceDetail.ExecutionStatus.Contains("Completed") && !taskInstanceDetail.ExecutionStatus.Contains("Expired")).FirstOrDefault();
                if (taskInstance != null)
                {
                    // Eligibility here comes from the definition's actor rule for the tenant, not
                    // from actors stored on the task instance. taskActor must not be null.
                    List<ITaskActor> taskActors = wfTaskActorService.GetTaskActors(taskDefinition.ActorDefinition, Instance.TenantId);

                    if (taskActors != null && taskActors.Count >= 1)
                    {
                        if (taskActors.Count(tActor => tActor.UserId.Equals(taskActor.UserId)) > 0)
                        {
                            WorkflowTaskInstanceService taskInstanceService = new WorkflowTaskInstanceService(this, taskInstance, taskActor);
                            result.Add(taskInstanceService);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the active task instance service.
        /// </summary>
        /// <param name="taskCode">The task.</param>
        /// <returns>Returns task instance service for the given task code.</returns>
        public List<WorkflowTaskInstanceService> GetActiveTaskInstanceService(string taskCode)
        {
            List<WorkflowTaskInstanceService> result = new List<WorkflowTaskInstanceService>();

            // Lookup by code considers manual tasks only, and no actor check is made. The returned
            // services carry no actor.
            List<IWorkflowItemDefinition> taskDefinitions = Instance.WorkflowDefinition.WorkflowItemDefinitions.Where(itemDefinition => (itemDefinition is ManualTaskDefinition && (itemDefinition as ManualTaskDefinition).TaskCode.Equals(taskCode))).ToList();

            foreach (ManualTaskDefinition taskDefinition in taskDefinitions)
            {
                ManualWorkflowTaskInstance taskInstance = (ManualWorkflowTaskInstance)Instance.RoutedTasks.Where(taskInstanceDetail => taskInstanceDetail.Task.TaskDefinition.TaskId == taskDefinition.TaskId &&
                                                                              !taskInstanceDetail.ExecutionStatus.Contains("Completed") && !taskInstanceDetail.ExecutionStatus.Contains("Expired")).FirstOrDefault();

                if (taskInstance != null)
                {
                    WorkflowTaskInstanceService taskInstanceService = new WorkflowTaskInstanceService(this, taskInstance, null);
                    result.Add(taskInstanceService);
                }
            }
            return result;
        }

        /// <summary>
        /// Return task instance for the given task and status
        /// </summary>
        /// <param name="taskCode">The task.</param>
        /// <param name="status">The status.</param>
        /// <returns>Returns task instance service for the given task code.</returns>
        public WorkflowTaskInstanceService GetTaskInstance(string taskCode, string status)
        {
            WorkflowService workflowService = new WorkflowService();
            WfSearchParameter searchParamters = new WfSearchParameter();

            searchParamters.TaskCode = taskCode;
            searchParamters.WFInstanceId = InstanceId;
            searchParamters.TenantId = Definition.TenantId;
            searchParamters.TaskCurrentExecutionStatusDetails = new List<string>() { status };

            List<WorkflowTaskInstance> taskInstances = workflowService.SearchWorkFlowTaskInstance(searchParamters);

            if (taskInstances != null && taskInstances.Count > 0)
            {
                // When several task instances match, only the first one returned by the search is
                // used.
                return new WorkflowTaskInstanceService(this, taskInstances.FirstOrDefault(), null);
            }
            return null;
        }

        /// <summary>
        /// Reevaluates this instance.
        /// </summary>
        public void ReEvaluate()
        {
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            // Start does something only when no task has been routed yet, so calling it again on a
            // running instance does nothing. It expects exactly one StartTaskDefinition. If there
            // is none, the FirstOrDefault cast yields null and reading TaskId throws.
            if (Instance.RoutedTasks == null || Instance.RoutedTasks.Count() == 0)
            {
                // get the start task
                Guid startTaskId = ((TaskDefinition)Instance.WorkflowDefinition.WorkflowItemDefinitions.Where(x => x is StartTaskDefinition).FirstOrDefault()).TaskId;
                if (Instance.RoutedTasks == null)
                {
                    Instance.RoutedTasks = new List<WorkflowTaskInstance>();
                }

                // The status and audit row are saved before the first task starts, so a failure
                // while starting the task still leaves the instance recorded as Started.
                Instance.Status = "Started";
                SaveWorkflowInstanceAudit(Instance);

                // Start the task. The task is local to the instance, not a child task, should not have a parent task id.
                StartTask(startTaskId);
            }
        }

        /// <summary>
        /// Terminates this instance.
        /// </summary>
        public void Terminate()
        {
        }

        /// <summary>
        /// Suspends this instance.
        /// </summary>
        public void Suspend()
        {
            Instance.Status = "Suspended";
            SaveWorkflowInstanceAudit(Instance);

        }

        /// <summary>
        /// Marks completion of the workflow instance.
        /// </summary>
        public void Complete()
        {
            Instance.Status = "Completed";
            SaveWorkflowInstanceAudit(Instance);
        }

        /// <summary>
        /// Pauses this instance.
        /// </summary>
        public void Pause()
        {
        }

        /// <summary>
        /// Resumes this instance.
        /// </summary>
        public void Resume()
        {
        }

        /// <summary>
        /// Commits this instance.
        /// </summary>
        public void Commit()
        {
            IWorkFlowInstanceDAL wInstanceDAL = (IWorkFlowInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowInstanceDAL));

            wInstanceDAL.Repository = Repository;

            // Same fallback as in the audit save: with no user set, the current identity is
            // recorded as the updater.
            Instance.UpdatedBy = string.IsNullOrEmpty(UserId) ? UserIdentity.UserId : UserId;
            Instance.UpdatedOn = DateTimeHelper.GetDatabaseDateTime();

            wInstanceDAL.SaveWorkflowInstance(Instance);
        }

        /// <summary>
        /// Tasks the routed.
        /// </summary>
        /// <param name="taskIds">The task ids.</param>
        public void TaskRouted(List<Guid> taskIds, Guid? routingTaskInstanceId)
        {
            // Starts each target in list order, and each one commits on its own. All of them get
            // the same routing parent.
            foreach (Guid taskId in taskIds)
            {
                StartTask(taskId, routingTaskInstanceId);
            }
        }

        /// <summary>
        /// Changes the outcomes.
        /// </summary>
        /// <param name="taskCode">The task code.</param>
        /// <param name="outcomes">The outcomes.</param>
        public void ChangeTaskOutcomes(string taskCode, string[] outcomes)
        {
            // Exact-status filter on top of the Contains filter already applied by the lookup.
            // When no open task has this code, nothing changes.
            WorkflowTaskInstanceService taskInstanceService = GetActiveTaskInstanceService(taskCode).Where(x => !x.TaskInstance.CurrentExecutionStatus.Equals("Completed") && !x.TaskInstance.CurrentExecutionStatus.Equals("Expired")).FirstOrDefault();

            if (taskInstanceService != null)
            {
                // A null outcomes array is passed on as a null list, not as an empty one.
                List<string> outcomesList = outcomes != null ? outcomes.ToList() : null;
                taskInstanceService.ChangeTaskOutcomes(taskInstanceService.TaskInstance.Task.TaskId.ToString(), outcomesList);
            }
        }

        /// <summary>
        /// Invoked when task output is changed.
        /// </summary>
        /// <param name="taskInstanceService">Task instance service.</param>
        public void TaskOutputChanged(WorkflowTaskInstanceService taskInstanceService)
        {
            // Reaching a close task ends the whole instance, whatever the task's own status, and
            // routing is skipped.
            if (taskInstanceService.TaskInstance.Task.TaskDefinition is CloseTaskDefinition)
            {
                Complete();
                return;
            }

            // Only these three final statuses trigger routing, and they are compared exactly,
            // including letter case.
            if (taskInstanceService.TaskInstance.CurrentExecutionStatus == "Completed" ||
                taskInstanceService.TaskInstance.CurrentExecutionStatus == "Expired" || taskInstanceService.TaskInstance.CurrentExecutionStatus == "Skipped")
            {
                // A router is picked only when the finished task appears in the input ids of the
                // router's first routing condition. Inputs listed only in later conditions are not
                // matched. A router with no conditions makes indexing [0] throw.
                List<TaskRouterDefinition> routerDefinitions = Instance.WorkflowDefinition.WorkflowItemDefinitions.Where(a => (a is TaskRouterDefinition) && ((TaskRouterDefinition)a).RoutingTable.RoutingConditions[0].InputTaskIds.Contains(taskInstanceService.TaskInstance.Task.TaskDefinition.TaskId)).ToList<IWorkflowItemDefinition>().Cast<TaskRouterDefinition>().ToList();

                foreach (TaskRouterDefinition routerDefinition in routerDefinitions)
                {
                    WorkflowTaskRouter taskRouter = null;
                    // IfElse routers get their own router type. Every other router type uses the
                    // base router.
                    if (routerDefinition.RouterType.Equals(RouterType.IfElse))
                    {
                        taskRouter = new IfElseWorkflowTaskRouter();
                    }
                    else
                    {
                        taskRouter = new WorkflowTaskRouter();
                    }

                    taskRouter.Definition = routerDefinition;
                    taskRouter.RoutingTable = routerDefinition.RoutingTable;

                    WorkflowRoutingService routingService = new WorkflowRoutingService(this);
                    routingService.RaiseTaskOutputChangedEvent(taskInstanceService.TaskInstance, taskRouter);
                }
            }
        }

        /// <summary>
        /// Saves the workflow instance audit.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        private void SaveWorkflowInstanceAudit(WorkflowInstance workflowInstance)
        {
            DateTime currentServerTime = DateTimeHelper.GetDatabaseDateTime();
            IWorkFlowInstanceDAL wInstanceDAL = (IWorkFlowInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowInstanceDAL));

            wInstanceDAL.Repository = Repository;

            // Falls back to the current identity when no user was set for this service.
            workflowInstance.UpdatedBy = string.IsNullOrEmpty(UserId) ? UserIdentity.UserId : UserId;
            workflowInstance.UpdatedOn = currentServerTime;

            // Saves the instance held by this service and then the audit of the argument. Every
            // caller passes Instance, so both calls write the same object.
            wInstanceDAL.SaveWorkflowInstance(Instance);
            wInstanceDAL.SaveWorkflowInstanceAudit(workflowInstance);
        }

        /// <summary>
        /// Starts task with the given task id as parent
        /// </summary>
        /// <param name="taskId">The task id.</param>
        private void StartTask(Guid taskId, Guid? routingTaskInstanceId = null)
        {
            WorkflowTaskInstance taskInstance = null;
            // If taskId matches no task definition, taskDef is null and a plain
            // WorkflowTaskInstance is created with a null TaskDefinition.
            TaskDefinition taskDef = (TaskDefinition)Instance.WorkflowDefinition.WorkflowItemDefinitions.Where(itemDef => itemDef is TaskDefinition && ((TaskDefinition)itemDef).TaskId.Equals(taskId)).FirstOrDefault();

            // taskInstance was set to null just above, so this branch always runs and every call
            // creates a new task instance.
            if (taskInstance == null)
            {
                if (taskDef is AutoTaskDefinition)
                {
                    // The new task's order number is one past the number already routed. For
                    // example, with 3 routed tasks the new one gets 4. Since the list may hold
                    // duplicates after Initialize, the number follows the list size rather than
                    // the count of distinct tasks.
                    taskInstance = new AutoWorkflowTaskInstance(Guid.NewGuid(), Instance.RoutedTasks.Count() + 1);
                }
                else if (taskDef is ManualTaskDefinition)
                {
                    taskInstance = new ManualWorkflowTaskInstance(Guid.NewGuid(), Instance.RoutedTasks.Count() + 1);
                }
                else
                {
                    taskInstance = new WorkflowTaskInstance(Guid.NewGuid(), Instance.RoutedTasks.Count + 1);
                }

                taskInstance.Task = new WorkflowTask();
                taskInstance.WorkFlowInstanceId = new Guid(InstanceId);

                taskInstance.Task.TaskDefinition = taskDef;

                // A null or empty routing id leaves RoutingTaskInstanceId unset. Start passes
                // neither, because the start task is not routed from another task.
                if (routingTaskInstanceId.HasValue)
                {
                    if (!routingTaskInstanceId.Value.Equals(Guid.Empty))
                    {
                        taskInstance.RoutingTaskInstanceId = routingTaskInstanceId.Value;
                    }
                }

                //RoutedTasks is updated with the newly started task instance

                Instance.RoutedTasks.Add(taskInstance);
            }
            if (Instance.StartedTasks == null)
            {
                Instance.StartedTasks = new List<WorkflowTaskInstance>();
            }

            // The task goes into both RoutedTasks and StartedTasks. The order matters: the task is
            // added before StartTask and Commit run, so anything those steps read through this
            // service already sees the new task.
            Instance.StartedTasks.Add(taskInstance);
            WorkflowTaskInstanceService taskInstanceService = new WorkflowTaskInstanceService(this, taskInstance, null);

            // The current workflow input is passed as the only start argument, and it may be null
            // when the instance has no input.
            taskInstanceService.StartTask(new object[] { workFlowInput });

            taskInstanceService.Commit();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Merges the started, completed and active lists into RoutedTasks. A task held in more
            // than one of these lists, or already in RoutedTasks, is added again, so duplicates
            // are possible.
            if (Instance.RoutedTasks == null)
            {
                Instance.RoutedTasks = new List<WorkflowTaskInstance>();
            }
            if (Instance.StartedTasks != null && Instance.StartedTasks.Count > 0)
            {
                Instance.RoutedTasks.AddRange(Instance.StartedTasks);
            }
            if (Instance.CompletedTasks != null && Instance.CompletedTasks.Count > 0)
            {
                Instance.RoutedTasks.AddRange(Instance.CompletedTasks);
            }
            if (Instance.ActiveTasks != null && Instance.ActiveTasks.Count > 0)
            {
                Instance.RoutedTasks.AddRange(Instance.ActiveTasks);
            }

            // A loaded instance may come back without its definition, so the definition is fetched
            // by DefinitionId. This must run before the fill step below, which looks up task
            // definitions through Definition.
            if (Instance.WorkflowDefinition == null)
            {
                WorkflowDefinitionService wDefinitionService = new WorkflowDefinitionService();
                Instance.WorkflowDefinition = wDefinitionService.GetWorkflowDefinition(Instance.DefinitionId.ToString());
            }

            // Must come last, because it needs both the merged task list and the definition.
            Instance.RoutedTasks = FillWorkFlowInstanceRoutedTasks(Instance.RoutedTasks);
        }

        private List<WorkflowTaskInstance> FillWorkFlowInstanceRoutedTasks(List<WorkflowTaskInstance> routedTasks)
        {
            // Rebuilds every routed task as the concrete subclass its definition calls for (auto,
            // manual or plain), so later "is ManualWorkflowTaskInstance" checks and casts work on
            // loaded data. Each rebuilt task gets order 1 in its constructor, and ExecutionOrder
            // is then copied from the stored task. The Task object is shared with the stored task
            // rather than copied, and its TaskDefinition is replaced in place.
            List<WorkflowTaskInstance> modifiedTaskInstance = new List<WorkflowTaskInstance>();
            foreach (WorkflowTaskInstance tInstance in routedTasks)
            {
                WorkflowTaskInstance taskInstance = null;
                // Matches on Task.TaskId against the definitions of this instance. If no
                // definition matches, taskDef is null and the task falls through to the plain
                // WorkflowTaskInstance branch with a null TaskDefinition.
                TaskDefinition taskDef = (TaskDefinition)Definition.WorkflowItemDefinitions.Where(itemDef => itemDef is TaskDefinition && ((TaskDefinition)itemDef).TaskId.Equals(tInstance.Task.TaskId)).FirstOrDefault();

                if (taskDef is AutoTaskDefinition)
                {
                    taskInstance = new AutoWorkflowTaskInstance(tInstance.Id, 1);
                }
                else if (taskDef is ManualTaskDefinition)
                {
                    taskInstance = new ManualWorkflowTaskInstance(tInstance.Id, 1);
                }
                else
                {
                    taskInstance = new WorkflowTaskInstance(tInstance.Id, 1);
                }

                //Fill data in taskInstance
                taskInstance.Task = tInstance.Task;
                taskInstance.Task.TaskDefinition = taskDef;
                taskInstance.ActorId = tInstance.ActorId;
                taskInstance.CurrentExecutionStatus = tInstance.CurrentExecutionStatus;
                taskInstance.ExecutionStatus = tInstance.ExecutionStatus;
                taskInstance.ExecutionOrder = tInstance.ExecutionOrder;
                taskInstance.MapId = tInstance.MapId;
                taskInstance.OutComes = tInstance.OutComes;
                taskInstance.PreviousExecutionStatus = tInstance.PreviousExecutionStatus;
                taskInstance.DateTimeCompleted = tInstance.DateTimeCompleted;
                taskInstance.DateTimeExpired = tInstance.DateTimeExpired;
                taskInstance.StartTime = tInstance.StartTime;
                taskInstance.DateTimeUpdated = tInstance.DateTimeUpdated;
                taskInstance.WFId = tInstance.WFId;
                taskInstance.WorkFlowDefinitionId = tInstance.WorkFlowDefinitionId;
                modifiedTaskInstance.Add(taskInstance);
            }
            return modifiedTaskInstance;
        }
        #endregion
    }
}

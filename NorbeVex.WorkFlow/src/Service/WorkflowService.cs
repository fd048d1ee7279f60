/*
 * Workflow records are read and written per tenant. Lookups first resolve the tenant to the parent
 * tenant that holds its configuration, then try WorkflowCacheService and fall back to an
 * IWorkflowDAL obtained from DALImplementationFactory. Instance searches take flat rows from the
 * DAL and enrich them in stages: definitions from WorkflowDefinitionService, input and state from
 * instance details, and task instances sorted into routed, started, active and completed lists.
 * Saves and deletes clear both the workflow and definition caches, so later reads go back to the
 * DAL. Most methods rethrow DbException as WorkFlowException, keeping the original as the inner
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Execution;
using NorbeVex.Rules.Utils;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.ServiceContracts.AccessControlManagement;

namespace NorbeVex.WorkFlow.Service
{
    /// <summary>
    /// The class has no fields. State lives only in the caches, the DAL and the models passed in,
    /// so RestartWorkflowStep can create a fresh instance just to call GetWorkflow.
    /// </summary>
    public class WorkflowService : IWorkflowService
    {

        #region Workflow Details

        /// <summary>
        /// Gets the workflow details for the given id
        /// </summary>
        /// <param name="workflowId">Workflow Id</param>
        /// <param name="tenantId">Id of tenant for which the configuration is to be retrieved</param>
        /// <returns>Workflow object</returns>
        public WorkflowModel GetWorkflow(string workflowId, string tenantId)
        {
            Guard.NullOrEmpty("workflowId", workflowId);
            try
            {
                // An empty tenantId skips the tenant service, and the empty string then serves as
                // the tenant key for both the cache and the DAL.
                var parentTenantId = string.IsNullOrEmpty(tenantId)?string.Empty:ServiceLocator.Resolve<ITenantAccessService>().GetParentTenantForConfigurationSettings(tenantId, WorkflowConstants.ModuleConfigurationId);

                // The cache key has three parts: workflow id, parent tenant id and filter. This
                // overload always uses an empty filter, so it never shares entries with filtered
                // lookups.
                var workflow = WorkflowCacheService.GetFromCache(workflowId.ToString(),parentTenantId, string.Empty);
                if (workflow == null)
                {
                    // On a miss, the DAL result is cached under the same three-part key. The next
                    // call with the same id, tenant and filter is then served from the cache.
                    workflow = ((IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL))).GetWorkflow(workflowId,parentTenantId,string.Empty);

                    WorkflowCacheService.AddToCache(workflow,parentTenantId,string.Empty);
                }

                return workflow;
            }
            catch (DbException dbEx)
            {
                // Only DbException is wrapped here. Other exceptions, including those from the
                // tenant service or the cache, propagate unchanged.
                throw new WorkFlowException("Error while fetching Workflow details!", dbEx);
            }
        }

        public WorkflowModel GetWorkflow(string workflowId, string tenantId,string filterId)
        {
            Guard.NullOrEmpty("workflowId", workflowId);
            try
            {
                // Unlike the two-argument overload, this one calls the tenant service even when
                // tenantId is empty.
                var parentTenantId = ServiceLocator.Resolve<ITenantAccessService>().GetParentTenantForConfigurationSettings(tenantId, WorkflowConstants.ModuleConfigurationId);

                // filterId is part of the cache key. A workflow cached under one filter is fetched
                // again from the DAL when requested with a different filter.
                var workflow = WorkflowCacheService.GetFromCache(workflowId.ToString(), parentTenantId, filterId);
                if (workflow == null)
                {
                    workflow = ((IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL))).GetWorkflow(workflowId, parentTenantId, filterId);

                    WorkflowCacheService.AddToCache(workflow, parentTenantId, filterId);
                }

                return workflow;
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow details!", dbEx);
            }
        }

        /// <summary>
        /// Gets the workflow details for the given name
        /// </summary>
        /// <param name="workflowName">Workflow Name</param>
        /// <param name="tenantId">Id of tenant for which the configuration is to be retrieved</param>
        /// <returns>Workflow object</returns>
        public WorkflowModel GetWorkflowByName(string workflowName, string tenantId)
        {
            Guard.NullOrEmpty("workflowId", workflowName);
            try
            {
                // Empty tenant handling matches GetWorkflow: an empty tenantId becomes an empty
                // parent tenant key without calling the tenant service.
                var parentTenantId = string.IsNullOrEmpty(tenantId)? string.Empty:ServiceLocator.Resolve<ITenantAccessService>().GetParentTenantForConfigurationSettings(tenantId, WorkflowConstants.ModuleConfigurationId);

                WorkflowModel workflow = null;
                if (workflow == null)
                {
                    // The lookup by name always reaches the DAL. Nothing is read from or written
                    // to the workflow cache, so each call costs a query.
                    workflow = ((IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL))).GetWorkflowByName(workflowName,parentTenantId,string.Empty);
                }

                return workflow;
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow details!", dbEx);
            }
        }

        /// <summary>
        /// Gets the assigned Workflow(s) for a tenant
        /// </summary>
        /// <param name="tenantId">Id of tenant for which the configuration is to be retrieved</param>
        /// <returns>Workflow object</returns>
        public List<WorkflowModel> GetWorkflows(string tenantId)
        {
            try
            {
                // The tenant service is always called here. The result lists the workflows
                // assigned to the parent tenant, not the child tenant passed in.
                var parentTenantId = ServiceLocator.Resolve<ITenantAccessService>().GetParentTenantForConfigurationSettings(tenantId, WorkflowConstants.ModuleConfigurationId);

                return ((IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL))).GetWorkflows(parentTenantId);
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow details!", dbEx);
            }
        }

        #endregion Workflow Details

        #region Workflow Instance Details

        /// <summary>
        /// Gets the workflow instance for the given inputs
        /// </summary>
        /// <param name="wfSearchParameter">Search Parameters</param>
        /// <returns>List of Workflow Instance</returns>
        public List<WorkflowInstance> SearchWorkFlowInstance(WfSearchParameter wfSearchParameter)
        {
            Guard.Null("wfSearchParameter", wfSearchParameter);
            try
            {
                IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));

                List<WorkflowInstance> wfInstanceList = new List<WorkflowInstance>();
                // The DAL result replaces the empty list created just above, so callers get
                // exactly what the DAL returns.
                wfInstanceList = wfDal.SearchWorkflowInstances(wfSearchParameter);


                // Definition ids are made distinct so each definition is requested once. For
                // example, 10 instances spread over 2 definitions produce a list of 2 ids and one
                // service call.
                List<string> definitionIds = wfInstanceList.Select(x => x.DefinitionId.ToString()).Distinct().ToList();
                WorkflowDefinitionService service = new WorkflowDefinitionService();
                Dictionary<string, WorkflowDefinition> wfDefinitionList =
                service.GetWorkflowDefinitions(definitionIds);
                foreach (WorkflowInstance instance in wfInstanceList)
                {
                    // An instance whose definition id is missing from the returned dictionary, or
                    // a null dictionary, leaves WorkflowDefinition set to null instead of
                    // throwing.
                    instance.WorkflowDefinition = wfDefinitionList == null || !wfDefinitionList.ContainsKey(instance.DefinitionId.ToString()) ? null : wfDefinitionList[instance.DefinitionId.ToString()];
                }
               // WorkflowInput and WFState are copied from the instance detail query after
               // definitions are attached. Task lists are not filled in this shallow search.
               FillWorkflowInstanceDetails(wfInstanceList);
                return wfInstanceList;
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow instance details!", dbEx);
            }
        }

        /// <summary>
        /// Searches the work flow instance deep.
        /// </summary>
        /// <param name="wfSearchParameter">The wf search parameter.</param>
        public List<WorkflowInstance> SearchWorkFlowInstanceDeep(WfSearchParameter wfSearchParameter)
        {
            Guard.Null("wfSearchParameter", wfSearchParameter);
            try
            {
                IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));

                List<WorkflowInstance> result = new List<WorkflowInstance>();

                result = wfDal.SearchWorkflowInstances(wfSearchParameter);
                // A null or empty search result is returned as it is, and no definition or task
                // queries are made.
                if (result != null && result.Count > 0)
                {
                    // Input and state are filled before definitions here, the reverse of
                    // SearchWorkFlowInstance. The two steps touch different properties, so the
                    // order does not change the result.
                    FillWorkflowInstanceDetails(result);

                    List<string> definitionIds = result.Select(x => x.DefinitionId.ToString()).Distinct().ToList();
                    WorkflowDefinitionService service = new WorkflowDefinitionService();
                    Dictionary<string, WorkflowDefinition> wfDefinitionList =
                    service.GetWorkflowDefinitions(definitionIds);
                    foreach (WorkflowInstance instance in result)
                    {
                        instance.WorkflowDefinition = wfDefinitionList == null || !wfDefinitionList.ContainsKey(instance.DefinitionId.ToString()) ? null : wfDefinitionList[instance.DefinitionId.ToString()];
                    }
                    Dictionary<string, List<WorkflowTaskInstance>> taskInstances;
                    // Below 500 instances, tasks are fetched by an explicit list of instance ids.
                    // From 500 up, the DAL is queried again with the original search criteria. For
                    // example, 120 instances give one query with 120 ids, while 600 instances give
                    // one task query plus separate status and outcome queries.
                    if (result.Count < 500)
                    {
                        taskInstances = new Dictionary<string, List<WorkflowTaskInstance>>();
                        // The id list carries only the instances in this result page. The task
                        // search is therefore limited to them and to the original tenant.
                        List<string> wfInstacnceIds = result.Select(x => x.Id.ToString()).ToList();
                        List<WorkflowTaskInstance> taskInstanceList = wfDal.SearchWorkflowTaskInstances(new WfSearchParameter
                        {
                            TenantId = wfSearchParameter.TenantId,
                            WFInstanceIds = wfInstacnceIds
                        });
                        // OrderBy is a stable sort, so tasks keep their DAL order within each
                        // instance. The loop builds one list per instance id string, adding a key
                        // the first time an instance appears.
                        foreach (WorkflowTaskInstance taskInstance in taskInstanceList.OrderBy(t => t.WorkFlowInstanceId))
                        {
                            if (!taskInstances.ContainsKey(taskInstance.WorkFlowInstanceId.ToString()))
                            {
                                taskInstances.Add(taskInstance.WorkFlowInstanceId.ToString(), new List<WorkflowTaskInstance>());
                            }
                            taskInstances[taskInstance.WorkFlowInstanceId.ToString()].Add(taskInstance);
                        }
                    }
                    else
                    {

                        // In this branch the DAL returns tasks already grouped by instance id.
                        // ExecutionStatus and OutComes are then filled by two further queries. The
                        // smaller branch above does not call these helpers.
                        taskInstances = wfDal.GetWorkFlowTaskInstancesForWorkFlowInstances(wfSearchParameter);
                        if (taskInstances != null && taskInstances.Count > 0)
                        {
                            FillWorkflowTaskInstanceExecutionStatus(wfSearchParameter, wfDal, taskInstances);
                            FillWorkflowTaskInstanceOutcomes(wfSearchParameter, wfDal, taskInstances);
                        }

                    }
                    // When no task rows come back, FillWorkflowInstanceDeep is skipped, and the
                    // instances' task lists are not initialised by this method.
                    if (taskInstances != null && taskInstances.Count > 0)
                    {
                        FillWorkflowInstanceDeep(taskInstances, result);
                    }
                }
                return result;
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow instance details!", dbEx);
            }
        }

        /// <summary>
        /// There is no guard or DbException wrapping here, so a null parameter or a database error
        /// reaches the caller directly. This count supports paging over SearchWorkFlowInstance.
        /// </summary>
        public int GetTotalCountSearchDetails(WfSearchParameter wfSearchParameter)
        {
            IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));
            return wfDal.GetTotalCountSearchDetails(wfSearchParameter);
        }

        /// <summary>
        /// This count covers task instance searches and has the same lack of guard and wrapping as
        /// GetTotalCountSearchDetails.
        /// </summary>
        public int GetTotalCountWFTInstanceSearchDetails(WfSearchParameter wfSearchParameter)
        {
            IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));
            return wfDal.GetTotalCountWFTInstanceSearchDetails(wfSearchParameter);
        }

        /// <summary>
        /// Gets the Task Instance with Workflow Instance Id
        /// </summary>
        /// <param name="wfSearchParameter">Search Parameters</param>
        /// <returns>Task Instance</returns>
        public List<WorkflowTaskInstance> SearchWorkFlowTaskInstance(WfSearchParameter wfSearchParameter)
        {
            Guard.Null("wfSearchParameter", wfSearchParameter);
            try
            {
                IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));
                // AssignTaskDefinitions returns null for an empty DAL result, so callers get null
                // rather than an empty list when nothing matches.
                return AssignTaskDefinitions(wfDal.SearchWorkflowTaskInstances(wfSearchParameter));
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow task instance details!", dbEx);
            }
        }

        public List<WorkflowTaskInstance> GetActiveTaskInstanceForActor(ITaskActor actor)
        {
            // Here an active task is one whose current status is Started, Executed or Errored.
            // GetActiveTaskInstanceForActor(taskCode, actor) and both GetMapIdsForActor overloads
            // use the same three values.
            return this.GetTaskInstanceForActor(actor, new List<string>
            {
                "Started",
                "Executed",
                "Errored"
            });
        }

        public List<WorkflowTaskInstance> GetAllTaskInstanceForActor(ITaskActor actor)
        {
            // A null status list means no status filter, so every task instance for the actor is
            // returned.
            return this.GetTaskInstanceForActor(actor, null);
        }

        /// <summary>
        /// Gets the task instance for actor.
        /// </summary>
        /// <param name="actor">The actor.</param>
        /// <param name="status">The execution statuses to filter by.</param>
        public List<WorkflowTaskInstance> GetTaskInstanceForActor(ITaskActor actor, List<string> status)
        {
            Guard.Null("actor", actor);
            Guard.NullOrEmpty("actor.UserId", actor.UserId, true);
            try
            {


                WfSearchParameter wfSearchParameter = new WfSearchParameter();
                wfSearchParameter.ActorId = actor.UserId;

                // A null or empty status list leaves TaskCurrentExecutionStatusDetails unset on
                // the search parameter, which the DAL receives as no status restriction.
                if (status != null && status.Count() > 0)
                {
                    wfSearchParameter.TaskCurrentExecutionStatusDetails = new List<string>();
                    wfSearchParameter.TaskCurrentExecutionStatusDetails.AddRange(status);
                }

                IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));

                // Task definitions are attached before returning. With no matching rows, the
                // caller receives null.
                return AssignTaskDefinitions(wfDal.GetActiveTaskInstanceForActor(wfSearchParameter));
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow task instance details!", dbEx);
            }
        }

        /// <summary>
        /// Gets the active task instance for actor.
        /// </summary>
        /// <param name="taskCode">The task code.</param>
        /// <param name="actor">The actor.</param>
        public List<WorkflowTaskInstance> GetActiveTaskInstanceForActor(string taskCode, ITaskActor actor)
        {
            Guard.Null("actor", actor);
            Guard.NullOrEmpty("actor.UserId", actor.UserId, true);
            Guard.NullOrEmpty("taskCode", taskCode);
            try
            {
                WfSearchParameter wfSearchParameter = new WfSearchParameter();
                wfSearchParameter.ActorId = actor.UserId;
                // This overload narrows the actor's active tasks to a single task code. The status
                // list is built inline with the same three values as
                // GetActiveTaskInstanceForActor(actor).
                wfSearchParameter.TaskCode = taskCode;
                wfSearchParameter.TaskCurrentExecutionStatusDetails = new List<string>();
                wfSearchParameter.TaskCurrentExecutionStatusDetails.Add("Started");
                wfSearchParameter.TaskCurrentExecutionStatusDetails.Add("Executed");
                wfSearchParameter.TaskCurrentExecutionStatusDetails.Add("Errored");

                IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));

                return AssignTaskDefinitions(wfDal.GetActiveTaskInstanceForActor(wfSearchParameter));
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow task instance details!", dbEx);
            }
        }

        /// <summary>
        /// Gets the map ids for actor.
        /// </summary>
        /// <param name="actor">The actor.</param>
        public List<string> GetMapIdsForActor(ITaskActor actor)
        {
            Guard.Null("actor", actor);
            Guard.NullOrEmpty("actor.UserId", actor.UserId, true);
            try
            {

                WfSearchParameter wfSearchParameter = new WfSearchParameter();
                wfSearchParameter.ActorId = actor.UserId;
                wfSearchParameter.TaskCurrentExecutionStatusDetails = new List<string>();
                wfSearchParameter.TaskCurrentExecutionStatusDetails.Add("Started");
                wfSearchParameter.TaskCurrentExecutionStatusDetails.Add("Executed");
                wfSearchParameter.TaskCurrentExecutionStatusDetails.Add("Errored");

                IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));

                // Only the map ids are returned, not task instances, so no definition lookup takes
                // place.
                return wfDal.GetMapIdsForActor(wfSearchParameter);
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow task instance details!", dbEx);
            }
        }

        /// <summary>
        /// Gets the map ids for actor.
        /// </summary>
        /// <param name="taskCode">The task code.</param>
        /// <param name="actor">The actor.</param>
        public List<string> GetMapIdsForActor(string taskCode, ITaskActor actor)
        {
            Guard.Null("actor", actor);
            Guard.NullOrEmpty("actor.UserId", actor.UserId, true);
            Guard.NullOrEmpty("taskCode", taskCode);
            try
            {
                WfSearchParameter wfSearchParameter = new WfSearchParameter();
                wfSearchParameter.ActorId = actor.UserId;
                // Same as the overload above, with the search also limited to taskCode.
                wfSearchParameter.TaskCode = taskCode;
                wfSearchParameter.TaskCurrentExecutionStatusDetails = new List<string>();
                wfSearchParameter.TaskCurrentExecutionStatusDetails.Add("Started");
                wfSearchParameter.TaskCurrentExecutionStatusDetails.Add("Executed");
                wfSearchParameter.TaskCurrentExecutionStatusDetails.Add("Errored");

                IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));

                return wfDal.GetMapIdsForActor(wfSearchParameter);
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching Workflow task instance details!", dbEx);
            }
        }

        /// <summary>
        /// Gets the workflow instances whose given task has no allocated actors yet
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="taskCode">The task code to check for allocation.</param>
        /// <param name="currentTaskCode">The currently started task code.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="recordStart">The record start.</param>
        /// <param name="recordEnd">The record end.</param>
        public List<WorkflowInstance> GetUnAllocatedTaskInstances(string workflowId, string taskCode, string currentTaskCode,
            string tenantId, int recordStart = 0, int recordEnd = 0)
        {
            Guard.NullOrEmpty("instanceId", workflowId);
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("taskCode", taskCode);
            Guard.NullOrEmpty("currentTaskCode", currentTaskCode);

            try
            {
                // Step one pages over tasks of currentTaskCode that are in the Started state,
                // using recordStart and recordEnd. The rest of the method works only on the
                // instances in that page.
                var searchParams = new WfSearchParameter
                {
                    TenantId = tenantId,
                    WFId = workflowId,
                    TaskCode = currentTaskCode,
                    TaskCurrentExecutionStatus = "Started",
                    RecordEnd = recordEnd,
                    RecordStart = recordStart
                };

                // This goes through SearchWorkFlowTaskInstance, which returns null for no rows.
                // The null check below covers that case.
                List<WorkflowTaskInstance> startedTasks = SearchWorkFlowTaskInstance(searchParams);
                if (startedTasks != null && startedTasks.Count > 0)
                {
                    List<string> wfInstanceIds = startedTasks.Select(t => t.WorkFlowInstanceId.ToString()).ToList();

                    var wfDal = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));
                    // This uses a different DAL interface, IWorkFlowTaskInstanceDAL. The result is
                    // keyed by workflow instance id; an instance counts as allocated for taskCode
                    // when its id is a key.
                    var processedInstanceIds = wfDal.GetAllocatedTaskActors(wfInstanceIds, taskCode);

                    if (processedInstanceIds != null && processedInstanceIds.Count > 0)
                    {
                        // Allocated instances are dropped. For example, started instances A, B and
                        // C with allocation only on B leave A and C.
                        wfInstanceIds.RemoveAll(x => processedInstanceIds.ContainsKey(x));
                    }

                    if (wfInstanceIds.Count > 0)
                    {
                        searchParams = new WfSearchParameter
                        {
                            TenantId = tenantId,
                            WFId = workflowId,
                            WFInstanceIds = wfInstanceIds,
                        };

                        // The remaining instances are loaded with the deep search, so they come
                        // back with definitions, input, state and task lists.
                        return SearchWorkFlowInstanceDeep(searchParams);
                    }
                }
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Error while fetching unallocated task instance details!", dbEx);
            }
            // Null is returned when no task is started on currentTaskCode in the page, or when
            // every such instance already has actors for taskCode.
            return null;
        }

        #endregion Workflow Instance Details

        #region Restart Workflow

        public bool RestartWorkflowStep(string wfId, string wfInstanceId, string mapId, string taskCode, string tenantId)
        {
            // The workflow goes through the cached two-argument GetWorkflow. A null tenantId or
            // empty tenantId uses the empty tenant key.
            WorkflowModel wfModel = new WorkflowService().GetWorkflow(wfId, tenantId);
            if (wfModel != null)
            {

                // WFInputFinderType must look like "AssemblyName,TypeName". The first part is the
                // assembly and the second is the type. A value without a comma throws
                // IndexOutOfRangeException. Activator throws when it cannot load the type.
                var wfFinder = (IWorkFlowInputFinder)Activator.CreateInstance(wfModel.WFInputFinderType.Split(',')[0],
                    wfModel.WFInputFinderType.Split(',')[1]).Unwrap();

                // This gives a WorkFlowException when the unwrapped object is null. A type that
                // does not implement IWorkFlowInputFinder instead fails at the cast above with
                // InvalidCastException.
                if (wfFinder == null)
                {
                    throw new WorkFlowException(
                        "Not able to create WorkFlow finder instance for " + wfModel.WFInputFinderType);

                }
                // The finder maps the single mapId to workflow inputs, and the first value is
                // used. If the finder returns nothing for that map id, input is null and is still
                // passed on.
                IWorkflowInput input = wfFinder.GetMappingObjects(new List<string>() { mapId }, wfId.ToString()).Values.FirstOrDefault();


                // Guid.Parse throws FormatException for an instance id that is not a GUID. Only a
                // task with the given code that is currently Errored is selected for restart.
                WorkflowTaskInstanceService wfTaskInstanceService =
                    WorkflowInstanceService.GetInstance(Guid.Parse(wfInstanceId), input).GetTaskInstance(taskCode, "Errored");
                if (wfTaskInstanceService != null)
                {
                    // The errored task runs again with the input found above, and true reports
                    // that execution was started without throwing.
                    wfTaskInstanceService.ExecuteTask(input);
                    return true;
                }
            }
            // False means the workflow was not found, or the instance has no errored task with
            // this code.
            return false;
        }
        #endregion

        #region Workflow

        /// <summary>
        /// Adding or Updating the workflow details
        /// </summary>
        /// <param name="workflowModel">Workflow Model</param>
        public string SaveWorkflow(WorkflowModel workflowModel)
        {
            Guard.Null("workflowModel", workflowModel);
            Guard.NullOrEmpty("workflowModel.Name", workflowModel.Name, true);
            Guard.NullOrEmpty("workflowModel.Description", workflowModel.Description, true);

            try
            {
                IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));

                // A new workflow passes an empty id and an existing one passes its own id,
                // together with the name and tenant. The DAL answers whether the name is taken.
                if (wfDal.CheckDuplicateWorkflowName(
                    (workflowModel.Id == Guid.Empty ? string.Empty : workflowModel.Id.ToString()), workflowModel.Name, workflowModel.TenantId))
                {
                    // DuplicateWorkflowNameException is not a DbException, so it passes through
                    // the catch below unchanged.
                    throw new DuplicateWorkflowNameException("Workflow Name already exsits.");
                }

                if (workflowModel.Id == Guid.Empty)
                {
                    // A fresh GUID is set before the insert, then replaced by the id the DAL
                    // returns. An empty returned id is treated as a failed save.
                    workflowModel.Id = Guid.NewGuid();
                    workflowModel.Id = wfDal.AddWorkflowModel(workflowModel);

                    if (workflowModel.Id == Guid.Empty)
                    {
                        // This WorkFlowException is thrown inside the try but is not caught by the
                        // DbException handler, so it reaches the caller as it is.
                        throw new WorkFlowException("Workflow details not saved successfully.");
                    }
                }
                else
                {
                    wfDal.UpdateWorkflowModel(workflowModel);
                }

                // Both caches are cleared entirely, not only this workflow's entries. Every tenant
                // and filter combination reloads from the DAL on its next read.
                WorkflowDefinitionCacheService.ClearCache();
                WorkflowCacheService.ClearCache();
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Exception while saving workflow details.", dbEx);
            }

            // For a new workflow this is the id returned by the DAL; for an update it is the id
            // the caller supplied.
            return workflowModel.Id.ToString();
        }

        /// <summary>
        /// Deletes the workflow with the given workflow id
        /// </summary>
        /// <param name="workflowId">Workflow Id</param>
        public void DeleteWorkflowModel(string workflowId)
        {
            Guard.NullOrEmpty("workflowId", workflowId);

            try
            {
                ((IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL))).DeleteWorkflowModel(workflowId);

                // Caches are cleared only after the DAL delete returns. If the delete throws,
                // cached copies stay in place.
                WorkflowDefinitionCacheService.ClearCache();
                WorkflowCacheService.ClearCache();
            }
            catch (DbException dbEx)
            {
                throw new WorkFlowException("Exception while saving workflow details.", dbEx);
            }
        }

        #endregion Workflow

        #region Exception Reports

        /// <summary>
        /// Gets the work flow exception details.
        /// </summary>
        /// <param name="wfTaskInstanceId">The wf task instance id.</param>
        public List<string> GetWorkflowExceptionDetails(string wfTaskInstanceId)
        {
            Guard.NullOrEmpty("wfTaskInstanceId", wfTaskInstanceId);
            // This has no DbException wrapping, so database errors reach the caller unchanged. The
            // result is a list of strings from the DAL for one task instance.
            return ((IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL))).GetWorkflowExceptionDetails(wfTaskInstanceId);
        }

        #endregion Exception Reports

        #region Helper Methods

        /// <summary>
        /// fills the workflow instance details from db
        /// </summary>
        /// <param name="instanceList"></param>
        private void FillWorkflowInstanceDetails(List<WorkflowInstance> instanceList)
        {

            // One detail query covers the whole list, keyed by instance id string.
            List<string> instanceIds = instanceList.Select(x => x.Id.ToString()).ToList();

            IWorkflowDAL wfDal = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));

            Dictionary<string, WorkflowInstance> instanceDetailsList = wfDal.GetWorkflowInstanceDetails(instanceIds);

            // A null or empty detail result leaves every instance untouched.
            if (instanceDetailsList != null && instanceDetailsList.Count > 0)
            {
                // Only instances found in the details have WorkflowInput and WFState overwritten;
                // the rest keep their current values. ToList makes a copy, so ForEach walks that
                // copy while changing the shared instance objects.
                instanceList.Where(x => instanceDetailsList.ContainsKey(x.Id.ToString())).ToList().ForEach(y =>
                        {
                           y.WorkflowInput = instanceDetailsList[y.Id.ToString()].WorkflowInput;
                           y.WFState = instanceDetailsList[y.Id.ToString()].WFState;
                        });
            }
        }

        /// <summary>
        /// Loads the task definition for the given task instance.
        /// </summary>
        /// <param name="wfTaskInstance">The wf task instance.</param>
        private static List<WorkflowTaskInstance> AssignTaskDefinitions(List<WorkflowTaskInstance> wfTaskInstance)
        {
            // Null or empty input returns null, not an empty list. Every public caller passes that
            // null through.
            if (wfTaskInstance == null || wfTaskInstance.Count < 1)
            {
                return null;
            }

            // Distinct definition ids give one call for all tasks. For example, 30 tasks from 3
            // workflow definitions produce a request with 3 ids.
            var wfDefinitionIds = wfTaskInstance.Select(x => x.WorkFlowDefinitionId.ToString()).Distinct().ToList();
            var wfService = new WorkflowDefinitionService();
            // The result maps each workflow definition id to the task definitions in it.
            var taskDefinitionList = wfService.GetTaskDefinitions(wfDefinitionIds.ToArray());


            if (taskDefinitionList != null && taskDefinitionList.Count > 0)
            {
                foreach (var taskInstance in wfTaskInstance)
                {
                    if (taskDefinitionList.ContainsKey(taskInstance.WorkFlowDefinitionId.ToString()))
                    {
                        // Within the instance's workflow definition, the task definition is chosen
                        // by matching TaskId with the task instance's task.
                        var taskDefinition =
                            taskDefinitionList[taskInstance.WorkFlowDefinitionId.ToString()].Where(
                                x => x.TaskId.Equals(taskInstance.Task.TaskId)).FirstOrDefault();
                        // When no definition matches, the task keeps the TaskDefinition it already
                        // had, so an existing value is never replaced with null here.
                        taskInstance.Task.TaskDefinition = taskDefinition ?? taskInstance.Task.TaskDefinition;

                    }
                }
            }
            return wfTaskInstance;
        }

        /// <summary>
        /// This overload reads task definitions from a single, already loaded WorkflowDefinition
        /// instead of querying the definition service.
        /// </summary>
        private static void AssignTaskDefinitions(List<WorkflowTaskInstance> taskInstanceList, WorkflowDefinition wfDef)
        {
            if (taskInstanceList == null || wfDef == null)
                return;

            foreach (var item in taskInstanceList)
            {
                // Only items that are TaskDefinition with the same TaskId are considered. Unlike
                // the list overload, a task with no match has its TaskDefinition set to null.
                item.Task.TaskDefinition =
                    wfDef.WorkflowItemDefinitions.Where(x => x is TaskDefinition && (x as TaskDefinition).TaskId == item.Task.TaskId).FirstOrDefault() as
                    TaskDefinition;
            }

        }


        private static void FillWorkflowInstance(List<WorkflowTaskInstance> taskInstances, Dictionary<string, WorkflowDefinition> wfDefinitionList, WorkflowInstance wfInstance)
        {
            // All four lists are replaced with empty ones first, so earlier contents are dropped
            // and none is left null.
            wfInstance.RoutedTasks = new List<WorkflowTaskInstance>();
            wfInstance.StartedTasks = new List<WorkflowTaskInstance>();
            wfInstance.ActiveTasks = new List<WorkflowTaskInstance>();
            wfInstance.CompletedTasks = new List<WorkflowTaskInstance>();

            // The flat task list may hold tasks of many instances, so only tasks whose
            // WorkFlowInstanceId equals this instance's Id are sorted in.
            foreach (var taskInstance in taskInstances.Where(x => x.WorkFlowInstanceId == wfInstance.Id))
            {
                switch (taskInstance.CurrentExecutionStatus)
                {
                    case "Routed":
                        wfInstance.RoutedTasks.Add(taskInstance);
                        break;
                    case "Started":
                        wfInstance.StartedTasks.Add(taskInstance);
                        break;
                    // Executed and Errored both count as active, matching the active status set
                    // used for actor searches.
                    case "Executed":
                    case "Errored":
                        wfInstance.ActiveTasks.Add(taskInstance);
                        break;
                    case "Completed":
                        wfInstance.CompletedTasks.Add(taskInstance);
                        break;
                    // Skipped tasks and any status not listed here land in no list.
                    case "Skipped":
                        break;
                }
            }

            // The definition is taken from the dictionary by the instance's definition id, or set
            // to null when absent.
            wfInstance.WorkflowDefinition =
                wfDefinitionList == null || !wfDefinitionList.ContainsKey(wfInstance.DefinitionId.ToString()) ? null : wfDefinitionList[wfInstance.DefinitionId.ToString()];

            // Only tasks placed in one of the four lists receive task definitions. Skipped tasks
            // keep theirs.
            List<WorkflowTaskInstance> all = new List<WorkflowTaskInstance>();
            all.AddRange(wfInstance.StartedTasks);
            all.AddRange(wfInstance.RoutedTasks);
            all.AddRange(wfInstance.CompletedTasks);
            all.AddRange(wfInstance.ActiveTasks);
            // With a null definition, the overload returns at once and the definitions stay
            // unchanged.
            AssignTaskDefinitions(all, wfInstance.WorkflowDefinition);
        }

        /// <summary>
        /// Fills the task lists of the workflow instances.
        /// </summary>
        /// <param name="taskInstances">The task instances.</param>
        /// <param name="wfInstances">The wf instances.</param>
        private static void FillWorkflowInstanceDeep(Dictionary<string, List<WorkflowTaskInstance>> taskInstances, List<WorkflowInstance> wfInstances)
        {
            foreach (var wfInstance in wfInstances)
            {
                // The lists are reset for every instance before the key check. An instance with no
                // task rows therefore ends with four empty lists, not null.
                wfInstance.RoutedTasks = new List<WorkflowTaskInstance>();
                wfInstance.StartedTasks = new List<WorkflowTaskInstance>();
                wfInstance.ActiveTasks = new List<WorkflowTaskInstance>();
                wfInstance.CompletedTasks = new List<WorkflowTaskInstance>();

                if (!taskInstances.ContainsKey(wfInstance.Id.ToString()))
                {
                    continue;
                }

                // The dictionary is keyed by instance id string, so this reads only the tasks
                // grouped for this instance.
                foreach (var taskInstance in taskInstances[wfInstance.Id.ToString()])
                {
                    // This check also guards against a grouped list that holds a task of another
                    // instance.
                    if (taskInstance.WorkFlowInstanceId == wfInstance.Id)
                    {
                        // The task definition is assigned only when the instance's definition is
                        // loaded and has the task's id as a key in TaskDefinitions. Otherwise the
                        // task keeps its current definition.
                        if (wfInstance.WorkflowDefinition != null &&
                            wfInstance.WorkflowDefinition.TaskDefinitions.ContainsKey(taskInstance.Task.TaskId.ToString()))
                        {
                            taskInstance.Task.TaskDefinition =
                                wfInstance.WorkflowDefinition.TaskDefinitions[taskInstance.Task.TaskId.ToString()];
                        }

                        // Status sorting follows FillWorkflowInstance, with Executed and Errored
                        // going to ActiveTasks.
                        switch (taskInstance.CurrentExecutionStatus)
                        {
                            // continue moves to the next task, so Skipped tasks join no list, but
                            // they have already received the task definition assigned above.
                            case "Skipped": continue;
                            case "Routed":
                                wfInstance.RoutedTasks.Add(taskInstance);
                                break;
                            case "Started":
                                wfInstance.StartedTasks.Add(taskInstance);
                                break;
                            case "Executed":
                            case "Errored":
                                wfInstance.ActiveTasks.Add(taskInstance);
                                break;
                            case "Completed":
                                wfInstance.CompletedTasks.Add(taskInstance);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the workflow task instance execution status.
        /// </summary>
        /// <param name="wfSearchParameter">The wf search parameter.</param>
        /// <param name="wfDal">The wf dal.</param>
        /// <param name="taskInstances">The task instances.</param>
        private static void FillWorkflowTaskInstanceExecutionStatus(WfSearchParameter wfSearchParameter, IWorkflowDAL wfDal, Dictionary<string, List<WorkflowTaskInstance>> taskInstances)
        {

            // The DAL returns a map from task instance id to a list of status strings, queried
            // with the same search criteria used to load the tasks.
            Dictionary<string, List<string>> executionStatusList = wfDal.GetWorkFlowTaskInstancesExecutionStatus(wfSearchParameter);
            foreach (List<WorkflowTaskInstance> instances in taskInstances.Values)
            {
                foreach (WorkflowTaskInstance instance in instances)
                {
                    // Only tasks found in the map have ExecutionStatus overwritten; the rest keep
                    // their values.
                    if (executionStatusList.ContainsKey(instance.Id.ToString()))
                    {
                        instance.ExecutionStatus = executionStatusList[instance.Id.ToString()];
                    }
                }
            }
        }

        /// <summary>
        /// Fills the workflow task instance outcomes.
        /// </summary>
        /// <param name="wfSearchParameter">The wf search parameter.</param>
        /// <param name="wfDal">The wf dal.</param>
        /// <param name="taskInstances">The task instances.</param>
        private static void FillWorkflowTaskInstanceOutcomes(WfSearchParameter wfSearchParameter, IWorkflowDAL wfDal, Dictionary<string, List<WorkflowTaskInstance>> taskInstances)
        {

            // Outcomes come keyed by task instance id, from a query with the same search criteria
            // as the task rows.
            Dictionary<string, List<string>> outcomeslist = wfDal.GetWorkFlowTaskInstancesOutcomes(wfSearchParameter);
            foreach (List<WorkflowTaskInstance> instances in taskInstances.Values)
            {
                foreach (WorkflowTaskInstance instance in instances)
                {
                    // Tasks without an entry keep their current OutComes.
                    if (outcomeslist.ContainsKey(instance.Id.ToString()))
                    {
                        instance.OutComes = outcomeslist[instance.Id.ToString()];
                    }
                }
            }
        }

        /// <summary>
        /// Fills the execution status list.
        /// </summary>
        /// <param name="wfSearchParameter">The wf search parameter.</param>
        /// <param name="wfDal">The wf dal.</param>
        /// <param name="taskInstances">The task instances.</param>
        private static void FillExecutionStatus(WfSearchParameter wfSearchParameter, IWorkflowDAL wfDal, Dictionary<string, List<WorkflowTaskInstance>> taskInstances)
        {

            // The status map is keyed by task instance id and queried with the given search
            // criteria, as in FillWorkflowTaskInstanceExecutionStatus.
            Dictionary<string, List<string>> executionStatusList = wfDal.GetWorkFlowTaskInstancesExecutionStatus(wfSearchParameter);
            foreach (List<WorkflowTaskInstance> instances in taskInstances.Values)
            {
                foreach (WorkflowTaskInstance instance in instances)
                {
                    // Only matching task instances get ExecutionStatus replaced by the list from
                    // the map.
                    if (executionStatusList.ContainsKey(instance.Id.ToString()))
                    {
                        instance.ExecutionStatus = executionStatusList[instance.Id.ToString()];
                    }
                }

            }
        }

        /// <summary>
        /// Fills the outcomes.
        /// </summary>
        /// <param name="wfSearchParameter">The wf search parameter.</param>
        /// <param name="wfDal">The wf dal.</param>
        /// <param name="taskInstances">The task instances.</param>
        private static void FillOutcomes(WfSearchParameter wfSearchParameter, IWorkflowDAL wfDal, Dictionary<string, List<WorkflowTaskInstance>> taskInstances)
        {

            // The outcome map is keyed by task instance id, as in
            // FillWorkflowTaskInstanceOutcomes.
            Dictionary<string, List<string>> outcomeslist = wfDal.GetWorkFlowTaskInstancesOutcomes(wfSearchParameter);
            foreach (List<WorkflowTaskInstance> instances in taskInstances.Values)
            {
                foreach (WorkflowTaskInstance instance in instances)
                {
                    // Task instances missing from the map keep their OutComes unchanged.
                    if (outcomeslist.ContainsKey(instance.Id.ToString()))
                    {
                        instance.OutComes = outcomeslist[instance.Id.ToString()];
                    }
                }
            }
        }
        #endregion Helper Methods
    }
}

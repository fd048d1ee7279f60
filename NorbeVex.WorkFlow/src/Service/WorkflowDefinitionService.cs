/*
 * Serves workflow designs, each a definition holding task and router items, reading first from the
 * static cache in WorkflowDefinitionCacheService and falling back to a data-layer object built by
 * DALImplementationFactory. Lookups by workflow id fall back from a tenant's own design to the
 * tenant-less default, first for the requested filter and then for no filter. The designer-facing
 * edit methods change only the cached definition and call AddToCache. SaveWorkflowDefinition then
 * writes the definition, its tasks and its routers in one ReadCommitted transaction. Saving,
 * copying, publishing and deleting check the caller's privileges through UserIdentity, and caught
 * database exceptions are rewrapped as WorkFlowException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;
using System.Transactions;

namespace NorbeVex.WorkFlow.Service
{
    /// <summary>
    /// Holds no fields: all shared state lives in the static cache services, and each method asks
    /// the factory for its data-layer object, so separate instances of this class see the same
    /// cached designs.
    /// </summary>
    public class WorkflowDefinitionService : IWorkflowDefinitionService
    {

        #region IWorkflowDefinitionService Members

        /// <summary>
        /// Gets the default workflow definition.
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="filterId"></param>
        /// <returns></returns>
        public WorkflowDefinition GetDefaultDefinition(string workflowId, string filterId = null)
        {
            // Returns the tenant-less default design for a workflow, preferring one made for the
            // given filter and otherwise the one made for no filter; the tenant-aware overload
            // below falls back to this method.
            Guard.NullOrEmpty("workflowId", workflowId, false);
            try
            {
                // A null tenant asks the cache for the tenant-less entry of this workflow and
                // filter, so a cache hit skips the database entirely.
                WorkflowDefinition workflowDefinition = WorkflowDefinitionCacheService.GetFromCache(workflowId, null, filterId);

                if (workflowDefinition == null)
                {
                    IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                    // On a miss the data layer is asked with an empty tenant id, the form this
                    // class uses for tenant-less designs, restricted first to the requested
                    // filter.
                    workflowDefinition = workflowDefinitionDAL.GetWorkflowDefinition(workflowId, String.Empty, filterId);

                    if (workflowDefinition == null)
                    {
                        // No filter-specific default was found, so the query is repeated with an
                        // empty filter. Example: workflow W, filter F, and only a plain default
                        // stored: the first query returns null and this one returns the plain
                        // default.
                        workflowDefinition = workflowDefinitionDAL.GetWorkflowDefinition(workflowId, String.Empty, String.Empty);
                    }

                    // The result is cached so the next call for this workflow can be answered
                    // without a query.
                    WorkflowDefinitionCacheService.AddToCache(workflowDefinition);
                }

                return workflowDefinition;
            }
            catch (DbException ex)
            {
                // Only DbException is turned into WorkFlowException, with the original kept as the
                // inner exception; any other exception type raised inside the try leaves the
                // method unchanged.
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Gets the workflow definition for the workflow.
        /// </summary>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public WorkflowDefinition GetWorkflowDefinition(string workflowId, string tenantId, string filterId = null)
        {
            // Returns the design that applies to a tenant: the tenant's own design when one
            // exists, otherwise the tenant-less default for the filter, otherwise the plain
            // default. The cache is consulted under the configuration parent tenant, while the
            // data layer is queried with the caller's own tenant id.
            Guard.NullOrEmpty("workflowId", workflowId, false);

            try
            {
                // The tenant access service maps the caller's tenant to the tenant whose workflow
                // configuration applies, which may be a parent; only the cache lookup below uses
                // this id.
                string parentTenantId = ServiceLocator.Resolve<ITenantAccessService>().GetParentTenantForConfigurationSettings(tenantId, WorkflowConstants.ModuleConfigurationId);

                WorkflowDefinition workflowDefinition = WorkflowDefinitionCacheService.GetFromCache(workflowId, parentTenantId, filterId);

                if (workflowDefinition == null)
                {
                    // The tenant-specific query runs only when IsLoadedInCache does not report
                    // this workflow, tenant and filter, and AddParamToCache records the
                    // combination right after the query whether or not it found a design. When the
                    // query is skipped, workflowDefinition is still null here and the default
                    // lookups below decide the result.
                    if (!WorkflowDefinitionCacheService.IsLoadedInCache(workflowId, tenantId, filterId))
                    {
                        IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;
                        workflowDefinition = workflowDefinitionDAL.GetWorkflowDefinition(workflowId, tenantId, filterId);
                        WorkflowDefinitionCacheService.AddParamToCache(workflowId, tenantId, filterId);
                    }

                    // Fallback to the tenant-less default. GetDefaultDefinition already retries
                    // without the filter, so the second call only matters when that retry also
                    // came back empty. Example: tenant T, filter F, no design for T:
                    // GetDefaultDefinition(W, F) tries the cache, then the F default, then the
                    // plain default.
                    if (workflowDefinition == null)
                        workflowDefinition = GetDefaultDefinition(workflowId, filterId);

                    if (workflowDefinition == null)
                        workflowDefinition = GetDefaultDefinition(workflowId, String.Empty);

                    // The design is cached whichever lookup produced it.
                    WorkflowDefinitionCacheService.AddToCache(workflowDefinition);
                }

                return workflowDefinition;
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Like the tenant overload above, but uses the caller's tenant id directly for both cache
        /// and database, without resolving a configuration parent and without the IsLoadedInCache
        /// check, so every cache miss queries the data layer. The fallback chain is the tenant's
        /// design, then the tenant-less design for the filter, then the tenant-less design for no
        /// filter.
        /// </summary>
        public WorkflowDefinition GetWorkflowDefinitionFromOwnSetting(string workflowId, string tenantId, string filterId = null)
        {
            Guard.NullOrEmpty("workflowId", workflowId, false);

            try
            {
                WorkflowDefinition workflowDefinition = WorkflowDefinitionCacheService.GetFromCache(workflowId, tenantId, filterId);

                if (workflowDefinition == null)
                {
                    IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;
                    workflowDefinition = workflowDefinitionDAL.GetWorkflowDefinition(workflowId, tenantId, filterId);
                    if (workflowDefinition == null)
                    {
                        workflowDefinition = workflowDefinitionDAL.GetWorkflowDefinition(workflowId, String.Empty, filterId);
                    }
                    if (workflowDefinition == null)
                    {
                        workflowDefinition = workflowDefinitionDAL.GetWorkflowDefinition(workflowId, String.Empty, String.Empty);
                    }
                    WorkflowDefinitionCacheService.AddToCache(workflowDefinition);
                }
                return workflowDefinition;
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Returns every design stored for a workflow under the tenant whose configuration applies
        /// to the caller (possibly a parent) and the given filter, read straight from the data
        /// layer; the cache is neither read nor filled.
        /// </summary>
        public List<WorkflowDefinition> GetAllWorkflowDefinitions(string workflowId, string tenantId, string filterId = null)
        {
            Guard.NullOrEmpty("workflowId", workflowId, false);

            try
            {
                string parentTenantId = ServiceLocator.Resolve<ITenantAccessService>().GetParentTenantForConfigurationSettings(tenantId, WorkflowConstants.ModuleConfigurationId);

                IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                return workflowDefinitionDAL.GetAllWorkflowDefinitions(workflowId, parentTenantId, filterId);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Same query as GetAllWorkflowDefinitions, but with the caller's own tenant id instead of
        /// the resolved configuration parent; no cache is involved.
        /// </summary>
        public List<WorkflowDefinition> GetAllWorkflowDefinitionsFromOwnSetting(string workflowId, string tenantId, string filterId = null)
        {
            Guard.NullOrEmpty("workflowId", workflowId, false);

            try
            {

                IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                return workflowDefinitionDAL.GetAllWorkflowDefinitions(workflowId, tenantId, filterId);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Gets the workflow definition.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <returns></returns>
        public WorkflowDefinition GetWorkflowDefinition(string workflowDefinitionId)
        {
            // Looks up a design by its own definition id, cache first. Most editing methods below
            // go through here, so they work on whatever copy the cache currently holds, including
            // changes stored there by earlier AddToCache calls and not yet saved.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);

            try
            {
                WorkflowDefinition workflowDefinition = WorkflowDefinitionCacheService.GetFromCache(workflowDefinitionId);

                if (workflowDefinition == null)
                {
                    IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                    // On a miss the design is read from the data layer and cached for the next
                    // call.
                    workflowDefinition = workflowDefinitionDAL.GetWorkflowDefinition(workflowDefinitionId);

                    WorkflowDefinitionCacheService.AddToCache(workflowDefinition);
                }

                return workflowDefinition;
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Fetches several designs by definition id, answering what it can from the cache and
        /// loading the rest with a single data-layer call. Cached hits are keyed by
        /// DefinitionId.ToString(), the lowercase hyphenated Guid text, while entries loaded from
        /// the database keep the keys the data layer returns. Ids found in neither place are simply
        /// missing from the result.
        /// </summary>
        public Dictionary<string, WorkflowDefinition> GetWorkflowDefinitions(List<string> workflowDefinitionIds)
        {
            Guard.Null("workflowDefinitionIds", workflowDefinitionIds, false);

            try
            {
                Dictionary<string, WorkflowDefinition> wfDICResult = new Dictionary<string, WorkflowDefinition>();
                List<string> wfDCIdsList = new List<string>();
                // Splits the requested ids into cache hits, added to the result at once, and
                // misses, collected for one batched query. An id listed twice and found in the
                // cache reaches Dictionary.Add twice, which throws ArgumentException.
                foreach (string wfDId in workflowDefinitionIds)
                {
                    WorkflowDefinition workflowDefinition = WorkflowDefinitionCacheService.GetFromCache(wfDId);
                    if (workflowDefinition != null)
                    {
                        wfDICResult.Add(workflowDefinition.DefinitionId.ToString(), workflowDefinition);
                        continue;
                    }
                    wfDCIdsList.Add(wfDId);
                }
                // The data layer is called only if at least one id missed the cache; a request
                // answered entirely from the cache touches no database.
                if (wfDCIdsList.Count > 0)
                {
                    IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                    Dictionary<string, WorkflowDefinition> wfDICFromDBResult = workflowDefinitionDAL.GetWorkflowDefinitions(wfDCIdsList);
                    // A null or empty data-layer result leaves just the cached hits; every design
                    // that does come back is also placed in the cache.
                    if (wfDICFromDBResult != null && wfDICFromDBResult.Count > 0)
                    {
                        foreach (var dicItem in wfDICFromDBResult)
                        {

                            wfDICResult.Add(dicItem.Key, dicItem.Value);

                            WorkflowDefinitionCacheService.AddToCache(dicItem.Value);
                        }

                    }
                }
                return wfDICResult;
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Gets the workflow definition.
        /// This method will skip checking the cache if it is not available
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <returns></returns>
        public WorkflowDefinition GetWorkflowDefinitionUnCached(string workflowDefinitionId)
        {
            // Reads the design straight from the data layer, ignoring any cached copy, and then
            // stores this database copy in the cache through AddToCache.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);

            try
            {
                IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                WorkflowDefinition workflowDefinition = workflowDefinitionDAL.GetWorkflowDefinition(workflowDefinitionId);

                WorkflowDefinitionCacheService.AddToCache(workflowDefinition);

                return workflowDefinition;
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while fetching Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Gets the task definitions given workflow definition Id and taskIds
        /// </summary>
        /// <param name="workFlowDefId">Workflow defintion id</param>
        /// <param name="taskIds">collecion of taksIds</param>
        /// <returns>Dictionary of TaskId,TaskDefinition where TaskId is the key</returns>
        public Dictionary<string, TaskDefinition> GetTaskDefinitions(string workFlowDefId, string[] taskIds)
        {
            // Returns the task items of one design whose TaskId text appears in taskIds, keyed by
            // that text. Matching compares against Guid.ToString(), the lowercase hyphenated form,
            // so ids in other forms match nothing, and unknown ids are skipped silently. Example:
            // taskIds [A, Z] against a design holding tasks A and B and a router yields just { A:
            // task A }.
            Guard.Null("taskIds", taskIds, false);

            // The definition id is checked by the overload called here, which also means the
            // cached copy is the one read.
            WorkflowDefinition wfDef = GetWorkflowDefinition(workFlowDefId);

            if (wfDef != null && wfDef.WorkflowItemDefinitions != null)
            {
                // The type test drops routers and other item kinds before the id lookup;
                // ToDictionary throws ArgumentException if two task items in the design share a
                // TaskId.
                return (from x in wfDef.WorkflowItemDefinitions where x is TaskDefinition && taskIds.Contains((x as TaskDefinition).TaskId.ToString()) select (x as TaskDefinition)).ToDictionary(
                    k => (k as TaskDefinition).TaskId.ToString(),
                    v => (v as TaskDefinition));
            }

            // Null, not an empty dictionary, signals that the design or its item list was not
            // found; an existing design with no matching tasks gives an empty dictionary.
            return null;
        }

        /// <summary>
        /// Gets the task definitions given workflow definition id.
        /// </summary>
        /// <param name="workflowDefinitionIds">Workflow defintion ids.</param>
        /// <returns>List of TaskDefinitions</returns>
        public Dictionary<string, List<TaskDefinition>> GetTaskDefinitions(string[] workflowDefinitionIds)
        {
            // Maps each requested definition id to the list of its task items, in the order the
            // design holds them, leaving routers out. Ids whose design is not found are omitted,
            // and the method returns null rather than an empty dictionary when none are found. A
            // null or empty id is rejected by the argument check of the overload each id goes
            // through.
            Guard.Null("workflowDefinitionIds", workflowDefinitionIds, false);

            Dictionary<string, List<TaskDefinition>> result = new Dictionary<string, List<TaskDefinition>>();
            
            foreach (string workflowDefinitionId in workflowDefinitionIds)
            {
                WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

                if (wfDef != null && wfDef.WorkflowItemDefinitions != null)
                {
                    var list = wfDef.WorkflowItemDefinitions.Where(x => x is TaskDefinition).Select(x => x as TaskDefinition);
                    // Listing the same definition id twice makes this Add throw ArgumentException,
                    // because the result is keyed by the caller's id text.
                    result.Add(workflowDefinitionId, list.ToList());
                }
            }
            
            if (result.Count > 0)
            {
                return result;
            }

            return null;
        }
        /// <summary>
        /// Saves the workflow definition.
        /// </summary>
        /// <param name="workflowDefinition">The workflow definition.</param>
        public void SaveWorkflowDefinition(WorkflowDefinition workflowDefinition)
        {
            // Persists a whole design. The privilege test runs before the null check, so a caller
            // without Edit_WorkflowDesign gets UnauthorizedAccessException even for a null
            // argument. Save by id, copy and publish all call this method, so they also need this
            // privilege.
            if (!UserIdentity.HasPrivilege("Edit_WorkflowDesign"))
            {
                throw new UnauthorizedAccessException("User does not have edit workflow design permission!");
            }

            Guard.Null("workflowDefinition", workflowDefinition, false);

            WorkflowModel wfModel = workflowDefinition.WfModel;

            // When the caller did not attach the workflow model, it is fetched from the workflow
            // service and stored on the definition, so the version checks below and later users of
            // this object have it.
            if (wfModel == null)
            {
                IWorkflowService wfService = ServiceLocator.GetServiceImplementation(typeof(IWorkflowService)) as IWorkflowService;
                wfModel = wfService.GetWorkflow(workflowDefinition.WfId.ToString(), workflowDefinition.TenantId);
                workflowDefinition.WfModel = wfModel;
            }

            //Only draft definition can be saved
            if (workflowDefinition.Version != 1)
            {
                // Any version other than 1 is refused when no workflow model is available or when
                // the version equals the workflow's ActiveVersion. Example: ActiveVersion 3
                // rejects a definition with Version 3 but accepts Version 0, the version a fresh
                // copy gets.
                if (wfModel == null || workflowDefinition.Version == wfModel.ActiveVersion)
                    throw new WorkFlowException("Cannot update currently active workflow definition!");

                // A tenant-owned design still in Draft status must pass the data layer's
                // CanCopyDefinition check, whose failure message says only one draft copy may
                // exist; tenant-less designs and designs in other statuses skip this test.
                if (!String.IsNullOrEmpty(workflowDefinition.TenantId))
                {
                    if (workflowDefinition.Status == WorkflowDefinitionStatus.Draft)
                    {
                        if (!CanCopyDefinition(workflowDefinition.DefinitionId.ToString(), workflowDefinition.WfId.ToString(),
                            workflowDefinition.TenantId, workflowDefinition.FilterId))
                            throw new WorkFlowException("Cannot save workflow definition. Can have only one draft copy!");
                    }
                }
            }
            else if (workflowDefinition.Version == 1)
            {
                if (wfModel == null)
                    throw new WorkFlowException("Workflow not available.");
                // Version 1 is the default design. When the workflow itself has no tenant, only
                // callers in the product admin role may save it; a workflow that belongs to a
                // tenant imposes no role check here.
                if (String.IsNullOrEmpty(wfModel.TenantId) && !UserIdentity.IsInRole("GR$Product_Admin"))
                {
                    throw new UnauthorizedAccessException("Product admin can only create default workflow design!");
                }
                // Every save of version 1 clears the tenant and forces Published status, whatever
                // the incoming values were, so a version 1 design is stored tenant-less and
                // published.
                workflowDefinition.TenantId = null;
                workflowDefinition.Status = WorkflowDefinitionStatus.Published;
            }

            try
            {
                // UpdateOrdinal runs before the transaction opens, so the End step ordinal written
                // below is already corrected.
                UpdateOrdinal(workflowDefinition);
                // TransactionScopeOption.Required joins an ambient transaction when one exists;
                // under CopyDefinition this call joins that method's scope, so the copy and its UI
                // model commit or roll back together.
                using (TransactionScope trans = new TransactionScope(TransactionScopeOption.Required,
                    new TransactionOptions
                    {
                        IsolationLevel = IsolationLevel.ReadCommitted
                    }))
                {
                    IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;
                    //Save Workflow Definition
                    workflowDefinitionDAL.SaveWorkflowDefinition(workflowDefinition);


                    //Save Task Definition
                    List<IWorkflowItemDefinition> taskDefinitions = workflowDefinition.WorkflowItemDefinitions.FindAll(x => x is TaskDefinition);

                    // FindAll kept only TaskDefinition items, so the cast in this foreach holds.
                    // Each task is stamped with the definition id and the definition's CreatedBy
                    // and UpdatedBy before its own save, overwriting whatever values the task
                    // carried.
                    foreach (TaskDefinition taskDef in taskDefinitions)
                    {
                        taskDef.WorkFlowDefinitionId = workflowDefinition.DefinitionId;
                        taskDef.CreatedBy = workflowDefinition.CreatedBy;
                        taskDef.UpdatedBy = workflowDefinition.UpdatedBy;

                        workflowDefinitionDAL.SaveTaskDefinition(taskDef);
                    }


                    //Save Router Definition
                    List<IWorkflowItemDefinition> routerDefinitions = workflowDefinition.WorkflowItemDefinitions.FindAll(x => x is TaskRouterDefinition);

                    // Routers get the same stamping and are saved after all tasks.
                    foreach (TaskRouterDefinition routerDef in routerDefinitions)
                    {
                        routerDef.WorkFlowDefinitionId = workflowDefinition.DefinitionId;
                        routerDef.CreatedBy = workflowDefinition.CreatedBy;
                        routerDef.UpdatedBy = workflowDefinition.UpdatedBy;

                        workflowDefinitionDAL.SaveRouterDefinition(routerDef);
                    }

                    //Update cache
                    WorkflowDefinitionCacheService.AddToCache(workflowDefinition);
                    // After the definition is placed in the cache, the separate workflow cache is
                    // cleared through ClearCache, a call that takes no key for this workflow.
                    WorkflowCacheService.ClearCache();

                    // Complete marks the scope for commit; the commit itself happens when the
                    // using block disposes the scope, and under an outer scope only when that
                    // scope completes as well.
                    trans.Complete();
                }
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while saving Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Saves the cached copy of a design on behalf of userId. The privilege test here repeats
        /// the one in the overload it calls, so an unprivileged caller is refused before the cache
        /// is touched.
        /// </summary>
        public void SaveWorkflowDefinition(string workflowDefinitionId, string userId)
        {
            if (!UserIdentity.HasPrivilege("Edit_WorkflowDesign"))
            {
                throw new UnauthorizedAccessException("User does not have edit workflow design permission!");
            }

            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);

            Guard.NullOrEmpty("userId", userId, false);

            // Only the cache is consulted: a design that is stored in the database but not
            // currently cached leads to the "not found" exception below.
            WorkflowDefinition wfDefinition = WorkflowDefinitionCacheService.GetFromCache(workflowDefinitionId);

            if (wfDefinition != null)
            {
                // Both creator and updater are set to userId; the overload then copies these two
                // values onto every task and router it saves.
                wfDefinition.CreatedBy = wfDefinition.UpdatedBy = userId;
                // Invisible router conditions are rewritten from the current task list before
                // saving, so the rewritten conditions are what get persisted.
                ReplaceRouterCondition(wfDefinition);
                SaveWorkflowDefinition(wfDefinition);
            }
            else
                throw new WorkFlowException("Workflow Definition not found!");
        }

        /// <summary>
        /// Starts a new design that exists only in the cache until it is saved. isDefault selects
        /// version 1, the default design, otherwise version -1; both start in Draft status. The new
        /// design takes its tenant from the workflow model, while the tenantId argument is only
        /// passed to the workflow lookup.
        /// </summary>
        public WorkflowDefinition CreateTemporaryWorkflowDefinition(string workflowId, string filterId, string tenantId,
            string userId, bool isDefault)
        {
            WorkflowModel wfModel = (ServiceLocator.GetServiceImplementation(typeof(IWorkflowService)) as IWorkflowService).GetWorkflow(workflowId, tenantId);

            if (wfModel == null)
                throw new WorkFlowException("There is no Workflow for this!");

            //Only product admin can create default design
            if (String.IsNullOrEmpty(wfModel.TenantId) & isDefault && !UserIdentity.IsInRole("GR$Product_Admin"))
            {
                throw new UnauthorizedAccessException("Product admin can only create default workflow design!");
            }
            if (!UserIdentity.HasPrivilege("Add_WorkflowDesign"))
            {
                throw new UnauthorizedAccessException("User does not have add workflow design permission!");
            }

            // new Guid throws FormatException when workflowId is not Guid text.
            WorkflowDefinition newWorkflowDefinition = new WorkflowDefinition
            {
                WfId = new Guid(workflowId)
            };

            // Saving version 1 later forces the tenant to null and the status to Published;
            // version -1 goes through the active-version check instead.
            newWorkflowDefinition.Version = isDefault ? 1 : -1;
            newWorkflowDefinition.TenantId = wfModel.TenantId;
            newWorkflowDefinition.FilterId = filterId;
            newWorkflowDefinition.Status = WorkflowDefinitionStatus.Draft;
            newWorkflowDefinition.CreatedBy = userId;
            // CreatedOn comes from DateTimeHelper.GetDatabaseDateTime, the same source every other
            // timestamp in this class uses.
            newWorkflowDefinition.CreatedOn = DateTimeHelper.GetDatabaseDateTime();

            WorkflowDefinitionCacheService.AddToCache(newWorkflowDefinition);

            return newWorkflowDefinition;
        }

        /// <summary>
        /// Copies the definition.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>NewWorkflowDefinitionId</returns>
        public string CopyDefinition(string workflowDefinitionId, string filterId, string tenantId, string userId)
        {
            // Copies a stored design into a new Version 0 draft for tenantId and returns the new
            // definition id as text, or an empty string when the source is not found. Besides
            // Add_WorkflowDesign the caller also needs Edit_WorkflowDesign, because the copy is
            // written through SaveWorkflowDefinition.
            if (!UserIdentity.HasPrivilege("Add_WorkflowDesign"))
            {
                throw new UnauthorizedAccessException("User does not have add workflow design permission!");
            }

            // The source is read through the cache, so edits held in a cached source are copied
            // too.
            WorkflowDefinition definitionFromDB = GetWorkflowDefinition(workflowDefinitionId);

            if (definitionFromDB != null)
            {
                WorkflowDefinition workflowDefinitionCopy = new WorkflowDefinition();
                // A round trip through XML serialization gives the copy its own objects, so
                // changing the copy does not alter the cached source; the fields set after this
                // line override what the XML carried.
                workflowDefinitionCopy.DeSerailizeFromXML(definitionFromDB.SerailizeToXML());
                workflowDefinitionCopy.TenantId = tenantId;
                workflowDefinitionCopy.WfId = definitionFromDB.WfId;
                // An empty filterId keeps the source's filter: copying a design made for filter F
                // with filterId null gives a copy for F.
                workflowDefinitionCopy.FilterId = String.IsNullOrEmpty(filterId) ? definitionFromDB.FilterId : filterId;
                workflowDefinitionCopy.CreatedBy = userId;
                workflowDefinitionCopy.CreatedOn = DateTimeHelper.GetDatabaseDateTime();
                // A fresh DefinitionId makes the copy a separate design rather than an overwrite
                // of the source.
                workflowDefinitionCopy.DefinitionId = Guid.NewGuid();
                workflowDefinitionCopy.Status = WorkflowDefinitionStatus.Draft;
                // Version 0 passes the save's version check unless the workflow's ActiveVersion is
                // itself 0. Because the copy is a Draft, the one-draft check also applies when
                // tenantId is non-empty; a null or empty tenantId skips it.
                workflowDefinitionCopy.Version = 0;

                // This outer scope makes the definition save and the UI model save one unit: the
                // scope inside SaveWorkflowDefinition joins it, and nothing commits unless
                // Complete below is reached.
                using (TransactionScope trans = new TransactionScope(TransactionScopeOption.Required,
                    new TransactionOptions
                    {
                        IsolationLevel = IsolationLevel.ReadCommitted
                    }))
                {
                    SaveWorkflowDefinition(workflowDefinitionCopy);

                    string wDCStringID = workflowDefinitionCopy.DefinitionId.ToString();

                    string wDCDefIdSting = definitionFromDB.DefinitionId.ToString();
                    //Copy the uimodel as well
                    WFUIModelDictionary wFUIModelDictionary = GetWorkflowUIModel(wDCDefIdSting);

                    // The UI model is copied only when the source has one; a source without it
                    // yields a copy without a UI model.
                    if (wFUIModelDictionary != null)
                    {
                        WFUIModelDictionary wFUIModelDictionaryCopy = new WFUIModelDictionary();
                        // The same XML round trip gives the copied UI model its own objects, and
                        // it is stored under the new definition id.
                        wFUIModelDictionaryCopy.DeSerailizeFromXML(wFUIModelDictionary.SerailizeToXML());

                        SaveWorkflowUIModel(wDCStringID, wFUIModelDictionaryCopy);
                    }
                    // Returning from inside the using block still disposes the scope, which
                    // commits because Complete was called first.
                    trans.Complete();

                    return wDCStringID;
                }
            }
            else
                return String.Empty;


        }

        /// <summary>
        /// Determines whether this instance can copy definition is there are no draft definitions for this workflow.
        /// </summary>
        /// <param name="workFlowId">The work flow id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public bool CanCopyDefinition(string workflowDefinitionId, string workFlowId, string tenantId, string filterId)
        {
            // The decision rests entirely with the data layer. A workflow id and a non-empty
            // tenant id are both required, so SaveWorkflowDefinition calls this only for
            // tenant-owned drafts.
            Guard.NullOrEmpty("workFlowId", workFlowId, false);
            Guard.NullOrEmpty("tenantId", tenantId, false);

            try
            {
                IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                return workflowDefinitionDAL.CanCopyDefinition(workflowDefinitionId, workFlowId, tenantId, filterId);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while checking Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Publishes the definition.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        public void PublishDefinition(string workflowDefinitionId)
        {
            // Validates the design, then marks it Published and saves it. The design is read
            // through the cache, so the version published includes edits held there, and the save
            // also requires Edit_WorkflowDesign. An unknown id does nothing.
            if (!UserIdentity.HasPrivilege("Publish_WorkflowDesign"))
            {
                throw new UnauthorizedAccessException("User does not have publish workflow design permission!");
            }

            WorkflowDefinition wfDefinition = GetWorkflowDefinition(workflowDefinitionId);

            if (wfDefinition != null)
            {
                //Validate workflow definition
                string validationResult = ValidateWorkflowDefinition(wfDefinition);

                // Validation messages are joined into one string; any non-empty result aborts
                // before the status changes.
                if (!string.IsNullOrEmpty(validationResult))
                {
                    throw new WorkFlowException(validationResult);
                }

                wfDefinition.Status = WorkflowDefinitionStatus.Published;
                // A design never updated takes its creator as updater, and the save then copies
                // that value onto every task and router.
                wfDefinition.UpdatedBy = String.IsNullOrEmpty(wfDefinition.UpdatedBy) ? wfDefinition.CreatedBy : wfDefinition.UpdatedBy;
                SaveWorkflowDefinition(wfDefinition);
            }
        }

        /// <summary>
        /// Deletes the workflow definition.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        public void DeleteWorkflowDefinition(string workflowDefinitionId)
        {
            // Deletes a design. A Version 0 design is only dropped from the cache together with
            // its UI model, and the data layer is not called. Any other version, unless it is the
            // workflow's active version, is deleted from the database along with its tasks,
            // routers and UI model. An unknown id does nothing.
            if (!UserIdentity.HasPrivilege("Delete_WorkflowDesign"))
            {
                throw new UnauthorizedAccessException("User does not have delete workflow design permission!");
            }

            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);

            try
            {
                WorkflowDefinition definitionFromDB = GetWorkflowDefinition(workflowDefinitionId);

                if (definitionFromDB != null)
                {
                    //If draft alone remove from cache and return
                    if (definitionFromDB.Version == 0)
                    {
                        // Removing both cache entries discards the cached state held for this id
                        // without touching stored rows.
                        WorkflowDefinitionCacheService.RemoveFromCache(workflowDefinitionId);
                        WorkflowDefinitionCacheService.RemoveUIModelFromCache(workflowDefinitionId);
                        //Removing the UI model from cache handles removing unsaved changes on Definition designer
                        return;
                    }

                    //Cannot delete active workflow definition
                    WorkflowModel wfModel = definitionFromDB.WfModel ?? (ServiceLocator.GetServiceImplementation(typeof(IWorkflowService)) as IWorkflowService).
                                                                                    GetWorkflow(definitionFromDB.WfId.ToString(), definitionFromDB.TenantId);

                    // Without a workflow model the active version cannot be checked, so the delete
                    // is refused.
                    if (wfModel == null)
                        throw new WorkFlowException("Workflow is not available for this defition.");

                    // Example: with ActiveVersion 2, deleting the design whose Version is 2
                    // throws, while Version 1 or 3 may be deleted.
                    if (wfModel != null && wfModel.ActiveVersion == definitionFromDB.Version)
                        throw new WorkFlowException("Cannot delete currently active definition!");

                    using (TransactionScope trans = new TransactionScope(TransactionScopeOption.Required,
                        new TransactionOptions
                        {
                            IsolationLevel = IsolationLevel.ReadCommitted
                        }))
                    {
                        //Remove task definition, router definition and workflow definition
                        IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                        // Tasks and routers are deleted before the definition that owns them, all
                        // inside the same scope.
                        workflowDefinitionDAL.DeleteTaskDefinition(workflowDefinitionId);
                        workflowDefinitionDAL.DeleteRouterDefinition(workflowDefinitionId);
                        workflowDefinitionDAL.DeleteWorkflowDefinition(workflowDefinitionId);

                        // The UI model delete runs in the same scope, but it also removes the UI
                        // model from the cache at once, before the commit.
                        DeleteWorkflowUIModel(workflowDefinitionId);

                        trans.Complete();

                        // The definition leaves the cache only after Complete, so a delete that
                        // throws earlier keeps the cached copy.
                        WorkflowDefinitionCacheService.RemoveFromCache(workflowDefinitionId);
                    }
                }
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while deleting Workflow definition details!", ex);
            }
        }

        /// <summary>
        /// Updates the task definition name, activity properties
        /// </summary>
        /// <returns>Status</returns>
        public bool UpdateTaskDefinition(string workflowDefinitionId, TaskDefViewModel taskDefVM, TaskActorDefViewModel actorDefVM, TaskConditionsViewModel conditionsVM)
        {
            // Applies designer edits to one task of the cached design and caches the design again;
            // nothing is saved to the database. Returns true even when no task has the given
            // TaskId.
            try
            {
                WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

                // TaskId is compared as lowercase Guid text, so taskDefVM.TaskId must be in that
                // form to match.
                IEnumerable<IWorkflowItemDefinition> _TaskDefinitions = wfDef.WorkflowItemDefinitions.Where(t => t is TaskDefinition && (t as TaskDefinition).TaskId.ToString() == taskDefVM.TaskId);

                if (_TaskDefinitions != null && _TaskDefinitions.Count() > 0)
                {
                    TaskDefinition taskDef = _TaskDefinitions.First() as TaskDefinition;

                    // An empty name or code and an ordinal of zero or less leave the current
                    // values, so the view model only needs to carry the fields that changed.
                    if (!string.IsNullOrEmpty(taskDefVM.TaskName))
                    {
                        taskDef.TaskName = taskDefVM.TaskName;
                    }
                    if (!string.IsNullOrEmpty(taskDefVM.TaskCode))
                    {
                        taskDef.TaskCode = taskDefVM.TaskCode;
                    }

                    if (taskDefVM.Ordinal > 0)
                    {
                        taskDef.Ordinal = taskDefVM.Ordinal;
                    }

                    //ActivityProperties
                    if (taskDefVM.ActivityProperties != null && taskDefVM.ActivityProperties.Count() > 0)
                    {
                        // Activity properties are merged by Name: names the task lacks are added,
                        // names it has get only their Value replaced, and properties absent from
                        // the view model are kept. Example: task {A=1, B=2} and view model {B=5,
                        // C=7} give {A=1, B=5, C=7}.
                        if (taskDef.ActivityProperties == null)
                        {
                            taskDef.ActivityProperties = new Dictionary<string, ActivityProperty>();
                        }
                        //Add into task definition:
                        taskDefVM.ActivityProperties.ToList().Where(y => !taskDef.ActivityProperties.ContainsKey(y.Name)).ToList().ForEach(x => taskDef.ActivityProperties.Add(x.Name, x));

                        //Update in task definition:
                        taskDefVM.ActivityProperties.ToList().Where(y => taskDef.ActivityProperties.ContainsKey(y.Name)).ToList().ForEach(x => taskDef.ActivityProperties[x.Name].Value = x.Value);
                    }

                    // Enum.Parse is case-sensitive and throws ArgumentException when TaskType is
                    // not a WFTaskType name, or ArgumentNullException when it is null.
                    UpdateManualTaskDef((WFTaskType)Enum.Parse(typeof(WFTaskType), taskDefVM.TaskType), actorDefVM, taskDef);

                    UpdateTaskConditions(conditionsVM, taskDef);

                    WorkflowDefinitionCacheService.AddToCache(wfDef);
                }

                return true;
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while updating task definition!", ex);
            }
        }

        /// <summary>
        /// Changes the actor setup of a manual task only when the view model says Manual, the task
        /// is a ManualTaskDefinition and actor data was sent; otherwise the task is left as it is.
        /// </summary>
        private static void UpdateManualTaskDef(WFTaskType taskType, TaskActorDefViewModel actorDefVM, TaskDefinition taskDef)
        {
            if (taskType == WFTaskType.Manual
                && taskDef is ManualTaskDefinition && actorDefVM != null)
            {
                ManualTaskDefinition manualTaskDef = taskDef as ManualTaskDefinition;

                // Url is overwritten even when the view model's Url is null or empty.
                manualTaskDef.Url = actorDefVM.Url;

                RoleBasedTaskActorDefinition actorDef = null;

                // An existing role-based actor is edited in place; any other actor type is
                // replaced by a new role-based one.
                if (manualTaskDef.ActorDefinition is RoleBasedTaskActorDefinition)
                {
                    actorDef = (manualTaskDef.ActorDefinition as RoleBasedTaskActorDefinition);
                }
                else
                {
                    actorDef = new RoleBasedTaskActorDefinition();
                }

                // Each list is cleared and refilled from a comma-separated string, so an empty
                // value leaves the list empty. Split does not trim: "A, B" yields "A" and " B"
                // with a leading space.
                actorDef.Roles.Clear();
                if (!string.IsNullOrEmpty(actorDefVM.Roles))
                {
                    actorDef.Roles.AddRange(actorDefVM.Roles.Split(','));
                }

                actorDef.RoleNames.Clear();

                if (!string.IsNullOrEmpty(actorDefVM.RoleNames))
                {
                    actorDef.RoleNames.AddRange(actorDefVM.RoleNames.Split(','));
                }

                actorDef.UserNames.Clear();

                if (!string.IsNullOrEmpty(actorDefVM.UserNames))
                {
                    actorDef.UserNames.AddRange(actorDefVM.UserNames.Split(','));
                }

                actorDef.IsRuntimeCalculated = actorDefVM.IsRuntimeCalculated;

                // Assigning back makes a newly created actor part of the task; for an actor edited
                // in place it sets the same object again.
                manualTaskDef.ActorDefinition = actorDef;
            }
        }

        /// <summary>
        /// Rewrites a task's condition lists only when the task already holds a
        /// TaskConditionDefinition and condition data was sent; a task without one does not get one
        /// here.
        /// </summary>
        private static void UpdateTaskConditions(TaskConditionsViewModel conditionsVM, TaskDefinition taskDef)
        {
            if (taskDef.TaskConditionDefinition is TaskConditionDefinition
                && conditionsVM != null)
            {
                TaskConditionDefinition tCondition = taskDef.TaskConditionDefinition as TaskConditionDefinition;

                // Each of the five lists is replaced wholesale; a null array for one kind clears
                // that kind, because ConvertCondition empties the list before it looks at its
                // input.
                ConvertCondition(tCondition.StartConditions, conditionsVM.StartConditions);

                ConvertCondition(tCondition.ExpireConditions, conditionsVM.ExpireConditions);

                ConvertCondition(tCondition.CompleteConditions, conditionsVM.CompleteConditions);

                ConvertCondition(tCondition.SkipConditions, conditionsVM.SkipConditions);

                ConvertCondition(tCondition.OverrideConditions, conditionsVM.OverrideConditions);
            }
        }

        /// <summary>
        /// Converts the condition.
        /// </summary>
        /// <param name="taskConditionList">The task condition list.</param>
        /// <param name="expressionList">The condition expressions.</param>
        private static void ConvertCondition(List<ITaskCondition> taskConditionList, string[] expressionList)
        {
            // Empties the list first, so null or empty input leaves no conditions; otherwise one
            // condition object is added per expression, in input order.
            taskConditionList.Clear();
            if (expressionList != null && expressionList.Length > 0)
            {
                expressionList.ToList().ForEach(c =>
                {
                    taskConditionList.Add(GetTaskConditionObject(c));
                });
            }
        }

        /// <summary>
        /// Unlike ConvertCondition, null or empty input leaves the existing routing conditions
        /// untouched. Otherwise the list is emptied and each expression becomes one condition,
        /// every one of them handed the same input, output and else list arguments.
        /// </summary>
        private static void ConvertRoutingCondition(List<IRoutingCondition> routingConditionList, string[] expressionList,
            List<Guid> inputTaskIds, List<Guid> outputTaskIds, List<Guid> elseOutputTaskIds, RouterType routerType)
        {
            if (expressionList == null || expressionList.Length < 1)
                return;
            routingConditionList.Clear();

            IRoutingCondition routingCond = null;

            foreach (string c in expressionList)
            {
                // If-else routers get IfElseRoutingContion objects carrying both branch lists; any
                // other router type gets a plain RoutingConditions with output ids only.
                if (routerType.Equals(RouterType.IfElse))
                {
                    routingCond = new IfElseRoutingContion
                    {
                        IfNodeOutputIds = outputTaskIds,
                        ElseNodeOutputIds = elseOutputTaskIds
                    };

                }
                else
                {
                    routingCond = new RoutingConditions();
                    routingCond.OutputTaskIds = outputTaskIds;
                }
                routingCond.Condition = GetTaskConditionObject(c);
                routingCond.InputTaskIds = inputTaskIds;
                routingConditionList.Add(routingCond);
            }
        }

        /// <summary>
        /// Parses "Type:expression" text into a condition object. Splitting stops at the first
        /// colon, so the expression may contain colons: "TaskExpressionCondition:E:Step1.Completed"
        /// gives a TaskExpressionCondition over "E:Step1.Completed". Type names are matched
        /// case-sensitively against the four cases listed.
        /// </summary>
        private static ITaskCondition GetTaskConditionObject(string expression)
        {
            string[] conditionDetail = expression.Split(new char[] { ':' }, 2);
            string conditionType = String.Empty;

            if (conditionDetail.Length == 2)
            {
                conditionType = conditionDetail[0];

                expression = conditionDetail[1];

                switch (conditionType)
                {
                    case "TaskExpressionCondition":
                        return new TaskExpressionCondition(expression);
                    case "CodeExpressionCondition":
                        return new CodeExpressionCondition(expression);
                    case "SPTaskCondition":
                        return new SPTaskCondition(expression);
                    case "BusinessRuleExpressionCondition":
                        return new BusinessRuleExpressionCondition(expression);
                }
            }

            // Text without a colon becomes a CodeExpressionCondition over the whole string, while
            // text with an unknown type name becomes one over the part after the colon, the prefix
            // dropped. Example: "Foo:x>1" yields a CodeExpressionCondition over "x>1".
            return new CodeExpressionCondition(expression);
        }

        /// <summary>
        /// Validates the definition.
        /// </summary>
        /// <param name="workflowDefinition"></param>
        /// <returns>Message string upon Validation Failure</returns>
        private static string ValidateWorkflowDefinition(WorkflowDefinition workflowDefinition)
        {
            // Collects every failed check into one string, which stays empty when the design
            // passes; messages are appended without separators. Fewer than two items reports only
            // the size message and skips the other checks.
            StringBuilder message = new StringBuilder();

            // Items count both tasks and routers, so a Start step and an End step alone pass this
            // test and then fail the router check.
            if (workflowDefinition.WorkflowItemDefinitions.Count < 2)
            {
                message.Append("Design should contain atleast have two steps.");
            }
            else
            {
                if (!workflowDefinition.WorkflowItemDefinitions.Any(x => x is StartTaskDefinition))
                {
                    message.Append("Design should contains Start Step.");
                }

                if (!workflowDefinition.WorkflowItemDefinitions.Any(x => x is CloseTaskDefinition))
                {
                    message.Append("Design should contains End Step.");
                }
                if (!workflowDefinition.WorkflowItemDefinitions.Any(x => x is TaskRouterDefinition))
                {
                    message.Append("Design should contain one router.");
                }
                //Step should have an activity definition
                if (workflowDefinition.WorkflowItemDefinitions.Any(x => x is TaskDefinition && (String.IsNullOrEmpty((x as TaskDefinition).AssemblyName)
                    || String.IsNullOrEmpty((x as TaskDefinition).TypeName))))
                {
                    // Start and End steps are TaskDefinition subclasses too, so they also need
                    // AssemblyName and TypeName; AddActivityDefinition fills both, and
                    // DeleteActivityDefinition clears TypeName, which makes this check fail.
                    message.Append("Step must have an activity");
                }

                // Only the intermediate steps need a condition definition; Start and End steps are
                // excluded from this check.
                if (workflowDefinition.WorkflowItemDefinitions.Any(x => x is TaskDefinition && !(x is StartTaskDefinition)
                    && !(x is CloseTaskDefinition) && (x as TaskDefinition).TaskConditionDefinition == null))
                {
                    message.Append("Step must have condition(s).");
                }

                //Router should have a condition
                if (workflowDefinition.WorkflowItemDefinitions.Any(x => x is TaskRouterDefinition && ((x as TaskRouterDefinition).RoutingTable.RoutingConditions == null
                    || (x as TaskRouterDefinition).RoutingTable.RoutingConditions.Count == 0)))
                {
                    // A router whose routing condition list is null or empty fails this check.
                    message.Append("Step Routers must have routing condition(s).");
                }
            }

            return message.ToString();
        }

        /// <summary>
        /// Moves the End step behind the other tasks whenever its ordinal is zero or smaller than
        /// the number of tasks, setting it to the larger of the task count and the highest ordinal
        /// plus one. Example: ordinals Start 0, Step 1, Step 2, End 0 give count 4 and max 2, so
        /// End becomes max(4, 3) = 4; ordinals 0, 1, 5 and End 2 give End 6. A design without an
        /// End step is left unchanged.
        /// </summary>
        private static void UpdateOrdinal(WorkflowDefinition workflowDefinition)
        {
            IEnumerable<IWorkflowItemDefinition> TasksDef = workflowDefinition.WorkflowItemDefinitions.Where(x => x is TaskDefinition);
            var closeTaskDef = TasksDef.Where(x => x is CloseTaskDefinition).FirstOrDefault();
            if (TasksDef.Count() > 0 && closeTaskDef != null)
            {
                if ((closeTaskDef as TaskDefinition).Ordinal <= 0 || (closeTaskDef as TaskDefinition).Ordinal < TasksDef.Count())
                {
                    if (closeTaskDef != null)
                    {
                        int maxOrdinal = TasksDef.Max(x => (x as TaskDefinition).Ordinal) + 1;
                        (closeTaskDef as TaskDefinition).Ordinal = TasksDef.Count() > maxOrdinal ? TasksDef.Count() : maxOrdinal;
                    }
                }
            }
        }
        /// <summary>
        /// Creates the task definition.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <returns></returns>
        public TaskDefinition CreateTaskDefinition(string workflowDefinitionId, string taskDefinitionId, WFTaskType taskType)
        {
            // Adds a new task of the requested type to the cached design and returns it, or
            // returns null when the design is not in the cache; the database is not touched. The
            // task id comes from the caller.
            TaskDefinition taskDefinition = null;

            WorkflowDefinition workflowDefinition = WorkflowDefinitionCacheService.GetFromCache(workflowDefinitionId);

            if (workflowDefinition != null)
            {
                int index = 0;

                IEnumerable<IWorkflowItemDefinition> TasksDef = workflowDefinition.WorkflowItemDefinitions.Where(x => x is TaskDefinition);

                if (TasksDef.Count() > 0)
                {
                    // Auto and manual steps get the next free ordinal: the highest existing task
                    // ordinal plus one, or 0 when the design has no tasks. Example: tasks with
                    // ordinals 0, 1 and 2 make a new manual step with code "Step3" and ordinal 3.
                    index = TasksDef.Max(x => ((TaskDefinition)x).Ordinal) + 1;
                }

                switch (taskType)
                {
                    case WFTaskType.Start:
                        taskDefinition = new StartTaskDefinition();
                        taskDefinition.TaskName = "Start Step";
                        taskDefinition.TaskCode = "StartStep";
                        // Start and End steps start at ordinal 0; saving later moves the End step
                        // to the last ordinal through UpdateOrdinal.
                        taskDefinition.Ordinal = 0;
                        break;
                    case WFTaskType.Close:
                        taskDefinition = new CloseTaskDefinition();
                        taskDefinition.TaskName = "End Step";
                        taskDefinition.TaskCode = "EndStep";
                        taskDefinition.Ordinal = 0;
                        break;
                    case WFTaskType.Auto:
                        taskDefinition = new AutoTaskDefinition();
                        taskDefinition.TaskName = "Auto Step";
                        taskDefinition.TaskCode = "Step" + index;
                        taskDefinition.Ordinal = index;
                        break;
                    case WFTaskType.Manual:
                        taskDefinition = new ManualTaskDefinition();
                        taskDefinition.TaskName = "Manual Step";
                        taskDefinition.TaskCode = "Step" + index;
                        taskDefinition.Ordinal = index;
                        break;
                }

                // The caller's id must be Guid text; new Guid throws FormatException otherwise.
                taskDefinition.TaskId = new Guid(taskDefinitionId);

                workflowDefinition.WorkflowItemDefinitions.Add(taskDefinition);

                WorkflowDefinitionCacheService.AddToCache(workflowDefinition);
            }

            return taskDefinition;
        }

        /// <summary>
        /// Deletes the task definition.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="taskDefinitonId">The task definiton id.</param>
        public void DeleteTaskDefinition(string workflowDefinitionId, string taskDefinitonId)
        {
            // Removes the first task with the given id from the cached design. Routers that still
            // list the id are not touched here, though invisible routers drop it when the design
            // is saved by id through ReplaceRouterCondition.
            WorkflowDefinition workflowDefinition = WorkflowDefinitionCacheService.GetFromCache(workflowDefinitionId);

            IEnumerable<IWorkflowItemDefinition> taskDefinitions = workflowDefinition.WorkflowItemDefinitions.Where(d => d is TaskDefinition && (d as TaskDefinition).TaskId.ToString() == taskDefinitonId);

            if (taskDefinitions != null && taskDefinitions.Count() > 0)
            {
                workflowDefinition.WorkflowItemDefinitions.Remove(taskDefinitions.First());

                WorkflowDefinitionCacheService.AddToCache(workflowDefinition);
            }
        }

        /// <summary>
        /// Replaces the decisions in router invisible to lane conditions
        /// </summary>
        /// <param name="wfDef">workflow definition object</param>
        private static void ReplaceRouterCondition(WorkflowDefinition wfDef)
        {
            // Runs before a save by id. In each invisible router, every routing condition loses
            // the input and output ids that no longer name a task in the design; a condition that
            // still has an input then gets a new TaskExpressionCondition built from its first
            // input task's TaskCode. Example: inputs [A, X], task X deleted, A's code "Step1":
            // inputs become [A] and the expression "E:Step1.Completed". Visible routers are left
            // as they are.
            if (wfDef.WorkflowItemDefinitions == null)
                return;
            // Task Ids for which the connections are there
            IEnumerable<Guid> taskIds = wfDef.WorkflowItemDefinitions.Where(x => x is TaskDefinition).Select(x => (x as TaskDefinition).TaskId);
            // Get the routers
            foreach (TaskRouterDefinition router in wfDef.WorkflowItemDefinitions.Where(x => x is TaskRouterDefinition).ToList())
            {
                // Replace the conditions only for invisible routers
                if (!router.IsVisible)
                {
                    // index advances in step with the foreach, so RoutingConditions[index] is the
                    // same object as routeCondition.
                    int index = 0;
                    foreach (IRoutingCondition routeCondition in router.RoutingTable.RoutingConditions)
                    {
                        // Remove the input task ids which are not in the dropped collection
                        router.RoutingTable.RoutingConditions[index].InputTaskIds.RemoveAll(id => !taskIds.Contains(id));
                        // Remove the output task ids which are not in the dropped collection
                        router.RoutingTable.RoutingConditions[index].OutputTaskIds.RemoveAll(id => !taskIds.Contains(id));
                        // A condition whose inputs were all pruned keeps its old condition
                        // expression.
                        if (router.RoutingTable.RoutingConditions[index].InputTaskIds.Count == 0)
                        {
                            index++;
                            continue;
                        }
                        // Assumption: Only one input task is there
                        // Should be replaced with the task completion condition
                        string inputTaskId = router.RoutingTable.RoutingConditions[index].InputTaskIds[0].ToString();
                        // The pruning above kept only ids of existing tasks, so Single finds a
                        // task here; it throws if two tasks share the id.
                        TaskDefinition taskDef = wfDef.WorkflowItemDefinitions.Single(x => x is TaskDefinition && (x as TaskDefinition).TaskId.ToString() == inputTaskId) as TaskDefinition;
                        routeCondition.Condition = new TaskExpressionCondition()
                        {
                            ConditionExpression = String.Format(CultureInfo.InvariantCulture, "E:{0}.Completed",
                                                        taskDef.TaskCode)
                        };
                        index++;
                    }
                }
            }
        }
        #endregion

        #region IWorkFlowDefinitionService2 Members

        /// <summary>
        /// Adds the router.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="router">The router.</param>
        public string AddRouter(string workflowDefinitionId, TaskRouterDefinition router)
        {
            // Adds a router to the cached design and names it after how many routers of its kind
            // exist, counting itself. Example: with two if-else routers present, the new one
            // becomes "If Else Router 3"; deleting a router and adding another can therefore
            // repeat a name. Returns the name, or an empty string when the design is not found.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.Null("router", router, false);

            WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

            if (wfDef != null)
            {
                wfDef.UpdatedOn = DateTimeHelper.GetDatabaseDateTime();

                // The router is added before counting, which is why the count includes it.
                wfDef.WorkflowItemDefinitions.Add(router);

                int result = 0;
                //Set the router name based on the count of routers of the same type
                if (router.RouterType.Equals(RouterType.IfElse))
                {
                    result = wfDef.WorkflowItemDefinitions.Count(x => x is TaskRouterDefinition && (x as TaskRouterDefinition).RouterType.Equals(RouterType.IfElse));
                    router.RouterName = String.Concat("If Else Router ", result);
                }
                else
                {
                    result = wfDef.WorkflowItemDefinitions.Count(x => x is TaskRouterDefinition && (x as TaskRouterDefinition).RouterType.Equals(RouterType.Default));
                    router.RouterName = String.Concat("Router ", result);
                }

                WorkflowDefinitionCacheService.AddToCache(wfDef);

                return router.RouterName;
            }

            return String.Empty;
        }

        /// <summary>
        /// Deletes the router.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="routerId">The router id.</param>
        public void DeleteRouter(string workflowDefinitionId, string routerId)
        {
            // Removes every router with this id from the cached design; task ids that other
            // routers list are left alone.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.NullOrEmpty("routerId", routerId, false);

            WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

            wfDef.UpdatedOn = DateTimeHelper.GetDatabaseDateTime();

            wfDef.WorkflowItemDefinitions.RemoveAll(x => x is TaskRouterDefinition && (x as TaskRouterDefinition).RouterId.ToString() == routerId);

            WorkflowDefinitionCacheService.AddToCache(wfDef);
        }

        /// <summary>
        /// Updates the router details.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="routerId">The router id.</param>
        /// <param name="routerName">Name of the router.</param>
        /// <param name="conditionExpressions">The condition expressions.</param>
        public void UpdateRouterDetails(string workflowDefinitionId, string routerId, string routerName, string[] conditionExpressions)
        {
            // Renames a router, where a null or empty name keeps the current one, and rebuilds its
            // routing conditions from the expressions, reusing the connection id lists of its
            // first existing condition. Null or empty conditionExpressions leave the conditions as
            // they are.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.NullOrEmpty("routerId", routerId, false);

            WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

            if (wfDef != null)
            {
                wfDef.UpdatedOn = DateTimeHelper.GetDatabaseDateTime();

                IEnumerable<IWorkflowItemDefinition> _RouterDefinitions = wfDef.WorkflowItemDefinitions.Where(t => t is TaskRouterDefinition && (t as TaskRouterDefinition).RouterId.ToString() == routerId);

                if (_RouterDefinitions != null && _RouterDefinitions.Count() > 0)
                {
                    TaskRouterDefinition routerDef = _RouterDefinitions.First() as TaskRouterDefinition;

                    if (!string.IsNullOrEmpty(routerName))
                    {
                        routerDef.RouterName = routerName;
                    }
                    List<Guid> inputTaskIds = null;
                    List<Guid> outputTaskIds = null;
                    List<Guid> elsetaskids = null;

                    // The lists are read from condition 0 before ConvertRoutingCondition empties
                    // the list; for an if-else router the output ids come from IfNodeOutputIds and
                    // the else ids from ElseNodeOutputIds. A router with no conditions yet passes
                    // null lists on.
                    if (routerDef.RoutingTable.RoutingConditions != null && routerDef.RoutingTable.RoutingConditions.Count > 0)
                    {
                        inputTaskIds = routerDef.RoutingTable.RoutingConditions[0].InputTaskIds;
                        outputTaskIds = routerDef.RoutingTable.RoutingConditions[0].OutputTaskIds;

                        if (routerDef.RouterType.Equals(RouterType.IfElse))
                        {
                            elsetaskids = (routerDef.RoutingTable.RoutingConditions[0] as IfElseRoutingContion).ElseNodeOutputIds;
                            outputTaskIds = (routerDef.RoutingTable.RoutingConditions[0] as IfElseRoutingContion).IfNodeOutputIds;
                        }
                    }

                    ConvertRoutingCondition(routerDef.RoutingTable.RoutingConditions, conditionExpressions, inputTaskIds, outputTaskIds, elsetaskids, routerDef.RouterType);

                }

                WorkflowDefinitionCacheService.AddToCache(wfDef);
            }
        }

        /// <summary>
        /// Adds the router connections.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="routerId">The router id.</param>
        /// <param name="inputTaskId">The input task id.</param>
        /// <param name="outputTaskId">The output task id.</param>
        /// <param name="isVisible">if set to <c>true</c> [is visible].</param>
        /// <param name="elseOutputTaskId">arg to set the lane id if routertype is of if else type</param>
        public void AddRouterConnections(string workflowDefinitionId, string routerId, string inputTaskId, string outputTaskId, bool isVisible, string elseOutputTaskId = "")
        {
            // Records a connection between tasks on the cached design. An invisible connection
            // creates a new hidden router whose id is routerId and whose single condition links
            // inputTaskId to outputTaskId, both required as Guid text. A visible connection adds
            // the given ids to the first condition of the existing router with that id, skipping
            // empty arguments and ids already present.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.NullOrEmpty("routerId", routerId, false);

            WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

            if (wfDef != null)
            {
                wfDef.UpdatedOn = DateTimeHelper.GetDatabaseDateTime();
                //For an invisible connection create a hidden router
                if (!isVisible)
                {
                    // The condition set below is built from the input task id;
                    // ReplaceRouterCondition swaps it for one built from the input task's code
                    // when the design is saved by id.
                    TaskRouterDefinition router = new TaskRouterDefinition();
                    router.RouterId = new Guid(routerId);
                    router.IsVisible = false;
                    router.RouterName = "UI Invisible";

                    // The count test makes index 0 below valid for a new router that starts
                    // without a condition.
                    if (router.RoutingTable.RoutingConditions.Count == 0)
                    {
                        router.RoutingTable.RoutingConditions.Add(new RoutingConditions());
                    }

                    // Add dummy condition
                    router.RoutingTable.RoutingConditions[0].Condition =
                        new TaskExpressionCondition("O:" + inputTaskId + ".Completed");

                    router.RoutingTable.RoutingConditions[0].InputTaskIds.Add(new Guid(inputTaskId));

                    router.RoutingTable.RoutingConditions[0].OutputTaskIds.Add(new Guid(outputTaskId));

                    wfDef.WorkflowItemDefinitions.Add(router);
                }
                else
                {
                    IEnumerable<IWorkflowItemDefinition> routerDef =
                        wfDef.WorkflowItemDefinitions.Where
                            (t => t is TaskRouterDefinition
                                && (t as TaskRouterDefinition).RouterId.ToString() == routerId);
                    if (routerDef != null && routerDef.Count() > 0)
                    {
                        TaskRouterDefinition router = routerDef.First() as TaskRouterDefinition;


                        // A router without conditions gets one: any type other than Default gets
                        // an if-else condition, Default gets a plain one. Only condition 0 is
                        // edited afterwards.
                        if (router.RoutingTable.RoutingConditions.Count == 0)
                        {
                            IRoutingCondition routeCondition = null;
                            if (!router.RouterType.Equals(RouterType.Default))
                            {
                                routeCondition = new IfElseRoutingContion();

                            }
                            else
                            {
                                routeCondition = new RoutingConditions();
                            }

                            router.RoutingTable.RoutingConditions.Add(routeCondition);
                        }

                        if (router.RouterType.Equals(RouterType.IfElse))
                        {
                            var routeCondition = (router.RoutingTable.RoutingConditions[0] as IfElseRoutingContion);
                            // Add output task if available
                            List<Guid> outputTaskIds = routeCondition.IfNodeOutputIds;
                            // Duplicate checks compare lowercase Guid text with the caller's
                            // string, so ids must arrive in that form to be recognised as already
                            // present; outputTaskId goes to the if branch and elseOutputTaskId to
                            // the else branch.
                            if (!string.IsNullOrEmpty(outputTaskId) && !outputTaskIds.Any(x => x.ToString() == outputTaskId))
                            {
                                outputTaskIds.Add(new Guid(outputTaskId));
                            }

                            List<Guid> elseoutputTaskIds = routeCondition.ElseNodeOutputIds;

                            if (!string.IsNullOrEmpty(elseOutputTaskId) && !elseoutputTaskIds.Any(x => x.ToString() == elseOutputTaskId))
                            {
                                elseoutputTaskIds.Add(new Guid(elseOutputTaskId));
                            }
                        }
                        else
                        {
                            // Add output task if available
                            List<Guid> outputTaskIds = router.RoutingTable.RoutingConditions[0].OutputTaskIds;
                            if (!string.IsNullOrEmpty(outputTaskId) && !outputTaskIds.Any(x => x.ToString() == outputTaskId))
                            {
                                outputTaskIds.Add(new Guid(outputTaskId));
                            }
                        }
                        // Add input task if available
                        List<Guid> inputTaskIds = router.RoutingTable.RoutingConditions[0].InputTaskIds;
                        // Input ids are recorded the same way for every router type.
                        if (!string.IsNullOrEmpty(inputTaskId) && !inputTaskIds.Any(x => x.ToString() == inputTaskId))
                        {
                            inputTaskIds.Add(new Guid(inputTaskId));
                        }
                    }
                }
                WorkflowDefinitionCacheService.AddToCache(wfDef);
            }
        }

        /// <summary>
        /// Removes the router connections.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="routerId">The router id.</param>
        /// <param name="inputTaskId">The input task id.</param>
        /// <param name="outputTaskId">The output task id.</param>
        /// <param name="elseOutputTaskId">arg to set output task id of lane if routing type is of if else</param>
        public void RemoveRouterConnections(string workflowDefinitionId, string routerId, string inputTaskId, string outputTaskId, string elseOutputTaskId = "")
        {
            // Undoes a connection on the cached design. An invisible router is removed whole,
            // whatever ids were passed. For a visible one, each non-empty id argument is removed
            // from condition 0: the input from InputTaskIds, the output from the if branch or the
            // plain output list, and the else id from the else branch.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.NullOrEmpty("routerId", routerId, false);

            WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

            if (wfDef != null)
            {
                wfDef.UpdatedOn = DateTimeHelper.GetDatabaseDateTime();

                IEnumerable<IWorkflowItemDefinition> routerDef
                    = wfDef.WorkflowItemDefinitions.Where
                        (t => t is TaskRouterDefinition
                            && (t as TaskRouterDefinition).RouterId.ToString() == routerId);
                if (routerDef != null && routerDef.Count() > 0)
                {
                    TaskRouterDefinition router = routerDef.First() as TaskRouterDefinition;

                    //If it is an invisible router then remove it from the workflow definition id
                    if (!router.IsVisible)
                    {
                        // Caching and returning here skips the id removal below.
                        wfDef.WorkflowItemDefinitions.Remove(router);
                        WorkflowDefinitionCacheService.AddToCache(wfDef);
                        return;
                    }

                    // Makes sure condition 0 exists before the removals index it, with the same
                    // type choice as AddRouterConnections.
                    if (router.RoutingTable.RoutingConditions.Count == 0)
                    {
                        IRoutingCondition condition = null;
                        if (!router.RouterType.Equals(RouterType.Default))
                        {
                            condition = new IfElseRoutingContion();
                        }
                        else
                        {
                            condition = new RoutingConditions();
                        }
                        router.RoutingTable.RoutingConditions.Add(condition);

                    }

                    // Remove input task if available
                    if (!string.IsNullOrEmpty(inputTaskId))
                    {
                        router.RoutingTable.RoutingConditions[0].InputTaskIds.RemoveAll(x => x.ToString() == inputTaskId);
                    }
                    // Remove output task if available
                    if (router.RouterType.Equals(RouterType.IfElse))
                    {
                        var routeCondition = router.RoutingTable.RoutingConditions[0] as IfElseRoutingContion;
                        if (!string.IsNullOrEmpty(outputTaskId))
                        {
                            routeCondition.IfNodeOutputIds.RemoveAll(x => x.ToString() == outputTaskId);
                        }

                        if (!string.IsNullOrEmpty(elseOutputTaskId))
                        {
                            routeCondition.ElseNodeOutputIds.RemoveAll(x => x.ToString() == elseOutputTaskId);
                        }

                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(outputTaskId))
                        {
                            router.RoutingTable.RoutingConditions[0].OutputTaskIds.RemoveAll(x => x.ToString() == outputTaskId);
                        }
                    }

                }
                // The design is cached again even when no router with routerId was found.
                WorkflowDefinitionCacheService.AddToCache(wfDef);
            }
        }
        #endregion

        #region IWorkFlowDefinitionService3 Members

        /// <summary>
        /// Adds the activity definition.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="taskDefinitionId">The task definition id.</param>
        /// <param name="activityDefinition">The activity definition.</param>
        public void AddActivityDefinition(string workflowDefinitionId, string taskDefinitionId, ITaskActivityDefinition activityDefinition)
        {
            // Attaches an activity definition object to one task of the cached design and copies
            // its Assembly and FullyQualifiedType into the task's AssemblyName and TypeName, the
            // two fields validation requires. An unknown task id changes only the design's
            // UpdatedOn, which is still cached.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.NullOrEmpty("taskDefinitionId", taskDefinitionId, false);
            Guard.Null("activityDefinition", activityDefinition, false);

            WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

            if (wfDef != null)
            {
                wfDef.UpdatedOn = DateTimeHelper.GetDatabaseDateTime();

                IEnumerable<IWorkflowItemDefinition> taskDef =
                         wfDef.WorkflowItemDefinitions.Where
                             (t => t is TaskDefinition
                                 && (t as TaskDefinition).TaskId.ToString() == taskDefinitionId);
                if (taskDef != null && taskDef.Count() > 0)
                {
                    TaskDefinition task = taskDef.First() as TaskDefinition;

                    task.TaskActivityDefinition = activityDefinition;

                    if (activityDefinition != null)
                    {
                        task.AssemblyName = activityDefinition.Assembly;

                        task.TypeName = activityDefinition.FullyQualifiedType;
                    }
                }
                WorkflowDefinitionCacheService.AddToCache(wfDef);
            }
        }

        /// <summary>
        /// Adds the activity definition.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="taskDefinitionId">The task definition id.</param>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="activityDefAssemblyName">Name of the activity definition assembly.</param>
        /// <param name="activityDefTypeName">Name of the activity definition type.</param>
        public void AddActivityDefinition(string workflowDefinitionId, string taskDefinitionId
            , string assemblyName, string typeName, string activityDefAssemblyName, string activityDefTypeName)
        {
            // Builds the activity definition from type names instead of an object; all six strings
            // must be non-empty. The definition type is loaded by reflection, while assemblyName
            // and typeName are stored on the task as given, not read from the created object.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.NullOrEmpty("taskDefinitionId", taskDefinitionId, false);
            Guard.NullOrEmpty("assemblyName", assemblyName, false);
            Guard.NullOrEmpty("typeName", typeName, false);
            Guard.NullOrEmpty("activityDefAssemblyName", activityDefAssemblyName, false);
            Guard.NullOrEmpty("activityDefTypeName", activityDefTypeName, false);

            WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

            if (wfDef != null)
            {
                wfDef.UpdatedOn = DateTimeHelper.GetDatabaseDateTime();

                IEnumerable<IWorkflowItemDefinition> taskDef =
                         wfDef.WorkflowItemDefinitions.Where
                             (t => t is TaskDefinition
                                 && (t as TaskDefinition).TaskId.ToString() == taskDefinitionId);
                if (taskDef != null && taskDef.Count() > 0)
                {
                    TaskDefinition task = taskDef.First() as TaskDefinition;

                    // Assembly.Load resolves the assembly by name, and GetType with throwOnError
                    // set to true throws TypeLoadException when the type is absent instead of
                    // returning null.
                    Type activityDefType = Assembly.Load(activityDefAssemblyName).GetType(activityDefTypeName, true);

                    // The loaded type must implement ITaskActivityDefinition; otherwise
                    // InvalidCastException names the rejected type.
                    if (!typeof(ITaskActivityDefinition).IsAssignableFrom(activityDefType))
                    {
                        throw new InvalidCastException(String.Format(CultureInfo.InvariantCulture,
                            "Type {0} is not an activity definition.", activityDefTypeName));
                    }

                    // Activator.CreateInstance needs a public parameterless constructor and throws
                    // MissingMethodException without one.
                    task.TaskActivityDefinition = (ITaskActivityDefinition)Activator.CreateInstance(activityDefType);
                    task.AssemblyName = assemblyName;
                    task.TypeName = typeName;
                }

                WorkflowDefinitionCacheService.AddToCache(wfDef);
            }
        }

        /// <summary>
        /// Deletes the activity definition.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="taskDefinitionId">The task definition id.</param>
        public void DeleteActivityDefinition(string workflowDefinitionId, string taskDefinitionId)
        {
            // Detaches the activity from a task of the cached design. TypeName is cleared while
            // AssemblyName is kept, and the empty TypeName alone makes validation report "Step
            // must have an activity" at publish time.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.NullOrEmpty("taskDefinitionId", taskDefinitionId, false);

            WorkflowDefinition wfDef = GetWorkflowDefinition(workflowDefinitionId);

            if (wfDef != null)
            {
                wfDef.UpdatedOn = DateTimeHelper.GetDatabaseDateTime();

                IEnumerable<IWorkflowItemDefinition> taskDef =
                         wfDef.WorkflowItemDefinitions.Where
                             (t => t is TaskDefinition
                                 && (t as TaskDefinition).TaskId.ToString() == taskDefinitionId);
                if (taskDef != null && taskDef.Count() > 0)
                {
                    TaskDefinition task = taskDef.First() as TaskDefinition;

                    task.TaskActivityDefinition = null;
                    task.TypeName = null;
                }

                WorkflowDefinitionCacheService.AddToCache(wfDef);
            }
        }
        #endregion

        #region IWorkflowDefinitionService1 Members

        /// <summary>
        /// Gets the workflow UI model dictionary.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <returns></returns>
        public WFUIModelDictionary GetWorkflowUIModel(string workflowDefinitionId)
        {
            // Returns the designer's UI model for a design, cache first; on a miss it is read from
            // the data layer and cached.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);

            try
            {
                WFUIModelDictionary uiModel = WorkflowDefinitionCacheService.GetUIModelFromCache(workflowDefinitionId);

                if (uiModel == null)
                {
                    IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                    uiModel = workflowDefinitionDAL.GetWorkflowUIModel(workflowDefinitionId);

                    WorkflowDefinitionCacheService.AddUIModelToCache(workflowDefinitionId, uiModel);
                }

                return uiModel;
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while fetching Workflow UI details!", ex);
            }
        }

        /// <summary>
        /// Saves the workflow UI model.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        /// <param name="uiModel">The UI model.</param>
        public void SaveWorkflowUIModel(string workflowDefinitionId, WFUIModelDictionary uiModel)
        {
            // Writes the UI model to the data layer and then to the cache, so the cache is not
            // updated when the write throws. Inside CopyDefinition this write runs within that
            // method's transaction scope.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.Null("uiModel", uiModel, false);

            try
            {
                IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                workflowDefinitionDAL.SaveWorkflowUIModel(workflowDefinitionId, uiModel);

                WorkflowDefinitionCacheService.AddUIModelToCache(workflowDefinitionId, uiModel);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while saving Workflow UI details!", ex);
            }
        }

        /// <summary>
        /// Deletes the workflow UI model.
        /// </summary>
        /// <param name="workflowDefinitionId">The workflow definition id.</param>
        public void DeleteWorkflowUIModel(string workflowDefinitionId)
        {
            // Deletes the UI model from the data layer and then from the cache;
            // DeleteWorkflowDefinition calls this inside its transaction scope.
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);

            try
            {
                IWorkFlowDefinitionDAL workflowDefinitionDAL = DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowDefinitionDAL)) as IWorkFlowDefinitionDAL;

                workflowDefinitionDAL.DeleteWorkflowUIModel(workflowDefinitionId);

                WorkflowDefinitionCacheService.RemoveUIModelFromCache(workflowDefinitionId);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Error while deleting Workflow UI details!", ex);
            }
        }
        /// <summary>
        /// Caches a UI model without any database write; SaveWorkflowUIModel is the call that
        /// persists one.
        /// </summary>
        public void SaveWorkflowUIModelToCache(string workflowDefinitionId, WFUIModelDictionary uiModelDict)
        {
            Guard.NullOrEmpty("workflowDefinitionId", workflowDefinitionId, false);
            Guard.Null("uiModelDict", uiModelDict, false);

            WorkflowDefinitionCacheService.AddUIModelToCache(workflowDefinitionId, uiModelDict);
        }

        #endregion
    }
}

/*
 * Runs a timer-driven batch loop that turns pending workflow requests into started workflow
 * instances. Initialize starts a timer, and each tick launches Process on a task. Process claims a
 * block of New requests by marking them Queued, groups them by tenant, and splits each tenant's
 * list into chunks run through Parallel.For. StartWorkFlow gathers the inputs for each chunk,
 * reuses or creates the instances, starts them and commits. It then writes the request statuses
 * back, retrying until the store accepts them. Block size, interval and thread count are read from
 * app settings once, falling back to BatchWorkFlowConstants.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow.Service
{
    public static class WorkFlowBatchManager
    {
        #region Members

        const string ExceptionPolicyName = "WorkFlowBatchManagerException";
        
        /// <summary>
        /// Milliseconds to sleep between attempts of the status write-back loop in StartWorkFlow.
        /// </summary>
        static int delayTimeAfterDispatch = 1000;

        /// <summary>
        /// Upper bound on how many New requests one tick fetches.
        /// </summary>
        static int workFlowProcessBlockSize = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["WorkFlowProcessBlockSize"]) ? Convert.ToInt32(ConfigurationManager.AppSettings["WorkFlowProcessBlockSize"]) : BatchWorkFlowConstants.DefaultWFProcessBlockSize;

        /// <summary>
        /// Timer interval in milliseconds between ticks.
        /// </summary>
        static long fillWorkFlowQueueInterval = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["FillWorkFlowTime"]) ? Convert.ToInt32(ConfigurationManager.AppSettings["FillWorkFlowTime"]) : BatchWorkFlowConstants.DefaultWFQueueFillTime;

        /// <summary>
        /// Maximum number of chunks a tenant's requests are split into for Parallel.For.
        /// </summary>
        static int maxParallelThreadSize = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ParallelThreadSize"]) ? Convert.ToInt32(ConfigurationManager.AppSettings["ParallelThreadSize"]) : BatchWorkFlowConstants.DefaultParallelThreadSize;

        static Timer fillWorkFlowQueueTimer = null;

        public static string UserId { get; set; }

        static bool initialized = false;

        #endregion Members

        #region Methods

        public static void Initialize()
        {
            // Repeated calls are ignored once a timer is running, so only one timer ever feeds
            // Process.
            if (initialized)
                return;

            try
            {
                // System.Timers.Timer rejects a non-positive or too large interval with
                // ArgumentException. That case is handled below and leaves initialized false, so
                // Initialize can be called again.
                fillWorkFlowQueueTimer = new Timer(fillWorkFlowQueueInterval);
                fillWorkFlowQueueTimer.Elapsed += new ElapsedEventHandler(_FillWorkFlowQueue_Elapsed);               
                fillWorkFlowQueueTimer.Start();

                // Set only after the timer has started, so a failed start does not block a retry.
                initialized=true;
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, WorkFlowBatchManager.ExceptionPolicyName);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, WorkFlowBatchManager.ExceptionPolicyName);
            }
        }

        static void _FillWorkFlowQueue_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer raises Elapsed on each interval whether or not the previous Process has
            // finished, so runs can overlap. Marking claimed requests Queued in GetNewWfRequest
            // keeps a later run from fetching them again.
            Task.Factory.StartNew(() => { Process(); }, TaskCreationOptions.PreferFairness);
        }

        static void Process()
        {
            try
            {
                List<WFRequestModel> newWfRequestLst = GetNewWfRequest();

                // No new requests available
                if (newWfRequestLst == null || newWfRequestLst.Count <= 0)
                    return;

                // Example: requests for tenants A, B, A give {A: [r1, r3], B: [r2]}.
                Dictionary<string, List<WFRequestModel>> wfRequestPerTenantGroups = newWfRequestLst.GroupBy(c => c.TenantId).ToDictionary(c => c.Key, c => c.ToList());

                DispatchWFRequestModel(wfRequestPerTenantGroups);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, WorkFlowBatchManager.ExceptionPolicyName);
            }
        }

        private static void DispatchWFRequestModel(Dictionary<string, List<WFRequestModel>> newWfRequestLst)
        {
            // Tenants are handled one after another. Parallel.For blocks until all chunks of the
            // current tenant finish.
            foreach (var wfRequestPerTenant in newWfRequestLst)
            {
                List<List<WFRequestModel>> wfRequestPerThread = SplitRequestPerThread(wfRequestPerTenant.Value, maxParallelThreadSize);

                Parallel.For(0, wfRequestPerThread.Count(), x =>
                {
                    try
                    {
                        // Assigned inside each iteration, before StartWorkFlow, so the tenant is
                        // set on whichever thread runs that chunk.
                        QuartzUserIdentity.ThreadTenantId = wfRequestPerTenant.Key;

                        StartWorkFlow(wfRequestPerThread[x]);

                    }
                    catch (Exception ex)
                    {
                        // A failing chunk is logged here without stopping the other chunks.
                        ExceptionService.HandleException(ex, ExceptionPolicyName);
                    }
                });
            }
        }

        static List<List<WFRequestModel>> SplitRequestPerThread(List<WFRequestModel> wfRequestPerTenant, int maxParallelThreadSize)
        {
            // When there are no more requests than threads, everything goes into one chunk and
            // runs sequentially. For example, 3 requests with a limit of 4 give a single chunk of
            // 3.
            if (wfRequestPerTenant.Count <= maxParallelThreadSize)
            {
                return new List<List<WFRequestModel>>() { wfRequestPerTenant };
            }

            List<List<WFRequestModel>> wfRequestPerThread = new List<List<WFRequestModel>>();

            // Example: 10 requests with a limit of 3 give splitBatchSize 3, chunks [0-2], [3-5],
            // [6-8]. skipCount is 9, so the 1 remaining request is appended to the last chunk,
            // giving sizes 3, 3, 4.
            int splitBatchSize = wfRequestPerTenant.Count / maxParallelThreadSize;
            if (splitBatchSize > 0)
            {
                for (int i = 0; i < maxParallelThreadSize; i++)
                {
                    wfRequestPerThread.Add(wfRequestPerTenant.Skip(i * splitBatchSize).Take(splitBatchSize).ToList());
                }

                int skipCount = splitBatchSize * maxParallelThreadSize;
                int remainingCount = wfRequestPerTenant.Count - skipCount;

                if (remainingCount > 0)
                {
                    List<WFRequestModel> lastThreadWfRequestModel = wfRequestPerThread.Last().ToList();
                    lastThreadWfRequestModel.AddRange(wfRequestPerTenant.Skip(skipCount).Take(remainingCount).ToArray<WFRequestModel>());
                    // The last chunk is at index maxParallelThreadSize - 1 because exactly that
                    // many chunks were added above.
                    wfRequestPerThread[maxParallelThreadSize - 1] = lastThreadWfRequestModel.ToList();
                }
            }

            return wfRequestPerThread;
        }

        private static void StartWorkFlow(List<WFRequestModel> wfRequestModel)
        {
            if (wfRequestModel == null || wfRequestModel.Count == 0)
                return;

            try
            {
                // Maps each workflow id to the map ids requested for it. The keys then select one
                // input finder per workflow.
                Dictionary<string, List<string>> mapIdsWithWorkFlowId = GetMapIdsWithWorkFlowId(wfRequestModel);

                Dictionary<string, IWorkFlowInputFinder> wfFinderList = GetWorkFlowInputFinder(mapIdsWithWorkFlowId.Keys.ToList());

                Dictionary<string, IWorkflowInput> wfInputsForMapIds = GetWorkFlowInputsForMapIds(mapIdsWithWorkFlowId, wfFinderList);

                Dictionary<string, WorkflowInstance> wfInstanceModels = null;
                // Finds existing instances for these map ids that are still Created or Started, so
                // a request is not given a second instance.
                List<WorkflowInstance> wfModelInstances = ((IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL))).SearchWorkflowInstances(new WfSearchParameter
                {
                    MapIds = mapIdsWithWorkFlowId.SelectMany(c => c.Value).ToList(), 
                    WFInstanceStatusDetails = new List<string>() { "Created", "Started" }
                });
                if (wfModelInstances != null && wfModelInstances.Count() > 0)
                {
                    wfInstanceModels = wfModelInstances.ToDictionary(c => c.MapId, c => c);
                }

                WorkFlowBatchService wfService = new WorkFlowBatchService();
                WFInstanceService wfInstanceService = new WFInstanceService(); 

                foreach (WFRequestModel wfRequest in wfRequestModel)
                {
                    // Falls back to the static UserId when the request carries no creator.
                    string userId = string.IsNullOrEmpty(wfRequest.CreatedBy) ? UserId : wfRequest.CreatedBy;
                    // This lookup sits outside the per-request try. An exception here reaches the
                    // outer catch and resets the whole chunk to New.
                    string filterId = wfInputsForMapIds[wfRequest.MapId]==null?String.Empty: wfInputsForMapIds[wfRequest.MapId].FilterId;

                    try
                    {
                        WorkflowInstanceService wfInstance = null;
                        if ((wfInstanceModels != null && wfInstanceModels.Count() > 0) && wfInstanceModels.ContainsKey(wfRequest.MapId))
                        {
                            if (wfInstanceModels[wfRequest.MapId].Status.Equals("Started"))
                            {
                                // An instance already Started counts as done, so no new one is
                                // created.
                                wfRequest.Status = WFRecordStatus.Completed;
                                continue;
                            }
                            else if (wfInstanceModels[wfRequest.MapId].Status.Equals("Created"))
                            {
                                // A Created instance is loaded through the batch service's
                                // repository and started below.
                                wfInstance = wfInstanceService.GetInstance(wfInstanceModels[wfRequest.MapId].Id, wfInputsForMapIds[wfRequest.MapId], wfService.Repositary);
                            }
                        }
                        else
                        {
                            wfInstance = wfService.CreateInstance(wfRequest.TenantId, wfRequest.WorkflowId, wfRequest.MapId, wfInputsForMapIds[wfRequest.MapId],userId,  filterId);
                        }
                        // If no instance is obtained, the request keeps the Queued status set in
                        // GetNewWfRequest.
                        if(wfInstance!=null)
                        { 
                            wfInstance.Start();
                            wfRequest.Status = WFRecordStatus.Completed;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionService.HandleException(ex, ExceptionPolicyName);
                        // Resetting to New lets a later tick fetch this request again, while the
                        // rest of the chunk continues.
                        wfRequest.Status = WFRecordStatus.New;
                    }
                }
                // Commits once for all instances created or started through this chunk's shared
                // WorkFlowBatchService.
                wfService.Commit();
            }
            catch (Exception ex)
            {
                // Any failure outside the per-request handling returns every request in the chunk
                // to New.
                wfRequestModel.ForEach(item => item.Status = WFRecordStatus.New);
                ExceptionService.HandleException(ex, WorkFlowBatchManager.ExceptionPolicyName);
            }

            WorkflowRequestService wfRequestService = new WorkflowRequestService();
            bool running = true;
            // Retries without limit, pausing delayTimeAfterDispatch between attempts. If the write
            // never happened, the requests would stay Queued, and fetches only ask for New, so
            // they would never be picked up again.
            while (running)
            {
                try
                {
                    wfRequestService.UpdateRequestStatus(wfRequestModel);
                    running = false;
                }
                catch (Exception ex)
                {
                    ExceptionService.HandleException(ex, WorkFlowBatchManager.ExceptionPolicyName);
                    running = true;
                    System.Threading.Thread.Sleep(delayTimeAfterDispatch);
                }
            }
        }

        private static List<WFRequestModel> GetNewWfRequest()
        {
            // Fetching and marking Queued share one ReadCommitted transaction, so both persist
            // together. If an exception skips Complete, disposing the scope rolls them back.
            using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                WorkflowRequestService requestService = new WorkflowRequestService();
                List<WFRequestModel> newWfRequestLst = requestService.FetchRequests(string.Empty, string.Empty, WFRecordStatus.New, workFlowProcessBlockSize);
                if (newWfRequestLst != null && newWfRequestLst.Count > 0)
                {
                    newWfRequestLst.ForEach(item => item.Status = WFRecordStatus.Queued);
                    requestService.UpdateRequestStatus(newWfRequestLst);
                }
                transactionScope.Complete();
                return newWfRequestLst;
            }
        }

        private static Dictionary<string, IWorkflowInput> GetWorkFlowInputsForMapIds(Dictionary<string, List<string>> mapIdsWithWfId, Dictionary<string, IWorkFlowInputFinder> wfFinderList)
        {
            Dictionary<string, IWorkflowInput> wfInputsForMapId = new Dictionary<string, IWorkflowInput>();
            foreach (var kvp in wfFinderList)
            {
                // Each finder returns inputs keyed by map id for its workflow's map ids. Add
                // throws if two finders return the same key.
                kvp.Value.GetMappingObjects(mapIdsWithWfId[kvp.Key], kvp.Key).ToList().ForEach(x => { wfInputsForMapId.Add(x.Key, x.Value); });
            }
            return wfInputsForMapId;
        }

        private static Dictionary<string, IWorkFlowInputFinder> GetWorkFlowInputFinder(List<string> wfIds)
        {
            Dictionary<string, IWorkFlowInputFinder> wfFinderList=new Dictionary<string,IWorkFlowInputFinder>();
            WorkflowService wfService = new WorkflowService();
            foreach(string id in wfIds)
            {
                // The workflow definition names its input finder in WFInputFinderType.
                WorkflowModel workFlowModel = wfService.GetWorkflow(id, string.Empty);
                
                // WFInputFinderType is read as "assembly,type"; the first part is the assembly
                // and the second the type name passed to Activator.CreateInstance.
                IWorkFlowInputFinder wfFinder=(IWorkFlowInputFinder)Activator.CreateInstance(workFlowModel.WFInputFinderType.Split(',')[0],
                                                                                    workFlowModel.WFInputFinderType.Split(',')[1]).Unwrap();

                // Keyed by workflow id so GetWorkFlowInputsForMapIds can pair each finder with
                // that workflow's map ids.
                wfFinderList.Add(id, wfFinder);
            }
            return wfFinderList;
        }

        private static Dictionary<string, List<string>> GetMapIdsWithWorkFlowId(List<WFRequestModel> wfRequestModel)
        {
            Dictionary<string, List<string>> maps = new Dictionary<string, List<string>>();

            foreach (WFRequestModel item in wfRequestModel)
            {
                // Example: (W1, M1), (W2, M2), (W1, M3) give {W1: [M1, M3], W2: [M2]}. A repeated
                // map id is kept twice.
                if (maps.ContainsKey(item.WorkflowId))
                {
                    maps[item.WorkflowId].Add(item.MapId);
                }
                else
                {
                    maps.Add(item.WorkflowId, new List<string>() { item.MapId });
                }
            }
            return maps;
        }

        #endregion
    }
}

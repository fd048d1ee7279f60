/*
 * Runs an endless background polling loop that advances workflow tasks in bulk. Every ten seconds
 * it claims all Open tracking rows by marking them Queued under a new tracking id, in a
 * read-committed transaction. It then fetches those queued rows in blocks, groups each block by
 * tenant, splits each tenant's rows into chunks and processes the chunks in parallel. For each
 * chunk it resolves workflow inputs through finder types created by reflection, starts or
 * completes each task, and sets each row to Open, Completed or its prior status. It commits that
 * through the batch service's repository and then writes audit rows; on failure the rows are
 * reverted to their prior status.
 */
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.WorkFlow.SqlDAL;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;

namespace NorbeVex.WorkFlow.Service
{
    /// <summary>
    /// Class to track the work flow and process it.
    /// </summary>
    public class WFTrackingManager
    {
        private const string ExceptionPolicyName = "WorkFlowTrackingManagerException";
        /// <summary>
        /// Read once when the type is initialized, so a config change needs a process restart. A
        /// non-numeric value makes Convert.ToInt32 throw during type initialization.
        /// </summary>
        private static int workFlowProcessBlockSize = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["WorkFlowTrackingBlockSize"])
                                                    ? Convert.ToInt32(ConfigurationManager.AppSettings["WorkFlowTrackingBlockSize"])
                                                    : WorkFlowTrackingConstants.DefaultWorkFlowTrackingBlockSize;

        /// <summary>
        /// Gets or sets UserId.
        /// </summary>
        public static string UserId
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes to track service.
        /// </summary>
        public static void InitializeTrackService()
        {
            // The catch blocks only see errors raised while scheduling the task. The loop itself
            // runs on a pool thread and never returns.
            try
            {
                Task.Factory.StartNew(() =>
                {
                    PrepareAndExecuteWorkflowTaskQueue();
                }, TaskCreationOptions.PreferFairness);
            }
            catch (ArgumentException argumentException)
            {
                ExceptionService.HandleException(argumentException, ExceptionPolicyName);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, ExceptionPolicyName);
            }
        }

        /// <summary>
        /// Prepares And Executes Workflow TaskQueue.
        /// </summary>
        private static void PrepareAndExecuteWorkflowTaskQueue()
        {
            // Each pass has two phases. First it claims Open rows under a new tracking id, then it
            // drains the Queued rows carrying that id.
            while (true)
            {
                Thread.Sleep(10000);
                // A fresh id for each pass keeps this pass's claimed rows apart from rows queued
                // in any other pass.
                var trackingId = Guid.NewGuid();
                try
                {
                var dateTimeNow = DateTimeHelper.GetDatabaseDateTime();

                // Reading the Open rows and marking them Queued share one transaction, so the
                // claim commits or rolls back as a whole.
                using (var txScope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    var service = new WFTrackingService();
                    var incompleteTracks = service.GetWFTrackDetails(new WFTrackingStatus[] { WFTrackingStatus.Open }, 0);

                    if (incompleteTracks == null || incompleteTracks.Count < 1)
                    {
                        // Nothing to claim. Leaving the scope without Complete commits nothing,
                        // and the loop sleeps again.
                        continue;
                    }
                    incompleteTracks.ForEach(x =>
                    {
                        // The prior status is kept on the row, so any failure later can restore it
                        // instead of leaving the row stuck in Queued.
                        x.WFTrackingPreviousStatus = x.WFTrackingStatus;
                        x.WFTrackingStatus = WFTrackingStatus.Queued;
                        x.TrackingId = trackingId;
                        x.UpdatedTime = dateTimeNow;
                    });

                    service.UpdateTrackingStatus(incompleteTracks);
                    txScope.Complete();
                }
                }
                catch (Exception ex)
                {
                    LogService.Write("WFTrackAudit", "Exception: " + ex.ToString());
                    // A failed claim skips processing for this pass. Rows whose update did not
                    // commit stay in their earlier status for the next pass.
                    continue;
                }
                // Unlike the block size, this is read again on every pass.
                var maxProcessThreads = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ParallelThreadSize"])
                                  ? Convert.ToInt32(ConfigurationManager.AppSettings["ParallelThreadSize"])
                                  : WorkFlowTrackingConstants.DefaultParallelThreadSize;
                var wfTrackDetailsWf = GetTrackDetails(trackingId.ToString());
                // Ends once no Queued rows with this tracking id remain. That relies on processing
                // moving every row in a block out of Queued, either to a new status or back to its
                // prior one.
                while (wfTrackDetailsWf != null && wfTrackDetailsWf.Count > 0)
                {
                    foreach (var wfTrackPerTenant in wfTrackDetailsWf.GroupBy(c => c.TenantId)
                         .ToDictionary(c => c.Key, c => c.ToList()))
                    {
                        // Within one tenant, each chunk goes to its own Parallel.For iteration.
                        var splitedWfTracksPerThread = SplitTracksPerThread(wfTrackPerTenant.Value, maxProcessThreads);
                        if (splitedWfTracksPerThread != null && splitedWfTracksPerThread.Count > 0)
                        {
                            Parallel.For(0, splitedWfTracksPerThread.Count, i =>
                            {
                                try
                                {
                                    // Set inside each iteration because Parallel.For may run
                                    // iterations on any pool thread, so the tenant must be
                                    // assigned on the thread doing the work.
                                    QuartzUserIdentity.ThreadTenantId = wfTrackPerTenant.Key;
                                    ProcessWorkflow(splitedWfTracksPerThread[i]);
                                }
                                catch (Exception ex)
                                {
                                    // Caught per chunk so one failing chunk does not stop the
                                    // other chunks. ProcessWorkflow has already reverted that
                                    // chunk's rows before rethrowing.
                                    ExceptionService.HandleException(ex, ExceptionPolicyName);
                                }
                            });
                        }
                    }
                    wfTrackDetailsWf = GetTrackDetails(trackingId.ToString());
                }
            }
        }

        /// <summary>
        /// Gets the Track detailsWf.
        /// </summary>
        /// <param name="trackingId">trackingId.</param>
        /// <returns>wfTrackDetailsWf.</returns>
        private static List<WFTrack> GetTrackDetails(string trackingId)
        {
            var service = new WFTrackingService();
            List<WFTrack> wfTrackDetailsWf = null;
            bool errorOnCall;
            // Retries until the read succeeds, waiting ten seconds after each failure, so this
            // method never returns on error and may block indefinitely.
            do
            {
                try
                {
                    // Only Queued rows stamped with this pass's tracking id are read. The
                    // configured block size is passed along with them.
                    wfTrackDetailsWf = service.GetWFTrackDetails(new WFTrackingStatus[] { WFTrackingStatus.Queued }, workFlowProcessBlockSize, trackingId);
                    errorOnCall = false;
                }
                catch (Exception ex)
                {
                    errorOnCall = true;
                    LogService.Write("WFTrackAudit", "Exception: " + ex.ToString());
                    Thread.Sleep(10000);
                }
            }
            while (errorOnCall);
            return wfTrackDetailsWf;
        }

        /// <summary>
        /// Splits the wf track list to make processing list so that the list can be processed in parallel
        /// based on the number of threads.
        /// </summary>
        /// <param name="wfTaskInstanceList">Work flow task instance list.</param>
        /// <param name="maxParallelThreadSize">Total number of parallel threads that are being executed.</param>
        /// <returns>List of work flow track that needs to be processed.</returns>
        private static List<List<WFTrack>> SplitTracksPerThread(List<WFTrack> wfTaskInstanceList, int maxParallelThreadSize)
        {
            // With no more rows than threads, all rows form a single chunk.
            if (wfTaskInstanceList.Count <= maxParallelThreadSize)
            {
                return new List<List<WFTrack>> { wfTaskInstanceList };
            }
            var resultList = new List<List<WFTrack>>();
            // Integer division. For example, 10 rows and 3 threads give 3 per chunk, so the chunks
            // hold rows 0-2, 3-5 and 6-8.
            var splittedList = wfTaskInstanceList.Count / maxParallelThreadSize;
            if (splittedList > 0)
            {
                for (var i = 0; i < maxParallelThreadSize; i++)
                {
                    resultList.Add(wfTaskInstanceList.Skip(i * splittedList).Take(splittedList).ToList());
                }
                // Continuing that example, 9 rows were placed and 1 remains. It is appended to the
                // last chunk, so the chunk sizes are 3, 3 and 4.
                var executedCount = splittedList * (maxParallelThreadSize);
                var remainingCount = wfTaskInstanceList.Count - executedCount;
                if (remainingCount > 0)
                {
                    var newList = resultList.Last().ToList();
                    newList.AddRange(wfTaskInstanceList.Skip(executedCount).Take(remainingCount).ToArray());
                    // The enlarged copy replaces the last chunk.
                    resultList[maxParallelThreadSize - 1] = newList.ToList();
                }
            }
            return resultList;
        }

        /// <summary>
        /// Processes the work flow.
        /// </summary>
        /// <param name="wfTrackList">wfTrackList.</param>
        private static void ProcessWorkflow(List<WFTrack> wfTrackList)
        {
            try
            {
                // The resulting dictionary is keyed by each row's WFId and holds that workflow's
                // MapId values, duplicates included.
                var mapIdsWithWorkFlowId = GetMapIdsWithWorkFlowId(wfTrackList);
                var wfFinderList = GetWorkFlowInputFinder(mapIdsWithWorkFlowId.Keys.ToList());
                // Builds one input per MapId, which may be null, using the finder created for each
                // WFId.
                var wfInputsForMapId = GetWorkFlowInputsForMapIds(mapIdsWithWorkFlowId, wfFinderList);
                var batchService = new WorkFlowBatchService();
                var serviceList = batchService.GetInstances(wfInputsForMapId);
                // Without workflow instances nothing can run, so the chunk is reverted to its
                // prior statuses.
                if (serviceList == null || serviceList.Count < 1)
                {
                    UpdateWorkflowTrack(wfTrackList);
                    return;
                }

                var wfSearchParameter = new WfSearchParameter { TaskInstanceIds = wfTrackList.Select(x => x.WFtaskInstanceId).ToList() };
                var workFlowService = new WorkflowService();
                var wfTaskInstanceList = workFlowService.SearchWorkFlowTaskInstance(wfSearchParameter);
                if (wfTaskInstanceList == null || wfTaskInstanceList.Count < 1)
                {
                    UpdateWorkflowTrack(wfTrackList);
                    return;
                }
                // Copies the current execution status before any task changes it, so the previous
                // status is kept on each task instance.
                wfTaskInstanceList.ForEach(x =>
                    {
                        x.PreviousExecutionStatus = x.CurrentExecutionStatus;
                    });
                var wfTrackAuditList = new List<WFTrackAudit>();
                var dateTimeNow = DateTimeHelper.GetDatabaseDateTime();
                foreach (var wfTrack in wfTrackList)
                {
                    // Sets each row's new status and adds an audit entry only for rows that were
                    // actually processed.
                    ProcessTrack(wfInputsForMapId, serviceList, wfTaskInstanceList, wfTrackAuditList, wfTrack, dateTimeNow);
                    wfTrack.UpdatedTime = dateTimeNow;
                }
                // Built on the batch service's repository so the tracking-status update is
                // committed together with the batch at Commit.
                var wfTrackingService = new WFTrackingService(batchService.Repositary);
                wfTrackingService.UpdateTrackingStatus(wfTrackList);
                batchService.Commit();
                var auditLogService = new WFTrackAuditService();
                // Audit rows are saved after the commit as a separate step, so a failure here
                // comes after statuses are already committed.
                auditLogService.SaveWFTrackAuditDetails(wfTrackAuditList);
            }
            catch (DbException exception)
            {
                // Each catch reverts the chunk, logs, and rethrows as a WorkFlowException, which
                // reaches the per-chunk handler in the loop.
                UpdateWorkflowTrack(wfTrackList);
                LogService.Write("WFTrackAudit", "DB Exception: " + exception.ToString());
                throw new WorkFlowException("Exception while processing work flow request", exception);
            }
            catch (WorkFlowException workFlowException)
            {
                UpdateWorkflowTrack(wfTrackList);
                LogService.Write("WFTrackAudit", "WF Track Exception: " + workFlowException.ToString());
                throw workFlowException;
            }
            catch (Exception ex)
            {
                UpdateWorkflowTrack(wfTrackList);
                LogService.Write("WFTrackAudit", "General Exception: " + ex.ToString());
                throw new WorkFlowException("Exception while processing work flow request", ex);
            }
        }

        /// <summary>
        /// Processes the track.
        /// </summary>
        /// <param name="wfInputs">WorkFlow input for the mapping object.</param>
        /// <param name="serviceList">List of the services.</param>
        /// <param name="wfTaskInstanceList">WorkFlow task instance</param>
        /// <param name="wfTrackAuditList">List of the audit.</param>
        /// <param name="wfTrack">Work Flow track object</param>
        /// <param name="dateTimeNow">Present day time.</param>
        private static void ProcessTrack(Dictionary<string, IWorkflowInput> wfInputs, List<WorkflowInstanceService> serviceList,
                                         List<WorkflowTaskInstance> wfTaskInstanceList, List<WFTrackAudit> wfTrackAuditList, WFTrack wfTrack, DateTime dateTimeNow)
        {
            // Matches the row to its instance service by WFInstanceId. If none matches, the row
            // reverts and gets no audit entry.
            var workFlowService = serviceList.Where(x => x.InstanceId.Equals(wfTrack.WFInstanceId)).FirstOrDefault();
            if (workFlowService == null)
            {
                // Falls back to the enum value 0 when no prior status was recorded.
                wfTrack.WFTrackingStatus = (WFTrackingStatus)(wfTrack.WFTrackingPreviousStatus.HasValue
                                          ? wfTrack.WFTrackingPreviousStatus.Value
                                          : 0);
                return;
            }

            if (wfInputs[workFlowService.Instance.MapId] == null)
            {
                // Fills a missing input for this MapId from the instance service. Because the
                // dictionary is shared, later rows with the same MapId reuse it.
                wfInputs[workFlowService.Instance.MapId] = workFlowService.workFlowInput;
            }
            // Guid.Parse throws on a malformed id, and that exception is caught further up in
            // ProcessWorkflow, reverting the whole chunk.
            var wfTaskInstance = wfTaskInstanceList.Where(x => x.Id.Equals(Guid.Parse(wfTrack.WFtaskInstanceId)))
                              .FirstOrDefault();
            if (wfTaskInstance == null)
            {
                wfTrack.WFTrackingStatus = (WFTrackingStatus)(wfTrack.WFTrackingPreviousStatus.HasValue
                                          ? wfTrack.WFTrackingPreviousStatus.Value
                                          : 0);
                return;
            }
            try
            {
                var wfTaskInstanceService = new WorkflowTaskInstanceService(workFlowService, wfTaskInstance, null);

                // Execution status is matched by substring. Not Started means start the task,
                // Started but not Completed means complete it, and both present means no action.
                if (!wfTaskInstanceService.TaskInstance.ExecutionStatus.Contains("Started"))
                {
                    wfTaskInstanceService.StartTask(wfInputs[workFlowService.Instance.MapId]);
                    wfTaskInstanceService.Commit();
                }
                else if (!wfTaskInstanceService.TaskInstance.ExecutionStatus.Contains("Completed"))
                {
                    wfTaskInstanceService.CompleteTask(wfInputs[workFlowService.Instance.MapId]);
                    wfTaskInstanceService.Commit();
                }
                else
                {
                    // Reached only when the status contains Completed, so Completed is appended
                    // and the row is later marked Completed without running anything.
                    wfTaskInstanceService.TaskInstance.AffectedExecutionStatus.Add(
                        wfTaskInstanceService.TaskInstance.ExecutionStatus.Contains("Completed")
                            ? "Completed"
                            : "Started");
                }
                if (wfTaskInstanceService.TaskInstance.AffectedExecutionStatus != null
                    && wfTaskInstanceService.TaskInstance.AffectedExecutionStatus.Count > 0)
                {
                    // Only the last affected status decides the row's status. The checks run in
                    // order, so a value containing both Started and Completed maps to Open.
                    string status = wfTaskInstanceService.TaskInstance.AffectedExecutionStatus.Last();
                    if (status.Contains("Started") || status.Contains("Executed") || status.Contains("Errored"))
                    {
                        // Open rows are claimed again by a later pass, which is how a started task
                        // is later completed.
                        wfTrack.WFTrackingStatus = WFTrackingStatus.Open;
                    }
                    else if (status.Contains("Completed") || status.Contains("Skipped") || status.Contains("Expired"))
                    {
                        wfTrack.WFTrackingStatus = WFTrackingStatus.Completed;
                    }
                    else
                    {
                        // Any other status leaves the row as it was before it was claimed.
                        wfTrack.WFTrackingStatus = (WFTrackingStatus)(wfTrack.WFTrackingPreviousStatus.HasValue
                                                  ? wfTrack.WFTrackingPreviousStatus.Value
                                                  : 0);
                    }
                }
                else
                {
                    wfTrack.WFTrackingStatus = (WFTrackingStatus)(wfTrack.WFTrackingPreviousStatus.HasValue
                                              ? wfTrack.WFTrackingPreviousStatus.Value
                                              : 0);
                }
            }
            catch (Exception exception)
            {
                // A failing task reverts only this row. The return skips the audit entry, and the
                // rest of the chunk goes on.
                wfTrack.WFTrackingStatus = (WFTrackingStatus)(wfTrack.WFTrackingPreviousStatus.HasValue
                                          ? wfTrack.WFTrackingPreviousStatus.Value
                                          : 0);
                LogService.Write("WFTrackAudit", " The following exception occured while processing the track : " + exception.ToString());
                return;
            }
            // Records the transition from prior to new status, stamped with the chunk's shared
            // database time.
            wfTrackAuditList.Add(new WFTrackAudit
                                {
                                    WfInstanceId = wfTrack.WFInstanceId,
                                    WfTaskInstanceRunId = wfTrack.WFtaskInstanceId,
                                    CurrentStatus = wfTrack.WFTrackingStatus,
                                    PreviousStatus = wfTrack.WFTrackingPreviousStatus.HasValue ? wfTrack.WFTrackingPreviousStatus.Value : (WFTrackingStatus?)null,

                                    UpdatedTime = dateTimeNow
                                });
        }

        /// <summary>
        /// Updated the track status.
        /// </summary>
        /// <param name="wfTrackList">WorkFlow track list.</param>
        private static void UpdateWorkflowTrack(List<WFTrack> wfTrackList)
        {
            // Reverts every row in the list to its prior status, or 0 if none was recorded, and
            // stamps each with the current database time.
            var dateTimeNow = DateTimeHelper.GetDatabaseDateTime();
            foreach (var wfTrack in wfTrackList)
            {
                wfTrack.WFTrackingStatus = (WFTrackingStatus)(wfTrack.WFTrackingPreviousStatus.HasValue
                                      ? wfTrack.WFTrackingPreviousStatus.Value
                                      : 0);
                wfTrack.UpdatedTime = dateTimeNow;
            }
            // Uses its own service rather than the batch repository, so the revert is saved apart
            // from any uncommitted batch work.
            var wfTrackingService = new WFTrackingService();
            wfTrackingService.UpdateTrackingStatus(wfTrackList);
        }

        /// <summary>
        /// Gets the work flow inputs for map ids.
        /// </summary>
        /// <param name="mapIdsWithWfId">Maps Id.</param>
        /// <param name="wfFinderList">Work flow Input finder</param>
        /// <returns>IWorkflowInput list</returns>
        private static Dictionary<string, IWorkflowInput> GetWorkFlowInputsForMapIds(Dictionary<string, List<string>> mapIdsWithWfId, Dictionary<string, IWorkFlowInputFinder> wfFinderList)
        {
            var wfInputsForMapId = new Dictionary<string, IWorkflowInput>();
            // Each finder is called once per workflow with all of that workflow's MapIds. The
            // dictionary being built has one key for each MapId.
            foreach (var wfFinder in wfFinderList)
            {
                Dictionary<string, IWorkflowInput> mappingObjects = null;

                if (wfFinder.Value != null)
                {
                    mappingObjects = wfFinder.Value.GetMappingObjects(mapIdsWithWfId[wfFinder.Key], wfFinder.Key);
                }

                // With no finder, or a finder that returns null, every MapId of that workflow maps
                // to null and is filled later from the instance service.
                if (mappingObjects == null)
                {
                    mapIdsWithWfId[wfFinder.Key].ForEach(x =>
                    {
                        if (!wfInputsForMapId.ContainsKey(x))
                        {
                            wfInputsForMapId.Add(x, null);
                        }
                    });
                    continue;
                }

                foreach (var mapId in mapIdsWithWfId[wfFinder.Key])
                {
                    // A MapId repeated within one workflow, or across workflows, keeps the first
                    // value added.
                    if (!wfInputsForMapId.ContainsKey(mapId))
                    {
                        wfInputsForMapId.Add(mapId, mappingObjects.ContainsKey(mapId) ? mappingObjects[mapId] : null);
                    }
                }
            }
            return wfInputsForMapId;
        }

        /// <summary>
        /// Gets the instantiation of the action to provide the work flow input.
        /// </summary>
        /// <param name="wfIds">Work flow ids.</param>
        /// <returns>work flow input list</returns>
        private static Dictionary<string, IWorkFlowInputFinder> GetWorkFlowInputFinder(List<string> wfIds)
        {
            var wfInputHandler = new Dictionary<string, IWorkFlowInputFinder>();
            var workFlowService = new WorkflowService();
            foreach (var wfId in wfIds)
            {
                // Makes one workflow lookup per distinct WFId.
                var workFlow = workFlowService.GetWorkflow(wfId, string.Empty);
                IWorkFlowInputFinder workFlowHandle = null;

                if (!string.IsNullOrEmpty(workFlow.WFInputFinderType))
                {
                    // The first comma-separated segment is passed as the assembly name and the
                    // second as the type name, with any later segments ignored. A value with no
                    // comma makes the index throw.
                    workFlowHandle = (IWorkFlowInputFinder)Activator.CreateInstance(workFlow.WFInputFinderType.Split(',')[0], workFlow.WFInputFinderType.Split(',')[1]).Unwrap();
                }
                // A workflow without a finder type is still added with a null finder, so every
                // WFId gets an entry.
                wfInputHandler.Add(wfId, workFlowHandle);
            }
            return wfInputHandler;
        }

        /// <summary>
        /// Gets Map id's with work flow.
        /// </summary>
        /// <param name="wfTracKList">wfTracKList</param>
        /// <returns>MapIdWorkFlowId.</returns>
        private static Dictionary<string, List<string>> GetMapIdsWithWorkFlowId(List<WFTrack> wfTracKList)
        {
            var mapIdWorkFlowId = new Dictionary<string, List<string>>();
            foreach (var trackItem in wfTracKList)
            {
                // Groups rows by WFId, appending each row's MapId in row order.
                if (mapIdWorkFlowId.ContainsKey(trackItem.WFId))
                {
                    mapIdWorkFlowId[trackItem.WFId].Add(trackItem.MapId);
                }
                else
                {
                    mapIdWorkFlowId.Add(trackItem.WFId, new List<string> { trackItem.MapId });
                }
            }
            return mapIdWorkFlowId;
        }
    }
}

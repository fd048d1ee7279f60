/*
 * Moves system notifications through their statuses using two timers and a background loop. The
 * fill timer loads open notifications, saves them as Queued and appends them to a shared in-memory
 * list. The loop repeatedly starts parallel workers; each takes a block from the front of that
 * list, saves it as InProgress and then as Success, and updates the audit status of batches that
 * have finished. A second timer marks notification batches Completed when none of their
 * notifications is Open, InProgress or Queued. The shared list is guarded by locking the list
 * instance, and Initialize must run to start everything.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Timers;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.SystemNotification;
using System.Data.Common;
using System.Threading.Tasks;
using System.Threading;

namespace NorbeVex.Notification.BatchService.BatchSystemNotificationDetails
{
    /// <summary>
    /// Dispatches due system notification to all users.
    /// </summary>
    public static class SystemNotificationQueueService
    {

        #region Private Member

        private const string ExceptionPolicyName = "SystemNotificationQueueException";
        private const string PerformaceLogCategory = "BatchNotificationPerformance";
        /// <summary>
        /// Block size for each dispatch worker, read from the BatchSize setting with invariant
        /// culture. A missing or empty setting uses the default, and a non-numeric one throws when
        /// the class is first used.
        /// </summary>
        private static readonly int systemNotificationProcessBlockSize = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["BatchSize"])
                                                                    ? Convert.ToInt32(ConfigurationManager.AppSettings["BatchSize"], CultureInfo.InvariantCulture)
                                                                    : BatchNotificationConstants.DefaultBatchSize;
        /// <summary>
        /// Fill timer interval in milliseconds, read from FillQueueTime. The dispatch loop also
        /// sleeps for this long plus 3000 ms between passes.
        /// </summary>
        private static readonly long fillSystemNotificationQueueInterval = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["FillQueueTime"])
                                                                    ? Convert.ToInt32(ConfigurationManager.AppSettings["FillQueueTime"], CultureInfo.InvariantCulture)
                                                                    : BatchNotificationConstants.DefaultFillQueueTime;
        /// <summary>
        /// Interval of the status update timer: 120000 ms, which is two minutes.
        /// </summary>
        private static readonly long updateDispatchStatusInterval = 120000;
        private static System.Timers.Timer fillSystemNotificationQueueTimer;
        private static System.Timers.Timer updateDispatchStatusTimer;
        /// <summary>
        /// Set only after both timers start, so a failure while creating them leaves it false and a
        /// later Initialize call tries again.
        /// </summary>
        private static bool initialized = false;
        /// <summary>
        /// Serializes fill runs, whether a timer tick or Initialize starts them. It is separate
        /// from the queue lock, so dispatch workers are blocked only while the list itself changes.
        /// </summary>
        private static readonly object fillSystemNotificationQueueLock = new object();
        /// <summary>
        /// Holds notifications already saved as Queued that are waiting for a worker. Changes to it
        /// happen while holding a lock on this same list instance.
        /// </summary>
        private static List<SystemNotificationDetails> systemNotificationQueue = new List<SystemNotificationDetails>();
        private static List<SystemNotificationDetails> SystemNotificationQueue
        {
            get
            {
                return SystemNotificationQueueService.systemNotificationQueue;
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Starts the fill timer and the two-minute status timer, then runs one fill on the
        /// caller's thread so work is queued before the first tick. It then starts the dispatch
        /// loop on a task that never ends. A second call returns at once, and any failure goes to
        /// the exception policy instead of being thrown.
        /// </summary>
        public static void Initialize()
        {
            if (initialized)
                return;

            try
            {
                fillSystemNotificationQueueTimer = new System.Timers.Timer(fillSystemNotificationQueueInterval);
                fillSystemNotificationQueueTimer.Elapsed += new ElapsedEventHandler(_fillSystemNotificationQueue_Elapsed);
                fillSystemNotificationQueueTimer.Start();

                updateDispatchStatusTimer = new System.Timers.Timer(updateDispatchStatusInterval);
                updateDispatchStatusTimer.Elapsed += new ElapsedEventHandler(_updateDispatchStatus_Elapsed);
                updateDispatchStatusTimer.Start();

                initialized = true;

                //Calls Fill System Notification Details at least once during service start.
                FillSystemNotificationQueue();

                Task.Factory.StartNew(() => ParallelDispatchSystemNotificationDetails());
            }
            catch (ArgumentException ex)
            {
                ExceptionService.HandleException(ex, ExceptionPolicyName);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, ExceptionPolicyName);
            }

        }

        /// <summary>
        /// Loads open notifications, persists them as Queued, and appends them to the shared queue.
        /// It runs on each fill timer tick, and ticks that overlap run one after another.
        /// </summary>
        public static void FillSystemNotificationQueue()
        {
            lock (fillSystemNotificationQueueLock)
            {
                try
                {
                    var systemNotificationQueueName = GetSystemNotificationQueueName();

                    //Get open system notifications
                    var systemNotificationDetailsList = GetSystemNotificationsToProcess(systemNotificationQueueName);

                    // With nothing open, the run ends here without logging or touching the queue.
                    if (systemNotificationDetailsList == null || systemNotificationDetailsList.Count == 0)
                        return;

                    // A missing value means no logging. A non-boolean value throws into the catch
                    // below, and the run ends before anything is queued.
                    var logProcessPerformance = ConfigurationManager.AppSettings["LogDispatchDetails"] != null
                                                    && Convert.ToBoolean(ConfigurationManager.AppSettings["LogDispatchDetails"], CultureInfo.InvariantCulture);

                    if (logProcessPerformance)
                        LogService.Write(PerformaceLogCategory, " Fill system notification Queue process started. File Count " + systemNotificationDetailsList.Count);

                    //Update Queued status.
                    systemNotificationDetailsList.ForEach(systemNotification => systemNotification.SystemNotificationStatus = SystemNotificationStatus.Queued);

                    // lock the shared queue while it is modified.
                    lock (SystemNotificationQueue)
                    {
                        // Statuses are saved before the items are added, and both steps happen
                        // under the queue lock, so a worker can only take items whose Queued
                        // status is already stored. If the save fails, the items are not added.
                        UpdateSystemNotificationStatus(systemNotificationDetailsList);
                        SystemNotificationQueue.AddRange(systemNotificationDetailsList);
                    }

                    if (logProcessPerformance)
                        LogService.Write(PerformaceLogCategory, " Fill system notification Queue process ended.");
                }
                catch (Exception ex)
                {
                    // Failures, including BatchManagerException from the data layer, go to the
                    // exception policy, so neither the caller nor the timer sees an exception.
                    ExceptionService.HandleException(ex, ExceptionPolicyName);
                }
            }
        }

        /// <summary>
        /// Dispatches all the system notification in the SystemNotificationQueue
        /// </summary>
        private static void DispatchSystemNotification()
        {
            // Return quickly if there are no notifications to be sent. 
            if (SystemNotificationQueue.Count == 0)
                return;

            // Get the next set of notification to process.
            List<SystemNotificationDetails> notificationsToSend = GetSystemNotificationsToDispatch();
            // Another worker may have emptied the queue after the count check above, so the block
            // can be empty, and that ends the call.
            if (notificationsToSend.Count == 0)
                return;

            try
            {
                // Dispatch the notification.

                var logProcessPerformance = ConfigurationManager.AppSettings["LogDispatchDetails"] != null
                                                && Convert.ToBoolean(ConfigurationManager.AppSettings["LogDispatchDetails"], CultureInfo.InvariantCulture);

                // The thread id tells apart the log lines of workers running at the same time
                // under Parallel.For.
                if (logProcessPerformance)
                    LogService.Write(PerformaceLogCategory, "Thread Id : " + Thread.CurrentThread.ManagedThreadId + " system notification Dispatch Started. File Count : " + notificationsToSend.Count);

                //Mark as success.
                notificationsToSend.ForEach(x => x.SystemNotificationStatus = SystemNotificationStatus.Success);

                var dispatchedNotificationDetails = notificationsToSend;

                if (logProcessPerformance)
                    LogService.Write(PerformaceLogCategory, "Thread Id :" + Thread.CurrentThread.ManagedThreadId + " system notification Dispatch Ended.");

                //When notifications are dispatched, call update method to update sent details. 
                if (dispatchedNotificationDetails != null && dispatchedNotificationDetails.Count > 0)
                {
                    // Writes happen in order: first the Success statuses, then the dispatched
                    // details, then the audit status. The status counts read below are therefore
                    // fetched after this block's statuses were saved.
                    lock (notificationsToSend)
                    {
                        UpdateSystemNotificationStatus(notificationsToSend);
                    }

                    var systemNotificationDal = DALImplementationFactory.GetDALImplementation<ISystemNotificationDAL>();
                    lock (notificationsToSend)
                    {
                        systemNotificationDal.UpdateDispatchedSystemNotifications(notificationsToSend);
                    }
                    var auditDal = DALImplementationFactory.GetDALImplementation<INotificationAuditDetailsDAL>();

                    //update notification audit status.
                    lock (notificationsToSend)
                    {
                        // Each batch id whose notifications are all dispatched is added once,
                        // however many of its notifications are in the block. For example, five
                        // notifications from two batches give at most two entries.
                        var notificationAuditDispatchStatus = new Dictionary<string, DispatchStatus>();
                        // Maps each batch id to a count per notification status, fetched once for
                        // the whole block.
                        var batchNotificationCountDictionary = systemNotificationDal.GetBatchDetailsCountWithSystemNotificationStatus();

                        foreach (var systemNotification in notificationsToSend)
                        {
                            var batchId = systemNotification.BatchId;
                            // Batches already marked in this pass, or absent from the counts, are
                            // skipped.
                            if (notificationAuditDispatchStatus.ContainsKey(batchId) || !batchNotificationCountDictionary.ContainsKey(batchId))
                                continue;

                            var notificationStatusCountDictionary = batchNotificationCountDictionary[batchId];
                            // A batch counts as completed only when no notification is Open,
                            // InProgress or Queued. For example, counts {Success: 5} mark it
                            // Completed, while {Success: 4, Queued: 1} leave it out.
                            if (notificationStatusCountDictionary != null
                                && !notificationStatusCountDictionary.ContainsKey(SystemNotificationStatus.Open)
                                && !notificationStatusCountDictionary.ContainsKey(SystemNotificationStatus.InProgress)
                                && !notificationStatusCountDictionary.ContainsKey(SystemNotificationStatus.Queued))
                                notificationAuditDispatchStatus.Add(batchId, DispatchStatus.Completed);
                        }

                        // The audit update runs only when at least one batch finished in this
                        // block.
                        if (notificationAuditDispatchStatus.Count > 0)
                            auditDal.UpdateNotificationAuditStatus(notificationAuditDispatchStatus);
                    }
                }
            }
            catch (DbException ex)
            {
                // Only DbException is wrapped; the worker lambda in
                // ParallelDispatchSystemNotificationDetails hands it to the exception policy.
                throw new BatchManagerException("Exception while dispatching system notification details", ex);
            }
        }

        private static string GetSystemNotificationQueueName()
        {
            // Returns an empty name on every call.
            return string.Empty;
        }

        private static List<SystemNotificationDetails> GetSystemNotificationsToProcess(string systemNotificationQueueName)
        {
            var systemNotificationDetails = new List<SystemNotificationDetails>();
            try
            {
                var systemNotificationDal = DALImplementationFactory.GetDALImplementation<ISystemNotificationDAL>();
                // The list is returned from the data layer as is; FillSystemNotificationQueue
                // handles a null result.
                systemNotificationDetails = systemNotificationDal.GetOpenStatusSystemNotification();
            }
            catch (DbException ex)
            {
                // Database errors become BatchManagerException; other exceptions pass through
                // unchanged.
                throw new BatchManagerException("Exception while getting open status system notification details.", ex);
            }

            return systemNotificationDetails;
        }

        /// <summary>
        /// Saves the status each item currently holds, so callers set the status on the objects
        /// before calling. Database errors become BatchManagerException.
        /// </summary>
        private static void UpdateSystemNotificationStatus(List<SystemNotificationDetails> systemNotificationList)
        {
            try
            {
                var systemNotificationDal = DALImplementationFactory.GetDALImplementation<ISystemNotificationDAL>();
                systemNotificationDal.UpdateBatchSystemNotificationDetails(systemNotificationList);
            }
            catch (DbException ex)
            {
                throw new BatchManagerException("Exception while update batch system notification details.", ex);
            }
        }

        #endregion


        #region Private Methods
        /// <summary>
        /// Timer callback that runs on a pool thread and waits on the fill lock like any other
        /// fill.
        /// </summary>
        private static void _fillSystemNotificationQueue_Elapsed(object sender, ElapsedEventArgs e)
        {
            FillSystemNotificationQueue();
        }

        /// <summary>
        /// Runs every two minutes, independent of the dispatch loop.
        /// </summary>
        private static void _updateDispatchStatus_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdateNotificationBatchStatus();
        }

        /// <summary>
        /// Updates the notification batch status as completed when all notifications dispatched for that batch,
        /// </summary>
        private static void UpdateNotificationBatchStatus()
        {
            try
            {
                var systemNotificationDal = DALImplementationFactory.GetDALImplementation<ISystemNotificationDAL>();
                var batchNotificationCountDictionary = systemNotificationDal.GetBatchDetailsCountWithSystemNotificationStatus();

                var updatableBatchIds = new List<string>();

                foreach (var batchId in batchNotificationCountDictionary.Keys)
                {
                    var notificationStatusCountDictionary = batchNotificationCountDictionary[batchId];

                    // A batch needs at least one counted status and none of Open, InProgress or
                    // Queued. For example, {Success: 3} qualifies and an empty map does not.
                    if (notificationStatusCountDictionary != null && notificationStatusCountDictionary.Count > 0
                        && !notificationStatusCountDictionary.ContainsKey(SystemNotificationStatus.Open)
                        && !notificationStatusCountDictionary.ContainsKey(SystemNotificationStatus.InProgress)
                        && !notificationStatusCountDictionary.ContainsKey(SystemNotificationStatus.Queued))
                    {
                        updatableBatchIds.Add(batchId);
                    }
                }

                // No data layer call is made when no batch has finished.
                if (updatableBatchIds.Count > 0)
                    UpdateNotificationBatchDispatchedStatus(updatableBatchIds);
            }
            catch (Exception ex)
            {
                // All exceptions go to the exception policy, so a failing tick does not stop later
                // ticks.
                ExceptionService.HandleException(ex, ExceptionPolicyName);
            }
        }

        /// <summary>
        /// Marks the given notification batches as completed.
        /// </summary>
        private static void UpdateNotificationBatchDispatchedStatus(List<string> updatableBatchIds)
        {
            var auditDal = DALImplementationFactory.GetDALImplementation<INotificationAuditDetailsDAL>();

            // Only batches that the data layer returns are marked; requested ids it does not
            // return are left out of the update.
            var notificationBatchDictionary = auditDal.GetNotificationBatchDetails(updatableBatchIds.ToArray());

            if (notificationBatchDictionary != null && notificationBatchDictionary.Count > 0)
            {
                var batchIdDispatchStatusMapping = new Dictionary<string, DispatchStatus>();
                foreach (var notificationBatch in notificationBatchDictionary.Values)
                {
                    // The status is set on the loaded batch object, and the same value is recorded
                    // for its id.
                    notificationBatch.DispatchStatus = DispatchStatus.Completed;
                    batchIdDispatchStatusMapping.Add(notificationBatch.BatchId, notificationBatch.DispatchStatus);
                }

                // One call saves Completed for all the batches found.
                auditDal.UpdateNotificationBatchDispatchedStatus(batchIdDispatchStatusMapping);
            }
        }

        private static void ParallelDispatchSystemNotificationDetails()
        {

            // Read once when the loop starts. This is the number of workers per pass, and a value
            // of zero or less runs no workers.
            int systemNotificationProcessThreadSize = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ParallelThreadSize"])
                                                     ? Convert.ToInt32(ConfigurationManager.AppSettings["ParallelThreadSize"], CultureInfo.InvariantCulture)
                                                     : BatchNotificationConstants.DefaultParallelThreadSize;

            while (true)
            {
                if (SystemNotificationQueue.Count > 0)
                {
                    // Each iteration takes one block, so a pass moves at most thread size times
                    // block size items. For example, 4 workers with blocks of 100 and 250 items
                    // queued take blocks of 100, 100 and 50, and one worker finds nothing.
                    Parallel.For(0, systemNotificationProcessThreadSize, i =>
                    {
                        // An exception in one worker is handled inside its own iteration, so the
                        // other workers and the loop keep going.
                        try
                        {
                            DispatchSystemNotification();
                        }
                        catch (Exception ex)
                        {
                            ExceptionService.HandleException(ex, ExceptionPolicyName);
                        }
                    });
                }

                // For example, a FillQueueTime of 60000 ms gives a 63000 ms pause between passes.
                // The pause also happens when the queue was empty.
                Thread.Sleep((int)fillSystemNotificationQueueInterval + 3000);
            }
        }

        /// <summary>
        /// Takes up to block size items from the front of the queue while holding the queue lock,
        /// so no two workers get the same item. It returns an empty list when the queue is empty.
        /// </summary>
        private static List<SystemNotificationDetails> GetSystemNotificationsToDispatch()
        {
            var blockSize = systemNotificationProcessBlockSize;

            // lock the shared queue while it is modified.
            var currentBlock = new List<SystemNotificationDetails>(blockSize);
            lock (SystemNotificationQueue)
            {
                if (SystemNotificationQueue.Count == 0)
                    return currentBlock;

                // For example, a block size of 100 with 30 items queued gives a block of 30.
                if (blockSize > SystemNotificationQueue.Count)
                    blockSize = SystemNotificationQueue.Count;

                // GetRange returns a new list that holds the same notification objects, so later
                // queue changes do not alter the block.
                currentBlock = SystemNotificationQueue.GetRange(0, blockSize);

                //Update Inprogress status.
                currentBlock.ForEach(systemNotification => systemNotification.SystemNotificationStatus = SystemNotificationStatus.InProgress);

                UpdateSystemNotificationStatus(currentBlock);
                // Removal follows the save, so a failed save throws before this line and the items
                // stay queued, with InProgress already set on them in memory.
                SystemNotificationQueue.RemoveRange(0, blockSize);
            }
            return currentBlock;
        }

        #endregion
    }
}

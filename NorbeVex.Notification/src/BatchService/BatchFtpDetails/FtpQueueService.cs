/*
 * Keeps an in-memory queue of FTP transfer records loaded from the database and sends them in
 * blocks on parallel workers. A timer refills the queue from open-status records and marks them
 * Queued; a background loop takes blocks, marks them InProgress, sends them through
 * FtpDispatchManager, then writes the result statuses and audit rows. A second timer checks every
 * two minutes for batches whose records have all finished and marks them done, first merging and
 * sending one combined PDF for batches flagged Combine. Initialize starts all of this, and queue
 * adds and removals lock on the shared list.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Encryption;
using NorbeVex.Notification.BatchService;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.DispatchService;
using NorbeVex.Notification.Model;
using NorbeVex.Notification.Model.Ftp;
using Timer = System.Timers.Timer;

namespace NorbeVex.Notification.BatchService.BatchFtpDetails
{
    /// <summary>
    /// FTP queue service
    /// </summary>
    public static class FtpQueueService
    {
        #region Constants
        /// <summary>
        /// Constant for log entry name
        /// </summary>
        private const string ExceptionPolicyName = "FtpQueueException";
        /// <summary>
        /// Category for the timing entries that are written only when the LogDispatchDetails
        /// setting is true.
        /// </summary>
        private const string PerformaceLogCategory = "BatchNotificationPerformance";

        #endregion
        #region Private Static Variables
        /// <summary>
        /// Created in Initialize. Its Elapsed handler runs on a thread-pool thread, so a tick can
        /// overlap a fill that is still running; FillFtpQueue's TryEnter skips such a tick.
        /// </summary>
        private static Timer fillFtpQueueTimer;
        private static Timer updateDispatchStatusTimer;

        /// <summary>
        /// Flag to validate initialize is performed or not
        /// </summary>
        private static bool initialized;

        /// <summary>
        /// FTP details process block size
        /// </summary>
        private static int ftpProcessBlockSize = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["BatchSize"]) ? Convert.ToInt32(ConfigurationManager.AppSettings["BatchSize"], CultureInfo.InvariantCulture) : BatchNotificationConstants.DefaultBatchSize;

        /// <summary>
        /// Ftp queue check interval
        /// </summary>
        private static long ftpQueueCheckInterval = !String.IsNullOrEmpty(ConfigurationManager.AppSettings["FillQueueTime"]) ? Convert.ToInt32(ConfigurationManager.AppSettings["FillQueueTime"], CultureInfo.InvariantCulture) : BatchNotificationConstants.DefaultFillQueueTime;

        /// <summary>
        /// Dispatch Status interval
        /// </summary>
        private static long updateDispatchStatusInterval = 120000L;

        /// <summary>
        /// Ftp Details queue
        /// </summary>
        private static List<FtpDetails> ftpQueue = new List<FtpDetails>();

        /// <summary>
        /// Taken with Monitor.TryEnter rather than lock, so an overlapping fill returns at once
        /// instead of waiting and then loading the same records again.
        /// </summary>
        private static readonly object fillFtpQueueLock = new object();

        /// <summary>
        /// Taken with TryEnter for the same reason: if a status check is still running when the
        /// two-minute timer fires again, the new tick does nothing.
        /// </summary>
        private static readonly object updateBatchStatusLock = new object();
        #endregion

        #region Properties

        /// <summary>
        /// Gets the FTP queue.
        /// </summary>
        /// <value>The FTP queue.</value>
        private static List<FtpDetails> FtpQueue
        {
            get
            {
                // Returns the one shared list. FillFtpQueue and GetFtpDetailsToDispatch lock on
                // this instance while adding or removing records.
                return ftpQueue;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            // Later calls return here, so no second pair of timers or second dispatch loop is
            // started.
            if (initialized)
            {
                return;
            }

            try
            {
                //Intialize Timer
                fillFtpQueueTimer = new Timer(ftpQueueCheckInterval);
                fillFtpQueueTimer.Elapsed += new ElapsedEventHandler(_FtpQueueCheck_Elapsed);
                // System.Timers.Timer takes its interval in milliseconds, taken from the
                // FillQueueTime setting or a default.
                fillFtpQueueTimer.Start();

                // 120000 milliseconds, so batch completion is checked every two minutes.
                updateDispatchStatusTimer = new Timer(updateDispatchStatusInterval);
                updateDispatchStatusTimer.Elapsed += new ElapsedEventHandler(_updateDispatchStatus_Elapsed);
                updateDispatchStatusTimer.Start();

                // Set before the first fill and before the dispatch loop starts.
                initialized = true;

                //Fill Ftp Queue for the first time.
                FillFtpQueue();

                // The dispatch loop never ends, so it runs on its own task and Initialize returns
                // without waiting for it.
                Task.Factory.StartNew(() => ParallelDispatchFtpDetails());

            }
            catch (ArgumentException exc)
            {
                // Both catches send the exception to the same policy and do not rethrow it, so the
                // caller is not told whether startup failed.
                ExceptionService.HandleException(exc, ExceptionPolicyName);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, ExceptionPolicyName);
            }
        }

        /// <summary>
        /// Fills the FTP queue.
        /// </summary>
        public static void FillFtpQueue()
        {
            bool fillLockTaken = false;
            try
            {
                // TryEnter does not wait. If the lock is held because a fill is in progress, this
                // call returns without loading anything.
                Monitor.TryEnter(fillFtpQueueLock, ref fillLockTaken);
                if (!fillLockTaken)
                {
                    return;
                }
                //Fetch FTP queue name
                string ftpQueueName = GetFtpQueueName();

                //Get FTP details from database
                List<FtpDetails> ftpDetailsList = GetFtpDetailsToProcess(ftpQueueName);

                //Check for null or no files.
                if (ftpDetailsList == null || ftpDetailsList.Count == 0)
                {
                    return;
                }
                // The setting is read on every fill. A missing key means no logging, and a value
                // that is not a boolean throws FormatException, which the catch below handles.
                var logDispatchDetails = ConfigurationManager.AppSettings["LogDispatchDetails"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["LogDispatchDetails"], CultureInfo.InvariantCulture) ? true : false;
                if (logDispatchDetails) LogService.Write(PerformaceLogCategory, " Fill Ftp Queue process started. File Count " + ftpDetailsList.Count);
                //Set FTP status as Queued for the recieved FTP details
                ftpDetailsList.ForEach(ftpDetails => ftpDetails.FtpStatus = FtpStatus.Queued);

                //Lock the instance when fill ftp queue
                lock (FtpQueue)
                {
                    //Update FTP status in database with queued status
                    UpdateFtpStatus(ftpDetailsList);
                    // The Queued status is written to the database inside the queue lock and
                    // before AddRange. A dispatcher therefore cannot take these records before the
                    // database shows them as Queued, and if the write throws, the records are not
                    // queued at all.
                    FtpQueue.AddRange(ftpDetailsList);
                }
                if (logDispatchDetails) LogService.Write(PerformaceLogCategory, " Fill Ftp Queue process ended.");
            }
            catch (Exception exc)
            {
                ExceptionService.HandleException(exc, ExceptionPolicyName);
            }
            finally
            {
                // The lock is released only when TryEnter acquired it; exiting a monitor that is
                // not held would throw.
                if (fillLockTaken) Monitor.Exit(fillFtpQueueLock);
            }
        }

        /// <summary>
        /// Dispatches the FTP details.
        /// </summary>
        private static void DispatchFtpDetails()
        {
            // This unlocked check is only a fast exit; GetFtpDetailsToDispatch checks the count
            // again under the lock.
            if (FtpQueue.Count == 0)
            {
                return;
            }

            // Each parallel worker takes its own block, which is removed from the queue, so two
            // workers never receive the same record.
            List<FtpDetails> ftpDetailsList = GetFtpDetailsToDispatch();

            if (ftpDetailsList.Count == 0)
            {
                return;
            }
            try
            {
                //Dispatch each FTP file
                var logDispatchDetails = ConfigurationManager.AppSettings["LogDispatchDetails"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["LogDispatchDetails"], CultureInfo.InvariantCulture) ? true : false;
                if (logDispatchDetails) LogService.Write(PerformaceLogCategory, "Thread Id : " + Thread.CurrentThread.ManagedThreadId + " File Dispatch Started. File Count : " + ftpDetailsList.Count);
                // The dispatcher sends the records and returns them grouped by the status each one
                // ended with.
                Dictionary<FtpStatus, List<FtpDetails>> dispatchedFtpDetailsList = FtpDispatchManager.DispatchFtpDetails(ftpDetailsList);
                if (logDispatchDetails) LogService.Write(PerformaceLogCategory, "Thread Id :" + Thread.CurrentThread.ManagedThreadId + " File Dispatch Ended.");

                if (dispatchedFtpDetailsList != null && dispatchedFtpDetailsList.Count > 0)
                {
                    List<FtpDetails> allftpDetails = new List<FtpDetails>();

                    // Every status group is flattened into one list, so the new status of every
                    // sent record is written in a single update.
                    foreach (FtpStatus ftpStatus in dispatchedFtpDetailsList.Keys)
                    {
                        if (dispatchedFtpDetailsList[ftpStatus] != null && dispatchedFtpDetailsList[ftpStatus].Count > 0)
                        {
                            allftpDetails.AddRange(dispatchedFtpDetailsList[ftpStatus]);
                        }
                    }

                    if (allftpDetails.Count > 0)
                    {
                        //Lock to avoid updating Queued status when FTP queue will not complete the previous dispatch process
                        lock (allftpDetails)
                        {
                            //Update FTP status in database with recieved status
                            UpdateFtpStatus(allftpDetails);
                        }
                    }

                    IFtpDetailsDAL ftpDal = (IFtpDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IFtpDetailsDAL));
                    IPasswordEncrptionService encryptPassword = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

                    // Records still hold the passwords decrypted when they were loaded, so they
                    // are encrypted again before the audit writes. Success records go to
                    // UpdateDispatchedFtpDetails and Failure records to
                    // UpdateUndispatchedFtpDetails; records with any other status only get the
                    // status update above.
                    if (dispatchedFtpDetailsList.ContainsKey(FtpStatus.Success) && dispatchedFtpDetailsList[FtpStatus.Success] != null &&
                        dispatchedFtpDetailsList[FtpStatus.Success].Count > 0)
                    {
                        foreach(FtpDetails ftpDetails in dispatchedFtpDetailsList[FtpStatus.Success])
                            ftpDetails.FtpPassword = encryptPassword.EncryptPassword(string.Empty, ftpDetails.FtpPassword);

                        lock (allftpDetails)
                        {
                            //Update audit table status
                            ftpDal.UpdateDispatchedFtpDetails(dispatchedFtpDetailsList[FtpStatus.Success]);
                        }
                    }

                    if (dispatchedFtpDetailsList.ContainsKey(FtpStatus.Failure) && dispatchedFtpDetailsList[FtpStatus.Failure] != null &&
                        dispatchedFtpDetailsList[FtpStatus.Failure].Count > 0)
                    {
                        foreach(FtpDetails ftpDetails in dispatchedFtpDetailsList[FtpStatus.Failure])
                            ftpDetails.FtpPassword = encryptPassword.EncryptPassword(string.Empty, ftpDetails.FtpPassword);
                        lock (allftpDetails)
                        {
                            //update audit table status
                            ftpDal.UpdateUndispatchedFtpDetails(dispatchedFtpDetailsList[FtpStatus.Failure]);
                        }
                    }
                }

            }
            catch (System.Data.Common.DbException exc)
            {
                // Only database errors are wrapped here. This and other exceptions reach the
                // per-worker catch in ParallelDispatchFtpDetails, which handles them so the loop
                // keeps running.
                throw new BatchManagerException("Exception while dispatching ftp details", exc);
            }
        }

        /// <summary>
        /// Runs on the two-minute timer and finds batches whose FTP records have all finished, then
        /// hands them on to be marked as dispatched.
        /// </summary>
        private static void UpdateNotificationBatchStatus()
        {
            bool updateLockTaken = false;
            try
            {
                Monitor.TryEnter(updateBatchStatusLock, ref updateLockTaken);
                if (!updateLockTaken)
                {
                    return;
                }
                IFtpDetailsDAL ftpDal = (IFtpDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IFtpDetailsDAL));
                // For each batch id, returns a map keyed by the FTP statuses present among that
                // batch's records.
                var batchDetailsWithFtpStatus = ftpDal.GetBatchDetailsCountWithFtpStatus();

                List<string> updatableBatchIds = new List<string>();
                foreach (string batchId in batchDetailsWithFtpStatus.Keys)
                {
                    var ftpStatusDetails = batchDetailsWithFtpStatus[batchId];

                    // A batch counts as finished when it has at least one status and none of them
                    // is Open, InProgress or Queued. For example, Success and Failure only
                    // qualify, while Success plus Queued waits for a later tick, and an empty map
                    // is skipped.
                    if (ftpStatusDetails != null && ftpStatusDetails.Count > 0 && !ftpStatusDetails.ContainsKey(FtpStatus.Open) && !ftpStatusDetails.ContainsKey(FtpStatus.InProgress) && !ftpStatusDetails.ContainsKey(FtpStatus.Queued))
                    {
                        //Status is completed
                        updatableBatchIds.Add(batchId);
                    }
                }

                if (updatableBatchIds.Count > 0)
                {
                    // The batch records are loaded only when at least one batch qualifies.
                    UpdateNotificationBatchDispatchedStatus(updatableBatchIds);
                }
            }
            catch (Exception exc)
            {
                ExceptionService.HandleException(exc, ExceptionPolicyName);
            }
            finally
            {
                if (updateLockTaken) Monitor.Exit(updateBatchStatusLock);
            }
        }

        /// <summary>
        /// Sets the final dispatch status of each finished batch and writes all of them in one
        /// call.
        /// </summary>
        private static void UpdateNotificationBatchDispatchedStatus(List<string> updatableBatchIds)
        {
            //Get the notification batch records
            INotificationAuditDetailsDAL auditdal = (INotificationAuditDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationAuditDetailsDAL));
            Dictionary<string, NotificationBatch> notificationBatchDetails = auditdal.GetNotificationBatchDetails(updatableBatchIds.ToArray());

            if (notificationBatchDetails != null && notificationBatchDetails.Count > 0)
            {
                Dictionary<string, DispatchStatus> batchdispatchStatuses = new Dictionary<string, DispatchStatus>();
                foreach (NotificationBatch notificationBatch in notificationBatchDetails.Values)
                {
                    // A combined batch is finished only after its merged PDF has been built and
                    // sent, so its final status comes from that transfer.
                    if (notificationBatch.Combine)
                    {
                        //Trigger dispatch for the merged file
                        try
                        {
                            notificationBatch.DispatchStatus = DispatchMergedFile(notificationBatch.BatchId);
                        }
                        catch (ArgumentException exc)
                        {
                            ExceptionService.HandleException(exc, ExceptionPolicyName);
                            // A batch whose merged-file details are missing is logged and left out
                            // of the status update, while the remaining batches are still
                            // processed.
                            continue;
                        }
                    }
                    else
                    {
                        //Mark this batch to update completed
                        notificationBatch.DispatchStatus = DispatchStatus.Completed;
                    }
                    batchdispatchStatuses.Add(notificationBatch.BatchId, notificationBatch.DispatchStatus);
                }

                if (batchdispatchStatuses.Count > 0)
                {
                    // Nothing is written when every batch was skipped.
                    auditdal.UpdateNotificationBatchDispatchedStatus(batchdispatchStatuses);
                }
            }
        }

        /// <summary>
        /// Merges the batch's files into one PDF and sends it. Returns Completed only if both the
        /// merge and the transfer end with Success, returns Failure otherwise, and throws
        /// ArgumentException when the batch has no file details.
        /// </summary>
        private static DispatchStatus DispatchMergedFile(string batchId)
        {
            IFtpDetailsDAL ftpDal = (IFtpDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IFtpDetailsDAL));

            FtpDetails ftpDetails = ftpDal.GetBatchFtpDetailsForBatchId(batchId);

            if (ftpDetails != null)
            {
                //Merge pdfs
                ftpDetails = PdfMerge.MergePdfDetails(ftpDetails);

                // If the merge does not end with Success, the transfer is skipped and control
                // falls through to the Failure return at the end.
                if (ftpDetails.FtpStatus.Equals(FtpStatus.Success))
                {
                    // The batch is marked InProgress on the record before the transfer starts.
                    ftpDetails.BatchDetails.DispatchStatus = DispatchStatus.InProgress;
                    //Transfer Pdf
                    ftpDetails = FtpUtil.DispatchFileDetails(ftpDetails);

                    // A transfer that does not end with Success makes the whole batch Failure.
                    if (!ftpDetails.FtpStatus.Equals(FtpStatus.Success))
                    {
                        return DispatchStatus.Failure;
                    }
                    return DispatchStatus.Completed;
                }
            }
            else
            {
                throw new ArgumentException("File content details not available for Merged PDF file. Batch Id " + batchId);
            }

            return DispatchStatus.Failure;
        }

        /// <summary>
        /// Gets the name of the FTP queue.
        /// </summary>
        /// <returns></returns>
        private static string GetFtpQueueName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the FTP details to process.
        /// </summary>
        /// <param name="ftpQueueName">The FTP queue name.</param>
        /// <returns></returns>
        private static List<FtpDetails> GetFtpDetailsToProcess(string ftpQueueName)
        {
            List<FtpDetails> ftpDetailsList = new List<FtpDetails>();

            try
            {
                //Get open ftp details
                IFtpDetailsDAL ftpDal = (IFtpDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IFtpDetailsDAL));
                ftpDetailsList = ftpDal.GetOpenStatusFtpDetails();
                IPasswordEncrptionService encryptPassword = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

                // Passwords are decrypted in place so the dispatchers can log in.
                // DispatchFtpDetails encrypts them again before it writes the audit rows.
                foreach (FtpDetails ftpDetails in ftpDetailsList)
                    ftpDetails.FtpPassword = encryptPassword.DecryptPassword(string.Empty, ftpDetails.FtpPassword);
            }
            catch (System.Data.Common.DbException exc)
            {
                throw new BatchManagerException("Exception while getting open status ftp details.", exc);
            }
            return ftpDetailsList;
        }

        /// <summary>
        /// Updates the FTP status.
        /// </summary>
        /// <param name="ftpDetailsList">The FTP details list.</param>
        private static void UpdateFtpStatus(List<FtpDetails> ftpDetailsList)
        {
            try
            {
                //Update the queued status in database
                IFtpDetailsDAL ftpDal = (IFtpDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IFtpDetailsDAL));
                // Writes each record's current FtpStatus. It is used for the Queued, InProgress
                // and result status changes alike.
                ftpDal.UpdateBatchFtpDetails(ftpDetailsList);
            }
            catch (System.Data.Common.DbException exc)
            {
                throw new BatchManagerException("Exception while update batch ftp details.", exc);
            }
        }

        /// <summary>
        /// Gets the FTP details to dispatch.
        /// </summary>
        /// <returns></returns>
        private static List<FtpDetails> GetFtpDetailsToDispatch()
        {
            //Get Batch size
            int batchSize = ftpProcessBlockSize;
            // The capacity is sized from an unlocked count, so the size is checked again under the
            // lock below.
            if (batchSize > FtpQueue.Count)
            {
                batchSize = FtpQueue.Count;
            }

            List<FtpDetails> ftpDetails = new List<FtpDetails>(batchSize);

            lock (FtpQueue)
            {
                if (FtpQueue.Count == 0)
                {
                    return ftpDetails;
                }

                // Another worker may have emptied part of the queue since the first check. For
                // example, with a block size of 50 and 30 records left, only 30 are taken.
                if (batchSize > FtpQueue.Count)
                {
                    batchSize = FtpQueue.Count;
                }
                //Get FTP queue records to process
                ftpDetails = FtpQueue.GetRange(0, batchSize);

                //Set FTP status as Dispatch Initiated for the records fetch from the queue
                ftpDetails.ForEach(details => details.FtpStatus = FtpStatus.InProgress);

                //Update FTP status in database
                UpdateFtpStatus(ftpDetails);

                //Remove the list from Queue
                FtpQueue.RemoveRange(0, batchSize);
            }
            // The InProgress status was written before RemoveRange. If that write throws, the
            // records are not removed from the queue.
            return ftpDetails;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Handles the Elapsed event of the _FtpQueueCheck control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
        private static void _FtpQueueCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            FillFtpQueue();
        }

        /// <summary>
        /// Handles the Elapsed event of the _updateDispatchStatus control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
        private static void _updateDispatchStatus_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdateNotificationBatchStatus();
        }

        /// <summary>
        /// Parallels the dispatch FTP details.
        /// </summary>
        private static void ParallelDispatchFtpDetails()
        {
            //Create threads & dispatch FTP details
            int parallelThreadSize = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ParallelThreadSize"]) ? Convert.ToInt32(ConfigurationManager.AppSettings["ParallelThreadSize"], CultureInfo.InvariantCulture) : BatchNotificationConstants.DefaultParallelThreadSize;

            // The loop never exits. It checks the queue once per pass and sleeps between passes.
            while (true)
            {
                if (FtpQueue.Count > 0)
                {
                    // Starts ParallelThreadSize workers, and each one takes its own block. For
                    // example, 4 workers with a block size of 50 send up to 200 records per pass.
                    Parallel.For(0, parallelThreadSize, i =>
                    {
                        try
                        {
                            DispatchFtpDetails();
                        }
                        catch (Exception ex)
                        {
                            // Each worker's errors are handled here. Without this, Parallel.For
                            // would throw an AggregateException that ends the loop and stops all
                            // dispatching.
                            ExceptionService.HandleException(ex, ExceptionPolicyName);
                        }
                    });
                }
                // Waits the fill interval plus three seconds. For example, a FillQueueTime of
                // 60000 gives a sleep of 63000 milliseconds, so a refill can usually happen
                // between passes.
                Thread.Sleep(int.Parse(ftpQueueCheckInterval.ToString()) + 3000);
            }
        }

        #endregion
    }
}

/*
 * Moves emails from the data store through sending and back again. A timer-driven fill reads open
 * emails, decrypts their SMTP passwords, marks them Queued in the store and appends them to a
 * shared in-memory list. A background loop that never ends runs several DispatchEmail calls at
 * once; each takes a block from the front of the list, marks it InProgress, hands it to
 * EmailDispatchManager and writes back each result. A second timer marks a notification batch
 * Completed once none of its emails is Open, Queued or InProgress. Initialize must run first,
 * since it starts both timers and the loop.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Encryption;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model.Email;
using Timer = System.Timers.Timer;

#endregion

namespace NorbeVex.Notification.BatchService.BatchEmailDetails
{
    public static class EmailQueueService
    {
        #region Constants

        /// <summary>
        /// Policy name given to ExceptionService for every error this class handles itself,
        /// including the per-call errors the dispatch loop catches.
        /// </summary>
        private const string ExceptionPolicyName = "EmailQueueException";
        /// <summary>
        /// Log category for the fill and dispatch timing lines, which are written only when the
        /// LogDispatchDetails setting parses as true.
        /// </summary>
        private const string PerformaceLogCategory = "BatchNotificationPerformance";

        #endregion

        #region Memebers

        /// <summary>
        /// Largest number of emails one DispatchEmail call takes from the queue; it comes from the
        /// BatchSize setting, else 1000. A non-numeric value throws during static initialization
        /// and surfaces as a TypeInitializationException on first use of the class.
        /// </summary>
        private static int emailProcessBlockSize = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["BatchSize"]) ? Convert.ToInt32(ConfigurationManager.AppSettings["BatchSize"], CultureInfo.InvariantCulture) : BatchNotificationConstants.DefaultBatchSize;
        /// <summary>
        /// Fill timer period in milliseconds, from FillQueueTime, else 36000 (36 s); the dispatch
        /// loop also sleeps this plus 3000 ms between rounds. Zero or a negative value makes the
        /// Timer constructor in Initialize throw ArgumentException.
        /// </summary>
        private static long fillEmailQueueInterval = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["FillQueueTime"]) ? Convert.ToInt32(ConfigurationManager.AppSettings["FillQueueTime"], CultureInfo.InvariantCulture) : BatchNotificationConstants.DefaultFillQueueTime;
        /// <summary>
        /// Period of the timer that checks whether notification batches have finished.
        /// </summary>
        private static long updateDispatchStatusInterval = 120000;//2 minutes 
        /// <summary>
        /// Shared in-memory queue of emails already marked Queued in the store; fills append at the
        /// end and dispatchers take from the front, both while locked on this list itself.
        /// </summary>
        private static List<EmailDetails> emailQueue = new List<EmailDetails>();
        /// <summary>
        /// Serializes FillEmailQueue runs, because System.Timers.Timer raises Elapsed on pool
        /// threads and a slow fill can overlap the next tick; inside the lock each fill has written
        /// its rows as Queued before the next fill reads.
        /// </summary>
        private static readonly object fillEmailQueueLock = new object();
        private static Timer fillEmailQueueTimer;
        private static Timer updateDispatchStatusTimer;
        #endregion

        #region Properties

        /// <summary>
        /// Returns the same list instance as emailQueue, so lock(EmailQueue) and lock(emailQueue)
        /// take the same monitor.
        /// </summary>
        private static List<EmailDetails> EmailQueue
        {
            get
            {
                return emailQueue;
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Set once the timers are running, so a later sequential call to Initialize returns at
        /// once instead of starting a second set of timers and loops.
        /// </summary>
        private static bool initialized = false;
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            if (initialized)
            {
                return;
            }

            try
            {
                // Order is timers, then the flag, then an immediate fill, so the loop does not
                // wait a full interval for its first work. If FillQueueTime is out of range, this
                // constructor throws ArgumentException, which the first catch handles; initialized
                // then stays false and nothing is started.
                fillEmailQueueTimer = new Timer(fillEmailQueueInterval);
                fillEmailQueueTimer.Elapsed += new ElapsedEventHandler(_fillEmailQueue_Elapsed);
                fillEmailQueueTimer.Start();

                //Update Batch Dispatch status
                updateDispatchStatusTimer = new Timer(updateDispatchStatusInterval);
                updateDispatchStatusTimer.Elapsed += new ElapsedEventHandler(_updateDispatchStatus_Elapsed);
                updateDispatchStatusTimer.Start();

                //Flag for initialized.
                initialized = true;

                //Fill the email queue.
                FillEmailQueue();

                //Parallel Dispatch Email Details
                Task.Factory.StartNew(() =>
                {
                    // The loop runs on a task and never returns, so Initialize returns right after
                    // scheduling it; FillEmailQueue handles its own exceptions, so the task is
                    // always started once the timers have started.
                    ParallelDispatchEmailDetails();
                });
            }
            catch (ArgumentException argumentException)
            {
                ExceptionService.HandleException(argumentException, ExceptionPolicyName);
            }
            catch (Exception exception)
            {
                ExceptionService.HandleException(exception, ExceptionPolicyName);
            }
        }

        /// <summary>
        /// Called once by Initialize and then on every fill-timer tick. Any exception, including
        /// BatchManagerException from the data layer, goes to ExceptionService and is not rethrown,
        /// so a failed fill just waits for the next tick.
        /// </summary>
        public static void FillEmailQueue()
        {
            try
            {
                lock (fillEmailQueueLock)
                {
                    // Passwords come back already decrypted; a null or empty result skips
                    // everything below.
                    var emailDetailsList = GetEmailsToProcess(GetEmailQueueName());
                    if (emailDetailsList != null && emailDetailsList.Count != 0)
                    {
                        // A missing setting means false; a value that is not a boolean string
                        // throws FormatException, which the outer catch handles, and the fill is
                        // skipped.
                        bool logEnabled = ConfigurationManager.AppSettings["LogDispatchDetails"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["LogDispatchDetails"], CultureInfo.InvariantCulture) ? true : false;
                        if (logEnabled)
                        {
                            LogService.Write(PerformaceLogCategory, string.Concat(" Fill Email Queue process started. File Count ", emailDetailsList.Count));
                        }

                        // Queued is set on the in-memory objects first; UpdateEmailStatus then
                        // writes that status to the store.
                        emailDetailsList.ForEach(mail => mail.EmailStatus = EmailStatus.Queued);
                        // The queue lock is held across the write and the append, so no dispatcher
                        // can take an email before its Queued status is stored; if the write
                        // throws, nothing is appended.
                        lock (EmailQueue)
                        {
                            UpdateEmailStatus(emailDetailsList);
                            EmailQueue.AddRange(emailDetailsList);
                        }
                        if (logEnabled)
                        {
                            LogService.Write(PerformaceLogCategory, " Fill Email Queue process ended.");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionService.HandleException(exception, ExceptionPolicyName);
            }
        }



        #endregion

        #region Private Methods

        /// <summary>
        /// Dispatches the email.
        /// </summary>
        private static void DispatchEmail()
        {
            // Unlocked quick check; GetEmailsToDispatch checks again under the lock, since the
            // Parallel.For iterations race for the same entries.
            if (EmailQueue.Count == 0)
            {
                return;
            }
            // Called before the try, so a failure while marking the block InProgress propagates
            // without the Open reset below.
            List<EmailDetails> emailDetailsList = GetEmailsToDispatch();
            if (emailDetailsList.Count == 0)
            {
                return;
            }
            try
            {
                bool logEnabled = ConfigurationManager.AppSettings["LogDispatchDetails"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["LogDispatchDetails"], CultureInfo.InvariantCulture) ? true : false;
                if (logEnabled)
                {
                    LogService.Write(PerformaceLogCategory, "Thread Id : " + Thread.CurrentThread.ManagedThreadId + " Email Dispatch Started. File Count : " + emailDetailsList.Count);
                }
                // Returns a map from each result status to the emails that ended with it; the code
                // below gives the Success and Failure keys extra writes and only stores the status
                // for emails under any other key.
                var emailStatusWithEmailDetilsList = EmailDispatchManager.DispatchEmailDetails(emailDetailsList);
                if (logEnabled)
                {
                    LogService.Write(PerformaceLogCategory, "Thread Id :" + Thread.CurrentThread.ManagedThreadId + " Email Dispatch Ended.");
                }
                if (emailStatusWithEmailDetilsList != null && emailStatusWithEmailDetilsList.Count > 0)
                {
                    // Every email in the map, whatever its key, is gathered so that all new
                    // statuses go out in one UpdateBatchEmailDetails call; for example, Success
                    // with 800 and Failure with 200 gives one write of 1000.
                    List<EmailDetails> dispatchedEmailOld = new List<EmailDetails>();
                    foreach (var status in emailStatusWithEmailDetilsList.Keys)
                    {
                        dispatchedEmailOld.AddRange(emailStatusWithEmailDetilsList[status]);
                    }

                    if (dispatchedEmailOld.Count > 0)
                    {
                        lock (dispatchedEmailOld)
                        {
                            UpdateEmailStatus(dispatchedEmailOld);
                        }
                    }
                    // Each Success and Failure email's SmtpPassword is passed through
                    // EncryptPassword, the counterpart of the DecryptPassword call made at fill
                    // and with the same first argument, before its DAL write.
                    IEmailDetailsDAL emailDetailsDal = (IEmailDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IEmailDetailsDAL));
                    IPasswordEncrptionService passwordEncrptionService = (IPasswordEncrptionService)ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));

                    // Each branch runs only when its key exists with a non-empty list, so a block
                    // with no failures makes no UpdateUndispatchedEmails call.
                    if (emailStatusWithEmailDetilsList.ContainsKey(EmailStatus.Success) && emailStatusWithEmailDetilsList[EmailStatus.Success] != null && emailStatusWithEmailDetilsList[EmailStatus.Success].Count > 0)
                    {
                        foreach (var successfulEmail in emailStatusWithEmailDetilsList[EmailStatus.Success])
                        {
                            successfulEmail.SmtpPassword = passwordEncrptionService.EncryptPassword(string.Empty, successfulEmail.SmtpPassword);
                        }
                        lock (emailStatusWithEmailDetilsList)
                        {
                            emailDetailsDal.UpdateDispatchedEmails(emailStatusWithEmailDetilsList[EmailStatus.Success]);
                        }
                    }
                    if (emailStatusWithEmailDetilsList.ContainsKey(EmailStatus.Failure) && emailStatusWithEmailDetilsList[EmailStatus.Failure] != null && emailStatusWithEmailDetilsList[EmailStatus.Failure].Count > 0)
                    {
                        foreach (var failureEmail in emailStatusWithEmailDetilsList[EmailStatus.Failure])
                        {
                            failureEmail.SmtpPassword = passwordEncrptionService.EncryptPassword(string.Empty, failureEmail.SmtpPassword);
                        }
                        lock (emailStatusWithEmailDetilsList)
                        {
                            emailDetailsDal.UpdateUndispatchedEmails(emailStatusWithEmailDetilsList[EmailStatus.Failure]);
                        }
                    }
                }
            }
            catch (DbException dbException)
            {
                // Only a DbException lands here; it is wrapped and rethrown. Sibling catch clauses
                // do not catch each other's throws, so the Open reset below does not run for it.
                throw new BatchManagerException("Exception while dispatching email details", dbException);
            }
            catch (Exception)
            {
                // The emails still InProgress go back to Open, so the next fill queues them again;
                // the others keep the status their send gave them.
                emailDetailsList.FindAll(mail => mail.EmailStatus == EmailStatus.InProgress).ForEach(mail => mail.EmailStatus = EmailStatus.Open);
                // The whole block is written, so emails that already had a result have that status
                // stored again; if this write throws, its exception propagates in place of the
                // original one.
                UpdateEmailStatus(emailDetailsList);
                // The rethrow keeps the original stack trace; the Parallel.For iteration in
                // ParallelDispatchEmailDetails catches and logs it.
                throw;
            }
        }

        /// <summary>
        /// Gets the name of the email queue.
        /// </summary>
        /// <returns></returns>
        private static string GetEmailQueueName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the email details of the emails that needs to be processed .
        /// </summary>
        /// <param name="emailQueueName"></param>
        /// <returns></returns>
        private static List<EmailDetails> GetEmailsToProcess(string emailQueueName)
        {
            // Only DbException is wrapped in BatchManagerException; any other exception from the
            // DAL or the password service propagates as it is.
            List<EmailDetails> emailDetailsList = new List<EmailDetails>(); ;
            try
            {
                IEmailDetailsDAL emailDetailsDal = (IEmailDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IEmailDetailsDAL));
                emailDetailsList = emailDetailsDal.GetOpenStatusEmails();
                IPasswordEncrptionService passwordEncrptionService = ServiceLocator.Resolve<IPasswordEncrptionService>();

                // Decrypts in place on the loaded objects; these same objects go into the queue
                // and are encrypted again in DispatchEmail before the final dispatched and
                // undispatched writes.
                emailDetailsList.ForEach(email => email.SmtpPassword = passwordEncrptionService.DecryptPassword(string.Empty, email.SmtpPassword));
            }
            catch (DbException dbException)
            {
                throw new BatchManagerException("Exception while getting open status email details.", dbException);
            }
            return emailDetailsList;
        }

        /// <summary>
        /// Updates the email status.
        /// </summary>
        /// <param name="emailList">The email list.</param>
        private static void UpdateEmailStatus(List<EmailDetails> emailList)
        {
            try
            {
                IEmailDetailsDAL emailDetailsDal = (IEmailDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IEmailDetailsDAL));
                // Shared status writer for all four transitions in this class: Queued at fill,
                // InProgress when taken, the send results after dispatch, and Open after a failed
                // dispatch.
                emailDetailsDal.UpdateBatchEmailDetails(emailList);
            }
            catch (DbException dbException)
            {
                throw new BatchManagerException("Exception while update batch email details.", dbException);
            }
        }

        /// <summary>
        /// Timer handler running on a pool thread; overlapping runs wait on fillEmailQueueLock.
        /// </summary>
        private static void _fillEmailQueue_Elapsed(object sender, ElapsedEventArgs e)
        {
            FillEmailQueue();
        }
        private static void _updateDispatchStatus_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdateNotificationBatchStatus();
        }

        /// <summary>
        /// Runs every two minutes on the status timer. A batch qualifies when its status map is
        /// non-empty and has none of the keys Open, InProgress or Queued, even with a count of 0.
        /// For example, {Success: 10, Failure: 2} qualifies, {Success: 10, Queued: 1} does not, and
        /// a null or empty map is skipped. All errors, including those from
        /// UpdateNotificationBatchDispatchedStatus, go to ExceptionService.
        /// </summary>
        private static void UpdateNotificationBatchStatus()
        {
            try
            {
                IEmailDetailsDAL emailDetailsDal = (IEmailDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(IEmailDetailsDAL));
                Dictionary<string, Dictionary<EmailStatus, int>> emailStatusDetails = emailDetailsDal.GetBatchDetailsCountWithEmailStatus();
                List<string> updatableBatchIds = new List<string>();
                foreach (string batchId in emailStatusDetails.Keys)
                {
                    Dictionary<EmailStatus, int> emailDispatchStatus = emailStatusDetails[batchId];
                    if (emailDispatchStatus != null && emailDispatchStatus.Count > 0
                        && !emailDispatchStatus.ContainsKey(EmailStatus.Open)
                        && !emailDispatchStatus.ContainsKey(EmailStatus.InProgress)
                        && !emailDispatchStatus.ContainsKey(EmailStatus.Queued))
                    {
                        updatableBatchIds.Add(batchId);
                    }
                }
                if (updatableBatchIds.Count > 0)
                {
                    UpdateNotificationBatchDispatchedStatus(updatableBatchIds);
                }
            }
            catch (Exception exception)
            {
                ExceptionService.HandleException(exception, ExceptionPolicyName);
            }
        }

        /// <summary>
        /// Loads the audit records for the qualifying ids, sets each record's DispatchStatus to
        /// Completed and writes them all back in one call keyed by BatchId. Dictionary.Add throws
        /// ArgumentException if two returned records share a BatchId. There is no try here, so
        /// errors reach the caller's catch.
        /// </summary>
        private static void UpdateNotificationBatchDispatchedStatus(List<string> updatableBatchIds)
        {
            INotificationAuditDetailsDAL notificationAudiDetailstDal = (INotificationAuditDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationAuditDetailsDAL));
            Dictionary<string, Model.NotificationBatch> notificationBatchDetails = notificationAudiDetailstDal.GetNotificationBatchDetails(updatableBatchIds.ToArray());
            if (notificationBatchDetails != null && notificationBatchDetails.Count > 0)
            {
                Dictionary<string, Model.DispatchStatus> notificationBatchDispatchedStatus = new Dictionary<string, Model.DispatchStatus>();
                foreach (Model.NotificationBatch notificationBatch in notificationBatchDetails.Values)
                {
                    notificationBatch.DispatchStatus = Model.DispatchStatus.Completed;
                    notificationBatchDispatchedStatus.Add(notificationBatch.BatchId, notificationBatch.DispatchStatus);
                }
                notificationAudiDetailstDal.UpdateNotificationBatchDispatchedStatus(notificationBatchDispatchedStatus);
            }
        }


        /// <summary>
        /// Each round, if the queue has entries, runs poolSize DispatchEmail calls and waits for
        /// all of them. With the defaults of 3 calls and blocks of 1000, at most 3000 emails leave
        /// the queue per round; 2500 queued gives blocks of 1000, 1000 and 500, in whichever order
        /// the calls get the lock.
        /// </summary>
        private static void ParallelDispatchEmailDetails()
        {
            // Read once, when the loop starts, so a change to the setting takes effect only when
            // the loop is started again.
            int poolSize = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["ParallelThreadSize"]) ? Convert.ToInt32(ConfigurationManager.AppSettings["ParallelThreadSize"], CultureInfo.InvariantCulture) : BatchNotificationConstants.DefaultParallelThreadSize;
            while (true)
            {
                if (EmailQueue.Count > 0)
                {
                    // Runs poolSize iterations, not necessarily all at once. Each iteration
                    // catches its own exception, so one failed block neither stops the others nor
                    // surfaces as an AggregateException that would end the loop.
                    Parallel.For(0, poolSize, i =>
                    {
                        try
                        {
                            DispatchEmail();
                        }
                        catch (Exception exception)
                        {
                            ExceptionService.HandleException(exception, ExceptionPolicyName);
                        }
                    });
                }
                // With the default interval the pause is 36000 + 3000 = 39000 ms, and the loop
                // waits this long even when the queue was empty.
                Thread.Sleep((int)fillEmailQueueInterval + 3000);
            }
        }

        /// <summary>
        /// Takes up to emailProcessBlockSize emails from the front of the queue. For example, a
        /// block size of 1000 with 400 queued takes 400; with 2500 queued it takes the first 1000
        /// and leaves 1500.
        /// </summary>
        private static List<EmailDetails> GetEmailsToDispatch()
        {
            int eCount = emailProcessBlockSize;
            List<EmailDetails> emailCollection = new List<EmailDetails>(eCount);
            lock (EmailQueue)
            {
                if (EmailQueue.Count == 0)
                {
                    return emailCollection;
                }
                if (eCount > EmailQueue.Count)
                {
                    eCount = EmailQueue.Count;
                }
                // The status is marked and written before the entries are removed, all inside the
                // lock; if the write throws, the entries stay in the queue although their
                // in-memory status is already InProgress.
                emailCollection = EmailQueue.GetRange(0, eCount);

                emailCollection.ForEach(mail => mail.EmailStatus = EmailStatus.InProgress);

                UpdateEmailStatus(emailCollection);
                EmailQueue.RemoveRange(0, eCount);
            }
            return emailCollection;
        }
        #endregion
    }
}

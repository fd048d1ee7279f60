/*
 * Polls for new backup requests on a timer and runs each batch in parallel. InitializeService
 * starts a System.Timers.Timer and also runs Process once on a background task. Each Process call
 * works in four steps. GetNewRequests fetches up to MaxParallelThread requests in New status and
 * marks them Started. Each request then goes to the per-request Process overload on its own task.
 * After all tasks finish, Completed or Errored is written back through IBackupRequestService.
 * Every setting comes from the static Setting field, which is read once from appSettings.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using NorbeVex.DataBackup.Model;
using NorbeVex.DataBackup.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;

namespace NorbeVex.DataBackup.Services
{
    public static class BackupEngine
    {
        private static Timer backupProcessTimer = null;

        public static void InitializeService()
        {
            Logger.Trace("Initializing NorbeVex Databackup serivce with process interval of {0}", Setting.BackupProcessInterval);

            // The interval is in milliseconds, so the default of 120000 polls every two minutes.
            backupProcessTimer = new Timer(Setting.BackupProcessInterval);
            backupProcessTimer.Elapsed += new ElapsedEventHandler(_backupProcessInterval_Elapsed);

            backupProcessTimer.Start();

            // Runs a first poll straight away instead of waiting for the first Elapsed event.
            Task.Factory.StartNew(() =>
            {
                Process();
            }, TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
        }

        private static void _backupProcessInterval_Elapsed(object sender, ElapsedEventArgs e)
        {
            Logger.Trace("Backup Timer Event Fired at {0}...", DateTime.Now);
            Process();
        }

        public static void Process()
        {
            try
            {
                var service = (IBackupRequestService)ServiceLocator.GetServiceImplementation(typeof(IBackupRequestService));
                Logger.Trace("Checking for new backup request...");
                // The page size equals the thread cap, so one call starts at most
                // MaxParallelThread backups, two with the default.
                var backupRequests = GetNewRequests(Setting.MaxParallelThread);

                if (backupRequests == null || backupRequests.Count == 0)
                {
                    Logger.Trace("No new backup request found...skipping...");
                }
                else
                {
                    Logger.Trace("Started backup for the Requests [{0}]", string.Join(",", backupRequests.Keys));
                }

                // With an empty result the array has length zero, WaitAll returns at once and no
                // status is written.
                Task[] tasks = new Task[backupRequests.Count];
                int taskCount = 0;

                foreach (BackupRequest backupRequest in backupRequests.Values)
                {
                    // StartDate is set before the task starts and is saved later by
                    // UpdateBackupRequest together with the final status.
                    backupRequest.StartDate = DateTimeHelper.GetDatabaseDateTime();
                    // The request is passed as task state so the status loop below can recover it
                    // from AsyncState.
                    var task = Task.Factory.StartNew((request) =>
                                              {
                                                  Process((BackupRequest)request);
                                              }, backupRequest, TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning);
                    tasks[taskCount++] = task;
                }

                try
                {
                    Task.WaitAll(tasks);
                    Logger.Trace("{0} Backup threads completed successfully!", tasks.Length);
                }
                catch (AggregateException exception)
                {
                    Logger.Debug(exception);
                    // Returning true marks every inner exception handled so nothing is rethrown;
                    // each task's fault is read again in the loop below.
                    exception.Handle(x =>
                    {
                        return true;
                    });
                }

                foreach (Task task in tasks)
                {
                    BackupRequest backupRequest = (BackupRequest)task.AsyncState;

                    // A task faults only when the per-request Process throws; a request with no
                    // matching backup service returns normally and ends up Completed.
                    if (task.IsFaulted && task.Exception != null)
                    {
                        backupRequest.BackupStatus = BackupStatus.Errored;
                        backupRequest.ExceptionDetails = task.Exception.ToString();
                    }
                    else
                    {
                        backupRequest.BackupStatus = BackupStatus.Completed;
                    }

                    Logger.Trace("Updating Requests [{0}] status to {1}", backupRequest.RequestId, backupRequest.BackupStatus.ToString());
                    service.UpdateBackupRequest(backupRequest);
                }
            }
            catch (Exception ex)
            {
                // Failures outside the tasks, such as in the search or the status updates, are
                // logged here so they do not leave the Elapsed handler or the startup task.
                Logger.Debug(ex);
            }
        }

        /// <summary>
        /// Initialized once when the class is first used. A missing key falls back to the default
        /// shown, e.g. BatchSize 5000, while a non-numeric value makes Convert throw and the type
        /// initializer fail.
        /// </summary>
        private static NorbeVex.DataBackup.ServiceContracts.BackupSetting Setting = new NorbeVex.DataBackup.ServiceContracts.BackupSetting()
                                                                                         {
                                                                                             MaxParallelThread = Convert.ToInt32(ConfigurationManager.AppSettings["MaxParallelThread"] ?? "2", CultureInfo.InvariantCulture),
                                                                                             MaxTableParallelThread = Convert.ToInt32(ConfigurationManager.AppSettings["MaxTableParallelThread"] ?? "2", CultureInfo.InvariantCulture),
                                                                                             BatchSize = Convert.ToInt32(ConfigurationManager.AppSettings["BatchSize"] ?? "5000", CultureInfo.InvariantCulture),
                                                                                             BulkCopyTimeout = Convert.ToInt32(ConfigurationManager.AppSettings["BulkCopyTimeout"] ?? "6000", CultureInfo.InvariantCulture),
                                                                                             BackupProcessInterval = Convert.ToInt64(ConfigurationManager.AppSettings["BackupProcessInterval"] ?? "120000", CultureInfo.InvariantCulture),
                                                                                             NotifyAfter = Convert.ToInt32(ConfigurationManager.AppSettings["NotifyAfter"] ?? "100", CultureInfo.InvariantCulture)
                                                                                         };

        private static System.Collections.Generic.Dictionary<string, BackupRequest> GetNewRequests(Int32 count)
        {
            var service = (IBackupRequestService)ServiceLocator.GetServiceImplementation(typeof(IBackupRequestService));

            // Only the first page is read, with the caller's count as the page size.
            BackupRequestSearchCondition condition = new BackupRequestSearchCondition()
                                                     {
                                                         BackupStatus = BackupStatus.New,
                                                         PageNo = 1,
                                                         PageSize = count
                                                     };

            var searchResult = service.SearchBackupRequest(condition);

            if (searchResult.Result != null && searchResult.Result.Count > 0)
            {
                Logger.Trace("Updating Requests [{0}] status to {1}...", string.Join(",", searchResult.Result.Keys), BackupStatus.Started);
                // Marking the fetched requests Started moves them out of the New status this
                // search filters on, so a later poll does not fetch them again.
                service.UpdateRequestStatus(searchResult.Result.Keys.ToArray(), BackupStatus.Started);
            }

            return searchResult.Result;
        }

        public static void Process(BackupRequest request)
        {
            // The destination type selects the backup implementation, and Setting supplies it with
            // batch size, timeouts and table-level parallelism.
            IBackupService service = BackupServiceFactory.GetService(request.DestinationType);

            if (service != null)
            {
                service.Process(request, Setting);
            }
            else
            {
                Logger.Trace("No service found to backup for the destination type {0}", request.DestinationType);
            }
        }
    }
}

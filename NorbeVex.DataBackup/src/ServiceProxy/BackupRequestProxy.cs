using System;


using NorbeVex.DataBackup.Model;
using NorbeVex.DataBackup.ServiceContracts;

namespace NorbeVex.DataBackup.ServiceProxy
{
    /// <summary>
    /// Forwards every call to the IBackupRequestService resolved from the service locator on each
    /// call.
    /// </summary>
    public static class BackupRequestProxy
    {
        /// <summary>
        /// Creates the backup request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>newly created requestid</returns>
        public static string CreateBackupRequest(BackupRequest request)
        {
            var requestService = NorbeVex.Library.ServiceLocator.Resolve<IBackupRequestService>();
            return requestService.CreateBackupRequest(request);
        }

        /// <summary>
        /// The returned flag is the service's answer as to whether the cancel took effect.
        /// </summary>
        public static bool CancelBackupRequest(string requestId)
        {
            var requestService = NorbeVex.Library.ServiceLocator.Resolve<IBackupRequestService>();
            return requestService.CancelBackupRequest(requestId);
        }

        /// <summary>
        /// Updates the backup request.
        /// </summary>
        /// <param name="request">The request.</param>
        public static void UpdateBackupRequest(BackupRequest request)
        {
            var requestService = NorbeVex.Library.ServiceLocator.Resolve<IBackupRequestService>();
            requestService.UpdateBackupRequest(request);
        }

        /// <summary>
        /// Gets the backup request details.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        public static BackupRequest GetBackupRequestDetails(string requestId)
        {
            var requestService = NorbeVex.Library.ServiceLocator.Resolve<IBackupRequestService>();
            return requestService.GetBackupRequestDetails(requestId);
        }


        /// <summary>
        /// Searches the backup request.
        /// </summary>
        /// <param name="condition">The condition.</param>
        public static BackupRequestSearchResult SearchBackupRequest(BackupRequestSearchCondition condition)
        {
            var requestService = Library.ServiceLocator.Resolve<IBackupRequestService>();
            return requestService.SearchBackupRequest(condition);
        }

        /// <summary>
        /// Updates the request status.
        /// </summary>
        /// <param name="requestIds">The request ids.</param>
        /// <param name="backupStatus">The backup status.</param>
        public static void UpdateRequestStatus(String[] requestIds, BackupStatus backupStatus)
        {
            var requestService = Library.ServiceLocator.Resolve<IBackupRequestService>();
            requestService.UpdateRequestStatus(requestIds, backupStatus);
        }
    }
}

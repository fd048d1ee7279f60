using System;
using NorbeVex.DataBackup.Model;

namespace NorbeVex.DataBackup.DAL
{
    /// <summary>
    /// This interface contains the methods to manage <see cref="BackupRequest"/>
    /// </summary>
    public interface IBackupRequestDAL
    {
        /// <summary>
        /// Creates the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>
        /// The new request id
        /// </returns>
        String Create(BackupRequest request);
	
        /// <summary>
        /// Updates the specified request.
        /// </summary>
        /// <param name="request">The request.</param>
        void Update(BackupRequest request);

        /// <summary>
        /// Updates the request status.
        /// </summary>
        /// <param name="requestIds">The request ids.</param>
        /// <param name="backupStatus">The backup status.</param>
        void UpdateStatus(String[] requestIds, BackupStatus backupStatus);

        /// <summary>
        /// Deletes the request.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        void Delete(String requestId);
	
        /// <summary>
        /// Searches the requests based on the condition.
        /// </summary>
        /// <param name="condition">The condition.</param>
        BackupRequestSearchResult Search(BackupRequestSearchCondition condition);
    }
}

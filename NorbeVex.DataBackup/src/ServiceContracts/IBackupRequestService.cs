using System;
using System.ServiceModel;
using NorbeVex.DataBackup.Model;

namespace NorbeVex.DataBackup.ServiceContracts
{
	/// <summary>
    /// This interface declares the methods to manage the backup requests.
	/// </summary>
	[ServiceContract]
    [ServiceKnownType(typeof(DBBackupDestination))]
    [ServiceKnownType(typeof(FileBackupDestination))]
	public interface IBackupRequestService
	{
		/// <summary>
		/// Creates the backup request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns>The created request id</returns>
		[OperationContract]
		String CreateBackupRequest(BackupRequest request);

        /// <summary>
        /// Cancels the backup request.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        [OperationContract(Name = "CancelBackupRequestByRequestId")]
        bool CancelBackupRequest(string requestId);

		/// <summary>
		/// Updates the backup request.
		/// </summary>
		/// <param name="request">The request.</param>
		[OperationContract]
		void UpdateBackupRequest(BackupRequest request);

		/// <summary>
		/// Gets the backup details.
		/// </summary>
		/// <param name="requestId">The request id.</param>
		[OperationContract]
		BackupRequest GetBackupRequestDetails(String requestId);

		/// <summary>
		/// Searches the backup.
		/// </summary>
		/// <param name="condition">The condition.</param>
		[OperationContract]
		BackupRequestSearchResult SearchBackupRequest(BackupRequestSearchCondition condition);
	

		/// <summary>
		/// Updates the request status.
		/// </summary>
		/// <param name="requestIds">The request ids.</param>
		/// <param name="backupStatus">The backup status.</param>
		[OperationContract]
		void UpdateRequestStatus(String[] requestIds, BackupStatus backupStatus);
	}
}

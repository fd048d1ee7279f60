using System.Data.Common;
using System.Linq;

using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;

using NorbeVex.DataBackup.DAL;
using NorbeVex.DataBackup.Model;
using NorbeVex.DataBackup.ServiceContracts;

using System.ServiceModel;
using System.ServiceModel.Activation;

namespace NorbeVex.DataBackup.Services
{
    /// <summary>
    /// This class holds the methods to handle backup requests
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class BackupRequestService : IBackupRequestService
    {
        /// <summary>
        /// Creates a new backup request
        /// </summary>
        /// <param name="request">New backup request details</param>
        /// <returns>Generate request id</returns>
        /// <exception cref="NorbeVex.DataBackup.Model.BackupRequestException">Throws when error encountered</exception>
        public string CreateBackupRequest(BackupRequest request)
        {
            Guard.Null("request", request);
            // The true argument asks Guard to check a member of request rather than a parameter;
            // what it changes in the reported error lies inside Guard.
            Guard.NullOrEmpty("request.Source", request.Source, true);
            Guard.NullOrEmpty("request.PrimaryTenantId", request.PrimaryTenantId, true);
            Guard.NullOrEmptyEnumerable<string>("request.TenantIds", request.TenantIds, true);
            Guard.Null("request.DestinationDetails", request.DestinationDetails, true);
            Guard.Null("request.RequestBy", request.RequestBy, true);
            Guard.Null("request.Source", request.Source, true);

            try
            {
                // Only DbException is wrapped here; any other exception from the data layer
                // reaches the caller unchanged.
                return DALImplementationFactory.Resolve<IBackupRequestDAL>().Create(request);
            }
            catch (DbException dbEx)
            {
                throw new BackupRequestException("Error while creating backup request", dbEx);
            }
        }

        /// <summary>
        /// Cancels a backup request
        /// </summary>
        /// <param name="requestId">Request id to be canceled</param>
        /// <returns>True, if canceled. Otherwise False</returns>
        /// <exception cref="NorbeVex.DataBackup.Model.BackupRequestException">Throws when error encountered</exception>
        public bool CancelBackupRequest(string requestId)
        {
            Guard.NullOrEmpty("requestId", requestId);

            try
            {
                // A request id that matches nothing yields null here, so an unknown id returns
                // false instead of throwing.
                BackupRequest requestDetails = this.GetBackupRequestDetails(requestId);

                // Only a request still in the New state can be cancelled; one that is running,
                // finished or already cancelled returns false.
                if (requestDetails == null ||
                    requestDetails.BackupStatus != BackupStatus.New)
                {
                    return false;
                }

                // The status is read and then written in two separate calls, so a change made
                // between them is not seen before the status is set to Canceled.
                DALImplementationFactory.Resolve<IBackupRequestDAL>().UpdateStatus(new string[] { requestDetails.RequestId }, BackupStatus.Canceled);

                return true;
            }
            catch (DbException dbEx)
            {
                throw new BackupRequestException("Error while canceling backup request", dbEx);
            }
        }

        /// <summary>
        /// Updates a backup request
        /// </summary>
        /// <param name="request">Existing backup request details</param>
        /// <exception cref="NorbeVex.DataBackup.Model.BackupRequestException">Throws when error encountered</exception>
        public void UpdateBackupRequest(BackupRequest request)
        {
            Guard.Null("request", request);
            // Only the id is checked here; whether the other fields may be empty is left to the
            // data layer's Update.
            Guard.NullOrEmpty("request.RequestId", request.RequestId, true);

            try
            {
                DALImplementationFactory.Resolve<IBackupRequestDAL>().Update(request);
            }
            catch (DbException dbEx)
            {
                throw new BackupRequestException("Error while updating backup request details", dbEx);
            }
        }

        /// <summary>
        /// Updates the backup status of backup requests
        /// </summary>
        /// <param name="requestIds">Request ids to be updated</param>
        /// <param name="backupStatus">Backup status for the requests</param>
        /// <exception cref="NorbeVex.DataBackup.Model.BackupRequestException">Throws when error encountered</exception>
        public void UpdateRequestStatus(string[] requestIds, BackupStatus backupStatus)
        {
            // An empty array is rejected along with null, so the data layer never receives a call
            // that updates no rows.
            Guard.NullOrEmptyEnumerable("requestIds", requestIds);

            try
            {
                DALImplementationFactory.Resolve<IBackupRequestDAL>().UpdateStatus(requestIds, backupStatus);
            }
            catch (DbException dbEx)
            {
                throw new BackupRequestException("Error while updating backup request status", dbEx);
            }
        }

        /// <summary>
        /// Gets the details of a backup request
        /// </summary>
        /// <param name="requestId">Request id to be retrived</param>
        /// <returns>Backup request details</returns>
        /// <exception cref="NorbeVex.DataBackup.Model.BackupRequestException">Throws when error encountered</exception>
        public BackupRequest GetBackupRequestDetails(string requestId)
        {
            Guard.NullOrEmpty("requestId", requestId);

            try
            {
                IBackupRequestDAL backupDAL = DALImplementationFactory.Resolve<IBackupRequestDAL>();
                BackupRequestSearchCondition condition = new BackupRequestSearchCondition { RequestIds = new string[] { requestId } };
                // The search is given exactly one id, so at most one matching record is expected
                // back.
                BackupRequestSearchResult result = backupDAL.Search(condition);

                // A null result list and an empty one are both treated as not found and give null.
                if (result.Result != null && result.Result.Count > 0)
                {
                    // Each entry is a key and value pair, and only its value, the request itself,
                    // is returned.
                    var selectedRecord = result.Result.First();
                    return selectedRecord.Value;
                }

                return null;
            }
            catch (DbException dbEx)
            {
                throw new BackupRequestException("Error while fetching backup request details", dbEx);
            }
        }

        /// <summary>
        /// Searches the backup requests
        /// </summary>
        /// <param name="condition">BackupRequestSearchCondition entity with search condition</param>
        /// <returns>Backup request details</returns>
        /// <exception cref="NorbeVex.DataBackup.Model.BackupRequestException">Throws when error encountered</exception>
        public BackupRequestSearchResult SearchBackupRequest(BackupRequestSearchCondition condition)
        {
            // The condition may carry no criteria at all; what such a search returns is decided by
            // the data layer.
            Guard.Null("condition", condition);

            try
            {
                return DALImplementationFactory.Resolve<IBackupRequestDAL>().Search(condition);
            }
            catch (DbException dbEx)
            {
                throw new BackupRequestException("Error while searching backup request", dbEx);
            }
        }
    }
}

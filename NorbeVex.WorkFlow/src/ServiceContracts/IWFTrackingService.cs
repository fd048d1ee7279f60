using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.SqlDAL;

namespace NorbeVex.WorkFlow.ServiceContracts
{
    /// <summary>
    /// Repository has no OperationContract, so WCF does not expose it. It is set only on a local
    /// implementation.
    /// </summary>
    [ServiceContract]
    public interface IWFTrackingService
    {
        /// <summary>
        /// Gets or sets the repository.
        /// </summary>
        /// <value>The repository.</value>
        BatchRepository Repository { get; set; }

        /// <summary>
        /// Saves the WF tracking.
        /// </summary>
        /// <param name="wfTrack">The WF track.</param>
        [OperationContract]
        void SaveWFTracking(WFTrack wfTrack);

        /// <summary>
        /// Updates the workflow tracking table by 
        /// marking the record as completed
        /// </summary>
        /// <param name="wfTracList">The WF tracking list.</param>
        [OperationContract]
        void UpdateTrackingStatus(List<WFTrack> wfTracList);

        /// <summary>
        /// Gets the workflow tracking details based on the 
        /// status of the workflow instance in the tracking table
        /// </summary>
        /// <param name="status">The WF tracking status</param>
        /// <param name="maxCount">The maximum no of records to be fetched</param>
        /// <returns>The list of workflow tracking records</returns>
        [OperationContract]
        List<WFTrack> GetWFTrackDetails(WFTrackingStatus[] status, int maxCount);

        /// <summary>
        /// Gets the WF track details.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="maxCount">The max count.</param>
        /// <param name="trackingId">The tracking id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetWFTrackDetailsByTrackingId")]
        List<WFTrack> GetWFTrackDetails(WFTrackingStatus[] status, int maxCount, string trackingId);
    }
}

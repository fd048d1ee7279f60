using System.Collections.Generic;
using System.Transactions;
using System.Workflow.Activities;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Notification.ServiceContracts;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.WorkFlow.SqlDAL;
using NorbeVex.Configuration;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.WorkFlow.Service
{
    /// <summary>
    /// Work flow tracking service
    /// </summary>
    public class WFTrackingService : IWFTrackingService
    {
        /// <summary>
        /// Optional shared batch store; null means writes go straight to the factory data layer.
        /// </summary>
        public BatchRepository Repository { get; set; }

        #region Constructor

        /// <summary>
        /// Initializes new istance of WFTrackingService using the repository
        /// </summary>
        /// <param name="repository">Batch repository</param>
        public WFTrackingService(BatchRepository repository)
        {
            Repository = repository;
        }

        /// <summary>
        /// Initializes new instance of WFTrackingService
        /// </summary>
        public WFTrackingService()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Save work flow track
        /// </summary>
        /// <param name="wfTrack">Workflow track</param>
        public void SaveWFTracking(NorbeVex.WorkFlow.Model.WFTrack wfTrack)
        {
            // Saves a single track to exactly one store, the batch repository when set, otherwise
            // the data layer.
            if (Repository == null)
            {
                ((IWFTrakingDAL)DALImplementationFactory.GetDALImplementation(typeof(IWFTrakingDAL))).SaveWFTracking(wfTrack);
            }
            else
            {
                Repository.SaveWFTracking(wfTrack);
            }
        }

        /// <summary>
        /// Update track status of the tracked work flows to specified status
        /// </summary>
        /// <param name="wfTracList">Workflow tracking list</param>
        public void UpdateTrackingStatus(List<WFTrack> wfTracList)
        {
            // Like SaveWFTracking, the tracks go to exactly one store, the batch repository when
            // set, otherwise the data layer.
            if (Repository == null)
            {
                ((IWFTrakingDAL)DALImplementationFactory.GetDALImplementation(typeof(IWFTrakingDAL))).SaveWFTracking(wfTracList);
            }
            else
            {
                Repository.SaveWFTracking(wfTracList);
            }
        }

        /// <summary>
        /// Gets list of tracking details about the work flow based on the List of Tracking status
        /// </summary>
        /// <param name="status">Work flow tracking status</param>
        /// <param name="maxCount">Maximum count</param>
        /// <returns>Returns list of tacking details</returns>
        public List<Model.WFTrack> GetWFTrackDetails(Model.WFTrackingStatus[] status, int maxCount)
        {
            // An empty tracking id is passed, so the lookup is driven by the status list and
            // maxCount alone.
            return ((IWFTrakingDAL)DALImplementationFactory.GetDALImplementation(typeof(IWFTrakingDAL))).GetWFTrackDetails(status, maxCount, string.Empty);
        }

        /// <summary>
        /// Gets list of tracking details about the work flow based on the List of Tracking status
        /// </summary>
        /// <param name="status">Work flow tracking status</param>
        /// <param name="maxCount">Maximum count</param>
        /// <param name="trackingId">Tracking Id</param>
        /// <returns>List of tracking details based on the List of Tracking status</returns>
        public List<Model.WFTrack> GetWFTrackDetails(Model.WFTrackingStatus[] status, int maxCount, string trackingId)
        {
            // The tracking id, status list and maxCount all go to the data layer unchanged; reads
            // here never use the batch repository.
            return ((IWFTrakingDAL)DALImplementationFactory.GetDALImplementation(typeof(IWFTrakingDAL))).GetWFTrackDetails(status, maxCount, trackingId);
        }

        #endregion
    }
}

/*
 * Saves and searches workflow track audit records. A save goes to exactly one store: the batch
 * repository when one was given through the constructor or the property, otherwise a data-layer
 * implementation resolved by the factory. A search always uses the factory-resolved data layer.
 * Database exceptions on either path are wrapped in WorkFlowException with the original kept as
 * the inner exception, while other exceptions pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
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
    /// Implements NorbeVex.WorkFlow.ServiceContracts.IWFTrackAuditService
    /// </summary>
    public class WFTrackAuditService : IWFTrackAuditService
    {
        #region Properties

        /// <summary>
        /// Repository
        /// </summary>
        public BatchRepository Repository { get; set; }

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Initializes newinstance of WFTRackAuditService
        /// </summary>
        /// <param name="repository">Batch repository</param>
        public WFTrackAuditService(BatchRepository repository)
        {
            // The parameterless constructor leaves this null, and a null repository makes
            // SaveWFTrackAuditDetails fall back to the data layer.
            Repository = repository;
        }

        /// <summary>
        /// Initializes new instance of WFTrackAuditService
        /// </summary>
        public WFTrackAuditService()
        {
        }
        #endregion Constructor

        #region Public Members

        /// <summary>
        /// SaveWFTrackAuditDetails
        /// </summary>
        public void SaveWFTrackAuditDetails(List<WFTrackAudit> wfTrackAuditDetails)
        {
            // Null and empty lists are both rejected, so an empty list throws
            // ArgumentNullException instead of doing nothing; the check sits before the try, so it
            // is never wrapped.
            if (wfTrackAuditDetails == null || wfTrackAuditDetails.Count < 1)
            {
                throw new ArgumentNullException("wfTrackAuditDetails", "WF Track Audit details are null or empty.");
            }

            try
            {
                // Repository is read at call time, so setting the property after construction
                // changes where later saves go.
                if (Repository == null)
                {
                    var provider = ((IWFTrackAuditDAL)DALImplementationFactory.GetDALImplementation(typeof(IWFTrackAuditDAL)));
                    provider.SaveWFTrackAuditDetails(wfTrackAuditDetails);
                }
                else
                {
                    Repository.SaveWFTrackAuditDetails(wfTrackAuditDetails);
                }
            }
            catch (DbException ex)
            {
                // Only DbException is wrapped; a failure in the factory lookup or the cast
                // propagates as it is.
                throw new WorkFlowException("Exception while inserting Work Flow Track audit details.", ex);
            }
        }

        /// <summary>
        /// SearchWFTrackAuditDetails
        /// </summary>
        /// <param name="searchParameter"></param>
        /// <returns></returns>
        public List<NorbeVex.WorkFlow.Model.WFTrackAudit> SearchWFTrackAuditDetails(WFTrackAuditSearchParameter searchParameter)
        {
            try
            {
                // Repository is not consulted here, even when it is set.
                return ((IWFTrackAuditDAL)DALImplementationFactory.GetDALImplementation(typeof(IWFTrackAuditDAL))).SearchWFTrackAuditDetails(searchParameter);
            }
            catch (DbException ex)
            {
                throw new WorkFlowException("Exception while fetching Work Flow Track audit details.", ex);
            }
        }
        #endregion Public Members
    }
}

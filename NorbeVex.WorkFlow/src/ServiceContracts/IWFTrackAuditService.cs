using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.ServiceContracts
{
    /// <summary>
    /// Like the DAL beneath it, this service saves and searches audit rows in lists.
    /// </summary>
    [ServiceContract]
    public interface IWFTrackAuditService
    {
        /// <summary>
        /// Saves the workflow track audit details
        /// </summary>
        /// <param name="wfTrackAuditDetails">Track details</param>
        [OperationContract]
        void SaveWFTrackAuditDetails(List<WFTrackAudit> wfTrackAuditDetails);

        /// <summary>
        /// Searches the Workflow track audit details based on the search parameter
        /// </summary>
        /// <param name="searchParameter">search parameter</param>
        /// <returns>List of wf track details</returns>
        [OperationContract]
        List<WFTrackAudit> SearchWFTrackAuditDetails(WFTrackAuditSearchParameter searchParameter);
    }
}

using System.Collections.Generic;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.DAL
{
    /// <summary>
    /// Both calls work on a whole list, so one call saves or returns a batch of audit rows instead
    /// of one row at a time.
    /// </summary>
    public interface IWFTrackAuditDAL
    {
        /// <summary>
        /// Saves the workflow track audit details
        /// </summary>
        /// <param name="wfTrackAuditDetails">Track details</param>
        void SaveWFTrackAuditDetails(List<WFTrackAudit> wfTrackAuditDetails);

        /// <summary>
        /// Gets the workflow track audit details based on the search parameter
        /// </summary>
        /// <param name="searchParameter">search parameter</param>
        /// <returns>List of wf track details</returns>
        List<WFTrackAudit> SearchWFTrackAuditDetails(WFTrackAuditSearchParameter searchParameter);
    }
}

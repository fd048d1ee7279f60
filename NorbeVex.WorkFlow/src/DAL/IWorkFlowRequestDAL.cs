using System.Collections.Generic;
using NorbeVex.WorkFlow.Model;





namespace NorbeVex.WorkFlow.DAL
{
    /// <summary>
    /// [The Interface for the workflow request DAL operations
    /// </summary>
    public interface IWorkflowRequestDAL
    {
        /// <summary>
        /// The DAL method to fetch the workflow request by the status
        /// </summary>
        /// <param name="status">the status of the workflow request</param>
        /// <param name="tenantId">The tenant Id</param>
        /// <param name="count">The number of items to be fetched</param>
        /// <returns>The list of the workflow request model</returns>
        List<WFRequestModel> FetchRequestModel(string tenantId, string workflowId, WFRecordStatus status, int count);

        /// <summary>
        /// The DAL method to insert the workflow request in the database
        /// </summary>
        /// <param name="lstWfRequestModel">The list of the workflow request</param>
        void InsertRequests(List<WFRequestModel> lstWfRequestModel);

        /// <summary>
        /// The DAL method to update the request's status
        /// </summary>
        /// <param name="wfRequestModelList">The list of workflow requests whose status needs to be updated</param>
        void UpdateRequestStatus(List<WFRequestModel> wfRequestModelList);
    }
}

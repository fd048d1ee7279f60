/*
 * Declares the WCF contract for workflow requests: create them for a list of map ids, fetch them
 * by tenant, workflow, status and a count, and update their statuses from a list of request
 * models.
 */
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.ServiceContracts
{
    [ServiceContract]
    public interface IWorkflowRequestService
    {
        [OperationContract]
        void CreateRequest(string tenantId, string workflowId, List<string> mapIds, string userId);

        [OperationContract]
        List<WFRequestModel> FetchRequests(string tenantId, string workflowId, WFRecordStatus status, int count);

        [OperationContract]
        void UpdateRequestStatus(List<WFRequestModel> wfRequestModelList);
    }
}

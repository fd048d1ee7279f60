/*
 * Declares data access for workflow models and their runtime data: adding, updating, deleting and
 * reading WorkflowModel, logging exceptions per task instance, and queries driven by a
 * WfSearchParameter. Searches over instances and over task instances each have a matching count
 * method that takes the same parameter.
 */
using System;
using System.Collections.Generic;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.DAL
{
    public interface IWorkflowDAL
    {
        WorkflowModel GetWorkflow(String workflowId, String tenantId, string filterId);

        List<WorkflowModel> GetWorkflows(String tenantId);

        /// <summary>
        /// Records an exception against both the workflow instance and the task instance, with a
        /// timestamp supplied by the caller.
        /// </summary>
        void SaveWorkFlowExceptionDetails(Guid wfInstanceId, Guid wfTaskInstanceId, String exceptionMessage
            , String exceptionDetails, DateTime dateTime);
        List<string> GetWorkflowExceptionDetails(string wfTaskInstanceId);
        
        List<WorkflowInstance> SearchWorkflowInstances(WfSearchParameter wfSearchParameter);

        int GetTotalCountSearchDetails(WfSearchParameter wfSearchParameter);

        int GetTotalCountWFTInstanceSearchDetails(WfSearchParameter wfSearchParameter);
        
        List<WorkflowTaskInstance> SearchWorkflowTaskInstances(WfSearchParameter wfSearchParameter);

        List<WorkflowTaskInstance> GetActiveTaskInstanceForActor(WfSearchParameter wfSearchParameter);

        /// <summary>
        /// Returns task instances grouped under string keys; the next two methods use the same
        /// parameter and grouping shape for execution statuses and outcomes.
        /// </summary>
        Dictionary<string, List<WorkflowTaskInstance>> GetWorkFlowTaskInstancesForWorkFlowInstances(WfSearchParameter wfSearchParameter);
        Dictionary<string, List<string>> GetWorkFlowTaskInstancesExecutionStatus(WfSearchParameter wfSearchParameter);
        Dictionary<string, List<string>> GetWorkFlowTaskInstancesOutcomes(WfSearchParameter wfSearchParameter);

        List<string> GetMapIdsForActor(WfSearchParameter wfSearchParameter);

        Guid AddWorkflowModel(WorkflowModel workflowModel);

        void UpdateWorkflowModel(WorkflowModel workflowModel);

        void DeleteWorkflowModel(string workflowId);

        bool CheckDuplicateWorkflowName(string workflowId, string workflowName, string tenantId);

        WorkflowModel GetWorkflowByName(string workflowName, string tenantId, string filterId);

        Dictionary<string, WorkflowInstance> GetWorkflowInstanceDetails(List<string> instanceIds);
    }
}

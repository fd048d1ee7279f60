/*
 * Gives callers static access to the workflow service. Each method asks ServiceLocator for the
 * IWorkflowService implementation on every call, casts it, passes its arguments through unchanged
 * and returns whatever the service returns. Nothing is cached or checked here. A locator result
 * that does not implement IWorkflowService fails with InvalidCastException, and a null one fails
 * with NullReferenceException. Any exception from the service reaches the caller as is.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow.ServiceProxies
{
    public static class WorkflowServiceProxy
    {

        public static WorkflowModel GetWorkflow(string workflowId, string tenantId)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetWorkflow(workflowId, tenantId);
        }

        /// <summary>
        /// The two GetWorkflow overloads differ only in the filterId passed on; how that id affects
        /// the result is left to the service.
        /// </summary>
        public static WorkflowModel GetWorkflow(string workflowId, string tenantId, string filterId)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetWorkflow(workflowId, tenantId, filterId);
        }

        /// <summary>
        /// Looks the workflow up by name instead of by id, passing tenantId along as the id lookups
        /// do.
        /// </summary>
        public static WorkflowModel GetWorkflowByName(string workflowName, string tenantId)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetWorkflowByName(workflowName, tenantId);
        }

        public static List<WorkflowModel> GetWorkflows(string tenantId)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetWorkflows(tenantId);
        }

        /// <summary>
        /// This method and SearchWorkFlowInstanceDeep take the same WfSearchParameter and return
        /// the same element type; which fields each one fills is decided by the service.
        /// </summary>
        public static List<WorkflowInstance> SearchWorkFlowInstance(WfSearchParameter wfSearchParameter)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).SearchWorkFlowInstance(wfSearchParameter);
        }

        public static List<WorkflowInstance> SearchWorkFlowInstanceDeep(WfSearchParameter wfSearchParameter)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).SearchWorkFlowInstanceDeep(wfSearchParameter);
        }

        /// <summary>
        /// The count methods take the same WfSearchParameter object as the search methods and
        /// return the service's int unchanged.
        /// </summary>
        public static int GetTotalCountSearchDetails(WfSearchParameter wfSearchParameter)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetTotalCountSearchDetails(wfSearchParameter);
        }

        public static int GetTotalCountWFTInstanceSearchDetails(WfSearchParameter wfSearchParameter)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetTotalCountWFTInstanceSearchDetails(wfSearchParameter);
        }

        public static List<WorkflowTaskInstance> SearchWorkFlowTaskInstance(WfSearchParameter wfSearchParameter)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).SearchWorkFlowTaskInstance(wfSearchParameter);
        }

        /// <summary>
        /// The three actor queries differ only in the service method they call; the status overload
        /// hands its list on without filtering it here.
        /// </summary>
        public static List<WorkflowTaskInstance> GetActiveTaskInstanceForActor(ITaskActor actor)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetActiveTaskInstanceForActor(actor);
        }

        public static List<WorkflowTaskInstance> GetAllTaskInstanceForActor(ITaskActor actor)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetAllTaskInstanceForActor(actor);
        }

        public static List<WorkflowTaskInstance> GetTaskInstanceForActor(ITaskActor actor, List<string> status)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetTaskInstanceForActor(actor, status);
        }

        /// <summary>
        /// Adds a taskCode to the active-task query for an actor; taskCode is forwarded exactly as
        /// given.
        /// </summary>
        public static List<WorkflowTaskInstance> GetActiveTaskInstanceForActor(string taskCode, ITaskActor actor)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetActiveTaskInstanceForActor(taskCode, actor);
        }

        /// <summary>
        /// Returns the service's list of map ids for the actor; the overload below adds taskCode to
        /// the same call.
        /// </summary>
        public static List<string> GetMapIdsForActor(ITaskActor actor)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetMapIdsForActor(actor);
        }

        public static List<string> GetMapIdsForActor(string taskCode, ITaskActor actor)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetMapIdsForActor(taskCode, actor);
        }

        /// <summary>
        /// recordStart and recordEnd default to 0 and are forwarded as is; what 0 means for paging
        /// is decided by the service.
        /// </summary>
        public static List<WorkflowInstance> GetUnAllocatedTaskInstances(string workflowId, string taskCode,
                                                                                  string currentTaskCode, string tenantId,
                                                                                  int recordStart = 0, int recordEnd = 0)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetUnAllocatedTaskInstances(workflowId, taskCode, currentTaskCode, tenantId, recordStart, recordEnd);
        }

        /// <summary>
        /// No retry or rollback happens here; the service's boolean result is returned unchanged.
        /// </summary>
        public static bool RestartWorkflowStep(string wfId, string wfInstanceId, string mapId, string taskCode, string tenantId)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).RestartWorkflowStep(wfId, wfInstanceId, mapId, taskCode, tenantId);
        }

        /// <summary>
        /// Returns the string the service produces for the saved model, unchanged.
        /// </summary>
        public static string SaveWorkflow(WorkflowModel workflowModel)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).SaveWorkflow(workflowModel);
        }

        /// <summary>
        /// The only forwarding method here with no result, so a failure shows only as an exception
        /// from the service.
        /// </summary>
        public static void DeleteWorkflowModel(string workflowId)
        {
            ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).DeleteWorkflowModel(workflowId);
        }


        /// <summary>
        /// Forwards just the task instance id and returns the service's list of strings as is.
        /// </summary>
        public static List<string> GetWorkflowExceptionDetails(string wfTaskInstanceId)
        {
            return ((IWorkflowService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowService))).GetWorkflowExceptionDetails(wfTaskInstanceId);
        }
    }
}

using System;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow.Service
{
    /// <summary>
    /// Work flow instance service
    /// </summary>
    public class WFInstanceService : IWorkflowInstanceService
    {
        /// <summary>
        /// Create instance
        /// </summary>
        /// <param name="tenantId">TenantId</param>
        /// <param name="workflowId">Workflow Id</param>
        /// <param name="mapId">Map Id</param>
        /// <param name="input">WF Input</param>
        /// <param name="userId">UserId</param>
        /// <returns>Workflow Instance service</returns>
        public WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, Model.IWorkflowInput input, string userId)
        {
            // Instance-based entry point for IWorkflowInstanceService; every overload here
            // forwards to the static WorkflowInstanceService method with the same arguments and
            // adds no checks, so validation and null handling are whatever that static method
            // does.
            return WorkflowInstanceService.CreateInstance(tenantId, workflowId, mapId, input, userId);
        }

        /// <summary>
        /// Create workflow instance
        /// </summary>
        /// <param name="tenantId">TenantId</param>
        /// <param name="workflowId">Workflow Id</param>
        /// <param name="mapId">Map Id</param>
        /// <param name="input">WF Input</param>
        /// <param name="batchRepository">Batch repository</param>
        /// <param name="userId">UserId</param>
        /// <returns>Workflow Instance service</returns>
        public WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, Model.IWorkflowInput input, SqlDAL.BatchRepository batchRepository, string userId)
        {
            // Passing a batch repository lets the new instance share the caller's batch store
            // instead of the default data layer; the repository is handed on unchanged.
            return WorkflowInstanceService.CreateInstance(tenantId, workflowId, mapId, input, batchRepository, userId);
        }

        /// <summary>
        /// Create workflow instanace
        /// </summary>
        /// <param name="tenantId">TenantId</param>
        /// <param name="workflowId">Workflow Id</param>
        /// <param name="mapId">Map Id</param>
        /// <param name="input">WF Input</param>
        /// <param name="batchRepository">Batch repository</param>
        /// <param name="userId">UserId</param>
        /// <param name="filterId">Filter Id</param>
        /// <returns>Workflow Instance service</returns>
        public WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, Model.IWorkflowInput input, SqlDAL.BatchRepository batchRepository, string userId, string filterId)
        {
            // Same as the repository overload with an extra filter id; the id is passed through as
            // is, so null or empty values reach the static method unchanged.
            return WorkflowInstanceService.CreateInstance(tenantId, workflowId, mapId, input, batchRepository, userId, filterId);
        }

        /// <summary>
        /// Get instance by intances Id
        /// </summary>
        /// <param name="instanceId">Intance Id</param>
        /// <param name="input">WF Input</param>
        /// <returns>Workflow Instance service</returns>
        public WorkflowInstanceService GetInstance(Guid instanceId, Model.IWorkflowInput input)
        {
            // Loads an existing run by its Guid instance id; the input is forwarded with it for
            // the loaded instance.
            return WorkflowInstanceService.GetInstance(instanceId, input);
        }

        /// <summary>
        /// Get instance by instance id
        /// </summary>
        /// <param name="instanceId">Instance Id</param>
        /// <param name="input">Workflow Input</param>
        /// <param name="batchRepository">Batch repository</param>
        /// <returns>Instance service</returns>
        public WorkflowInstanceService GetInstance(Guid instanceId, Model.IWorkflowInput input, SqlDAL.BatchRepository batchRepository)
        {
            // Guid lookup that reuses the caller's batch repository, so the load goes through the
            // shared batch store.
            return WorkflowInstanceService.GetInstance(instanceId, input, batchRepository);
        }

        /// <summary>
        /// Get instance by instance id and workflow Id
        /// </summary>
        /// <param name="mapId">Intance Id</param>
        /// <param name="input">WF Input</param>
        /// <returns>Workflow instance service</returns>
        public WorkflowInstanceService GetInstance(string mapId, Model.IWorkflowInput input)
        {
            // Lookup by map id alone, a string, unlike the Guid overloads; keep the parameter
            // types distinct, since swapping a Guid for its string form selects this overload
            // instead.
            return WorkflowInstanceService.GetInstance(mapId, input);
        }
        
        /// <summary>
        /// Get instance by instance id and workflow Id
        /// </summary>
        /// <param name="mapId">Map id</param>
        /// <param name="wfId">Workflow id</param>
        /// <param name="input">Input</param>
        /// <returns>Workflow instance service</returns>
        public WorkflowInstanceService GetInstance(string mapId, string wfId, Model.IWorkflowInput input)
        {
            // Narrows the map id lookup by workflow id; argument order is map id first, then
            // workflow id, both strings, so a swapped call still compiles.
            return WorkflowInstanceService.GetInstance(mapId, wfId, input);
        }

        /// <summary>
        /// Get instance by instance id and workflow Id
        /// </summary>
        /// <param name="mapId">Instance Id</param>
        /// <param name="input">WF Input</param>
        /// <param name="batchRepository">Batch repository</param>
        /// <returns>Workflow Instance service</returns>
        public WorkflowInstanceService GetInstance(string mapId, Model.IWorkflowInput input, SqlDAL.BatchRepository batchRepository)
        {
            // Map id lookup routed through the shared batch repository.
            return WorkflowInstanceService.GetInstance(mapId, input, batchRepository);
        }

        /// <summary>
        /// Get instance by instance id and workflow Id
        /// </summary>
        /// <param name="mapId">Map id</param>
        /// <param name="wfId">Workflow Id</param>
        /// <param name="input">Input</param>
        /// <param name="batchRepository">Batch repository</param>
        /// <returns>Workflow Instance service</returns>
        public WorkflowInstanceService GetInstance(string mapId, string wfId, Model.IWorkflowInput input, SqlDAL.BatchRepository batchRepository)
        {
            // Map id and workflow id lookup routed through the shared batch repository; both
            // strings are forwarded in the same order.
            return WorkflowInstanceService.GetInstance(mapId, wfId, input, batchRepository);
        }

        /// <summary>
        /// Get instance
        /// </summary>
        /// <param name="wfInstance">Workflow instance</param>
        /// <param name="input">Input</param>
        /// <param name="batchRepository">Batch repository</param>
        /// <returns>Workflow instance service</returns>
        public WorkflowInstanceService GetInstance(NorbeVex.WorkFlow.Model.WorkflowInstance wfInstance, NorbeVex.WorkFlow.Model.IWorkflowInput input, SqlDAL.BatchRepository batchRepository)
        {
            // Builds the service around a workflow instance model the caller already holds, using
            // the batch repository given.
            return WorkflowInstanceService.GetInstance(wfInstance, input, batchRepository);
        }

        /// <summary>
        /// Get instance
        /// </summary>
        /// <param name="wfInstance">Workflow instance</param>
        /// <param name="input">Workflow input</param>
        /// <returns>Workflow instance service</returns>
        public WorkflowInstanceService GetInstance(NorbeVex.WorkFlow.Model.WorkflowInstance wfInstance, NorbeVex.WorkFlow.Model.IWorkflowInput input)
        {
            // Builds the service around an already loaded workflow instance model without a batch
            // repository.
            return WorkflowInstanceService.GetInstance(wfInstance, input);
        }

    }
}

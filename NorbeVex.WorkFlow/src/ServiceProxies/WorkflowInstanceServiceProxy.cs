/*
 * Wraps IWorkflowInstanceService for callers that create or load workflow instances, resolving the
 * service through ServiceLocator in every method and returning its WorkflowInstanceService
 * unchanged. Instances are found by Guid id, by map id with or without a workflow id, or from an
 * existing WorkflowInstance, and every lookup comes in a pair with and without a BatchRepository.
 * The repository is always supplied by the caller and forwarded; this class never creates one.
 */
using System;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.WorkFlow.SqlDAL;

namespace NorbeVex.WorkFlow.ServiceProxies
{
    public static class WorkflowInstanceServiceProxy
    {
        public static WorkflowInstanceService CreateInstance(string tenantId,string workflowId, string mapId, IWorkflowInput input, string userId)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).CreateInstance(tenantId, workflowId, mapId, input, userId);
        }

        /// <summary>
        /// Here batchRepository sits before userId, unlike
        /// WorkFlowBatchServiceProxy.CreateInstance, which takes no repository and ends with userId
        /// and filterId.
        /// </summary>
        public static WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input,BatchRepository batchRepository, string userId)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).CreateInstance(tenantId, workflowId, mapId, input, batchRepository, userId);
        }

        /// <summary>
        /// The only overload taking filterId, and it exists only in the form that takes a
        /// repository.
        /// </summary>
        public static WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, BatchRepository batchRepository, string userId, string filterId)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).CreateInstance(tenantId, workflowId, mapId, input,batchRepository, userId, filterId);
        }

        public static WorkflowInstanceService GetInstance(Guid instanceId, IWorkflowInput input)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).GetInstance(instanceId, input);
        }

        public static WorkflowInstanceService GetInstance(Guid instanceId, IWorkflowInput input,BatchRepository batchRepository)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).GetInstance(instanceId, input, batchRepository);
        }

        public static WorkflowInstanceService GetInstance(string mapId, IWorkflowInput input)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).GetInstance(mapId, input);
        }

        /// <summary>
        /// Takes the workflow id as well as the map id; both are strings, so swapping them compiles
        /// and reaches the service reversed.
        /// </summary>
        public static WorkflowInstanceService GetInstance(string mapId, string wfId, IWorkflowInput input)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).GetInstance(mapId, wfId, input);
        }

        public static WorkflowInstanceService GetInstance(string mapId, IWorkflowInput input, BatchRepository batchRepository)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).GetInstance(mapId, input, batchRepository);
        }

        public static WorkflowInstanceService GetInstance(string mapId, string wfId, IWorkflowInput input, BatchRepository batchRepository)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).GetInstance(mapId, wfId, input, batchRepository);
        }

        /// <summary>
        /// Builds the service wrapper from a WorkflowInstance the caller already holds instead of
        /// looking one up by id or map id.
        /// </summary>
        public static WorkflowInstanceService GetInstance(WorkflowInstance wfInstance, IWorkflowInput input, BatchRepository batchRepository)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).GetInstance(wfInstance, input, batchRepository);
        }

        public static WorkflowInstanceService GetInstance(WorkflowInstance wfInstance, IWorkflowInput input)
        {
            return ((IWorkflowInstanceService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowInstanceService))).GetInstance(wfInstance, input);
        }
    }
}

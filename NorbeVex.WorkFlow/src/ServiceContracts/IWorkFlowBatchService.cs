using System;
using System.Collections.Generic;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.Service;
using System.ServiceModel;
using NorbeVex.WorkFlow.SqlDAL;
using System.Transactions;


namespace NorbeVex.WorkFlow.ServiceContracts
{
    /// <summary>
    /// Interface, containing  methods for WorkFlow Service.
    /// </summary>
    [ServiceContract]
    public interface IWorkFlowBatchService
    {
        /// <summary>
        /// Repositary has no OperationContract, so it is not exposed over WCF and holds only for
        /// in-process callers. Each overload below carries its own Name because WCF operation names
        /// must be unique.
        /// </summary>
        BatchRepository Repositary { get; set; }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="mapId">The map id.</param>
        /// <param name="input">The input.</param>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        [OperationContract]
        WorkflowInstanceService CreateInstance(String tenantId, String workflowId, String mapId,
           IWorkflowInput input, string userId);

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="mapId">The map id.</param>
        /// <param name="input">The input.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="filterId">The filter id.</param>
        /// <returns></returns>
        [OperationContract(Name = "CreateInstanceWithFilterId")]
        WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, 
            IWorkflowInput input, string userId, string filterId);

        /// <summary>
        /// Gets the instances for InstanceIds.
        /// </summary>
        /// <param name="inputWithInstanceId">The input with workflow instance id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetInstancesForInstanceIds")]
        List<WorkflowInstanceService> GetInstances(Dictionary<Guid, IWorkflowInput> inputWithInstanceId);

        /// <summary>
        /// Gets the instances for MapIds.
        /// </summary>
        /// <param name="inputWithMapId">The input with queue item id.</param>
        /// <returns></returns>
        [OperationContract(Name = "GetInstancesForMapIds")]
        List<WorkflowInstanceService> GetInstances(Dictionary<string, IWorkflowInput> inputWithMapId);

        /// <summary>
        /// Commits this instance.
        /// </summary>
        [OperationContract]
        void Commit();
    }
}

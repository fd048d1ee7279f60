/*
 * Declares the WCF contract for resolving task actors, either from an actor definition or from a
 * task id and a workflow id. It also reads, deletes and updates dynamic actors tied to a workflow
 * instance or a map id. The Repository property has no OperationContract, so it is not exposed as
 * an operation and can only be set by in-process callers.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.SqlDAL;

namespace NorbeVex.WorkFlow.ServiceContracts
{
    [ServiceContract]
    public interface IWorkflowTaskActorService
    {
        [OperationContract(Name="GetTaskActorDetailsForActorDefinition")]
        List<ITaskActor> GetTaskActors(ITaskActorDefinition actorDefinition, string tenantId);

        [OperationContract]
        List<ITaskActor> GetTaskActors(string taskId, string workflowId, string tenantId);
        
        /// <summary>
        /// Dynamic actors are addressed here by workflow instance id and task code, while
        /// UpdateDynamicTaskActorDetails addresses them by map id.
        /// </summary>
        [OperationContract]
        List<ITaskActor> GetDynamicTaskActors(string wfInstanceId, string taskCode);

        [OperationContract]
        void DeleteDynamicTaskActors(string wfInstanceId, string taskCode);

        /// <summary>
        /// Renamed from the overload above; the actorIds array limits the delete to the actors it
        /// names.
        /// </summary>
        [OperationContract(Name="DeleteDynamicTaskActorsByActorIds")]
        void DeleteDynamicTaskActors(string wfInstanceId, string taskCode, string[] actorIds);

        [OperationContract]
        void UpdateDynamicTaskActorDetails(string mapId, Dictionary<string, List<string>> taskActorList, string tenantId);

        /// <summary>
        /// A dictionary keyed by Guid cannot hold duplicate keys, so each actor id pairs with
        /// exactly one task instance id per call.
        /// </summary>
        [OperationContract]
        void DeleteTaskActorDetails(Dictionary<Guid, string> actorIdWithTaskInstanceId);

        [OperationContract]
        void UpdateDynamicTaskDetailsByWfInstanceId(string wfInstanceId, Dictionary<string, List<string>> taskActorList, string tenantId);
        
        /// <summary>
        /// This is the batch repository object which could be used to carry out a set of SQL operations by one batch.
        /// </summary>
        BatchRepository Repository { get; set; }
        
    }
}

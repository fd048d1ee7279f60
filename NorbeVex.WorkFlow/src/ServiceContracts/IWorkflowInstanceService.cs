/*
 * Declares the WCF contract that creates a workflow instance, or looks one up, and returns a
 * WorkflowInstanceService for it. Lookups go by instance Guid, by map id, by map id with workflow
 * id, or by an already loaded WorkflowInstance. Each of these shapes has a variant that also takes
 * a BatchRepository from the SQL data layer. Every operation also takes an IWorkflowInput. The
 * known-type list covers the task instance, definition, condition and actor subclasses, plus the
 * dictionary and array shapes that can travel inside these calls.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.ServiceContracts
{
    [ServiceContract]
    [ServiceKnownType(typeof(AutoWorkflowTaskInstance))]
    [ServiceKnownType(typeof(ManualWorkflowTaskInstance))]
    [ServiceKnownType(typeof(IWorkflowInput))]
    [ServiceKnownType(typeof(IWorkflowElement))]
    [ServiceKnownType(typeof(DLLTaskActivityDefinition))]
    [ServiceKnownType(typeof(SPTaskActivityDefinition))]
    [ServiceKnownType(typeof(AutoTaskDefinition))]
    [ServiceKnownType(typeof(ManualTaskDefinition))]
    [ServiceKnownType(typeof(CloseTaskDefinition))]
    [ServiceKnownType(typeof(StartTaskDefinition))]
    [ServiceKnownType(typeof(TaskRouterDefinition))]
    [ServiceKnownType(typeof(DLLTaskActivityDefinition))]
    [ServiceKnownType(typeof(SPTaskActivityDefinition))]
    [ServiceKnownType(typeof(TaskConditionDefinition))]
    [ServiceKnownType(typeof(TaskExpressionCondition))]
    [ServiceKnownType(typeof(CodeExpressionCondition))]
    [ServiceKnownType(typeof(SPTaskCondition))]
    [ServiceKnownType(typeof(TrueOrFalseTaskExpressConditions))]
    [ServiceKnownType(typeof(RoleBasedTaskActorDefinition))]
    [ServiceKnownType(typeof(DynamicTaskActorDefinition))]
    [ServiceKnownType(typeof(WorkflowDefinition[]))]
    [ServiceKnownType(typeof(Dictionary<string, WorkflowDefinition>))]
    [ServiceKnownType(typeof(Dictionary<string, TaskDefinition>))]
    [ServiceKnownType(typeof(Dictionary<string, TaskDefinition[]>))]
    [ServiceKnownType(typeof(Dictionary<string, object>))]
    [ServiceKnownType(typeof(WorkflowTaskInstance))]
    [ServiceKnownType(typeof(BusinessRuleExpressionCondition))]
    public interface IWorkflowInstanceService
    {
        // CreateInstance has three overloads: this one, one that adds a BatchRepository, and one
        // that adds both a repository and a filterId. The last two need their own Names because
        // WCF rejects duplicate operation names.
        [OperationContract]
        WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, string userId);

        [OperationContract(Name= "CreateInstanceWithRepository")]
        WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, NorbeVex.WorkFlow.SqlDAL.BatchRepository batchRepository, string userId);

        // Here filterId follows userId. Because several string parameters sit side by side, a
        // swapped argument still compiles, so callers must keep this order.
        [OperationContract(Name= "CreateInstanceWithRepositoryAndFilterId")]
        WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, NorbeVex.WorkFlow.SqlDAL.BatchRepository batchRepository, string userId , string filterId );

        // The Guid overload keeps the default operation name GetInstance; each other GetInstance
        // overload is renamed by its key and by whether it takes a repository.
        [OperationContract]
        WorkflowInstanceService GetInstance(Guid instanceId, IWorkflowInput input);

        [OperationContract(Name= "GetInstanceForRepository")]
        WorkflowInstanceService GetInstance(Guid instanceId, IWorkflowInput input, NorbeVex.WorkFlow.SqlDAL.BatchRepository batchRepository);

        // Looks the instance up by map id alone; the overload below narrows the lookup with a
        // workflow id as well.
        [OperationContract(Name ="GetInstanceForMapId")]
        WorkflowInstanceService GetInstance(string mapId, IWorkflowInput input);

        [OperationContract(Name = "GetInstanceForMapIdAndWfId")]
        WorkflowInstanceService GetInstance(string mapId, string wfId, IWorkflowInput input);

        [OperationContract(Name= "GetInstanceForMapIdAndRepository")]
        WorkflowInstanceService GetInstance(string mapId, IWorkflowInput input, NorbeVex.WorkFlow.SqlDAL.BatchRepository batchRepository);

        [OperationContract(Name = "GetInstanceForMapIdWithRepositoryAndWfId")]
        WorkflowInstanceService GetInstance(string mapId, string wfId, IWorkflowInput input, NorbeVex.WorkFlow.SqlDAL.BatchRepository batchRepository);

        // These two overloads start from a WorkflowInstance the caller already holds instead of an
        // id.
        [OperationContract(Name= "GetInstanceForWfInstanceAndRepository")]
        WorkflowInstanceService GetInstance(WorkflowInstance wfInstance, IWorkflowInput input, NorbeVex.WorkFlow.SqlDAL.BatchRepository batchRepository);

        [OperationContract(Name="GetInstanceForWfInstance")]
        WorkflowInstanceService GetInstance(WorkflowInstance wfInstance, IWorkflowInput input);
    }
}

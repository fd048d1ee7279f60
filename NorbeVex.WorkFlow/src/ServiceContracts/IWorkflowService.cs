/*
 * Declares the WCF contract for workflow models and for querying their instances and task
 * instances. Reads return workflow models by id, by name or for a whole tenant. Search and count
 * operations all take one WfSearchParameter, so the same filter object can be passed to a list
 * call and to its count. Actor queries take an ITaskActor and return task instances or map ids.
 * Writes save or delete a workflow model and restart one step of an instance. The known-type list
 * names the task instance, definition, condition, router and input subclasses that can appear
 * inside the models and instances returned.
 */
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.ServiceContracts
{
    [ServiceContract]
    [ServiceKnownType(typeof(TaskActor))]
    [ServiceKnownType(typeof(WorkflowTaskInstance))]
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
    [ServiceKnownType(typeof(IfElseRoutingContion))]
    [ServiceKnownType(typeof(SPTaskCondition))]
    [ServiceKnownType(typeof(TrueOrFalseTaskExpressConditions))]
    [ServiceKnownType(typeof(RoleBasedTaskActorDefinition))]
    [ServiceKnownType(typeof(DynamicTaskActorDefinition))]
    [ServiceKnownType(typeof(BusinessRuleExpressionCondition))]
    [ServiceKnownType(typeof(RoutingConditions))]
    [ServiceKnownType(typeof(AutoWorkflowTaskInstance))]
    [ServiceKnownType(typeof(ManualWorkflowTaskInstance))]
    [ServiceKnownType(typeof(WorkflowInput))]
    [ServiceKnownType(typeof(WorkflowTaskRouter))]
    [ServiceKnownType(typeof(WFXmlInput))]
    
    public interface IWorkflowService
    {
        [OperationContract]
        WorkflowModel GetWorkflow(string workflowId, string tenantId);

        /// <summary>
        /// Renamed so this filterId overload does not collide with GetWorkflow(workflowId,
        /// tenantId) on the wire.
        /// </summary>
        [OperationContract(Name= "GetWorkFlowWithFilterId")]
        WorkflowModel GetWorkflow(string workflowId, string tenantId, string filterId);

        [OperationContract]
        WorkflowModel GetWorkflowByName(string workflowName, string tenantId);

        [OperationContract]
        List<WorkflowModel> GetWorkflows(string tenantId);

        [OperationContract]
        List<WorkflowInstance> SearchWorkFlowInstance(WfSearchParameter wfSearchParameter);

        [OperationContract]
        List<WorkflowInstance> SearchWorkFlowInstanceDeep(WfSearchParameter wfSearchParameter);

        /// <summary>
        /// Both count operations return an int for the same parameter type the searches take, so a
        /// total can be shown alongside a list built from the same filter.
        /// </summary>
        [OperationContract]
        int GetTotalCountSearchDetails(WfSearchParameter wfSearchParameter);

        [OperationContract]
        int GetTotalCountWFTInstanceSearchDetails(WfSearchParameter wfSearchParameter);

        [OperationContract]
        List<WorkflowTaskInstance> SearchWorkFlowTaskInstance(WfSearchParameter wfSearchParameter);

        [OperationContract]
        List<WorkflowTaskInstance> GetActiveTaskInstanceForActor(ITaskActor actor);

        [OperationContract]
        List<WorkflowTaskInstance> GetAllTaskInstanceForActor(ITaskActor actor); 

        /// <summary>
        /// Unlike the active-only and all-task variants, this one takes the statuses to match as a
        /// list of strings.
        /// </summary>
        [OperationContract]
        List<WorkflowTaskInstance> GetTaskInstanceForActor(ITaskActor actor, List<string> status);

        /// <summary>
        /// The task-code overloads of GetActiveTaskInstanceForActor and GetMapIdsForActor are
        /// renamed so that each operation name stays unique.
        /// </summary>
        [OperationContract(Name="GetActiveTaskInstanceForActorWithTaskCode")]
        List<WorkflowTaskInstance> GetActiveTaskInstanceForActor(string taskCode,ITaskActor actor);

        [OperationContract]
        List<string> GetMapIdsForActor(ITaskActor actor);

        [OperationContract(Name="GetMapIdsForActorWithTaskCode")]
        List<string> GetMapIdsForActor(string taskCode, ITaskActor actor);


        /// <summary>
        /// The zero defaults for recordStart and recordEnd are filled in at C# call sites only and
        /// are not part of the WCF metadata.
        /// </summary>
        [OperationContract]
        List<WorkflowInstance> GetUnAllocatedTaskInstances(string workflowId, string taskCode, string currentTaskCode, string tenantId, int recordStart = 0, int recordEnd = 0);

        /// <summary>
        /// All five identifiers are strings, so wfId, wfInstanceId, mapId, taskCode and tenantId
        /// must be passed in exactly this order; a swap still compiles.
        /// </summary>
        [OperationContract]
        bool RestartWorkflowStep(string wfId,string wfInstanceId,string mapId,string taskCode,string tenantId);

        [OperationContract]
        string SaveWorkflow(WorkflowModel workflowModel);

        [OperationContract]
        void DeleteWorkflowModel(string workflowId);

        [OperationContract]
        List<string> GetWorkflowExceptionDetails(string wfTaskInstanceId);
    }
}

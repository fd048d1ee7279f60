/*
 * Declares the WCF contract for reading, copying, publishing and editing workflow definitions and
 * their parts: task definitions, routers and their connections, activity definitions and a UI
 * model kept per definition. Most operations take a workflow definition id first and act on the
 * definition it names. The ServiceKnownType list lets the data contract serializer send and
 * receive the listed subclasses wherever a base type such as TaskDefinition or a condition appears
 * in a signature, so a new subclass that must cross the wire needs its own entry here. Overloads
 * carry explicit operation Names because WCF requires every operation in a contract to have a
 * unique name.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml.Serialization;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.ServiceContracts
{
    [ServiceContract]
    [ServiceKnownType(typeof(DLLTaskActivityDefinition))]
    [ServiceKnownType(typeof(SPTaskActivityDefinition))]
    [ServiceKnownType(typeof(AutoTaskDefinition))]
    [ServiceKnownType(typeof(ManualTaskDefinition))]
    [ServiceKnownType(typeof(CloseTaskDefinition))]
    [ServiceKnownType(typeof(StartTaskDefinition))]
    [ServiceKnownType(typeof(TaskRouterDefinition))]
    [ServiceKnownType(typeof(IfElseWorkflowTaskRouter))]
    [ServiceKnownType(typeof(TaskConditionDefinition))]
    [ServiceKnownType(typeof(TaskExpressionCondition))]
    [ServiceKnownType(typeof(CodeExpressionCondition))]
    [ServiceKnownType(typeof(SPTaskCondition))]
    [ServiceKnownType(typeof(BusinessRuleExpressionCondition))]
    [ServiceKnownType(typeof(TrueOrFalseTaskExpressConditions))]
    [ServiceKnownType(typeof(RoleBasedTaskActorDefinition))]
    [ServiceKnownType(typeof(DynamicTaskActorDefinition))]
    [ServiceKnownType(typeof(WorkflowDefinition))]
    [ServiceKnownType(typeof(RoutingConditions))]
    [ServiceKnownType(typeof(IfElseRoutingContion))]



    public interface IWorkflowDefinitionService
    {
        /// <summary>
        /// The null default for filterId is filled in at C# call sites compiling against this
        /// interface; it is not carried in the WCF metadata, so generated proxy clients must pass
        /// the argument themselves.
        /// </summary>
        [OperationContract]
        WorkflowDefinition GetDefaultDefinition(string workflowId, string filterId = null);

        /// <summary>
        /// The Name keeps this tenant-scoped overload apart from GetWorkflowDefinition(string)
        /// below; changing it changes the operation's action on the wire and breaks existing
        /// clients.
        /// </summary>
        [OperationContract(Name= "GetWorkflowDefinitionForTenant")]
        WorkflowDefinition GetWorkflowDefinition(string workflowId, string tenantId, string filterId);

        [OperationContract]
        WorkflowDefinition GetWorkflowDefinitionFromOwnSetting(string workflowId, string tenantId, string filterId);

        [OperationContract]
        List<WorkflowDefinition> GetAllWorkflowDefinitions(string workflowId, string tenantId, string filterId = null);

        [OperationContract]
        List<WorkflowDefinition> GetAllWorkflowDefinitionsFromOwnSetting(string workflowId, string tenantId, string filterId = null);

        /// <summary>
        /// With no Name given, this overload takes the default operation name
        /// GetWorkflowDefinition, which stays free only because the tenant overload above is
        /// renamed.
        /// </summary>
        [OperationContract]
        WorkflowDefinition GetWorkflowDefinition(string workflowDefinitionId);

        [OperationContract]
        Dictionary<string, WorkflowDefinition> GetWorkflowDefinitions(List<string> workflowDefinitionIds);

        [OperationContract]
        WorkflowDefinition GetWorkflowDefinitionUnCached(string workflowDefinitionId);

        [OperationContract]
        Dictionary<string, TaskDefinition> GetTaskDefinitions(string workFlowDefId, string[] taskIds);

        /// <summary>
        /// Renamed so it does not clash with the GetTaskDefinitions overload that takes one
        /// definition id and task ids; this one takes several definition ids and returns a list of
        /// task definitions for each dictionary entry.
        /// </summary>
        [OperationContract(Name="GetTaskDefinitionsList")]
        Dictionary<string, List<TaskDefinition>> GetTaskDefinitions(string[] workflowDefinitionIds);

        [OperationContract]
        void SaveWorkflowDefinition(WorkflowDefinition workflowDefinition);

        /// <summary>
        /// Renamed to stand apart from the overload that takes a whole WorkflowDefinition object;
        /// this one passes only a definition id and a user id.
        /// </summary>
        [OperationContract(Name="SaveWorkflowDefinitionFromCache")]
        void SaveWorkflowDefinition(string workflowDefinitionId, string userId);

        [OperationContract]
        WorkflowDefinition CreateTemporaryWorkflowDefinition(string workflowId, string filterId, string tenantId, string userId, bool isDefault);

        [OperationContract]
        string CopyDefinition(string workflowDefinitionId, string filterId, string tenantId, string userId);

        [OperationContract]
        bool CanCopyDefinition(string workflowDefinitionId, string workFlowId, string tenantId, string filterId);

        [OperationContract]
        void PublishDefinition(string workflowDefinitionId);

        [OperationContract]
        void DeleteWorkflowDefinition(string workflowDefinitionId);

        [OperationContract]
        bool UpdateTaskDefinition(string workflowDefinitionId, TaskDefViewModel taskDefVM,
                TaskActorDefViewModel actorDefVM, TaskConditionsViewModel conditionsVM);

        [OperationContract]
        TaskDefinition CreateTaskDefinition(string workflowDefinitionId, string taskDefinitionId, WFTaskType taskType);

        [OperationContract]
        void DeleteTaskDefinition(string workflowDefinitionId, string taskDefinitonId);

        [OperationContract]
        string AddRouter(string workflowDefinitionId,TaskRouterDefinition router);

        [OperationContract]
        void DeleteRouter(string workflowDefinitionId, string routerId);

        [OperationContract]
        void UpdateRouterDetails(string workflowDefinitionId, string routerId, string routerName, string[] conditionExpression);

        /// <summary>
        /// elseOutputTaskId defaults to an empty string only for C# callers.
        /// RemoveRouterConnections takes the same router, input, output and else ids in the same
        /// order, so a connection can be removed by naming it the way it was added.
        /// </summary>
        [OperationContract]
        void AddRouterConnections(string workflowDefinitionId, string routerId, string inputTaskId, string outputTaskId, bool isVisible, string elseOutputTaskId="");

        [OperationContract]
        void RemoveRouterConnections(string workflowDefinitionId, string routerId, string inputTaskId, string outputTaskId, string elseOutputTaskId="");

        /// <summary>
        /// The method-level ServiceKnownType repeats DLLTaskActivityDefinition so that concrete
        /// type can arrive where the ITaskActivityDefinition parameter is declared.
        /// </summary>
        [OperationContract]
        [ServiceKnownType(typeof(DLLTaskActivityDefinition))]
        void AddActivityDefinition(string workflowDefinitionId, string taskDefinitionId, ITaskActivityDefinition activityDefinition);

        /// <summary>
        /// This overload names the activity and its definition by assembly and type names rather
        /// than passing an object, and is renamed because the contract cannot hold two operations
        /// called AddActivityDefinition.
        /// </summary>
        [OperationContract(Name="AddActivityDefinitionWithAssemblyNameAndTypeName")]
        void AddActivityDefinition(string workflowDefinitionId, string taskDefinitionId, string assemblyName, string typeName, string activityDefAssemblyName, string activityDefTypeName);

        [OperationContract]
        void DeleteActivityDefinition(string workflowDefinitionId, string taskDefinitionId);

        [OperationContract]
        WFUIModelDictionary GetWorkflowUIModel(string workflowDefinitionId);

        [OperationContract]
        void SaveWorkflowUIModel(string workflowDefinitionId, WFUIModelDictionary uiModel);

        [OperationContract]
        void DeleteWorkflowUIModel(string workflowDefinitionId);

        [OperationContract]
        void SaveWorkflowUIModelToCache(string workflowDefinitionId, WFUIModelDictionary uiModelDict);


    }
}

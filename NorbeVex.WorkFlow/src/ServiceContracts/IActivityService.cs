/*
 * Exposes activity details over WCF for a single workflow: listing them, fetching one by activity
 * id or by type and assembly name, creating, updating and deleting. Unlike IActivityDetailsDAL,
 * none of these operations takes a tenant id.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.WorkFlow.Model;
using NorbeVex.Notification.Model;

namespace NorbeVex.WorkFlow.ServiceContracts
{
    /// <summary>
    /// The ServiceKnownType list lets WCF serialize these concrete types wherever the declared type
    /// is a base class or an interface; if a concrete type is missing from the list, serialization
    /// of that type fails.
    /// </summary>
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
    [ServiceKnownType(typeof(SPTaskCondition))]
    [ServiceKnownType(typeof(TrueOrFalseTaskExpressConditions))]
    [ServiceKnownType(typeof(RoleBasedTaskActorDefinition))]
    [ServiceKnownType(typeof(DynamicTaskActorDefinition))]
    [ServiceKnownType(typeof(BusinessRuleExpressionCondition))]
    [ServiceKnownType(typeof(RoutingConditions))]
    public interface IActivityService
    {
        [OperationContract]
        List<ActivityDetails> GetActivities(string workflowId);

        [OperationContract]
        ActivityDetails GetActivity(string workflowId, string activityId);

        /// <summary>
        /// WCF operation names must be unique within a contract, so this overload is exposed as
        /// GetActivityForTypeNameAndAssembly. Without that Name it would clash with GetActivity
        /// above.
        /// </summary>
        [OperationContract(Name = "GetActivityForTypeNameAndAssembly")]
        ActivityDetails GetActivity(string workflowId, string typeName, string assemblyName);

        [OperationContract]
        Guid CreateActivity(ActivityDetails activityDetails);

        [OperationContract]
        void DeleteActivity(string workflowId, string activityId);

        [OperationContract]
        void UpdateActivity(ActivityDetails activityDetails);
    }

}

/*
 * Exposes the workflow definition service as static calls: each method resolves
 * IWorkflowDefinitionService through ServiceLocator, casts it, and passes its arguments and return
 * value straight through. The members cover reading definitions by workflow, tenant and filter or
 * by definition id, editing tasks, routers and activity definitions inside a definition named by
 * its id, copying and publishing, and storing the UI model. Nothing is cached or validated here,
 * so null ids, defaults and failures are handled, or not, entirely by the service.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow.ServiceProxies
{
    public static class WorkflowDefinitionServiceProxy
    {
        /// <summary>
        /// filterId defaults to null and is forwarded as null when omitted, so the service sees the
        /// same value as an explicit null argument.
        /// </summary>
        public static WorkflowDefinition GetDefaultDefinition(string workflowId, string filterId = null)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetDefaultDefinition(workflowId,filterId);
        }

        /// <summary>
        /// Takes workflowId, tenantId, filterId in that order; CreateTemporaryWorkflowDefinition
        /// and CopyDefinition put filterId before tenantId, and because all are strings a swapped
        /// argument still compiles.
        /// </summary>
        public static WorkflowDefinition GetWorkflowDefinition(string workflowId, string tenantId, string filterId)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetWorkflowDefinition(workflowId, tenantId, filterId);
        }

        /// <summary>
        /// Same arguments as GetWorkflowDefinition but calls the service's FromOwnSetting member,
        /// so any difference in which definition comes back lies in that implementation.
        /// </summary>
        public static WorkflowDefinition GetWorkflowDefinitionFromOwnSetting(string workflowId, string tenantId, string filterId)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetWorkflowDefinitionFromOwnSetting(workflowId, tenantId, filterId);
        }

        /// <summary>
        /// Returns the service's list directly; whether an unmatched workflow yields an empty list
        /// or null is decided by the service.
        /// </summary>
        public static List<WorkflowDefinition> GetAllWorkflowDefinitions(string workflowId, string tenantId, string filterId = null)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetAllWorkflowDefinitions(workflowId, tenantId, filterId);
        }

        public static List<WorkflowDefinition> GetAllWorkflowDefinitionsFromOwnSetting(string workflowId, string tenantId, string filterId = null)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetAllWorkflowDefinitionsFromOwnSetting(workflowId, tenantId, filterId);
        }

        /// <summary>
        /// Single-string overload that looks up by definition id; a call with three strings binds
        /// to the workflow, tenant and filter overload instead.
        /// </summary>
        public static WorkflowDefinition GetWorkflowDefinition(string workflowDefinitionId)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetWorkflowDefinition(workflowDefinitionId);
        }

        public static Dictionary<string, WorkflowDefinition> GetWorkflowDefinitions(List<string> workflowDefinitionIds)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetWorkflowDefinitions(workflowDefinitionIds);
        }

        /// <summary>
        /// Forwards to GetWorkflowDefinitionUnCached on the service rather than
        /// GetWorkflowDefinition; the proxy treats both the same way, so any caching difference
        /// comes only from the service.
        /// </summary>
        public static WorkflowDefinition GetWorkflowDefinitionUnCached(string workflowDefinitionId)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetWorkflowDefinitionUnCached(workflowDefinitionId);
        }

        /// <summary>
        /// Fetches chosen tasks of one definition in a dictionary keyed by string; the overload
        /// below takes only an array of definition ids and returns a list of tasks per key.
        /// </summary>
        public static Dictionary<string, TaskDefinition> GetTaskDefinitions(string workFlowDefId, string[] taskIds)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetTaskDefinitions(workFlowDefId, taskIds);
        }

        public static Dictionary<string, List<TaskDefinition>> GetTaskDefinitions(string[] workflowDefinitionIds)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetTaskDefinitions(workflowDefinitionIds);
        }

        public static void SaveWorkflowDefinition(WorkflowDefinition workflowDefinition)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).SaveWorkflowDefinition(workflowDefinition);
        }

        /// <summary>
        /// Saves by definition id and user id rather than by a definition object; both save
        /// overloads return nothing, so failures can only surface as exceptions from the service.
        /// </summary>
        public static void SaveWorkflowDefinition(string workflowDefinitionId, string userId)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).SaveWorkflowDefinition(workflowDefinitionId, userId);
        }

        /// <summary>
        /// isDefault is the only non-string argument; the definition object the service returns is
        /// handed back to the caller.
        /// </summary>
        public static WorkflowDefinition CreateTemporaryWorkflowDefinition(string workflowId, string filterId, string tenantId, string userId, bool isDefault)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).CreateTemporaryWorkflowDefinition(workflowId, filterId, tenantId, userId, isDefault);
        }

        /// <summary>
        /// Returns the service's string result directly; parameter order here is definition id,
        /// filter, tenant, user, which differs from CanCopyDefinition's definition id, workflow,
        /// tenant, filter.
        /// </summary>
        public static string CopyDefinition(string workflowDefinitionId, string filterId, string tenantId, string userId)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).CopyDefinition(workflowDefinitionId, filterId, tenantId, userId);
        }

        /// <summary>
        /// Nothing links this check to CopyDefinition in the proxy, so calling it before copying is
        /// up to the caller.
        /// </summary>
        public static bool CanCopyDefinition(string workflowDefinitionId, string workFlowId, string tenantId, string filterId)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).CanCopyDefinition(workflowDefinitionId, workFlowId, tenantId, filterId);
        }

        public static void PublishDefinition(string workflowDefinitionId)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).PublishDefinition(workflowDefinitionId);
        }

        public static void DeleteWorkflowDefinition(string workflowDefinitionId)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).DeleteWorkflowDefinition(workflowDefinitionId);
        }

        /// <summary>
        /// Passes the three view models with the definition id and returns the service's bool
        /// unchanged.
        /// </summary>
        public static bool UpdateTaskDefinition(string workflowDefinitionId,
            TaskDefViewModel taskDefVM,
            TaskActorDefViewModel actorDefVM,
            TaskConditionsViewModel conditionsVM)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).UpdateTaskDefinition(workflowDefinitionId, taskDefVM, actorDefVM, conditionsVM);
        }

        /// <summary>
        /// Takes the task id from the caller together with its WFTaskType and returns the
        /// TaskDefinition the service builds.
        /// </summary>
        public static TaskDefinition CreateTaskDefinition(string workflowDefinitionId, string taskDefinitionId, WFTaskType taskType)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).CreateTaskDefinition(workflowDefinitionId, taskDefinitionId, taskType);
        }

        public static void DeleteTaskDefinition(string workflowDefinitionId, string taskDefinitonId)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).DeleteTaskDefinition(workflowDefinitionId, taskDefinitonId);
        }

        /// <summary>
        /// Returns the service's string result unchanged; the router calls below all address a
        /// router by a routerId string.
        /// </summary>
        public static string AddRouter(string workflowDefinitionId,TaskRouterDefinition router)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).AddRouter(workflowDefinitionId, router);
        }

        public static void DeleteRouter(string workflowDefinitionId, string routerId)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).DeleteRouter(workflowDefinitionId, routerId);
        }

        /// <summary>
        /// Sends the router's name and condition expressions together with its ids; the proxy
        /// checks neither for null.
        /// </summary>
        public static void UpdateRouterDetails(string workflowDefinitionId, string routerId, string routerName, string[] conditionExpression)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).UpdateRouterDetails(workflowDefinitionId, routerId, routerName, conditionExpression);
        }

        /// <summary>
        /// elseOutputId is optional and its declared default is passed through when left out;
        /// isVisible has no counterpart in RemoveRouterConnections.
        /// </summary>
        public static void AddRouterConnections(string workflowDefinitionId, string routerId, string inputTaskId, string outputTaskId, bool isVisible, string elseOutputId = "")
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).AddRouterConnections(workflowDefinitionId, routerId, inputTaskId, outputTaskId, isVisible, elseOutputId);
        }

        public static void RemoveRouterConnections(string workflowDefinitionId, string routerId, string inputTaskId, string outputTaskId, string elseOutputId = "")
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).RemoveRouterConnections(workflowDefinitionId, routerId, inputTaskId, outputTaskId, elseOutputId);
        }

        /// <summary>
        /// Activity definitions are addressed by the task definition id they belong to, and
        /// DeleteActivityDefinition below takes the same pair of ids.
        /// </summary>
        public static void AddActivityDefinition(string workflowDefinitionId, string taskDefinitionId, ITaskActivityDefinition activityDefinition)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).AddActivityDefinition(workflowDefinitionId, taskDefinitionId, activityDefinition);
        }

        public static void DeleteActivityDefinition(string workflowDefinitionId, string taskDefinitionId)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).DeleteActivityDefinition(workflowDefinitionId, taskDefinitionId);
        }

        /// <summary>
        /// The UI model methods work on a WFUIModelDictionary per definition id;
        /// SaveWorkflowUIModelToCache is a separate service member from SaveWorkflowUIModel, and
        /// the proxy never calls one from the other.
        /// </summary>
        public static WFUIModelDictionary GetWorkflowUIModel(string workflowDefinitionId)
        {
            return ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).GetWorkflowUIModel(workflowDefinitionId);
        }

        public static void SaveWorkflowUIModel(string workflowDefinitionId, WFUIModelDictionary uiModel)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).SaveWorkflowUIModel(workflowDefinitionId, uiModel);
        }

        public static void DeleteWorkflowUIModel(string workflowDefinitionId)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).DeleteWorkflowUIModel(workflowDefinitionId);
        }

        public static void SaveWorkflowUIModelToCache(string workflowDefinitionId, WFUIModelDictionary uiModelDict)
        {
            ((IWorkflowDefinitionService)ServiceLocator.GetServiceImplementation(typeof(IWorkflowDefinitionService))).SaveWorkflowUIModelToCache(workflowDefinitionId, uiModelDict);
        }
    }
}

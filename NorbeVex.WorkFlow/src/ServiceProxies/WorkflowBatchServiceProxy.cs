/*
 * Routes batch workflow-instance operations to the IWorkFlowBatchService implementation supplied
 * by ServiceLocator, casting the located object on every call. The class is static with no fields,
 * so any pending batch that Commit acts on has to be held on the service side, and it carries
 * across calls only if the locator hands back an object that keeps it.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow.ServiceProxies
{
   public static class WorkFlowBatchServiceProxy
    {
       public static WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, string userId)
       {
           return ((IWorkFlowBatchService)ServiceLocator.GetServiceImplementation(typeof(IWorkFlowBatchService))).CreateInstance(tenantId, workflowId, mapId, input,userId);
       }

       public static WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, string userId, string filterId)
       {
           return ((IWorkFlowBatchService)ServiceLocator.GetServiceImplementation(typeof(IWorkFlowBatchService))).CreateInstance(tenantId, workflowId, mapId, input, userId, filterId);
       }

       /// <summary>
       /// The two GetInstances overloads differ only by dictionary key type, Guid instance ids here
       /// and string map ids below, and the compiler chooses between them from the key type of the
       /// dictionary passed in.
       /// </summary>
       public static List<WorkflowInstanceService> GetInstances(Dictionary<Guid, IWorkflowInput> inputWithInstanceId)
       {
           return ((IWorkFlowBatchService)ServiceLocator.GetServiceImplementation(typeof(IWorkFlowBatchService))).GetInstances(inputWithInstanceId);
       }

       public static List<WorkflowInstanceService> GetInstances(Dictionary<string, IWorkflowInput> inputWithMapId)
       {
           return ((IWorkFlowBatchService)ServiceLocator.GetServiceImplementation(typeof(IWorkFlowBatchService))).GetInstances(inputWithMapId);
       }

       public static void Commit()
       {
           ((IWorkFlowBatchService)ServiceLocator.GetServiceImplementation(typeof(IWorkFlowBatchService))).Commit();
       }
    }
}

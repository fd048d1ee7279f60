using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Library;
using NorbeVex.Model.UserManagement;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.ServiceProxies
{
    /// <summary>
    /// Workflow set-up the tenant screen starts before a save: CopyManager copies the current
    /// tenant's workflows to other tenants.
    /// </summary>
    public static class WorkFlowProxy
    {
        private static readonly WorkflowCopyManager copyManager = new WorkflowCopyManager();

        public static WorkflowCopyManager CopyManager
        {
            get { return copyManager; }
        }
    }

    /// <summary>
    /// Copies the default definition of each of the current tenant's workflows to the tenants of
    /// the given users, where the definition service allows the copy.
    /// </summary>
    public class WorkflowCopyManager
    {
        public void WorkFlowCopyService(List<User> users)
        {
            string[] tenantIds = users.Where(u => !string.IsNullOrEmpty(u.TenantId)).Select(u => u.TenantId).Distinct().ToArray();
            if (tenantIds.Length == 0)
            {
                return;
            }

            foreach (WorkflowModel workflow in WorkflowServiceProxy.GetWorkflows(UserIdentity.TenantID) ?? new List<WorkflowModel>())
            {
                WorkflowDefinition definition = WorkflowDefinitionServiceProxy.GetDefaultDefinition(workflow.Id.ToString());
                if (definition == null)
                {
                    continue;
                }

                foreach (string tenantId in tenantIds)
                {
                    if (WorkflowDefinitionServiceProxy.CanCopyDefinition(definition.DefinitionId.ToString(), workflow.Id.ToString(), tenantId, null))
                    {
                        WorkflowDefinitionServiceProxy.CopyDefinition(definition.DefinitionId.ToString(), null, tenantId, UserIdentity.UserId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a tenant registration workflow: the tenant's workflow of the given name, as an
    /// instance mapped to mapId, created by the initiating user. The workflow input carries
    /// the tenant only; the task actors come from the workflow's definition.
    /// </summary>
    public class WorkflowProxy
    {
        public void InitiateWorkflow(string workflowName, string templateUserEmail, bool isSynchronous, bool isNew, string tenantId,
            string[] parameters, string[] templateParameters, string initiatedBy, string filterId, Guid mapId, string recipientEmail)
        {
            WorkflowModel workflow = WorkflowServiceProxy.GetWorkflowByName(workflowName, tenantId);
            if (workflow == null)
            {
                throw new ArgumentException("No workflow named " + workflowName + " for the tenant.", "workflowName");
            }

            var input = new WorkflowInput { TenantId = tenantId, FilterId = string.IsNullOrEmpty(filterId) ? null : filterId };
            WorkflowInstanceServiceProxy.CreateInstance(tenantId, workflow.Id.ToString(), mapId.ToString(), input, initiatedBy).Start();
        }
    }
}

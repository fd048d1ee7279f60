/*
 * Declares persistence for workflow definitions and the parts stored with them: task definitions,
 * router definitions and the designer UI model, all tied to a workflow definition id. Definitions
 * can be read by workflow id, tenant and filter, by their own id, or in bulk as a dictionary keyed
 * by definition id.
 */
using System;
using System.Collections.Generic;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.DAL
{
    public interface IWorkFlowDefinitionDAL
    {
        WorkflowDefinition GetWorkflowDefinition(String workflowId, String tenantId, string filterId);
        List<WorkflowDefinition> GetAllWorkflowDefinitions(String workflowId, String tenantId, string filterId);
        WorkflowDefinition GetWorkflowDefinition(String workflowDefinitionId);
        Dictionary<string, WorkflowDefinition> GetWorkflowDefinitions(List<string> workflowDefinitionIds);

        void SaveWorkflowDefinition(WorkflowDefinition workflowDefinition);
        
        void DeleteWorkflowDefinition(String workflowDefinitionId);

        WFUIModelDictionary GetWorkflowUIModel(String workflowDefinitionId);

        void SaveWorkflowUIModel(String workflowDefinitionId, WFUIModelDictionary uiModel);
        
        void SaveTaskDefinition( TaskDefinition taskDefinition);
        
        void SaveRouterDefinition( TaskRouterDefinition taskRouterDefinition);
        
        void DeleteTaskDefinition( string taskDefinitionId, string workflowDefinitionId);
        
        /// <summary>
        /// This overload takes only the workflow definition id, unlike the one above, which also
        /// names a single task definition.
        /// </summary>
        void DeleteTaskDefinition( string workflowDefinitionId);

        void DeleteRouterDefinition( string routerDefinitionId, string workflowDefinitionId);
        
        void DeleteRouterDefinition( string workflowDefinitionId);

        void DeleteWorkflowUIModel(String workflowDefinitionId);
        bool CanCopyDefinition(String workflowDefinitionId, string workFlowId, string tenantId, string filterId);
    }
}

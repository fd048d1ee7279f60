/*
 * Declares persistence for workflow instances: loading one by id, creating one and getting back
 * its Guid, saving its state and an audit record, and resolving an instance id from a map id. The
 * lookup can be narrowed by workflow id, or restricted to active instances. Repository exposes a
 * settable BatchRepository.
 */
using System;
using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.SqlDAL;

namespace NorbeVex.WorkFlow.DAL
{
    public interface IWorkFlowInstanceDAL
    {
        /// <summary>
        /// Gets or sets the repository.
        /// </summary>
        /// <value>The repository.</value>
        BatchRepository Repository { get; set; }

        WorkflowInstance GetWorkflowInstanceById(String wfInstanceId);
        
        String GetWorkflowInstanceIdForMapId(string mapId);

        String GetWorkflowInstanceIdForMapIdAndWfId(string mapId, string wfId);
        
        void SaveWorkflowInstance(WorkflowInstance workflowInstance);

        void SaveWorkflowInstanceAudit(WorkflowInstance workflowInstance);

        Guid CreateWorkflowInstance(WorkflowInstance workflowInstance);

        String GetActiveWorkflowInstanceIdForMapId(string mapId);

        String GetActiveWorkflowInstanceIdForMapIdAndWfId(string mapId, string wfId);
    }
}

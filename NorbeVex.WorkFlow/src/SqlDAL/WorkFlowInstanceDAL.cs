using System;
using System.Data.SqlClient;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// Facade over the workflow instance store. When Repository is set, the write calls go to that
    /// batch repository. Otherwise each call uses a fresh direct database repository. Reads always
    /// go straight to the database.
    /// </summary>
    public class WorkFlowInstanceDAL : IWorkFlowInstanceDAL
    {
        /// <summary>
        /// Gets or sets the repository.
        /// </summary>
        /// <value>The repository.</value>
        public BatchRepository Repository { get; set; }
        /// <summary>
        /// Gets the workflow instance by id.
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <returns></returns>
        public WorkflowInstance GetWorkflowInstanceById(string wfInstanceId)
        {
            // Reads bypass Repository even when it is set. A write that is still held by the batch
            // repository may not be visible here yet.
            WorkFlowInstanceDBRepository repository = new WorkFlowInstanceDBRepository();
            
            return repository.GetWorkflowInstanceById(wfInstanceId);
        }
        /// <summary>
        /// Gets the workflow instance id for map id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <returns></returns>
        public string GetWorkflowInstanceIdForMapId(string mapId)
        {
            WorkFlowInstanceDBRepository repository = new WorkFlowInstanceDBRepository();
            return repository.GetWorkflowInstanceIdForMapId(mapId);
        }
        /// <summary>
        /// Gets the active instance id for map id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <returns></returns>
        public string GetActiveWorkflowInstanceIdForMapId(string mapId)
        {
            // An empty string, not null, means no active instance was found for the map id.
            WorkFlowInstanceDBRepository repository = new WorkFlowInstanceDBRepository();
            return repository.GetActiveWorkflowInstanceIdForMapId(mapId);
        }
        /// <summary>
        /// Gets the active instance id for map id and wf id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="wfId">The wf id.</param>
        /// <returns></returns>
        public string GetActiveWorkflowInstanceIdForMapIdAndWfId(string mapId, string wfId)
        {
            WorkFlowInstanceDBRepository repository = new WorkFlowInstanceDBRepository();
            return repository.GetActiveWorkflowInstanceIdForMapIdAndWfId(mapId, wfId);
        }
        /// <summary>
        /// Gets the workflow instance id for map id and wf id.
        /// </summary>
        /// <param name="mapId">The map id.</param>
        /// <param name="wfId">The wf id.</param>
        /// <returns></returns>
        public string GetWorkflowInstanceIdForMapIdAndWfId(string mapId, string wfId)
        {
            WorkFlowInstanceDBRepository repository = new WorkFlowInstanceDBRepository();
            return repository.GetWorkflowInstanceIdForMapIdAndWfId(mapId, wfId);
        }
        /// <summary>
        /// Saves the workflow instance.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        public void SaveWorkflowInstance(WorkflowInstance workflowInstance)
        {
            // The batch repository takes precedence. The direct database path is used only when no
            // batch repository is set.
            if (this.Repository != null)
            {
                this.Repository.SaveWorkflowInstance(workflowInstance);
            }
            else
            {
                WorkFlowInstanceDBRepository repository = new WorkFlowInstanceDBRepository();
                repository.SaveWorkflowInstance(workflowInstance);
            }
        }
        /// <summary>
        /// Saves the workflow instance audit.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        public void SaveWorkflowInstanceAudit(WorkflowInstance workflowInstance)
        {
            // On the direct path this call does nothing, because the database repository's audit
            // method has an empty body.
            if (this.Repository != null)
            {
                this.Repository.SaveWorkflowInstanceAudit(workflowInstance);
            }
            else
            {
                WorkFlowInstanceDBRepository repository = new WorkFlowInstanceDBRepository();
                repository.SaveWorkflowInstanceAudit(workflowInstance);
            }
        }
        /// <summary>
        /// Creates the workflow instance.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance.</param>
        /// <returns></returns>
        public Guid CreateWorkflowInstance(WorkflowInstance workflowInstance)
        {
            // The returned Guid comes from whichever store handled the call. The direct store
            // returns Guid.Empty when the insert affected no rows.
            if (this.Repository != null)
            {
                return this.Repository.CreateWorkflowInstance(workflowInstance);
            }
            else
            {
                WorkFlowInstanceDBRepository repository = new WorkFlowInstanceDBRepository();
                return repository.CreateWorkflowInstance(workflowInstance);
            }
        }
    }
}

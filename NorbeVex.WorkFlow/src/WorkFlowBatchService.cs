using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.Service;
using NorbeVex.WorkFlow.ServiceContracts;
using NorbeVex.WorkFlow.SqlDAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.WorkFlow
{
    /// <summary>
    /// Every instance created or loaded here shares one repository, so changes are saved together
    /// only when Commit is called.
    /// </summary>
    public class WorkFlowBatchService:IWorkFlowBatchService
    {
        /// <summary>
        /// Gets or sets the repositary.
        /// </summary>
        /// <value>
        /// The Repositary.
        /// </value>
        public BatchRepository Repositary { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkFlowBatchService" /> class.
        /// </summary>
        public WorkFlowBatchService()
        {
            // A new service gets its own repository, so batches from separate service objects are
            // never committed together.
            this.Repositary = new BatchRepository();
        }

        #region Batch methods

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <param name="mapId">The map id.</param>
        /// <param name="input">The input.</param>
        /// <param name="userId">The user id who initiates the workflow. Userid will be stored as userviewdata</param>
        /// <returns>WorkflowInstanceService</returns>
        public WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, string userId)
        {
            // The repository is passed in so the new instance joins this batch instead of saving
            // on its own.
            return WorkflowInstanceService.CreateInstance(tenantId, workflowId, mapId, input, this.Repositary,userId);
        }

        public WorkflowInstanceService CreateInstance(string tenantId, string workflowId, string mapId, IWorkflowInput input, string userId,string filterId)
        {
            return WorkflowInstanceService.CreateInstance(tenantId, workflowId, mapId, input, this.Repositary, userId,filterId);
        }
        /// <summary>
        /// Gets the instances.
        /// </summary>
        /// <param name="inputWithInstanceId">The inputs keyed by instance id.</param>
        /// <returns>WorkflowInstance Collection</returns>
        public List<WorkflowInstanceService> GetInstances(Dictionary<Guid, IWorkflowInput> inputWithInstanceId)
        {
            WorkflowService objSer = new WorkflowService();
            // Instance ids are searched as strings and then matched back by Guid; an id with no
            // stored instance is dropped silently.
            var insrances = objSer.SearchWorkFlowInstanceDeep(new WfSearchParameter { WFInstanceIds = inputWithInstanceId.Keys.ToList().Select(x => x.ToString()).ToList() });
            List<WorkflowInstanceService> inputList = new List<WorkflowInstanceService>();
            foreach (var wfInstance in insrances)
            {
                // Each loaded instance takes the input stored under its own id, so inputs and
                // instances stay paired whatever order the search returns.
                inputList.Add(WorkflowInstanceService.GetInstance(wfInstance, inputWithInstanceId[wfInstance.Id], this.Repositary));
            }
            return inputList;
        }

        /// <summary>
        /// Gets the instances.
        /// </summary>
        /// <param name="inputWithMapId">The inputs keyed by map id.</param>
        /// <returns>WorkflowInstance Collection</returns>
        public List<WorkflowInstanceService> GetInstances(Dictionary<string, IWorkflowInput> inputWithMapId)
        {
            WorkflowService objSer = new WorkflowService();
            var insrances = objSer.SearchWorkFlowInstanceDeep(new WfSearchParameter { MapIds = inputWithMapId.Keys.ToList() });
            List<WorkflowInstanceService> inputList = new List<WorkflowInstanceService>();
            foreach (var wfInstance in insrances)
            {
                // Several instances may share a map id; each of them gets the same input object.
                inputList.Add(WorkflowInstanceService.GetInstance(wfInstance, inputWithMapId[wfInstance.MapId], this.Repositary));
            }
            return inputList;
        }

        /// <summary>
        /// Commits the batch instances
        /// </summary>
        public void Commit()
        {
            // Nothing reaches storage until this call, so instances created or loaded but never
            // committed are not saved.
            this.Repositary.Commit();
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.SqlDAL
{
    /// <summary>
    /// Facade for task-run data. Most calls prefer the batch Repository when it is set. The listed
    /// reads, UpdateDynamicTaskActors, the three-argument DeleteDynamicTaskActors and
    /// DeleteTaskActorDetails always go to the database.
    /// </summary>
    public class WorkFlowTaskInstanceDAL : IWorkFlowTaskInstanceDAL
    {
        /// <summary>
        /// Gets or sets the repository.
        /// </summary>
        /// <value>The repository.</value>
        public BatchRepository Repository { get; set; }
        /// <summary>
        /// Gets the work flow task instances by workflow instance id.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <returns></returns>
        public List<WorkflowTaskInstance> GetWorkFlowTaskInstancesByWorkflowInstanceId(string workflowInstanceId)
        {
            // This always reads from the database, so task runs still held in the batch repository
            // are not included.
            WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
            return repository.GetWorkFlowTaskInstancesByWorkflowInstanceId(workflowInstanceId);
        }
        /// <summary>
        /// Saves the WF instance task run.
        /// </summary>
        /// <param name="workflowTaskInstance">The workflow task instance.</param>
        /// <returns></returns>
        public Guid SaveWFInstanceTaskRun(WorkflowTaskInstance workflowTaskInstance)
        {
            if (this.Repository != null)
            {
                return this.Repository.SaveWFInstanceTaskRun(workflowTaskInstance);
            }
            else
            {
                WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
                return repository.SaveWFInstanceTaskRun(workflowTaskInstance);
            }
        }
        /// <summary>
        /// Saves the WF instance outcome.
        /// </summary>
        /// <param name="wfInstanceTaskRunId">The wf instance task run id.</param>
        /// <param name="outCome">The out come.</param>
        public void SaveWFInstanceOutcome(Guid wfInstanceTaskRunId, List<String> outCome)
        {
            if (this.Repository != null)
            {
                this.Repository.SaveWFInstanceOutcome(wfInstanceTaskRunId, outCome);
            }
            else
            {
                WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
                repository.SaveWFInstanceOutcome(wfInstanceTaskRunId, outCome);
            }
        }
        /// <summary>
        /// Updates the dynamic task actors.
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="actorIds">The actor ids.</param>
        public void UpdateDynamicTaskActors(Guid wfInstanceId, string taskCode, List<string> actorIds)
        {
            // This always writes directly, even when a batch Repository is set.
            WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
            repository.UpdateDynamicTaskActors(wfInstanceId, taskCode, actorIds);
        }
        /// <summary>
        /// Saves the WF instance execution status.
        /// </summary>
        /// <param name="wfInstanceTaskRunId">The wf instance task run id.</param>
        /// <param name="executionStatus">The execution status.</param>
        public void SaveWFInstanceExecutionStatus(Guid wfInstanceTaskRunId, List<string> executionStatus)
        {
            if (this.Repository != null)
            {
                this.Repository.SaveWFInstanceExecutionStatus(wfInstanceTaskRunId, executionStatus);
            }
            else
            {
                WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
                repository.SaveWFInstanceExecutionStatus(wfInstanceTaskRunId, executionStatus);
            }
        }
        /// <summary>
        /// Gets the allocated task actors.
        /// </summary>
        /// <param name="wfInstanceIds">The wf instance ids.</param>
        /// <param name="taskCode">The task code.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, List<string>>> GetAllocatedTaskActors(List<string> wfInstanceIds, string taskCode)
        {
            if (this.Repository != null)
            {
                return this.Repository.GetAllocatedTaskActors(wfInstanceIds, taskCode);
            }
            else
            {
                WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
                return repository.GetAllocatedTaskActors(wfInstanceIds, taskCode);
            }
        }
        /// <summary>
        /// Gets the dynamic task actor ids.
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <param name="taskCode">The task code.</param>
        /// <returns></returns>
        public List<string> GetDynamicTaskActorIds(string wfInstanceId, string taskCode)
        {
            if (this.Repository != null)
            {
                return this.Repository.GetDynamicTaskActorIds(wfInstanceId, taskCode);
            }
            else
            {
                WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
                return repository.GetDynamicTaskActorIds(wfInstanceId, taskCode);
            }
        }
        /// <summary>
        /// Deletes the dynamic task actors.
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <param name="taskCode">The task code.</param>
        public void DeleteDynamicTaskActors(string wfInstanceId, string taskCode)
        {
            if (this.Repository != null)
            {
                this.Repository.DeleteDynamicTaskActors(wfInstanceId, taskCode);
            }
            else
            {
                WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
                repository.DeleteDynamicTaskActors(wfInstanceId, taskCode);
            }
        }

        /// <summary>
        /// Saves the work flow task actors.
        /// </summary>
        /// <param name="wfTaskInstanceId">The wf task instance id.</param>
        /// <param name="actorIds">The actor ids.</param>
        public void SaveWorkFlowTaskActors(Guid wfTaskInstanceId, List<string> actorIds)
        {
            if (this.Repository != null)
            {
                this.Repository.SaveWorkFlowTaskActors(wfTaskInstanceId, actorIds);
            }
            else
            {
                WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
                repository.SaveWorkFlowTaskActors(wfTaskInstanceId, actorIds);
            }
        }

        /// <summary>
        /// Deletes the dynamic task actors.
        /// </summary>
        /// <param name="wfInstanceId">The wf instance id.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="actorIds">The actor ids.</param>
        public void DeleteDynamicTaskActors(string wfInstanceId, string taskCode, string[] actorIds)
        {
            // This overload always deletes directly, unlike the two-argument overload, which goes
            // through the batch repository when it is set.
            WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
            repository.DeleteDynamicTaskActors(wfInstanceId, taskCode, actorIds);
        }

        /// <summary>
        /// Deletes the task actor details.
        /// </summary>
        /// <param name="actorIdWithTaskInstanceId">The actor id with task instance id.</param>
        public void DeleteTaskActorDetails(Dictionary<Guid, string> actorIdWithTaskInstanceId)
        {
            WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
            repository.DeleteTaskActorDetails(actorIdWithTaskInstanceId);
        }

        /// <summary>
        /// Gets the task actors.
        /// </summary>
        /// <param name="wfTaskInstanceId">The wf task instance id.</param>
        /// <returns></returns>
        public List<ITaskActor> GetTaskActors(string wfTaskInstanceId)
        {
            // The batch repository is tried first. A null or empty result falls through to a
            // database read.
            List<ITaskActor> taskActors = null;
            if (this.Repository != null)
            {
                taskActors = this.Repository.GetTaskActors(wfTaskInstanceId);
            }
            // An empty batch result is treated the same as no result. A run with no actors
            // therefore always costs a database query.
            if (taskActors != null && taskActors.Count > 0)
            {
                return taskActors;
            }
            WorkFlowTaskInstanceDBRepository repository = new WorkFlowTaskInstanceDBRepository();
            return repository.GetTaskActors(wfTaskInstanceId);
        }
    }
}

using System;
using System.Collections.Generic;
using NorbeVex.WorkFlow.SqlDAL;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.DAL
{
    /// <summary>
    /// WorkFlow Task Instance DAL
    /// </summary>
    public interface IWorkFlowTaskInstanceDAL
    {
        /// <summary>
        /// Gets or sets the repository.
        /// </summary>
        /// <value>The repository.</value>
        BatchRepository Repository { get; set; }

        /// <summary>
        /// Gets the WorkFlow task instances by workflow instance id.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <returns></returns>
        List<WorkflowTaskInstance> GetWorkFlowTaskInstancesByWorkflowInstanceId(String workflowInstanceId);
        
        /// <summary>
        /// Saves the WF instance task run.
        /// </summary>
        /// <param name="workflowTaskInstance">The workflow task instance.</param>
        /// <returns></returns>
        Guid SaveWFInstanceTaskRun(WorkflowTaskInstance workflowTaskInstance);
        
        /// <summary>
        /// Saves the WF instance outcome.
        /// </summary>
        /// <param name="wfInstanceTaskRunId">The wf instance task run id.</param>
        /// <param name="outCome">The out come.</param>
        void SaveWFInstanceOutcome(Guid wfInstanceTaskRunId, List<string> outCome);

        /// <summary>
        /// Updates the dynamic task actors.
        /// </summary>
        /// <param name="wfInstanceTaskRunId">The wf instance task run id.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="actorIds">The actor ids.</param>
        void UpdateDynamicTaskActors(Guid wfInstanceTaskRunId, string taskCode, List<string> actorIds);


        /// <summary>
        /// Saves the WF instance execution status.
        /// </summary>
        /// <param name="wfInstanceTaskRunId">The wf instance task run id.</param>
        /// <param name="executionStatus">The execution status.</param>
        void SaveWFInstanceExecutionStatus(Guid wfInstanceTaskRunId, List<string> executionStatus);

        /// <summary>
        /// Gets the allocated task actors.
        /// </summary>
        /// <param name="wfInstanceIds">The workflow instance ids.</param>
        /// <param name="taskCode">The task code.</param>
        /// <returns></returns>
        Dictionary<string, Dictionary<string, List<string>>> GetAllocatedTaskActors(List<string> wfInstanceIds, string taskCode);

        /// <summary>
        /// Gets the name of the dynamic task user.
        /// </summary>
        /// <param name="wfInstanceId">The workflow instance id.</param>
        /// <param name="taskCode">The task code.</param>
        /// <returns></returns>
        List<string> GetDynamicTaskActorIds(string wfInstanceId, string taskCode);

        /// <summary>
        /// Deletes the dynamic task actors.
        /// </summary>
        /// <param name="wfInstanceId">The workflow instance id.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="actorId">The actor id.</param>
        void DeleteDynamicTaskActors(string wfInstanceId, string taskCode, string[] actorId);

        /// <summary>
        /// Deletes the dynamic task actors.
        /// </summary>
        /// <param name="wfInstanceId">The workflow instance id.</param>
        /// <param name="taskCode">The task code.</param>
        void DeleteDynamicTaskActors(string wfInstanceId, string taskCode);

        /// <summary>
        /// Insert the WF Task Actors.
        /// </summary>
        /// <param name="wfTaskInstanceId">The wf task instance id.</param>
        /// <param name="actorIds">The actor ids.</param>
        void SaveWorkFlowTaskActors(Guid wfTaskInstanceId, List<string> actorIds);

        /// <summary>
        /// Deletes the task Action details.
        /// </summary>
        /// <param name="actorIdWithTaskInstanceId">The actor id with workflow instance id.</param>
        void DeleteTaskActorDetails(Dictionary<Guid, string> actorIdWithTaskInstanceId);

        /// <summary>
        /// Gets the task actors.
        /// </summary>
        /// <param name="taskInstanceId">The task instance id.</param>
        /// <returns></returns>
        List<ITaskActor> GetTaskActors(String taskInstanceId);
    }
}

/*
 * Drives one task of a running workflow instance through routing, skipping, starting, execution,
 * completion or expiry, and persists the result. Initialize either reuses an unfinished routed
 * task with the same task code or adopts the given one, then ties it to the workflow instance. The
 * public entry points each build the activity by reflection and then pass through condition checks
 * evaluated by TaskConditionEvaluationService. Every status change goes through
 * AddStatusInExecutionStatus, which feeds both the full status history and
 * AffectedExecutionStatus. Commit saves that list and the outcomes through the DAL and notifies
 * the owning WorkflowInstanceService. Tracking rows are written only when DefaultWFTracking
 * reports that the task needs tracking.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.DataAccessLayer;

using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.SqlDAL;
using NorbeVex.WorkFlow.DAL;
using NorbeVex.WorkFlow.Service;
using NorbeVex.WorkFlow.ServiceContracts;

namespace NorbeVex.WorkFlow
{
    public class WorkflowTaskInstanceService : IWorkflowTaskInstanceService
    {
        /// <summary>
        /// Owning workflow service; it supplies Instance, Repository, InstanceId and workFlowInput,
        /// and it receives TaskOutputChanged callbacks.
        /// </summary>
        public WorkflowInstanceService WorkflowInstanceService { get; set; }
        public WorkflowTaskInstance TaskInstance { get; set; }
        public WFTrackingStatus? PreviousTrackingStatus { get; set; }

        /// <summary>
        /// workflowService and its Instance must be non-null, because the first statement reads
        /// Instance.RoutedTasks. For example, if a routed task with code "T1" has statuses Routed
        /// and Started, a new "T1" instance reuses that object, so statuses keep accumulating on
        /// it.
        /// </summary>
        public void Initialize(WorkflowInstanceService workflowService, WorkflowTaskInstance workflowTaskInstance, ITaskActor taskActor)
        {
            //check if there is already started instance
            TaskInstance = workflowService.Instance.RoutedTasks.Where(x => !x.ExecutionStatus.Contains("Completed") &&
                                                                                !x.ExecutionStatus.Contains("Expired") &&
                                                                                x.Task.TaskDefinition.TaskCode.Equals(workflowTaskInstance.Task.TaskDefinition.TaskCode)).FirstOrDefault();
            if (TaskInstance == null)
            {
                TaskInstance = workflowTaskInstance;
            }

            // The Id always comes from the passed instance, even when an existing routed task was
            // reused.
            TaskInstance.Id = workflowTaskInstance.Id;

            if (TaskInstance.AffectedExecutionStatus == null)
            {
                // AddStatusInExecutionStatus and Commit both use this list, so it must exist.
                TaskInstance.AffectedExecutionStatus = new List<string>();
            }

            if (taskActor != null)
            {
                TaskInstance.ActorId = taskActor.UserId;
            }

            if (workflowService != null && workflowService.Instance != null)
            {
                TaskInstance.WorkFlowDefinitionId = workflowService.Instance.DefinitionId;
            }

            TaskInstance.WorkFlowInstanceId = workflowService.Instance.Id;
            TaskInstance.PreviousExecutionStatus = workflowTaskInstance.PreviousExecutionStatus;
            this.WorkflowInstanceService = workflowService;
        }

        public WorkflowTaskInstanceService(WorkflowInstanceService workflowService, WorkflowTaskInstance workflowTaskInstance, ITaskActor taskActor)
        {
            Initialize(workflowService, workflowTaskInstance, taskActor);
        }

        /// <summary>
        /// CreateInstance(string, string) returns an ObjectHandle, so Unwrap yields the object
        /// itself. A type that does not implement IActivity makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public IActivity GetActivity(ITaskActivityDefinition taskDefinition)
        {
            string typeName = taskDefinition.FullyQualifiedType;
            IActivity taskActivity = (IActivity)Activator.CreateInstance(taskDefinition.Assembly, typeName).Unwrap();
            return taskActivity;
        }

        /// <summary>
        /// Skip takes precedence over start, and start over expiry; if none applies, the task stays
        /// open. For example, when all skip conditions hold, the task is marked Skipped and its
        /// start conditions are never checked.
        /// </summary>
        public void StartTask(params object[] objects)
        {
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();
            try
            {
                IActivity activity = GetActivityWithDetails(objects);
                // The check keeps repeated StartTask calls on a reused instance from adding Routed
                // twice.
                if (!TaskInstance.ExecutionStatus.Contains("Routed"))
                {
                    AddStatusInExecutionStatus("Routed", dateTimeNow);
                }

                IWFTracking workflowTracking = new DefaultWFTracking();
                bool needsTracking = workflowTracking.NeedsTracking(TaskInstance);

                if (CanSkip())
                {
                    AddStatusInExecutionStatus("Skipped", dateTimeNow);
                    if (needsTracking)
                    {
                        SaveTrackingDetails(WFTrackingStatus.Completed, dateTimeNow);
                    }
                }
                else if (CanStart(objects, activity))
                {
                    StartTaskInstance(activity);
                }
                else if (HasExpired(activity))
                {
                    AddStatusInExecutionStatus("Expired", dateTimeNow);
                    TaskInstance.DateTimeExpired = dateTimeNow;

                    if (needsTracking)
                    {
                        SaveTrackingDetails(WFTrackingStatus.Completed, dateTimeNow);
                    }
                }
                else if (needsTracking)
                {
                    SaveTrackingDetails(WFTrackingStatus.Open, dateTimeNow);
                }
            }
            catch (DbException dbException)
            {
                WorkFlowException e = new WorkFlowException("Exception while executing the task.", dbException);
                IWorkflowDAL workflowDAL = new WorkflowDAL();
                workflowDAL.SaveWorkFlowExceptionDetails(WorkflowInstanceService.Instance.Id, TaskInstance.Id, e.Message, e.ToString(), dateTimeNow);
                throw e;
            }
        }

        /// <summary>
        /// Runs the activity and the completion checks directly, without evaluating start or skip
        /// conditions.
        /// </summary>
        public void ExecuteTask(params object[] inputObjects)
        {
            IActivity activity = GetActivityWithDetails(inputObjects);
            ExecuteTask(activity, true, null);
        }

        /// <summary>
        /// Skips execution and goes straight to the completion and expiry checks.
        /// </summary>
        public void CompleteTask(params object[] inputObjects)
        {
            IActivity activity = GetActivityWithDetails(inputObjects);
            IWFTracking workflowTracking = new DefaultWFTracking();
            bool needsTracking = workflowTracking.NeedsTracking(TaskInstance);
            CompleteTask(activity, needsTracking);
        }

        /// <summary>
        /// SaveWFInstanceTaskRun returns the stored Id, which replaces TaskInstance.Id before
        /// outcomes and statuses are saved under it. AffectedOutComes is read without a null check,
        /// so it must already exist.
        /// </summary>
        public void Commit()
        {
            try
            {
                IWorkFlowTaskInstanceDAL workflowTaskInstanceDAL = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));
                workflowTaskInstanceDAL.Repository = this.WorkflowInstanceService.Repository;
                TaskInstance.Id = workflowTaskInstanceDAL.SaveWFInstanceTaskRun(TaskInstance);

                if (TaskInstance.AffectedOutComes.Count > 0)
                {
                    workflowTaskInstanceDAL.SaveWFInstanceOutcome(TaskInstance.Id, TaskInstance.AffectedOutComes);
                }

                if (TaskInstance.AffectedExecutionStatus.Count > 0)
                {
                    workflowTaskInstanceDAL.SaveWFInstanceExecutionStatus(TaskInstance.Id, TaskInstance.AffectedExecutionStatus);
                }

                // The owning service is notified only when this task added outcomes or statuses.
                if (TaskInstance.AffectedOutComes.Count > 0 || TaskInstance.AffectedExecutionStatus.Count > 0)
                {
                    OnTaskOutputChange();
                }
            }
            catch (DbException dbException)
            {
                WorkFlowException workflowException = new WorkFlowException("Exception while executing the task.", dbException);
                IWorkflowDAL workflowDAL = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));
                workflowDAL.SaveWorkFlowExceptionDetails(WorkflowInstanceService.Instance.Id, TaskInstance.Id, workflowException.Message, workflowException.ToString(), DateTimeHelper.GetDatabaseDateTime());                
                throw workflowException;
            }
        }

        /// <summary>
        /// The workflow input is the activity's only input. The given outcomes replace Execute; a
        /// null or empty list still marks the task Executed and attempts completion.
        /// </summary>
        public void ChangeTaskOutcomes(string taskId, List<string> outcomes)
        {
            IActivity activity = GetActivityWithDetails(new object[] { WorkflowInstanceService.workFlowInput });
            ExecuteTask(activity, false, outcomes);
        }

        /// <summary>
        /// A manual task stops at Started, with tracking Open and its actors saved. Any other task
        /// type executes immediately.
        /// </summary>
        private void StartTaskInstance(IActivity activity)
        {
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();
            AddStatusInExecutionStatus("Started", dateTimeNow);
            TaskInstance.StartTime = dateTimeNow;

            if (TaskInstance is ManualWorkflowTaskInstance)
            {
                IWFTracking workflowTracking = new DefaultWFTracking();
                bool needsTracking = workflowTracking.NeedsTracking(TaskInstance);
                if (needsTracking)
                {
                    SaveTrackingDetails(WFTrackingStatus.Open, dateTimeNow);
                }

                SaveActorDetailsForManualTask();
            }
            else
            {
                ExecuteTask(activity, true, null);
            }
        }

        /// <summary>
        /// A ManualTaskDefinition with a matching TaskId must exist, since taskDefn is dereferenced
        /// without a check.
        /// </summary>
        private void SaveActorDetailsForManualTask()
        {
            ManualTaskDefinition taskDefn = (ManualTaskDefinition)this.WorkflowInstanceService.Instance.WorkflowDefinition.WorkflowItemDefinitions
                .Where(itemDefinition => (itemDefinition is ManualTaskDefinition) && ((ManualTaskDefinition)itemDefinition).TaskId == TaskInstance.Task.TaskDefinition.TaskId).FirstOrDefault();
            WorkflowTaskActorService actorSvc = new WorkflowTaskActorService(this.WorkflowInstanceService.Repository);
            List<ITaskActor> taskActors = actorSvc.GetTaskActors(taskDefn.ActorDefinition, this.WorkflowInstanceService.Instance.TenantId);

            List<ITaskActor> dynamicActors = actorSvc.GetDynamicTaskActors(this.WorkflowInstanceService.Instance.Id.ToString(), taskDefn.TaskCode);
            if (dynamicActors != null && dynamicActors.Count > 0)
            {
                if (taskActors == null)
                {
                    taskActors = new List<ITaskActor>();
                }
                // Configured and dynamic actors are merged without removing duplicates, so a user
                // in both lists is passed twice.
                taskActors.AddRange(dynamicActors);
            }

            if (taskActors != null && taskActors.Count > 0)
            {
                List<string> actorUserIds = taskActors.Select(tasKActor => tasKActor.UserId).ToList();
                IWorkFlowTaskInstanceDAL workflowTaskInstanceDAL = (IWorkFlowTaskInstanceDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkFlowTaskInstanceDAL));
                workflowTaskInstanceDAL.Repository = this.WorkflowInstanceService.Repository;
                workflowTaskInstanceDAL.SaveWorkFlowTaskActors(TaskInstance.Id, actorUserIds);
                // Dynamic actor rows are deleted once saved, so a later lookup for this instance
                // and task code returns none.
                if (dynamicActors != null && dynamicActors.Count > 0)
                {
                    workflowTaskInstanceDAL.DeleteDynamicTaskActors(this.WorkflowInstanceService.Instance.Id.ToString(), taskDefn.TaskCode);
                }
            }
        }

        /// <summary>
        /// With isExecute false, outcomeChanges supplies the outcomes instead of activity.Execute.
        /// Any exception from execution or completion is logged, recorded and marked Errored, then
        /// swallowed rather than rethrown.
        /// </summary>
        private void ExecuteTask(IActivity activity, bool isExecute, List<string> outcomeChanges)
        {
            List<string> outcomes = new List<string>();
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();
            IWFTracking workflowTracking = new DefaultWFTracking();
            bool needsTracking = workflowTracking.NeedsTracking(TaskInstance);

            try
            {
                if (isExecute)
                {
                    outcomes = activity.Execute();
                }
                else if (outcomeChanges != null && outcomeChanges.Count > 0)
                {
                    outcomes.AddRange(outcomeChanges);
                }

                // Executed is added before CompleteTask, whose built-in condition expression
                // refers to this task's Executed status.
                AddStatusInExecutionStatus("Executed", dateTimeNow);

                if (outcomes != null && outcomes.Count > 0)
                {
                    // AffectedOutComes feeds Commit, while OutComes accumulates every outcome of
                    // the task.
                    TaskInstance.AffectedOutComes.AddRange(outcomes);
                    TaskInstance.OutComes.AddRange(outcomes);                    
                }

                CompleteTask(activity, needsTracking);
            }
            catch (Exception exception)
            {
                LogService.Write("Exception while execute " + TaskInstance.Task.TaskDefinition.TaskName + " Task. Exception details :\n" + exception.ToString());
                WorkFlowException workflowException = new WorkFlowException("Exception while executing " + TaskInstance.Task.TaskDefinition.TaskName + " task.", exception);
                IWorkflowDAL workflowDAL = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));
                workflowDAL.SaveWorkFlowExceptionDetails(WorkflowInstanceService.Instance.Id, TaskInstance.Id, workflowException.Message, workflowException.ToString(), dateTimeNow);
                AddStatusInExecutionStatus("Errored", dateTimeNow);
            }

            // Because this runs after the catch, a manual task's Errored status is saved as well;
            // other task types are not committed here.
            if (TaskInstance is ManualWorkflowTaskInstance)
            {
                Commit();
            }
        }

        /// <summary>
        /// Completion takes precedence over expiry; if neither applies and tracking is needed, the
        /// task is tracked as Open.
        /// </summary>
        private void CompleteTask(IActivity activity, bool isTrackable)
        {
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();
            if (CanComplete(activity))
            {
                CompleteTaskActivity(activity, isTrackable);
            }
            else if (HasExpired(activity))
            {
                AddStatusInExecutionStatus("Expired", dateTimeNow);
                TaskInstance.DateTimeExpired = dateTimeNow;

                if (isTrackable)
                {
                    SaveTrackingDetails(WFTrackingStatus.Completed, dateTimeNow);
                }
            }
            else if (isTrackable)
            {
                SaveTrackingDetails(WFTrackingStatus.Open, dateTimeNow);
            }
        }

        /// <summary>
        /// Completed is added only when activity.Complete returns normally; otherwise Errored is
        /// added and the exception goes no further.
        /// </summary>
        private void CompleteTaskActivity(IActivity activity, bool isTrackable)
        {
            DateTime dateTimeNow = DateTimeHelper.GetDatabaseDateTime();
            try
            {
                activity.Complete();

                AddStatusInExecutionStatus("Completed", dateTimeNow);
                TaskInstance.DateTimeCompleted = dateTimeNow;

                if (isTrackable)
                {
                    SaveTrackingDetails(WFTrackingStatus.Completed, dateTimeNow);
                }
            }
            catch (Exception exception)
            {
                LogService.Write("Exception while complete " + TaskInstance.Task.TaskDefinition.TaskName + " Task. Exception details :\n" + exception.ToString());
                WorkFlowException workflowException = new WorkFlowException("Exception while complete" + TaskInstance.Task.TaskDefinition.TaskName + " task.", exception);
                IWorkflowDAL workflowDAL = (IWorkflowDAL)DALImplementationFactory.GetDALImplementation(typeof(IWorkflowDAL));
                workflowDAL.SaveWorkFlowExceptionDetails(WorkflowInstanceService.Instance.Id, TaskInstance.Id, workflowException.Message, workflowException.ToString(), dateTimeNow);
                AddStatusInExecutionStatus("Errored", dateTimeNow);
            }
        }

        /// <summary>
        /// The definition comes from TaskActivityDefinition when present, otherwise from
        /// AssemblyName and TypeName by reflection. Its Properties are then overwritten with
        /// TaskInstance.TaskDefinition.ActivityProperties.
        /// </summary>
        private IActivity GetActivityWithDetails(object[] inputObjects)
        {
            ITaskActivityDefinition taskDefinition = null;
            if(TaskInstance.Task.TaskDefinition.TaskActivityDefinition != null)
            {
                taskDefinition = TaskInstance.Task.TaskDefinition.TaskActivityDefinition;
            }
            else
            {
                taskDefinition = (ITaskActivityDefinition)Activator.CreateInstance(TaskInstance.Task.TaskDefinition.AssemblyName, TaskInstance.Task.TaskDefinition.TypeName).Unwrap();
            }            
            IActivity activity = GetActivity(taskDefinition);

            // With params, a call with no arguments passes an empty array; null arrives only when
            // null is passed explicitly.
            if (inputObjects != null)
            {
                if (activity.Inputs == null)
                {
                    activity.Inputs = new List<object>();
                }
                foreach (object input in inputObjects)
                {
                    activity.Inputs.Add(input);
                }
            }

            activity.TaskInstanceService = this;
            activity.ActivityDefinition = taskDefinition;
            activity.ActivityDefinition.Properties = TaskInstance.TaskDefinition.ActivityProperties;

            return activity;
        }

        /// <summary>
        /// The activity can veto starting. With no start conditions defined the task may start;
        /// otherwise every start condition must hold.
        /// </summary>
        private bool CanStart(object[] objects, IActivity activity)
        {
            if (!activity.CanStart())
            {
                return false;
            }

            if (TaskInstance.TaskDefinition == null || TaskInstance.TaskDefinition.TaskConditionDefinition == null || TaskInstance.TaskDefinition.TaskConditionDefinition.StartConditions == null || TaskInstance.TaskDefinition.TaskConditionDefinition.StartConditions.Count < 1)
            {
                return true;
            }

            return TaskConditionEvaluationService.EvaluateConditions(TaskInstance.TaskDefinition.TaskConditionDefinition.StartConditions, this.WorkflowInstanceService.Instance);
        }

        /// <summary>
        /// With no skip conditions defined the task never skips, so skipping needs at least one
        /// explicit condition.
        /// </summary>
        private bool CanSkip()
        {
            if (TaskInstance.TaskDefinition == null || TaskInstance.TaskDefinition.TaskConditionDefinition == null || TaskInstance.TaskDefinition.TaskConditionDefinition.SkipConditions == null || TaskInstance.TaskDefinition.TaskConditionDefinition.SkipConditions.Count < 1)
            {
                return false;
            }

            return TaskConditionEvaluationService.EvaluateConditions(TaskInstance.TaskDefinition.TaskConditionDefinition.SkipConditions, this.WorkflowInstanceService.Instance);
        }

        /// <summary>
        /// This method reads conditions through TaskInstance.Task.TaskDefinition, whereas the other
        /// checks use TaskInstance.TaskDefinition. For example, task code "T1" with complete
        /// conditions [c1] evaluates ["E:T1.Executed", c1], and both must hold. With no condition
        /// definition, the activity's answer alone decides.
        /// </summary>
        private bool CanComplete(IActivity activity)
        {
            if (!activity.CanComplete())
            {
                return false;
            }

            if (TaskInstance.Task == null || TaskInstance.Task.TaskDefinition == null || TaskInstance.Task.TaskDefinition.TaskConditionDefinition == null)
            {
                return true;
            }

            List<ITaskCondition> completeConditions = new List<ITaskCondition>();
            completeConditions.Add(new TaskExpressionCondition { ConditionExpression = String.Concat("E:", TaskInstance.Task.TaskDefinition.TaskCode, ".Executed") });

            if (TaskInstance.Task.TaskDefinition.TaskConditionDefinition.CompleteConditions != null && TaskInstance.Task.TaskDefinition.TaskConditionDefinition.CompleteConditions.Count > 0)
            {
                completeConditions.AddRange(TaskInstance.Task.TaskDefinition.TaskConditionDefinition.CompleteConditions);
            }

            return TaskConditionEvaluationService.EvaluateConditions(completeConditions, this.WorkflowInstanceService.Instance);
        }

        /// <summary>
        /// The activity's own expiry answer wins. Otherwise every expire condition must hold, and
        /// with none defined the task has not expired.
        /// </summary>
        private bool HasExpired(IActivity activity)
        {
            if (activity.HasExpired())
            {
                return true;
            }

            if (TaskInstance.TaskDefinition == null || TaskInstance.TaskDefinition.TaskConditionDefinition == null || TaskInstance.TaskDefinition.TaskConditionDefinition.ExpireConditions == null || TaskInstance.TaskDefinition.TaskConditionDefinition.ExpireConditions.Count < 1)
            {
                return false;
            }

            return TaskConditionEvaluationService.EvaluateConditions(TaskInstance.TaskDefinition.TaskConditionDefinition.ExpireConditions, this.WorkflowInstanceService.Instance);
        }

        /// <summary>
        /// Writes the current tracking row plus one audit entry carrying the same status and
        /// timestamp.
        /// </summary>
        private void SaveTrackingDetails(WFTrackingStatus trackingStatus, DateTime dateTimeNow)
        {
            WFTrackingService wfTrackingService = new WFTrackingService(this.WorkflowInstanceService.Repository);
            wfTrackingService.SaveWFTracking(new WFTrack
            {
                WFId = this.WorkflowInstanceService.Instance.WorkflowDefinition.WfId.ToString(),
                WFInstanceId = this.WorkflowInstanceService.InstanceId,
                WFtaskInstanceId = TaskInstance.Id.ToString(),
                MapId = this.WorkflowInstanceService.Instance.MapId,
                WFTrackingStatus = trackingStatus,
                UpdatedTime = dateTimeNow
            });

            WFTrackAuditService wfTrackAuditService = new WFTrackAuditService(this.WorkflowInstanceService.Repository);
            List<WFTrackAudit> trackAudits = new List<WFTrackAudit>();

            trackAudits.Add(new WFTrackAudit { CurrentStatus = trackingStatus, UpdatedTime = dateTimeNow, WfInstanceId = this.WorkflowInstanceService.InstanceId, WfTaskInstanceRunId = TaskInstance.Id.ToString() });

            wfTrackAuditService.SaveWFTrackAuditDetails(trackAudits);
        }

        private void OnTaskOutputChange()
        {
            this.WorkflowInstanceService.TaskOutputChanged(this);
        }

        /// <summary>
        /// Appends without removing duplicates, and CurrentExecutionStatus becomes the newest
        /// entry. For example, an automatic task that starts, executes and completes records
        /// Routed, Started, Executed and Completed.
        /// </summary>
        private void AddStatusInExecutionStatus(string executionStatus, DateTime dateTimeNow)
        {
            TaskInstance.AffectedExecutionStatus.Add(executionStatus);
            TaskInstance.ExecutionStatus.Add(executionStatus);
            TaskInstance.DateTimeUpdated = dateTimeNow;
            TaskInstance.CurrentExecutionStatus = executionStatus;
        }
    }
}

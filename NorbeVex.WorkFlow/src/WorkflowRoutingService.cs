/*
 * Decides whether a task instance's change should trigger routing and, when it should, runs the
 * router against the shared workflow instance and records the routed tasks.
 * RaiseTaskOutputChangedEvent only forwards to ReEvaluateRouting. ReEvaluateRouting first applies
 * guards: on missing outcomes, on task status, and on whether every task named by an output
 * condition has outcomes. GetTaskCodesFromCondition extracts those task codes. Only after the
 * guards pass is WorkflowTaskRouter.Evaluate called, and WorkflowInstanceService.TaskRouted
 * receives any resulting ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.WorkFlow.Model;
namespace NorbeVex.WorkFlow
{
    public class WorkflowRoutingService
    {
        /// <summary>
        /// The workflow instance id
        /// </summary>
        public string WorkflowInstanceId;
        /// <summary>
        /// The workflow instance service
        /// </summary>
        public WorkflowInstanceService WorkflowInstanceService;
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowRoutingService"/> class.
        /// </summary>
        /// <param name="WorkflowInstanceService">The workflow instance service.</param>
        public WorkflowRoutingService(WorkflowInstanceService WorkflowInstanceService)
        {
            this.WorkflowInstanceService = WorkflowInstanceService;
        }

        /// <summary>
        /// Raises the task output changed event.
        /// </summary>
        /// <param name="taskInstance">The task instance.</param>
        /// <param name="TaskRouter">The task router.</param>
        public void RaiseTaskOutputChangedEvent(WorkflowTaskInstance taskInstance, WorkflowTaskRouter TaskRouter)
        {
            ReEvaluateRouting(taskInstance, TaskRouter);
        }

        /// <summary>
        /// Re-evaluates the routing.
        /// </summary>
        /// <param name="taskInstance">The task instance.</param>
        /// <param name="taskRouter">The task router.</param>
        public void ReEvaluateRouting(WorkflowTaskInstance taskInstance, WorkflowTaskRouter taskRouter)
        {
            // Without outcomes, routing may still proceed when the task is Completed, Expired or
            // Skipped, or when no rule or code condition needs evaluating.
            if (taskInstance.OutComes == null || taskInstance.OutComes.Count < 1)
            {
                if (taskInstance.AffectedExecutionStatus == null || (!taskInstance.AffectedExecutionStatus.Contains("Completed") &&
                    !taskInstance.AffectedExecutionStatus.Contains("Expired") &&
                    !taskInstance.AffectedExecutionStatus.Contains("Skipped")))
                {
                    // A business-rule or code condition on a task that has no outcomes and has not
                    // finished defers routing to a later call.
                    if (taskRouter.RoutingTable.RoutingConditions.Where(x => x.Condition is BusinessRuleExpressionCondition || x.Condition is CodeExpressionCondition).Count() > 0)
                    {
                        return;
                    }
                }
            }
            // Keeps task conditions whose expression mentions "O:", meaning they reference another
            // task's outputs.
            List<IRoutingCondition> taskConditionsInRoutingTable = taskRouter.RoutingTable.RoutingConditions.Where(x => x.Condition is TaskExpressionCondition)
                .ToList().Where(x => x.Condition.ConditionExpression.Contains("O:")).ToList();
            if (taskConditionsInRoutingTable != null && taskConditionsInRoutingTable.Count > 0)
            {
                List<string> taskCodes = GetTaskCodesFromCondition(taskConditionsInRoutingTable);

                // Only tasks already routed in this instance are checked; referenced codes with no
                // routed task are ignored.
                var tasks = this.WorkflowInstanceService.Instance.RoutedTasks.Where(x => taskCodes.Contains(x.Task.TaskDefinition.TaskCode)).ToList();
                // No referenced task routed yet means the outputs are unavailable, so routing
                // waits.
                if (tasks == null || tasks.Count < 1)
                {
                    return;
                }
                // A single referenced task still lacking outcomes stops routing for all of them.
                foreach (var task in tasks)
                {
                    if (task.OutComes == null || task.OutComes.Count < 1)
                    {
                        return;
                    }
                }
            }
            // Reached when no output conditions exist or all referenced outcomes are present; an
            // empty or null result routes nothing.
            List<Guid> arroutetaskIns = taskRouter.Evaluate(this.WorkflowInstanceService.Instance);
            if (arroutetaskIns != null && arroutetaskIns.Count > 0)
            {
                this.WorkflowInstanceService.TaskRouted(arroutetaskIns, taskInstance.Id);
            }
        }
        /// <summary>
        /// Gets the task codes from condition.
        /// </summary>
        /// <param name="conditions">The conditions.</param>
        /// <returns></returns>
        static List<string> GetTaskCodesFromCondition(List<IRoutingCondition> conditions)
        {
            List<string> taskCodes = new List<string>();
            foreach (var con in conditions)
            {
                // Tokens are split on single spaces, so an "O:" reference must be its own
                // space-separated token.
                foreach (var exp in con.Condition.ConditionExpression.Split(' ').Where(x => x.StartsWith("O:")).ToArray())
                {
                    // The code sits between the colon and the first dot; for example "O:T1.Status"
                    // gives "T1".
                    taskCodes.Add(exp.Split(':')[1].Split('.')[0]);
                }
            }
            // Duplicates are removed because several conditions may reference the same task.
            return taskCodes.Distinct().ToList();
        }
    }
}

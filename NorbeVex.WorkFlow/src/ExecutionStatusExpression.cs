/*
 * Evaluates a rule term of the form TaskCode.Status against the task instances routed so far; the
 * principal is not used.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using NorbeVex.Library.Expressions;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow
{
    /// <summary>
    /// Boolean rule term <c>E:TaskCode.Status</c>: true when the latest routed run of the task
    /// has gone through that execution status (Routed, Started, Executed, Completed, ...).
    /// </summary>
    public class ExecutionStatusExpression : BooleanExpression
    {
        private readonly WordExpression wordExpression;
        private readonly IEnumerable<WorkflowTaskInstance> routedTasks;

        public ExecutionStatusExpression(WordExpression wordExpression, IEnumerable<WorkflowTaskInstance> routedTasks)
        {
            this.wordExpression = wordExpression;
            this.routedTasks = routedTasks;
        }

        public override bool Evaluate(IPrincipal principal)
        {
            // Splitting "Approve.Completed" gives task code "Approve" and status "Completed"; any
            // parts after the second are ignored, and text without a dot gives false.
            string[] parts = wordExpression.Value.Split('.');
            if (parts.Length < 2 || routedTasks == null)
            {
                return false;
            }

            // LastOrDefault takes the last matching instance in the collection's order, so a task
            // routed again is judged by its latest run only.
            WorkflowTaskInstance latestTask = routedTasks.LastOrDefault(x => x.Task != null && x.Task.TaskDefinition != null && x.Task.TaskDefinition.TaskCode == parts[0]);
            // A task that was never routed, or one with a null status, gives false.
            return latestTask != null && latestTask.ExecutionStatus != null && latestTask.ExecutionStatus.Contains(parts[1]);
        }
    }
}

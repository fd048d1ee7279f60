/*
 * Decides whether a list of task conditions holds for a workflow instance, taken as a logical AND.
 */
using System.Collections.Generic;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow
{
    public class TaskConditionEvaluationService
    {
        public static bool EvaluateConditions(List<ITaskCondition> conditions, WorkflowInstance workFlowInstance)
        {
            List<WorkflowTaskInstance> routedTasks = workFlowInstance.RoutedTasks;
            foreach (ITaskCondition condition in conditions)
            {
                // Stops at the first false condition without evaluating the rest; an empty list
                // gives true.
                if (!condition.Evaluate(workFlowInstance))
                {
                    return false;
                }
            }

            return true;
        }
    }
}

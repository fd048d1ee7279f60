/*
 * Decides whether a workflow task instance needs tracking, which it does only when its task
 * definition carries at least one skip, expire, start or complete condition.
 */
using System.Data.Common;

using NorbeVex.WorkFlow.Model;
using NorbeVex.WorkFlow.DAL;

using NorbeVex.Library;
using NorbeVex.WorkFlow.ServiceContracts;


namespace NorbeVex.WorkFlow.Service
{
    public class DefaultWFTracking : IWFTracking
    {
        public bool NeedsTracking(WorkflowTaskInstance taskInstance)
        {
            // A null instance, definition or condition definition yields false rather than an
            // exception.
            if (taskInstance != null && taskInstance.TaskDefinition != null && taskInstance.TaskDefinition.TaskConditionDefinition != null)
            {
                // Example: one start condition with empty skip, expire and complete lists returns
                // true; all four empty returns false.
                if (taskInstance.TaskDefinition.TaskConditionDefinition.SkipConditions.Count > 0 ||
                    taskInstance.TaskDefinition.TaskConditionDefinition.ExpireConditions.Count > 0 ||
                    taskInstance.TaskDefinition.TaskConditionDefinition.StartConditions.Count > 0 ||
                    taskInstance.TaskDefinition.TaskConditionDefinition.CompleteConditions.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

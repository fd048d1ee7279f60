/*
 * Decides, for a given task instance, whether it needs to be tracked.
 */
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.Service
{
    public interface IWFTracking
    {
        bool NeedsTracking(WorkflowTaskInstance taskInstance);
    }
}

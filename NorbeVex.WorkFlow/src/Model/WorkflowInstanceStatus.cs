/*
 * Workflow instance status values, held as string constants whose values match their own names.
 */
namespace NorbeVex.WorkFlow.Model
{
    public static class WorkflowInstanceStatus
    {
        public const string Created = "Created";
        public const string Started = "Started";
        public const string Completed = "Completed";
        public const string Suspended = "Suspended";
    }
}

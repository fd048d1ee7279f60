namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// An element of a running workflow instance (a task instance or a router).
    /// </summary>
    public interface IWorkflowElement
    {
    }
}

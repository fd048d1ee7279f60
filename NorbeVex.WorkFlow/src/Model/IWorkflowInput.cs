/*
 * Input to a workflow instance, which must carry at least a filter id.
 */
namespace NorbeVex.WorkFlow.Model
{
    public interface IWorkflowInput
    {
        string FilterId { get; set; }
    }
}

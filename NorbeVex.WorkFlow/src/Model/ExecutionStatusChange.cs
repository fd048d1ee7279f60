/*
 * Declares a public class with only an empty parameterless constructor.
 */
namespace NorbeVex.WorkFlow.Model
{
    public class ExecutionStatusChange
    {
        public ExecutionStatusChange()
        {
        }
    }
}

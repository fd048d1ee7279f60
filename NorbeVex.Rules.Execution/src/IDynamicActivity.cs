using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Interface to be implemented by activities that register dynamic variables
    /// </summary>
    public interface IDynamicActivity
    {
        /// <summary>
        /// Updates the dynamic variable.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <param name="vars">The variables.</param>
        /// <param name="registry">The registry.</param>
        void UpdateDynamicVariable(IRuleVariable variable, IWorkingMemory vars, IVariableRegistry registry);
    }
}

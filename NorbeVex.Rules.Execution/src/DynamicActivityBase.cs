using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Implements the base class for all dynamic activities. Additionally for dynamic activities this class 
    /// implements UpdateDynamicVariable.
    /// </summary>
    public abstract class DynamicActivityBase : ActivityBase ,IDynamicActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicActivityBase"/> class.
        /// </summary>
        public DynamicActivityBase()
        {
            // Overrides the name set by the base constructor, which runs first.
            this.Name = "DynamicActivityBase";
        }

        /// <summary>
        /// Updates the dynamic variable.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <param name="vars">The vars.</param>
        /// <param name="registry">The registry.</param>
        public virtual void UpdateDynamicVariable(IRuleVariable variable, IWorkingMemory vars, IVariableRegistry registry)
        {
        }
    }
}

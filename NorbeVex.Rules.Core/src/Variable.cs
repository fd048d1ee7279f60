namespace NorbeVex.Rules.Core
{
    using System;

    /// <summary>
    /// RulesEngine V1 Variable
    /// </summary>
    public class Variable : RuleVariableBase
    {
        /// <summary>
        /// Variable's Value
        /// </summary>
        public IRuleValue Value;

        /// <summary>
        /// Variable Type
        /// </summary>
        public VariableType Type;

        /// <summary>
        /// Updates the variable with deserialized string
        /// </summary>
        /// <param name="str">Serialized Variable</param>
        /// <returns>true if success; false otherwise</returns>
        public virtual bool FromString(string str)
        {
            // Base version ignores str, leaves Value and Type untouched and always reports
            // failure; only an override can load a variable.
            return false;
        }
    }
}

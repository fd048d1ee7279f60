/*
 * Marks a property with a variable name passed to the constructor; it can appear at most once per
 * property.
 */
using System;

namespace NorbeVex.Library
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class RuleVariableAttribute : Attribute
    {
        public string VariableName { get; private set; }

        public RuleVariableAttribute(string variableName)
        {
            this.VariableName = variableName;
        }
    }
}

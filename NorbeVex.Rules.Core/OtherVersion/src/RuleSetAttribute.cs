/*
 * A class-level attribute that tags a type with a ruleset code and a ScreenType. A class can carry
 * at most one, and subclasses inherit it.
 */
using System;

namespace NorbeVex.Rules.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class RuleSetAttribute : Attribute
    {
        public string RuleSetCode { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ScreenType ScreenType { get; set; }

        public RuleSetAttribute(string ruleSetCode, ScreenType type)
        {
            // Name starts out equal to the code and can be changed afterwards through its own
            // setter.
            Name = RuleSetCode = ruleSetCode;
            ScreenType = type;
        }
    }
}

using System;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// This attribute marks a class with its ruleset code, name, description and screen type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class RuleSetAttribute : Attribute
    {
        public string RuleSetCode { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ScreenType ScreenType { get; set; }

        /// <summary>
        /// Name starts equal to the code; Description stays null unless set as a named argument
        /// where the attribute is applied.
        /// </summary>
        public RuleSetAttribute(string ruleSetCode,ScreenType type)            
        {
            this.Name = this.RuleSetCode = ruleSetCode;
            this.ScreenType = type ;
        }
    }
}

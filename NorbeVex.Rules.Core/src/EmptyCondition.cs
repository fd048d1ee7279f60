/*
 * Models a condition that always holds: both constructors set the rule text to 1 == 1 with And
 * after the base constructor runs, so any text passed in is replaced.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class EmptyCondition : GenericCondition
    {
        public EmptyCondition()
            : base()
        {
            setRuleCondition();
        }

        public EmptyCondition(string text)
            : base(text)
        {
            setRuleCondition();
        }

        private void setRuleCondition()
        {
            this.LogicalOperator = LogicalOperator.And;
            this.RuleText = "1 == 1";
        }

        /// <summary>
        /// Returns null rather than an empty list; RuleVariableList.AddRange ignores a null
        /// argument.
        /// </summary>
        public override RuleVariableList getVariablesUsed()
        {
            return null;
        }
    }
}

/*
 * Models an action whose rule text is fixed to Result = true.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class IsSatisfiedAction : GenericAction
    {
        public IsSatisfiedAction()
            : base()
        {
            setRuleCondition();
        }

        public IsSatisfiedAction(string text)
            : base(text)
        {
            setRuleCondition();
        }

        /// <summary>
        /// Runs after the base constructor, so it replaces any text passed to the text constructor.
        /// </summary>
        private void setRuleCondition()
        {
            this.RuleText = "Result = true";
        }
    }
}

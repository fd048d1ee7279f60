/*
 * Defines two actions with the same shape. Each logs itself in both plain and HTML form through
 * ToString and reports its variables as null.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Adds no state of its own beyond RuleActionBase.
    /// </summary>
    public class ExecuteNamedRuleAction : RuleActionBase
    {
        public ExecuteNamedRuleAction()
            : base()
        {
        }

        public ExecuteNamedRuleAction(IStorageModel representation)
            : base(representation)
        {
        }

        /// <summary>
        /// The HTML log is the plain ToString output, with no HTML-specific formatting here.
        /// </summary>
        public override string ToHtmlLogString()
        {
            return ToString();
        }

        public override string ToLogString()
        {
            return ToString();
        }

        /// <summary>
        /// Null, not an empty list; RuleVariableList.AddRange ignores it.
        /// </summary>
        public override RuleVariableList getVariablesUsed()
        {
            return null;
        }
    }

    /// <summary>
    /// Adds no state of its own beyond RuleActionBase.
    /// </summary>
    public class ExecuteRulesetAction : RuleActionBase
    {
        public ExecuteRulesetAction()
            : base()
        {
        }

        public ExecuteRulesetAction(IStorageModel representation)
            : base(representation)
        {
        }

        public override string ToHtmlLogString()
        {
            return ToString();
        }

        public override string ToLogString()
        {
            return ToString();
        }

        /// <summary>
        /// Reports null like ExecuteNamedRuleAction, so callers merging variables need no special
        /// case.
        /// </summary>
        public override RuleVariableList getVariablesUsed()
        {
            return null;
        }
    }
}

using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Ruleset Registry
    /// </summary>
    public interface IRulesetRegistry : IRegistry<RulesetIdentifier, Ruleset>
    {
        RuleSandbox Sandbox { get; set; }
        /// <summary>
        /// Adds the specified rs.
        /// </summary>
        /// <param name="rs">The rs.</param>
        void Add(RulesetList rs);

        /// <summary>
        /// Check If Rule Used In Plan
        /// </summary>
        /// <param name="referenceCode">referenceCode</param>
        /// <param name="ruleContext">ruleContext</param>
        bool CheckIfRuleUsedInPlan(string referenceCode, RuleContext ruleContext);
        /// <summary>
        /// Checks whether the rule with this reference code is used in a plan type.
        /// </summary>
        bool CheckIfRuleUsedInPlanType(string referenceCode, RuleContext ruleContext);
        /// <summary>
        /// Checks whether the rule with this reference code is used in a client.
        /// </summary>
        bool CheckIfRuleUsedInClient(string referenceCode, RuleContext ruleContext);
    }
}

using NorbeVex.Rules.Config;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Ruleset Config Registry
    /// </summary>
    public interface IRulesetConfigRegistry : NorbeVex.Rules.Utils.IRegistry<DefaultRulesetConfigIdentifier, DefaultRulesetConfig>
    {
        /// <summary>
        /// Adds the specified configs.
        /// </summary>
        /// <param name="configs">The configs.</param>
        void Add(RulesetConfigList configs);
        /// <summary>
        /// Creates the ruleset.
        /// </summary>
        /// <param name="rulesetId">The ruleset identifier.</param>
        /// <param name="sandbox">The sandbox.</param>
        /// <returns></returns>
        Ruleset CreateRuleset(DefaultRulesetIdentifier rulesetId, RuleSandbox sandbox);
    }
}

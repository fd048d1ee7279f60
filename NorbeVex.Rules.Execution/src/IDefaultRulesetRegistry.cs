using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Default Ruleset Registry
    /// </summary>
    public interface IDefaultRulesetRegistry : IRegistry<DefaultRulesetIdentifier, Ruleset>
    {
        /// <summary>
        /// The sandbox that the default rulesets in this registry belong to.
        /// </summary>
        RuleSandbox Sandbox { get; set; }

        /// <summary>
        /// Adds the specified rs.
        /// </summary>
        /// <param name="rs">The rs.</param>
        void Add(RulesetList rs);


    }
}

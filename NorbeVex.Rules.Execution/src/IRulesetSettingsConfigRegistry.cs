using NorbeVex.Library;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Interface for RulesetSettingsConfigRegistry
    /// </summary>
    public interface IRulesetSettingsConfigRegistry : IRegistry<RulesetSettingsConfigIdentifier, RulesetSettingsConfig>
    {
        /// <summary>
        /// Adds the specified configs.
        /// </summary>
        /// <param name="config">The config.</param>
        void Add(RulesetSettingsConfig config);
        /// <summary>
        /// Picks the seek mode from the ruleset, the ruleset group and the plan behavior codes.
        /// </summary>
        RulesetSeekMode GetSeekMode(string rulesetCode, string rulesetGroupCode, string planBehaviorCode);
    }
}

using NorbeVex.Rules.Utils;
namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RulesetSettingsConfigRegistry
    /// </summary>
    public class RulesetSettingsConfigRegistry : RegistryBase<RulesetSettingsConfigIdentifier, RulesetSettingsConfig>, IRulesetSettingsConfigRegistry
    {
        /// <summary>
        /// Adds the specified config.
        /// </summary>
        /// <param name="config">The config.</param>
        public void Add(RulesetSettingsConfig config)
        {
            // Keyed only on code and group code; PlanBehaviorCode is not part of the key.
            RulesetSettingsConfigIdentifier ident = new RulesetSettingsConfigIdentifier();

            ident.RulesetCode = config.Code;
            ident.RulesetGroupCode = config.GroupCode;

            // Two configs with the same code and group code collide on this key.
            base.Add(ident, config);
        }

        /// <summary>
        /// Gets the seek mode.
        /// </summary>
        /// <param name="rulesetCode">The ruleset code.</param>
        /// <param name="rulesetGroupCode">The ruleset group code.</param>
        /// <param name="planBehaviorCode">The plan behavior code.</param>
        /// <returns></returns>
        public RulesetSeekMode GetSeekMode(string rulesetCode, string rulesetGroupCode, string planBehaviorCode)
        {
            // planBehaviorCode is not used in the lookup.
            RulesetSettingsConfig config = this.Get(
                c => c.RulesetCode.IsEqualTo(rulesetCode) && c.RulesetGroupCode.IsEqualTo(rulesetGroupCode));

            if (config != null)
            {
                return config.SeekMode;
            }
            // With no config for the ruleset the result is DefaultRuleset, which differs from the
            // Exact fallback used when a config has no SeekMode.
            return RulesetSeekMode.DefaultRuleset;
        }
    }
}

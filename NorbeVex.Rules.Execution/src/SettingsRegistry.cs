using NorbeVex.Rules.Core;






using NorbeVex.Rules.Utils;


namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// SettingsRegistry
    /// </summary>
    public class SettingsRegistry : ISettingsRegistry
    {
        /// <summary>
        /// Gets the ruleset configs.
        /// </summary>
        /// <value>The ruleset configs.</value>
        public IRulesetSettingsConfigRegistry RulesetConfigs { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsRegistry"/> class.
        /// </summary>
        public SettingsRegistry()
        {
            RulesetConfigs = new RulesetSettingsConfigRegistry();
        }

        /// <summary>
        /// Adds the specified configs.
        /// </summary>
        /// <param name="configs">The configs.</param>
        public void Add(SettingsConfigList configs)
        {
            foreach (ISettingConfig config in configs)
            {
                // Only RulesetSettingsConfig entries are registered, and other setting types are
                // silently ignored.
                if (config is RulesetSettingsConfig)
                {
                    RulesetConfigs.Add((RulesetSettingsConfig)config);
                }
            }
        }
    }

}

/*
 * Declares a settings registry that accepts settings config lists and exposes the ruleset settings
 * configs.
 */
namespace NorbeVex.Rules.Execution
{
    public interface ISettingsRegistry
    {
        IRulesetSettingsConfigRegistry RulesetConfigs { get; }
        void Add(SettingsConfigList configs);
    }
}

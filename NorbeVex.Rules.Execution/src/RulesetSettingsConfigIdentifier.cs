using NorbeVex.Rules.Config;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RulesetSettingsConfigIdentifier
    /// </summary>
    public class RulesetSettingsConfigIdentifier : DefaultRulesetConfigIdentifier, IIdentifier<RulesetSettingsConfigIdentifier>
    {
        /// <summary>
        /// Determines whether is identical.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public new bool IsIdentical(RulesetSettingsConfigIdentifier obj)
        {
            // Hides the base method to satisfy the typed IIdentifier interface; identity is the
            // base comparison.
            return base.IsIdentical(obj);
        }
    }
}

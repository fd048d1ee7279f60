using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Named Rule Registry
    /// </summary>
    public interface INamedRuleRegistry : IRegistry<NamedRuleInfo, NamedRule>
    {
        /// <summary>
        /// Adds the specified g.
        /// </summary>
        /// <param name="g">The g.</param>
        /// <param name="rs">The rs.</param>
        void Add(NamedRule g, Ruleset rs);
        /// <summary>
        /// Loads the named rules.
        /// </summary>
        /// <param name="rs">The rs.</param>
        void LoadNamedRules(Ruleset rs);
        /// <summary>
        /// Updates the named rules that the given ruleset refers to.
        /// </summary>
        void UpdateReferredNamedRules(Ruleset rs);
    }
}

using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;



namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// DefaultRulesetRegistry
    /// </summary>
    public class DefaultRulesetRegistry : RegistryBase<DefaultRulesetIdentifier, Ruleset>, IDefaultRulesetRegistry
    {
        /// <summary>
        /// Gets or sets the sandbox.
        /// </summary>
        /// <value>The sandbox.</value>
        public RuleSandbox Sandbox { get; set; }

        /// <summary>
        /// Adds the specified RLS.
        /// </summary>
        /// <param name="lst">The LST.</param>
        public void Add(RulesetList lst)
        {
            foreach (Ruleset ruleset in lst)
            {
                // The cast requires each identifier to be a DefaultRulesetIdentifier, and a
                // duplicate identifier makes Dict.Add throw partway through the list, leaving
                // earlier entries added.
                Dict.Add((DefaultRulesetIdentifier)ruleset.Identifier, ruleset);
            }
        }
    }
}

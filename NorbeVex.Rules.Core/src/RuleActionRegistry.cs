/*
 * Registry of IRuleAction entries keyed by StringIdentifier, built on RegistryBase.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class RuleActionRegistry : RegistryBase<StringIdentifier, IRuleAction>, IRuleActionRegistry
    {
        public void Add(PluginList<IRuleAction> rms)
        {
        }
    }
}

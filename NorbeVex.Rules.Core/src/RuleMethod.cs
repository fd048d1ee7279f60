/*
 * Holds typed list classes for rule methods, rulesets and ruleset identifiers, and the loader that
 * moves IRuleMethod plugins from a plugin store into a rule method registry.
 */
using NorbeVex.Rules.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeVex.Rules.Core
{
    public class RuleMethodList : System.Collections.Generic.List<IRuleMethod>
    {

    }

    public class RulesetList : System.Collections.Generic.List<Ruleset>
    {
        /// <summary>
        /// Returns the first ruleset the filter accepts, or null when none does or the list is
        /// empty.
        /// </summary>
        public Ruleset Get(Func<Ruleset, bool> filter)
        {
            return this.Where(x => filter.Invoke(x)).FirstOrDefault();
        }
    }

    public class RulesetIdentifierList : System.Collections.Generic.List<RulesetIdentifier>
    {

    }
    public abstract class RuleMethodBase : IRuleMethod
    {

    }

    /// <summary>
    /// The store and registry come in through the constructor; LoadPlugins must be called to move
    /// anything.
    /// </summary>
    public class RuleMethodLoader
    {
        IPluginStore methodRepo;
        IRuleMethodRegistry RuleMethods;

        public RuleMethodLoader(IPluginStore ps, IRuleMethodRegistry mr)
        {
            methodRepo = ps;
            RuleMethods = mr;
        }

        /// <summary>
        /// Fetches every IRuleMethod plugin from the store and hands the whole list to the
        /// registry's Add.
        /// </summary>
        public void LoadPlugins()
        {
            RuleMethods.Add(methodRepo.GetPlugins<IRuleMethod>());
        }
    }

    public class RuleMethodRegistry : RegistryBase<StringIdentifier, IRuleMethod>, IRuleMethodRegistry
    {
        public void Add(PluginList<IRuleMethod> rms)
        {

        }
    }
}

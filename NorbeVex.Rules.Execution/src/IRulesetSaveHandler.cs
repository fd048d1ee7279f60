/*
 * Declares a named handler with a settable log session that takes a ruleset and sandbox and
 * returns a bool.
 */
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    public interface IRulesetSaveHandler
    {
        bool Handle(Ruleset rs, RuleSandbox sandbox);

        string Name { get; set; }
        LogSession Log { get; set; }
    }
}

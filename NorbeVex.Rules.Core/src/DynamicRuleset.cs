/*
 * Marks a ruleset kind that adds nothing to RulesetBase and keeps its rule list behaviour.
 */
namespace NorbeVex.Rules.Core
{
    public class DynamicRuleset : RulesetBase
    {
    }
}

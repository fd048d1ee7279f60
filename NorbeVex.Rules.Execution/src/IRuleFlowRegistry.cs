/*
 * Declares a registry of rule flows keyed by RuleFlowIdentifier, with a settable sandbox.
 */
namespace NorbeVex.Rules.Execution
{
    public interface IRuleFlowRegistry : NorbeVex.Rules.Utils.IRegistry<RuleFlowIdentifier, RuleFlow>
    {
        RuleSandbox Sandbox { get; set; }
    }
}

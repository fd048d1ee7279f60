/*
 * Declares one hook that applies a RuleConfig object to the implementer.
 */
namespace NorbeVex.Rules.Execution
{
    public interface IRuleConfigurator
    {
        void Configure(RuleConfig configObj);
    }
}

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// A rule that the executors run. Decision tables expand into rule objects through
	/// IDecisionTableRule.ToRuleObjects; the other rules run as they are.
	/// </summary>
	public interface IExecutionRule
	{
	}
}

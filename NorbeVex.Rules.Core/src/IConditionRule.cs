using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents a rule which is made of conditions
	/// </summary>
	public interface IConditionRule : IExecutionRule, IRule, ILoggable
	{
		/// <summary>
		/// Gets the conditions of the rule.
		/// </summary>
		/// <value>The conditions.</value>
		RuleConditionList Conditions { get; }
	}
}

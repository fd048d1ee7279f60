namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents a rule laid out as a decision table
	/// </summary>
	public interface IDecisionTableRule
	{
		/// <summary>
		/// Updates the dynamic columns for the given variable.
		/// </summary>
		/// <param name="var">The variable.</param>
		void UpdateDynamicColumns(IRuleVariable var);

		/// <summary>
		/// Converts the decision table to rule objects.
		/// </summary>
		/// <param name="mode">The execution mode.</param>
		/// <param name="wm">The working memory.</param>
		/// <returns></returns>
		RuleList ToRuleObjects(ExecutionMode mode, WorkingMemory wm);
	}
}

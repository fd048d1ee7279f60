using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents rule condition interface.
	/// </summary>
	public interface IRuleCondition : ILoggable
	{
		#region Methods

		/// <summary>
		/// Gets all the variables which are used by this rule condition
		/// </summary>
		/// <returns></returns>
		RuleVariableList getVariablesUsed();

		/// <summary>
		/// Gets or sets the representation.
		/// </summary>
		/// <value>The representation.</value>
		IStorageModel Representation
		{
			// Storage form of the condition, which can be read and replaced.
			get;
			set;
		}

		/// <summary>
		/// Converts to rule string.
		/// </summary>
		/// <returns></returns>
		string ToRuleString();

		#endregion

		/// <summary>
		/// Gets or sets the logical operator.
		/// </summary>
		/// <value>The logical operator.</value>
		LogicalOperator LogicalOperator { get; set; }
	}

	/// <summary>
	/// Represents the rule value interface with relational operator
	/// </summary>
	public interface IRuleConditionWithOperator :IRuleCondition, ILoggable
	{
		/// <summary>
		/// Gets or sets the relational operator
		/// </summary>
		/// <value>The operator.</value>
		RelationalOperator Operator { get; set; }
	}
}

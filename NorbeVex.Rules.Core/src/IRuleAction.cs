using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents rule action interface
	/// </summary>
	public interface IRuleAction : ILoggable
	{
		#region Methods

		/// <summary>
		/// Gets the variables used.
		/// </summary>
		/// <returns></returns>
		RuleVariableList getVariablesUsed();

		/// <summary>
		/// Gets or sets the representation.
		/// </summary>
		/// <value>The representation.</value>
		IStorageModel Representation
		{
			// Storage form of the action, which can be read and replaced.
			get;
			set;
		}

		/// <summary>
		/// Converts to rulestring.
		/// </summary>
		/// <returns></returns>
		string ToRuleString();

		#endregion
	}
}

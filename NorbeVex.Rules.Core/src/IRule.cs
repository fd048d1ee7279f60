using System.Collections.Generic;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the basic definition of a rule.
	/// </summary>
	public interface IRule : ILoggable
	{

		/// <summary>
		/// Gets the reference code of the rule.
		/// </summary>
		string ReferenceCode { get; }

		/// <summary>
		/// Determines whether the specified rule has variables from given source.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <returns><c>true</c> if [has variables from source] [the specified source]; otherwise, <c>false</c>.</returns>
		bool HasVariablesFrom(string source);

		/// <summary>
		/// Gets the variables used in the rule.
		/// </summary>
		/// <returns>List of variables used in the rule.</returns>
		RuleVariableList getVariablesUsed();

		/// <summary>
		/// Updates the meta data from contents.
		/// </summary>
		void UpdateMetaDataFromContents();

		/// <summary>
		/// Updates the referred rule.
		/// </summary>
		/// <param name="rule">The rule.</param>
		void UpdateReferredRule(INamedRule rule);

		/// <summary>
		/// Determines whether the specified reference code of the rule has referred rule.
		/// </summary>
		/// <param name="referenceCode">The reference code of the rule.</param>
		/// <returns>
		/// 	<c>true</c> if the specified rule has referred rule; otherwise, <c>false</c>.
		/// </returns>
		bool HasReferredRule(string referenceCode);

	}
}

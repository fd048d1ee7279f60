using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the ruleset interface
	/// </summary>
	public interface IRuleset
	{
		/// <summary>
		/// Gets the rule count
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Determines whether the specified ruleset has variables from given source.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <returns><c>true</c> if [has variables from source] [the specified source]; otherwise, <c>false</c>.</returns>
		bool HasVariablesFrom(string source);
	}
}

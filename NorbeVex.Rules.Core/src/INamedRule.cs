using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Interface for all named rules (rules which have a name - they will be activity or entity rules currently)
	/// </summary>
	public interface INamedRule : IExecutionRule, IRule
	{
		/// <summary>
		/// Gets the name of the rule
		/// </summary>
		/// <value>The name of the rule.</value>
		string Name { get; }
	}
}

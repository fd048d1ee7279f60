using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the rule action registry interface.
	/// </summary>
	public interface IRuleActionRegistry : IRegistry<StringIdentifier, IRuleAction>
	{
		/// <summary>
		/// Add the list of methods.
		/// </summary>
		/// <param name="ras"></param>
		void Add(PluginList<IRuleAction> ras);
	}
}

using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the rule method registry interface.
	/// </summary>
	public interface IRuleMethodRegistry : IRegistry<StringIdentifier, IRuleMethod>
	{
		/// <summary>
		/// Add the list of methods.
		/// </summary>
		/// <param name="rms"></param>
		void Add(PluginList<IRuleMethod> rms);
	}
}

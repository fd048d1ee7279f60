using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the IDictionaryVariable interface
	/// </summary>
	public interface IDictionaryVariable : IRuleVariable
	{
		/// <summary>
		/// Represents the keys list.
		/// </summary>
		LookupList Keys
		{
			// Keys that the variable exposes as a lookup list.
			get;
		}
	}
}

using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the IMultiSelect
	/// </summary>
	public interface IMultiSelect
	{
		/// <summary>
		/// Replaces the values with delimiter
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="wm">The working memory.</param>
		/// <param name="separator">The separator.</param>
		/// <returns></returns>
		string ReplaceValueUsingSeparator(string str, WorkingMemory wm, string separator);
	}
}

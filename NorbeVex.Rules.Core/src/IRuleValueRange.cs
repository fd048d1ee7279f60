using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the IRuleValueRange
	/// </summary>
	public interface IRuleValueRange : IRuleValue
	{
		/// <summary>
		/// Replaces the value between the given range
		/// </summary>
		/// <param name="strFirstCondition">The string first.</param>
		/// <param name="strSecondCondition">The string second.</param>
		/// <param name="wm">The working memory.</param>
		/// <returns></returns>
		string ReplaceValueRange(string strFirstCondition, string strSecondCondition, WorkingMemory wm);
	}
}

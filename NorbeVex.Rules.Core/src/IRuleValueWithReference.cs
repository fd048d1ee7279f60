using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Rule Value interface whose value is also a reference to another value.
	/// </summary>
	public interface IRuleValueWithReference
	{
		/// <summary>
		/// Gets the reference code.
		/// </summary>
		/// <value>The reference code.</value>
		string ReferenceCode { get; }

		/// <summary>
		/// Gets the old reference code.
		/// </summary>
		/// <value>The old reference code.</value>
		string OldReferenceCode { get; }

		/// <summary>
		/// Replaces the reference code.
		/// </summary>
		/// <param name="str">The STR.</param>
		/// <returns></returns>
		string ReplaceReferenceCode(string str);

		/// <summary>
		/// Replaces the old reference code.
		/// </summary>
		/// <param name="str">The STR.</param>
		/// <returns></returns>
		string ReplaceOldReferenceCode(string str);
	}
}

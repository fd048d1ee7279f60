using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the rule value interface
	/// </summary>
	public interface IRuleValue : IFact
	{
		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <returns></returns>
		String ToString();

		/// <summary>
		/// Converts to rule string.
		/// </summary>
		/// <returns></returns>
		String ToRuleString();

		/// <summary>
		/// Froms the string.
		/// </summary>
		/// <param name="str">The STR.</param>
		/// <returns></returns>
		bool FromString(String str);

		/// <summary>
		/// Replaces the value in the string with the rule value in the form of a string
		/// </summary>
		/// <param name="str">The string.</param>
		/// <param name="wm">The working memory.</param>
		/// <returns></returns>
		string ReplaceValue(string str, WorkingMemory wm);

		/// <summary>
		/// Gets the value info.
		/// </summary>
		/// <param name="infoCode">The info code.</param>
		/// <returns></returns>
		object GetValueInfo(string infoCode);

		/// <summary>
		/// Gets the value info.
		/// </summary>
		/// <param name="infoCode">The info code.</param>
		/// <param name="wm">The working memory.</param>
		/// <returns></returns>
		object GetValueInfo(string infoCode, WorkingMemory wm);

		/// <summary>
		/// Determines whether this instance has valid value.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance has valid value; otherwise, <c>false</c>.
		/// </returns>
		bool hasValidValue();

		/// <summary>
		/// Gets the action string.
		/// </summary>
		/// <param name="variableName">Name of the variable.</param>
		/// <returns></returns>
		string GetActionString(string variableName);

		/// <summary>
		/// Gets the value dump action string.
		/// </summary>
		/// <param name="variableName">Name of the variable.</param>
		/// <returns></returns>
		string GetValueDumpActionString(string variableName);
	}
}

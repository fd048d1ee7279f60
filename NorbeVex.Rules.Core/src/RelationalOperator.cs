using System;
using System.Resources;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the relational operator between two values
	/// </summary>
	public enum RelationalOperator
	{
		/// <summary>
		/// None
		/// </summary>
		None,

		/// <summary>
		/// is = value
		/// </summary>
		EqualTo,

		/// <summary>
		/// is included in
		/// </summary>
		Among,

		/// <summary>
		/// is &lt;&gt; value
		/// </summary>
		NotEqualTo,

		/// <summary>
		/// is &gt; value
		/// </summary>
		GreaterThan,

		/// <summary>
		/// is &gt;= value
		/// </summary>
		EqualToOrGreaterThan,

		/// <summary>
		/// is &lt; value
		/// </summary>
		LessThan,

		/// <summary>
		/// is &lt;= value
		/// </summary>
		EqualToOrLessThan,

		/// <summary>
		/// is between value and value
		/// </summary>
		Between,

		/// <summary>
		/// value1 &lt;comparison operator&gt; value2
		/// </summary>
		Expression,

		/// <summary>
		/// Length of the input.
		/// </summary>
		Length,

		/// <summary>
		/// IN
		/// </summary>
		In,

		/// <summary>
		/// NOT IN
		/// </summary>
		NotIn,
		/// <summary>
		/// Contains
		/// </summary>
		Contains,
		/// <summary>
		/// Starts with
		/// </summary>
		StartsWith,
		/// <summary>
		/// Ends with
		/// </summary>
		EndsWith,
		/// <summary>
		/// Length between
		/// </summary>
		LengthBetween,

		/// <summary>
		/// Todays Date
		/// </summary>
		Today,

		/// <summary>
		/// Append Action
		/// </summary>
		Append,

		/// <summary>
		/// Text operators the rules designer offers: matches a pattern, doesn't match it, has
		/// no value, is empty
		/// </summary>
		Like,
		NotLike,
		Null,
		Empty,
	}
}

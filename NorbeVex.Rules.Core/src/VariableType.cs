using System;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the type of value
	/// </summary>
	public enum VariableType
	{
		/// <summary>
		/// Not found
		/// </summary>
		None,

		/// <summary>
		/// Boolean type
		/// </summary>
		Bool,

		/// <summary>
		/// Integer type
		/// </summary>
		Int,

		/// <summary>
		/// Double type
		/// </summary>
		Double,

		/// <summary>
		/// DateTime type
		/// </summary>
		Date,

		/// <summary>
		/// Decimal type
		/// </summary>
		Decimal,

		/// <summary>
		/// String type
		/// </summary>
		String,

		/// <summary>
		/// LookupList Type - List of Values
		/// </summary>
		LOV,

		DateTime,

		Object,

		Dictionary,

		DataList
	}
}

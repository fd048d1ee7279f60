namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the logical operator between the conditions
	/// </summary>
	public enum LogicalOperator
	{
		/// <summary>
		/// none
		/// </summary>
		None,

		/// <summary>
		/// or
		/// </summary>
		Or,

		/// <summary>
		/// and
		/// </summary>
		And,

		/// <summary>
		/// not
		/// </summary>
		Not
	}
}

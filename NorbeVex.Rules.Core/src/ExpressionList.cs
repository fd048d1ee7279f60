using System.Collections.Generic;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// An expression a rule value or variable refers to: its display name and its rule text.
	/// </summary>
	public class ExpressionEntry
	{
		public string Name;
		public string Expression;

		public bool IsEmpty()
		{
			return string.IsNullOrWhiteSpace(Expression);
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(Name) ? Expression : Name;
		}
	}

	/// <summary>
	/// The expressions an expression variable offers.
	/// </summary>
	public class ExpressionList : List<ExpressionEntry>
	{
	}
}

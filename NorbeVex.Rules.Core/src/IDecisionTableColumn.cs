namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// A column of a decision table.
	/// </summary>
	public interface IDecisionTableColumn
	{
	}

	/// <summary>
	/// A decision table column that is expanded into generated columns and holds no cells itself.
	/// </summary>
	public interface IDynamicColumn
	{
	}
}

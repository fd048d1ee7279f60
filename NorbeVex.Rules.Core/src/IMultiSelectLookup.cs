using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
	/// <summary>
	/// Represents the IMultiSelectLookup interface
	/// </summary>
	public interface IMultiSelectLookup : IMultiSelect
	{
		/// <summary>
		/// Gets the display values.
		/// </summary>
		/// <value>The display values.</value>
		LookupList DisplayValues { get; }

		/// <summary>
		/// Gets the selected values.
		/// </summary>
		/// <value>The selected values.</value>
		LookupList SelectedValues { get; }
	}
}

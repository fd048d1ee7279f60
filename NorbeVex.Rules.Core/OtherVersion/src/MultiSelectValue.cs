/*
 * Contracts for values holding several selections: text substitution using a chosen separator,
 * and, for lookups, the displayed and selected lists.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public interface IMultiSelect
    {
        string ReplaceValueUsingSeparator(string str, WorkingMemory wm, string separator);
    }

    public interface IMultiSelectLookup : IMultiSelect
    {
        LookupList DisplayValues { get; }
        LookupList SelectedValues { get; }
    }
}

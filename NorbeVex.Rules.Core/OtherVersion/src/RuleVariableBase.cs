/*
 * Declares basic variable types and the contracts for named rule variables with a source, plus
 * dictionary variables that expose their keys as a LookupList.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public enum VariableType
    {
        None,
        Bool,
        Int,
        Decimal,
        Date,
        String,
    }

    public interface IRuleVariable : IFact
    {
        string Name { get; set; }
        bool RequiresDynamicUpdation { get; set; }
        string Source { get; set; }
    }

    public interface IDictionaryVariable : IRuleVariable, IFact
    {
        LookupList Keys { get; }
    }
}

/*
 * Declares a rule flow as a read-only list of flow items.
 */
using System.Xml.Serialization;

namespace NorbeVex.Rules.Execution
{
    public interface IRuleFlow
    {
        RuleFlowItemList Items { get; }
    }
 }

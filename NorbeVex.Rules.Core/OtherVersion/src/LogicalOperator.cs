/*
 * Lists the logical operators that IRuleCondition.LogicalOperator can hold.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public enum LogicalOperator
    {
        None,
        Or,
        And,
        Not,
    }
}

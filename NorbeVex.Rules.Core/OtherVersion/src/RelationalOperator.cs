/*
 * Lists the comparison and text operators that IRuleConditionWithOperator.Operator can hold; None
 * is the first member and so the default value.
 */
namespace NorbeVex.Rules.Core
{
    public enum RelationalOperator
    {
        None,
        EqualTo,
        Among,
        NotEqualTo,
        GreaterThan,
        EqualToOrGreaterThan,
        LessThan,
        EqualToOrLessThan,
        Between,
        Expression,

        Length,
        In,
        NotIn,
        Contains,
        StartsWith,
        EndsWith,
        LengthBetween,
        Today,

        Append,
    }
}

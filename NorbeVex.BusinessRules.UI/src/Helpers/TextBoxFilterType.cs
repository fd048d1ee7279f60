/*
 * Lists the kinds of input filtering a text box can apply.
 */
using System;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    public enum TextBoxFilterType
    {
        None,
        PositiveInteger,
        Integer,
        PositiveDecimal,
        Decimal,
        Alpha
    }
}

/*
 * Holds a plain decimal rule value with no marker for a missing value, printed with
 * decimal.ToString and read back with Decimal.TryParse under the current culture.
 */
using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class DecimalValue : RuleValueBase
    {
        public decimal Value;

        #region RuleValueBase Members

        public override string ToString()
        {
            return Value.ToString();
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
            {
                return false;
            }
            decimal valueTemp = 0;
            // A failed parse leaves Value as it was, which is 0 on a new instance.
            if (Decimal.TryParse(str, out valueTemp))
            {
                Value = valueTemp;
            }
            return true;
        }
        #endregion
    }
}

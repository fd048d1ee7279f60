/*
 * Holds a tracked decimal value where -1 counts as no value for hasValidValue, though ToString
 * still prints it as "-1", unlike IntValue and CurrencyValue.
 */
using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class TrackedDecimalValue : TrackedRuleValueBase
    {
        public decimal Value;

        #region RuleValueBase Members

        public override string ToString()
        {
            return Value.ToString();
        }

        public override bool hasValidValue()
        {
            if (Value == -1)
            {
                return false;
            }
            return true;
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
            {
                return false;
            }
            decimal valueTemp = 0;
            // A failed parse leaves Value unchanged, and the method still returns true.
            if (Decimal.TryParse(str, out valueTemp))
            {
                Value = valueTemp;
            }
            return true;
        }

        #endregion
    }
}

/*
 * Holds a decimal money amount that uses -1 as a no-value marker: ToString prints it as empty text
 * and hasValidValue rejects it, while FromString fills Value through Decimal.TryParse.
 */
using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class CurrencyValue : TrackedRuleValueBase
    {
        public decimal Value;

        public CurrencyValue()
        { }

        public CurrencyValue(decimal d)
        {
            Value = d;
        }

        public override string ToString()
        {
            if (Value == -1)
                return string.Empty;

            return Value.ToString();
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
            {
                return false;
            }
            decimal valueTemp = 0;
            if (Decimal.TryParse(str, out valueTemp))
            {
                Value = valueTemp;
            }
            return true;
        }

        public override bool hasValidValue()
        {
            // Any negative amount fails this check, not just -1; for example -0.5 is invalid here,
            // yet ToString still prints it.
            if (Value > -1)
                return true;

            return false;
        }
    }
}

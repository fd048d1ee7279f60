/*
 * Holds an int rule value that uses -1 as a no-value marker: ToString prints it as empty text and
 * hasValidValue rejects it, and an implicit conversion turns a plain int into an IntValue.
 */
using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class IntValue : TrackedRuleValueBase
    {
        public int Value;

        public override string ToString()
        {
            if (Value == -1)
            {
                return string.Empty;
            }
            return Value.ToString();
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
            {
                return false;
            }
            int valueTemp = 0;
            if (Int32.TryParse(str, out valueTemp))
            {
                Value = valueTemp;
            }
            return true;
        }

        public override bool hasValidValue()
        {
            // Only exactly -1 is invalid, so -2 counts as a valid value.
            if (Value == -1)
            {
                return false;
            }
            return true;
        }

        public static implicit operator IntValue(int i)
        {
            return new IntValue { Value = i };
        }
    }
}

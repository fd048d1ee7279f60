/*
 * Holds a bool rule value that prints with bool.ToString and reads text back with
 * Boolean.TryParse; an implicit conversion lets a plain bool stand in where a BoolValue is wanted.
 */
using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class BoolValue : RuleValueBase
    {
        public bool Value;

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
            bool valueTemp = false;
            // Text that TryParse cannot read, such as "yes", leaves Value unchanged, and the
            // method still returns true.
            if (Boolean.TryParse(str, out valueTemp))
            {
                Value = valueTemp;
            }
            return true;
        }

        public static implicit operator BoolValue(bool b)
        {
            return new BoolValue { Value = b };
        }


    }
}

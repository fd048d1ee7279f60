/*
 * Holds a text rule value that is shown as-is and written into rule text as an escaped,
 * double-quoted literal; FromString rejects input that IsInValid flags and otherwise stores the
 * text unchanged.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class StringValue : RuleValueBase
    {
        public string Value = string.Empty;

        public override string ToString()
        {
            return string.Format("{0}", Value);
        }

        /// <summary>
        /// Wraps the value in double quotes for the rule text, escaping embedded quotes and backslashes.
        /// </summary>
        public override string ToRuleString()
        {
            // Backslashes are doubled before quotes are escaped, so the added escape characters
            // are not doubled again: a"b\ becomes "a\"b\\".
            return string.Format("\"{0}\"", (Value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\""));
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
            {
                return false;
            }
            Value = str;
            return true;
        }

        public static implicit operator StringValue(string s)
        {
            return new StringValue { Value = s };
        }
    }
}

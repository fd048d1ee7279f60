/*
 * Adds validity checks and parsing helpers to any object, based on its ToString text.
 */
using System;

namespace NorbeVex.Rules.Utils
{
    public static class ObjectExtensions
    {
        public static bool IsInValid(this object o)
        {
            // Null or whitespace-only text such as "  " is invalid; 0 is valid because its text is
            // "0".
            return o == null || o.ToString().Trim().Length == 0;
        }
        public static bool IsValid(this object o)
        {
            return !IsInValid(o);
        }
        public static decimal ToDecimal(this object o)
        {
            return decimal.Parse(o.ToString());

        }
        public static decimal ToInt(this object o)
        {
            // Parses as int, so "12.5" throws FormatException.
            return int.Parse(o.ToString());
        }
    }
}

/*
 * Turns a RelationalOperator into the operator part of rule text, with ValuePlaceholder left where
 * the compared value belongs. Symbolic operators come from mapping, the string-method operators
 * come from the enum member's name, and other operators yield the placeholder alone.
 */
using System;
using System.Collections.Generic;

namespace NorbeVex.Rules.Core
{
    public static class OperatorUtil
    {
        private const string ValuePlaceholder = "@va";

        /// <summary>
        /// Only the seven operators in the first switch group read this table; Contains, StartsWith
        /// and EndsWith have no entry, so adding them to that group would throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<RelationalOperator, string> mapping;

        static OperatorUtil()
        {
            mapping = new Dictionary<RelationalOperator, string>();
            mapping.Add(RelationalOperator.None, "");
            mapping.Add(RelationalOperator.EqualTo, "=");
            mapping.Add(RelationalOperator.Among, "");
            mapping.Add(RelationalOperator.NotEqualTo, "!=");
            mapping.Add(RelationalOperator.GreaterThan, ">");
            mapping.Add(RelationalOperator.EqualToOrGreaterThan, ">=");
            mapping.Add(RelationalOperator.LessThan, "<");
            mapping.Add(RelationalOperator.EqualToOrLessThan, "<=");
            mapping.Add(RelationalOperator.Between, "");
            mapping.Add(RelationalOperator.Expression, "");
            mapping.Add(RelationalOperator.Length, "Length");
            mapping.Add(RelationalOperator.LengthBetween, "");
            mapping.Add(RelationalOperator.Today, "");
            mapping.Add(RelationalOperator.In, "");
            mapping.Add(RelationalOperator.NotIn, "");
            mapping.Add(RelationalOperator.Append, "+=");
        }

        public static string ToRuleOperatorString(this RelationalOperator op)
        {
            switch (op)
            {
                case RelationalOperator.EqualTo:
                case RelationalOperator.NotEqualTo:
                case RelationalOperator.GreaterThan:
                case RelationalOperator.EqualToOrGreaterThan:
                case RelationalOperator.LessThan:
                case RelationalOperator.EqualToOrLessThan:
                case RelationalOperator.Append:
                    // For GreaterThan this gives "> @va".
                    return string.Format("{0} {1}", mapping[op], ValuePlaceholder);
                case RelationalOperator.Contains:
                case RelationalOperator.StartsWith:
                case RelationalOperator.EndsWith:
                    // Relies on the enum names matching the .NET string methods: Contains gives
                    // ".Contains(@va)".
                    return string.Format(".{0}({1})", op.ToString(), ValuePlaceholder);
                case RelationalOperator.Length:
                    // Only argument {1} is used, so the placeholder is wrapped in quotes and
                    // converted: ".Length == Convert.ToInt32(\"@va\")".
                    return string.Format(".Length == Convert.ToInt32(\"{1}\")", op.ToString(), ValuePlaceholder);
                default:
                    // Any operator not listed above, such as Between or In, gets "@va" with no
                    // operator text.
                    return ValuePlaceholder;
            }
        }
    }
}

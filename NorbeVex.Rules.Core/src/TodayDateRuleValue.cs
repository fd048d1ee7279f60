using System;

using NorbeVex.Rules.Utils;
using System.Globalization;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// This class holds details to generate rule string which evaluates to a Date.
    /// </summary>
    public class TodayDateRuleValue : RuleValueBase
    {
        /// <summary>
        /// Holds how much date added to today(eg. 10 day greater than today)eg Hr.MemeberEffectiveFrom>DateTime.Now.AddDays(10)
        /// </summary>
        public int Value = 0;

        /// <summary>
        /// Holds the operator to show the type of comparision(eg.whether the date is greater than or less than equal to current date).
        /// </summary>
        public string Operator = ">";

        /// <summary>
        /// The Date Function .Eg. AddDays ,AddMonths,AddYears
        /// </summary>
        public string DateFunction = "AddDays";


        public override string ToRuleString()
        {
            // Invariant culture keeps the number text stable. E.g. ">", "AddDays" and 10 give ">
            // DateTime.Now.AddDays(10)".
            return string.Format(CultureInfo.InvariantCulture,"{0} DateTime.Now.{1}({2})",Operator,DateFunction,Value);
        }


        /// <summary>
        /// To readable string.Eg, > Today+10 Days
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // '+' only for positive offsets; negatives carry their own minus. E.g. 10 days gives
            // "> Today+10 Days", -2 months gives "> Today-2 Months".
            return string.Format(CultureInfo.InvariantCulture,"{0} Today{1}{2} {3}",Operator,Value>0?"+":"",Value,DateFunction.Replace("Add",""));
        }

    }
}

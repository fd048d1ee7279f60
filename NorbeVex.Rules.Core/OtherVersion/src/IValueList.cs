/*
 * Two rule-value containers: ValueList, a plain list of IRuleValue items, and ValueRange, which
 * pairs a Start and End value and reads and writes them as text joined by " - ". ValueRange leaves
 * the parsing of each side to the value objects themselves.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class ValueList : List<IRuleValue>
    {
        public string ToRuleString()
        {
            return ToString();
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }

    public class ValueRange : RuleValueBase
    {
        public const int Infinity = -1;

        IRuleValue start;
        IRuleValue end;

        const string Separator = " - ";

        #region IRuleValueRange Members

        public string ToRuleString()
        {
            return ToString();
        }
        #endregion

        #region Operators Overloding

        #region Basic Opearations Overriden

        public override string ToString()
        {
            // Start and End must both be set; their texts are joined with Separator, so sides
            // rendering as 5 and 10 give "5 - 10".
            return Start.ToString() + Separator + End.ToString();
        }

        /// <summary>
        /// Start and End must already hold value objects of the wanted types, because each piece of
        /// text is handed to their own FromString. A pattern match that does not give exactly two
        /// pieces returns false without touching either side.
        /// </summary>
        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            var ss = str.scanf("%s - %s");
            if (ss.Count != 2)
                return false;

            // Each side is parsed by its own value type. A parse failure inside Start or End
            // makes the whole range report false.
            bool startOk = Start.FromString(ss[0].ToString().Trim());
            bool endOk = End.FromString(ss[1].ToString().Trim());
            // Both FromString calls have already run at this point, so End is updated even when
            // Start failed.
            return startOk && endOk;
        }
        #endregion

        #region IValueRange Members

        public IRuleValue Start
        {
            get
            {
                return this.start;
            }
            set
            {
                this.start = value;
            }
        }

        public IRuleValue End
        {
            get
            {
                return this.end;
            }
            set
            {
                this.end = value;
            }
        }
        #endregion
        #endregion
    }
}

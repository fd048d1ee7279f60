/*
 * Represents a range as two rule values joined by " - ". Start and End must be set to concrete
 * values before ToString or FromString, since FromString parses into those existing objects and
 * their types decide what text is accepted.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Rules.Utils;
namespace NorbeVex.Rules.Core
{
    public class ValueRange : RuleValueBase
    {
        public const int Infinity = -1;

        private const string Separator = " - ";
  
        private IRuleValue start;
        private IRuleValue end;

        #region Constructors

        public ValueRange()
        { }

        #endregion

        #region Properties

        public IRuleValue Start { get { return start; } set { start = value; } }
        public IRuleValue End { get { return end; } set { end = value; } }

        #endregion

        #region Methods
        public string ToRuleString()
        {
            return ToString();
        }

        public override string ToString()
        {
            // With IntValue bounds 1 and 5 this gives "1 - 5"; an IntValue end of -1 prints as
            // empty, giving "1 - ".
            return Start.ToString() + Separator + End.ToString();
        }
        
        #endregion

        public override bool FromString(string str)
        {
            if (str.IsInValid())
            {
                return false;
            }
            List<object> parsed = str.scanf("%s - %s");
            if (parsed.Count != 2)
            {
                return false;
            }
            // The method returns true only when both bounds parse.
            bool startParsed = this.Start.FromString(parsed[0].ToString().Trim());
            // Both bounds are parsed before the results are combined, so End may change even when
            // Start fails.
            bool endParsed = this.End.FromString(parsed[1].ToString().Trim());
            return startParsed && endParsed;
        }
    }
}

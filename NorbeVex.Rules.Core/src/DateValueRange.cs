/*
 * Holds a start and end date for a rule condition and reads them from "start - end" text. It
 * builds a rule expression by writing a DateTime.Parse call for each bound into two
 * caller-supplied condition templates at their @va marker, joined with " && ".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;
using System.Data;

namespace NorbeVex.Rules.Core
{   
    /// <summary>
    /// Class for DateRange containing Start Date, End Date and String representation 
    /// Custom Methods
    /// ToString()      will give 'StartDate - EndDate' e.g '7/7/2007 - 7/8/2007'
    /// </summary>
    public class DateValueRange : RuleValueBase, IRuleValueRange
    {
        /// <summary>
        /// Both bounds start at the current time when the object is created.
        /// </summary>
        public DateTime StartValue = DateTime.Now;
        public DateTime EndValue = DateTime.Now;

        /// <summary>
        /// UserFriendly representation of the variable 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string sStart = "";
            string sEnd = "";

            if (StartValue != null)
            {
                sStart = StartValue.ToShortDateString();
            }

            if (EndValue != null)
            {
                sEnd = EndValue.ToShortDateString();
            }

            return string.Format("{0} - {1}", sStart, sEnd);
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid()) return false;

            // Splitting on every '-' means dates that themselves contain dashes give more than two
            // tokens, and the text is rejected below.
            List<string> tokens = str.Split(new char[] { '-' })
                .Select(x => x.Trim()).ToList();

            if (tokens.Count != 2) return false;

            // TryParse writes straight into the fields. A token that fails to parse leaves its
            // bound at DateTime.MinValue, and the method still returns true.
            DateTime.TryParse(tokens[0], out this.StartValue);
            DateTime.TryParse(tokens[1], out this.EndValue);

            return true;
        }

        public override bool hasValidValue()
        {
            if (StartValue == null) return false;

            return true;
        }
        
        /// <summary>
        /// Bounds are inserted with the full DateTime.ToString form, time included, not the short
        /// date used by ToString.
        /// </summary>
        public string ReplaceValueRange(string strFirstCondition,string strSecondCondition,WorkingMemory wm)
        {
            StringBuilder sb = new StringBuilder();
            
            if (StartValue != null)                            
                sb.Append(strFirstCondition.Replace("@va", "DateTime.Parse(\"" + StartValue.ToString() + "\")"));

            if (sb.Length > 0)
                sb.Append(" && ");
            
            if (EndValue != null )           
                sb.Append(strSecondCondition.Replace("@va", "DateTime.Parse(\"" + EndValue.ToString() + "\")"));

            return sb.ToString();
        }
    };
}

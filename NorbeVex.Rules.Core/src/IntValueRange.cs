/*
 * Holds an integer range in which -1 marks an open bound, shows it as text and parses "a - b"
 * input. It builds a rule expression by putting the bounds into two condition templates at @va.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Class for IntegerRange containing Start and End Values, its string representation 
    /// Custom Methods
    /// ToString()      will give 'StartValue - EndValue' e.g '12 - 45'
    /// </summary>
    public class IntValueRange : RuleValueBase, IRuleValueRange
    {
        public int StartValue;
        public int EndValue;

        /// <summary>
        /// UserFriendly representation of the variable 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Both at -1 means no range and shows as empty. Start 18 with end -1 shows "18+ ", and
            // start -1 with end 65 shows "65 or less".
            if (StartValue == -1 && EndValue == -1)
            {
                return String.Empty;
            }
            else if (StartValue != -1 && EndValue != -1)
                return string.Format("{0} - {1}", StartValue, EndValue);
            else if ((EndValue != -1))
                return string.Format("{0} or less", EndValue);
            else
                return string.Format("{0}+ ", StartValue);
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid()) return false;

            List<object> values = str.scanf("%d - %d");

            if (values.Count != 2) return false;

            this.StartValue = Convert.ToInt32(values[0]);
            this.EndValue = Convert.ToInt32(values[1]);

            return true;
        }

        public override bool hasValidValue()
        {
            // A range counts as set when at least one bound differs from -1.
            if (StartValue == -1 && EndValue == -1)
                return false;

            return true;
        }

        public string ReplaceValueRange(string strFirstCondition, string strSecondCondition, WorkingMemory wm)
        {
            StringBuilder sb = new StringBuilder();

            // Bounds go in as bare integer literals. With start 18 and end -1 only the first
            // template is used and no " && " is added.
            if (StartValue != -1)
            {
                sb.Append(strFirstCondition.Replace("@va", StartValue.ToString()));
            }

            if (sb.Length > 0 && EndValue != -1)
                sb.Append(" && ");

            if (EndValue != -1)
            {
                sb.Append(strSecondCondition.Replace("@va", EndValue.ToString()));
            }

            return sb.ToString();
        }
    };
}

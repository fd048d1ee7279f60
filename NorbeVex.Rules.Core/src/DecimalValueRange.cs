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
    /// Class for DecimalRange containing Start and End Values, its string representation 
    /// Custom Methods
    /// ToString()      will give 'StartValue - EndValue' e.g '12 - 45'
    /// </summary>
    public class DecimalValueRange : RuleValueBase, IRuleValueRange
    {
        /// <summary>
        /// -1 in either field means that side has no limit; both fields start at 0.
        /// </summary>
        public decimal StartValue;
        public decimal EndValue;

        /// <summary>
        /// UserFriendly representation of the variable 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Cases: 5 and 10 give "5 - 10"; -1 and 10 give "10 or less"; 5 and -1 give "5+ ";
            // both -1 fall through to "-1+ ".
            if (StartValue != decimal.MinusOne && EndValue != decimal.MinusOne)
                return string.Format("{0} - {1}", StartValue, EndValue);
            else if ((EndValue != decimal.MinusOne))
                return string.Format("{0} or less", EndValue);
            else
                return string.Format("{0}+ ", StartValue);
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid()) return false;
            
            List<object> values = str.scanf("%d - %d");

            if (values.Count != 2) return false;
            
            // Parsed values go through Convert.ToInt32, so only whole numbers are stored even
            // though the fields are decimal.
            this.StartValue = Convert.ToInt32(values[0]);
            this.EndValue = Convert.ToInt32(values[1]);

            return true;            
        }
        
        public string ReplaceValueRange(string strFirstCondition,string strSecondCondition,WorkingMemory wm)
        {
            StringBuilder sb = new StringBuilder();

            if (StartValue != decimal.MinusOne)
            {
                sb.Append(strFirstCondition.Replace("@va", string.Format("System.Convert.ToDouble(\"{0}\")", StartValue.ToString())));
            }

            // The " && " joiner is added only when both bounds are present; with both at -1 the
            // result is an empty string.
            if (sb.Length > 0 && EndValue != decimal.MinusOne)
                sb.Append(" && ");

            if (EndValue != decimal.MinusOne)
            {
                sb.Append(strSecondCondition.Replace("@va", string.Format("System.Convert.ToDouble(\"{0}\")", EndValue.ToString())));
            }

            return sb.ToString();
        }
    };
}

using System;

using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;
using System.Data;
using System.Globalization;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Class for Date containing value and string representation of date
    /// ToString()      will give 'Value' e.g '7/7/2007'
    /// ToRuleString()  will give the rule string representation for the contained date.
    /// eg"DateTime.Parse("7/7/2007")".
    /// </summary>
    public class DateValue : RuleValueBase
    {
        /// <summary>
        /// Defaults to the current moment until a value is assigned or read from text.
        /// </summary>
        public DateTime Value = DateTime.Now;

        /// <summary>
        /// UserFriendly representation of the variable 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Value.ToShortDateString();
        }

        /// <summary>
        /// Rule String representation of the variable
        /// </summary>
        /// <returns></returns>
        public override string ToRuleString()
        {
            // Emits a parse call so the date is rebuilt when the condition runs, e.g.
            // DateTime.Parse("7/7/2007"); only the date part is kept.
            return "DateTime.Parse(\"" + Value.ToShortDateString() + "\")";
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid())
                return false;

            DateTime temp = DateTime.Now;
            // Parsed with the current culture, the same culture ToString uses for its short date.
            if (DateTime.TryParse(str, CultureInfo.CurrentCulture, DateTimeStyles.None, out temp))
            {
                this.Value = temp;
            }

            return true;
        }

        /// <summary>
        /// Lets a DateTime be assigned wherever a DateValue is expected.
        /// </summary>
        public static implicit operator DateValue(DateTime d)
        {
            return new DateValue() { Value = d };
        }
    };
}

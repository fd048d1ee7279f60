using System;

using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Class for StringList containing a list of strings and its string representation 
    /// Custom Methods
    /// ToString()  will give the values joined by ", " e.g 'Married, Single'
    /// </summary>
    public class StringListValue : RuleValueBase, IMultiSelect
    {
        /// <summary>
        /// Used for the readable form only; condition text joins values with " || " instead.
        /// </summary>
        private const string separator = ", ";
        public StringSet Value = new StringSet();

        public override string ToString()
        {
            return Value.ToString(separator);
        }

        public string ReplaceValueUsingSeparator(string str, WorkingMemory wm, string separator)
        {
            StringSet r = new StringSet(separator);

            foreach (string v in Value)
            {
                // Each value is quoted and put in its own bracketed copy of the template, e.g.
                // "Married" with "S == @va" gives (S == "Married").
                r.Add("(" + str.Replace("@va", "\"" + v + "\"") + ")");
            }

            return r.ToString();
        }

        public override string ReplaceValue(string str, WorkingMemory wm)
        {
            // The condition holds when any one of the values matches.
            return ReplaceValueUsingSeparator(str,wm," || ");
        }

        public override bool FromString(string str)
        {
            if (str.IsInValid()) return false;
            Value.FromString(str);
            return true;
        }
    };
}

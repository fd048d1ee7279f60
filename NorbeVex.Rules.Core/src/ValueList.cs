#region

using System.Collections.Generic;

#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// List
    /// </summary>
    public class ValueList : List<IRuleValue>
    {
        public string ToRuleString()
        {
            return ToString();
        }

        /// <summary>
        /// This returns the values, separated by commas.
        /// </summary>
        public override string ToString()
        {
            return string.Join(", ", this);
        }
    }
}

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
        /// This returns the List type's default string, not the values.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}

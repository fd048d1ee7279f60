using System.Collections.Generic;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// A list of rules
    /// </summary>
    public class RuleList : List<IRule>
    {
        /// <summary>
        /// Plain typed lists with no behaviour of their own.
        /// </summary>
        public RuleList()
        {
        }

    }
    /// <summary>
    /// A list of named(where names are usuallly set) rules
    /// </summary>
    public class NamedRuleList : List<INamedRule>
    {
        public NamedRuleList()
        {
        }
    }
}

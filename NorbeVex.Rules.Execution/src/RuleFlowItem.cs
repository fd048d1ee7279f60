using NorbeVex.Rules.Core;
using System.Collections.Generic;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// A member of the flowable item collection, that will get executed when a target comes into the flow
    /// </summary>
    public class RuleFlowItem
    {
        public IRuleset Ruleset { get; set; }

        public bool HasVariablesFrom(string source)
        {
            return Ruleset.HasVariablesFrom(source);
        }
    }


    /// <summary>
    /// A strongly typed container of all flowable items
    /// </summary>
    public class RuleFlowItemList : List<RuleFlowItem>
    {
        /// <summary>
        /// Keeps calling every item even after a match, because || only short-circuits the call
        /// once result is true.
        /// </summary>
        public bool HasVariablesFrom(string source)
        {
            bool result = false;

            foreach (RuleFlowItem item in this)
            {
                result = result || item.HasVariablesFrom(source);
            }

            return result;
        }
    }

}

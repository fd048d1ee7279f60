/*
 * A list of rule actions that is itself an IRuleAction, so a group can be used wherever a single
 * action is expected. Null items and invalid strings are dropped on Add. The display and
 * rule-string forms join the members with " ; ", and the log forms concatenate the members under
 * an "Actions :" header.
 */
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;

using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Serialised as a collection contract, so only the items are written.
    /// </summary>
    [CollectionDataContract]
    public class RuleActionList : List<IRuleAction>, IRuleAction
    {
        /// <summary>
        /// Hides List.Add and drops null items; a call made through a List&lt;IRuleAction&gt;
        /// reference uses the base Add, which does not drop them.
        /// </summary>
        public void Add(IRuleAction item)
        {
            if (item != null)
                base.Add(item);
        }

        /// <summary>
        /// Wraps a valid string in a GenericAction; an invalid string adds nothing.
        /// </summary>
        public void Add(string action)
        {
            if (action.IsValid())
                Add(new GenericAction(action));
        }

        #region IRuleAction Members

        public override string ToString()
        {
            StringSet actionSet = new StringSet();
            actionSet.Separator = " ; ";

            foreach (IRuleAction action in this)
            {
                actionSet.Add(action.ToString());
            }
            return actionSet.ToString();
        }

        /// <summary>
        /// Example: actions "a = 1" and "b = 2" give "a = 1 ; b = 2".
        /// </summary>
        public string ToRuleString()
        {
            StringSet actionSet = new StringSet();
            actionSet.Separator = " ; ";

            foreach (IRuleAction action in this)
            {
                actionSet.Add(action.ToRuleString());
            }
            return actionSet.ToString();
        }

        /// <summary>
        /// Member strings are appended with no separator, so each action's own output has to supply
        /// any line breaks.
        /// </summary>
        public string ToHtmlLogString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Actions :").AppendLine();
            foreach (IRuleAction action in this)
            {
                builder.Append(action.ToHtmlLogString());
            }
            return builder.ToString();
        }

        public string ToLogString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Actions :").AppendLine();
            foreach (IRuleAction action in this)
            {
                builder.Append(action.ToLogString());
            }
            return builder.ToString();
        }

        public RuleVariableList getVariablesUsed()
        {
            RuleVariableList list = new RuleVariableList();
            foreach (IRuleAction action in this)
            {
                list.AddRange(action.getVariablesUsed());
            }
            return list;
        }

        /// <summary>
        /// A list has no storage model: the getter returns null and the setter ignores the value.
        /// </summary>
        public IStorageModel Representation
        {
            get
            {
                return null;
            }
            set
            {
              
            }
        }


        #endregion
    }
}

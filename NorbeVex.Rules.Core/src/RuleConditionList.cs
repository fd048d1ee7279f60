/*
 * A list of rule conditions that is itself an IRuleCondition, so lists can nest. Each member's
 * LogicalOperator says how it joins the member after it. ToString and ToRuleString write the
 * members in order with those joining words, and isNot wraps the whole text in a negation.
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
    public class RuleConditionList : List<IRuleCondition>, IRuleCondition
    {
        /// <summary>
        /// How this whole list joins whatever follows it when it is nested in another list; exposed
        /// as LogicalOperator.
        /// </summary>
        public LogicalOperator Operator;
        /// <summary>
        /// When true, both text forms wrap the joined conditions in a negation.
        /// </summary>
        public bool isNot;

        /// <summary>
        /// Hides List.Add so that null conditions are skipped.
        /// </summary>
        public void Add(IRuleCondition item)
        {
            if (item != null)
                base.Add(item);
        }

        /// <summary>
        /// Example: A with And, B with Or, then C gives A, the UI text for And, B, the UI text for
        /// Or, then C. The last member's own operator is never written.
        /// </summary>
        public override string ToString()
        {
            StringSet condition = new StringSet(" ");

            int i = 0;
            LogicalOperator lastOperator = LogicalOperator.None;

            foreach (IRuleCondition rule in this)
            {
                if (i > 0)
                {
                      condition.Add(UIUtil.GetUIString(lastOperator));
                }

                condition.Add(rule.ToString());
                lastOperator = rule.LogicalOperator;
                i++;
            }

            if (isNot)
                return "NOT ( " + condition.ToString() + " )";
            else
                return condition.ToString();
        }

        #region IRuleCondition Members

        /// <summary>
        /// Members use their rule strings, but the joining words still come from
        /// UIUtil.GetUIString, as in ToString.
        /// </summary>
        public string ToRuleString()
        {
            StringSet condition = new StringSet(" ");

            int i = 0;
            LogicalOperator lastOperator = LogicalOperator.None;

            foreach (IRuleCondition rule in this)
            {
                if (i > 0)
                {
                    condition.Add(UIUtil.GetUIString(lastOperator));
                }

                condition.Add(rule.ToRuleString());
                lastOperator = rule.LogicalOperator;
                i++;
            }

            // With isNot the result is "(!( … ))"; otherwise it is "( … )", so a nested list
            // always comes out grouped.
            if (isNot)
                return "(!( " + condition.ToString() + " ))";
            else
                return "( " + condition.ToString() + " )";
        }

        public RuleVariableList getVariablesUsed()
        {
           RuleVariableList list = new RuleVariableList();
            foreach (IRuleCondition condition in this)
            {
                list.AddRange(condition.getVariablesUsed());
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

        #region ILoggable

        /// <summary>
        /// Writes the list's own operator and negation flag, then each member's HTML log followed
        /// by a break.
        /// </summary>
        public string ToHtmlLogString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("Operator : {0} <br/>", Operator.ToString());
            builder.AppendFormat("isNot : {0} <br/>", isNot.ToString());
            builder.Append("Conditions : <br/>");
            foreach (IRuleCondition condition in this)
            {
               builder.Append(condition.ToHtmlLogString() + "<br/>"); 
            }
            return builder.ToString();
        }

        public string ToLogString()
        {
           StringBuilder builder = new StringBuilder();
            builder.AppendFormat("Operator : {0}", Operator.ToString());
            builder.AppendFormat("isNot : {0} ", isNot.ToString());
            builder.Append("Conditions :").AppendLine();
            foreach (IRuleCondition condition in this)
            {
                builder.Append(condition.ToLogString()).AppendLine(); 
            }
            return builder.ToString();
        }

        #endregion

        /// <summary>
        /// Alias for the Operator field required by IRuleCondition.
        /// </summary>
        public LogicalOperator LogicalOperator
        {
            get
            {
               return Operator;
            }
            set
            {
              Operator = value;
            }
        }
    }
}

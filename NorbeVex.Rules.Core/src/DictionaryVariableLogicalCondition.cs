/*
 * Compares a dictionary variable's entry, looked up by a LookupEntry key, against a rule value
 * using a relational operator. The same comparison is written several ways: ToString and the log
 * strings use the key's Code for display, and ToRuleString uses the key's Id for the rule script.
 * In and NotIn are expanded into one equality test per list item.
 */
using System;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Variable, DictionaryKey and Value must be set before any string method is called, because
    /// each one dereferences them.
    /// </summary>
    public class DictionaryVariableLogicalCondition : RuleConditionBase , IRuleConditionWithOperator 
    {
        public IDictionaryVariable Variable;
        public LookupEntry DictionaryKey;
        public RelationalOperator ComparisonOperator;
        public IRuleValue Value;

        public DictionaryVariableLogicalCondition(){}

        public DictionaryVariableLogicalCondition(IStorageModel representation): base(representation)
        {
          
        }


        #region IRuleConditionWithOperator Members

        /// <summary>
        /// Explicit interface member that reads and writes ComparisonOperator.
        /// </summary>
        RelationalOperator IRuleConditionWithOperator.Operator
        {
            get
            {
                return ComparisonOperator;
            }
            set
            {
                ComparisonOperator = value;
            }
        }

        #endregion

        /// <summary>
        /// Display form: for example, with Variable.Name "d", key Code "K1", operator "=" and Value
        /// "5", this gives d["K1"] = 5.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}[\"{1}\"] {2} {3}",
                                 this.Variable.Name,
                                 DictionaryKey.Code,
                                 UIUtil.GetRuleOperatorForRelationalOperator(ComparisonOperator),
                                 Value.ToString());
        }

        #region IRuleCondition Members

        /// <summary>
        /// The rule script uses the key's Id rather than its Code.
        /// </summary>
        public override string ToRuleString()
        {
            string condition = "";
            if (ComparisonOperator == RelationalOperator.In || ComparisonOperator == RelationalOperator.NotIn)
            {
                condition = HandleInOperators(condition);
            }
            else
            {
                // The rule script writes not-equal as "!=", not as the display symbol "≠".
                condition = string.Format("{0}[\"{1}\"] {2} {3}",
                                this.Variable.Name,
                                DictionaryKey.Id,
                                ComparisonOperator == RelationalOperator.NotEqualTo ? "!=" : UIUtil.GetRuleOperatorForRelationalOperator(ComparisonOperator),
                                Value.ToRuleString());
            }
            return condition;
           
        }

        /// <summary>
        /// Only StringListValue values are expanded; for any other value the empty input string is
        /// returned unchanged.
        /// </summary>
        private string HandleInOperators(string conditionRuleString)
        {
            string operatorString = "";
            string logicalOperatorString = "";
            if (ComparisonOperator == RelationalOperator.In)
            {
                operatorString = " = ";
                logicalOperatorString = " OR ";
            }
            else if (ComparisonOperator == RelationalOperator.NotIn)
            {
                operatorString = " != ";
                logicalOperatorString = " AND ";
            }

            if (Value is StringListValue)
            {
                string val = Value.ToRuleString();
                StringSet stringSet = new StringSet(logicalOperatorString);
                // Example: In with the value "A,B" on d and key Id 7 gives d["7"] = "A" OR d["7"]
                // = "B". NotIn uses != and AND. Spaces after commas stay inside the quotes.
                foreach (string str in val.Split(',')){
                    stringSet.Add(Variable.Name + "[\"" + DictionaryKey.Id + "\"]" + operatorString + "\"" + str + "\"");
                }
                conditionRuleString = stringSet.ToString();
            }
            return conditionRuleString;
        }

        #region ILoggable

        /// <summary>
        /// HTML log form uses the HTML display string of the operator and the value's rule string,
        /// ending in a line break.
        /// </summary>
        public override string ToHtmlLogString()
        {
            return string.Format("{0}[\"{1}\"] {2} {3} <br/>",
                                 this.Variable.Name,
                                 DictionaryKey.Code,
                                 UIUtil.GetHtmlDisplayString(ComparisonOperator),
                                 Value.ToRuleString());
        }

        public override string ToLogString()
        {
            return ToString();
        }

        #endregion

        /// <summary>
        /// Reports only the dictionary variable itself as used.
        /// </summary>
        public override Core.RuleVariableList getVariablesUsed()
        {
            RuleVariableList list = new RuleVariableList();
            list.Add(Variable);
            return list;
        }

        #endregion
    }

}

/*
 * Models the condition side of a rule and renders conditions three ways: display text, rule-script
 * text and log text. Conditions derive from RuleConditionBase and carry a LogicalOperator.
 * RuleConditionList uses that operator to join each condition to the next one, and can wrap the
 * whole group in a negation. Dictionary conditions name a key by Code for display and by Id for
 * the script. UIUtil and OperatorUtil translate RelationalOperator and LogicalOperator values to
 * and from the symbols and words those renderings use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    #region Base Class

    public abstract class RuleConditionBase : IRuleCondition
    {
        /// <summary>
        /// Connector to the condition that follows this one when a RuleConditionList renders. The
        /// last condition's value is not used there.
        /// </summary>
        public LogicalOperator LogicalOperator;
        public IStorageModel Representation;

        LogicalOperator IRuleCondition.LogicalOperator
        {
            get { return this.LogicalOperator; }
            set { this.LogicalOperator = value; }
        }

        IStorageModel IRuleCondition.Representation
        {
            get { return Representation; }
            set { Representation = value; }
        }

        public RuleConditionBase() { }

        public RuleConditionBase(IStorageModel Representation)
        {
            this.Representation = Representation;
        }

        public override string ToString()
        {
            return Representation.ToString();
        }

        /// <summary>
        /// Unless a subclass overrides this, the rule script receives the same Representation text
        /// that ToString shows.
        /// </summary>
        public virtual string ToRuleString()
        {
            return this.ToString();
        }

        #region ILoggable Members

        public abstract string ToHtmlLogString();

        public abstract string ToLogString();

        #endregion

        public abstract RuleVariableList getVariablesUsed();
    }

    #endregion

    #region Dictionary condition types

    public class BoolDictionaryVariableCondition : RuleConditionBase
    {
        public BoolDictionaryVariable Variable;

        public LookupEntry DictionaryKey;

        public BoolDictionaryVariableCondition() { }

        public BoolDictionaryVariableCondition(IStorageModel representation)
            : base(representation)
        {
        }

        public override string ToString()
        {
            // The display form indexes by the key's Code, and ToRuleString uses the key's Id. With
            // variable Flags and Code A1, this gives Flags["A1"].
            return string.Format(@"{0}[""{1}""]", Variable.Name, DictionaryKey.Code);
        }

        /// <summary>
        /// Returns the string format to be used in the  rule script
        /// </summary>
        public override string ToRuleString()
        {
            return string.Format(@"{0}[""{1}""]", Variable.Name, DictionaryKey.Id);
        }

        public override string ToHtmlLogString()
        {
            // Same as ToString with a trailing HTML line break for the log.
            return string.Format(@"{0}[""{1}""] <br/>", Variable.Name, DictionaryKey.Code);
        }

        public override string ToLogString()
        {
            return ToString();
        }

        public override RuleVariableList getVariablesUsed()
        {
            RuleVariableList list = new RuleVariableList();
            list.Add(Variable);
            return list;
        }

    }

    /// <summary>
    /// Applies for the Enum, Numeric and String dictionary.
    /// </summary>
    public class DictionaryVariableLogicalCondition : RuleConditionBase, IRuleConditionWithOperator
    {
        public IDictionaryVariable Variable;

        public LookupEntry DictionaryKey;
        /// <summary>
        /// Also exposed through IRuleConditionWithOperator.Operator, so writes through either view
        /// change this one field.
        /// </summary>
        public RelationalOperator ComparisonOperator;

        public IRuleValue Value;

        public DictionaryVariableLogicalCondition() { }

        public DictionaryVariableLogicalCondition(IStorageModel representation)
            : base(representation)
        {
        }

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

        public override string ToString()
        {
            // Display form uses the key's Code and the display operator, so NotEqualTo shows as
            // "≠" here.
            return string.Format(@"{0}[""{1}""] {2} {3}", Variable.Name, DictionaryKey.Code, UIUtil.GetRuleOperatorForRelationalOperator(ComparisonOperator), Value.ToString());
        }

        public override string ToRuleString()
        {
            string output = "";

            // In and NotIn are not written as one comparison. They are expanded into a chain of
            // comparisons by HandleInOperators.
            if (ComparisonOperator == RelationalOperator.In || ComparisonOperator == RelationalOperator.NotIn)
            {
                output = HandleInOperators(output);
            }
            else
                // The rule script writes not-equal as "!=", not as the display symbol "≠".
                output = string.Format(@"{0}[""{1}""] {2} {3}", Variable.Name, DictionaryKey.Id, ComparisonOperator == RelationalOperator.NotEqualTo ? "!=" : UIUtil.GetRuleOperatorForRelationalOperator(ComparisonOperator), Value.ToRuleString());
            return output;
        }

        /// <summary>
        /// Builds one comparison per listed value. For variable V, key Id k and a list value whose
        /// rule string is "a,b", In gives V["k"] = "a" OR V["k"] = "b". NotIn gives V["k"] != "a"
        /// AND V["k"] != "b".
        /// </summary>
        private string HandleInOperators(string conditionRuleString)
        {
            var operatorStr = "";
            var logicalOperatorStr = "";

            if (ComparisonOperator == RelationalOperator.In)
            {
                operatorStr = " = ";
                logicalOperatorStr = " OR ";
            }
            else if (ComparisonOperator == RelationalOperator.NotIn)
            {
                operatorStr = " != ";
                logicalOperatorStr = " AND ";
            }
            // When Value is not a StringListValue, the input string is returned unchanged. From
            // ToRuleString, that input is "".
            if (Value is StringListValue)
            {
                string valueRuleString = Value.ToRuleString();
                var set = new StringSet(logicalOperatorStr);
                // Pieces are split on commas only and are not trimmed, so any spaces around a
                // comma stay inside the quoted value.
                var valueRuletStrList = valueRuleString.Split(',');

                foreach (string valStr in valueRuletStrList)
                {
                    set.Add(Variable.Name + @"[""" + DictionaryKey.Id + @"""]" + operatorStr + "\"" + valStr + "\"");
                }
                conditionRuleString = set.ToString();
            }
            return conditionRuleString;
        }

        public override string ToHtmlLogString()
        {
            // GetHtmlDisplayString has no entry for In, NotIn and the other non-comparison
            // operators, so for those the operator position is empty.
            return string.Format(@"{0}[""{1}""] {2} {3} <br/>", Variable.Name, DictionaryKey.Code, UIUtil.GetHtmlDisplayString(ComparisonOperator), Value.ToRuleString());
        }

        public override string ToLogString()
        {
            return ToString();
        }

        public override RuleVariableList getVariablesUsed()
        {
            RuleVariableList list = new RuleVariableList();
            list.Add(Variable);
            return list;
        }
    }

    #endregion

    #region Generic Condition
    public class GenericCondition : RuleConditionBase
    {
        public string RuleText;
        /// <summary>
        /// Initialised here so getVariablesUsed returns a list, possibly empty, unless the field is
        /// reassigned.
        /// </summary>
        public RuleVariableList VariablesUsed = new RuleVariableList();

        public GenericCondition()
        {
        }

        public GenericCondition(string text)
            : base(new TextRepresentation(text))
        {
            RuleText = text;
        }

        public override string ToString()
        {
            // Adds a trailing space to the text, unlike GenericAction.ToString.
            return string.Format("{0} ", RuleText);
        }

        public override string ToHtmlLogString()
        {
            return string.Format("{0} <br/>", RuleText);
        }

        public override string ToLogString()
        {
            return ToString();
        }

        public override RuleVariableList getVariablesUsed()
        {
            return VariablesUsed;
        }
    }

    #endregion

    #region EmptyCondition

    /// <summary>
    /// A placeholder condition whose text "1 == 1" always holds, joined by And to whatever follows.
    /// Both constructors overwrite RuleText after any base constructor has run.
    /// </summary>
    public class EmptyCondition : GenericCondition
    {
        public EmptyCondition()
        {
            setRuleCondition();
        }

        public EmptyCondition(string text)
            : base(text)
        {
            setRuleCondition();
        }

        private void setRuleCondition()
        {
            LogicalOperator = Core.LogicalOperator.And;
            RuleText = "1 == 1";
        }
        public override RuleVariableList getVariablesUsed()
        {
            // Reports no variables by returning null rather than an empty list.
            return null;
        }
    }
    #endregion

    #region OR/AND etc Lists

    public static class OperatorUtil
    {
        /// <summary>
        /// Filled once by the static constructor. ToRuleOperatorString indexes it only for the
        /// operators in its first case group, and each of those has an entry here.
        /// </summary>
        private static Dictionary<RelationalOperator, string> mapping;
        static OperatorUtil()
        {
            mapping = new Dictionary<RelationalOperator, string>();
            mapping.Add(RelationalOperator.None, "");
            mapping.Add(RelationalOperator.EqualTo, "=");
            mapping.Add(RelationalOperator.Among, "");
            mapping.Add(RelationalOperator.NotEqualTo, "!=");
            mapping.Add(RelationalOperator.GreaterThan, ">");
            mapping.Add(RelationalOperator.EqualToOrGreaterThan, ">=");
            mapping.Add(RelationalOperator.LessThan, "<");
            mapping.Add(RelationalOperator.EqualToOrLessThan, "<=");
            mapping.Add(RelationalOperator.Between, "");
            mapping.Add(RelationalOperator.Expression, "");
            mapping.Add(RelationalOperator.Length, "Length");
            mapping.Add(RelationalOperator.LengthBetween, "");
            mapping.Add(RelationalOperator.Today, "");
            mapping.Add(RelationalOperator.In, "");
            mapping.Add(RelationalOperator.NotIn, "");
            mapping.Add(RelationalOperator.Append, "+=");
        }
        public static string ToRuleOperatorString(this RelationalOperator op)
        {
            switch (op)
            {
                case RelationalOperator.EqualTo:
                case RelationalOperator.NotEqualTo:
                case RelationalOperator.GreaterThan:
                case RelationalOperator.EqualToOrGreaterThan:
                case RelationalOperator.LessThan:
                case RelationalOperator.EqualToOrLessThan:
                case RelationalOperator.Append:
                    // Contains, StartsWith and EndsWith have no mapping entry, so they take their
                    // method name from the enum name instead.
                    return string.Format("{0} {1}", mapping[op], "@va");
                case RelationalOperator.Contains:
                case RelationalOperator.StartsWith:
                case RelationalOperator.EndsWith:
                    return string.Format(".{0}({1})", op.ToString(), "@va");
                case RelationalOperator.Length:
                    return string.Format(".Length == Convert.ToInt32(\"{1}\")", op.ToString(), "@va");
                default:
                    return "@va";
            }
        }
    }

    [CollectionDataContract]
    public class RuleConditionList : List<IRuleCondition>, IRuleCondition
    {
        public RuleConditionList() { }

        public LogicalOperator Operator;
        public LogicalOperator LogicalOperator { get { return Operator; } set { Operator = value; } }
        /// <summary>
        /// When true, the rendered group is wrapped in a negation.
        /// </summary>
        public bool isNot;

        /// <summary>
        /// Drops null items. This hides List.Add, so the check applies only when the call is made
        /// through a RuleConditionList reference.
        /// </summary>
        public new void Add(IRuleCondition item)
        {
            if (item != null)
                base.Add(item);
        }

        /// <summary>
        /// Writes each condition, preceded by the previous condition's LogicalOperator word.
        /// Conditions A (And), B (Or) and C render as "A and B or C". The first condition gets no
        /// connector, and the last condition's operator is never written.
        /// </summary>
        public override string ToString()
        {
            StringSet set = new StringSet(" ");

            int count = 0;
            LogicalOperator lop = LogicalOperator.None;
            foreach (IRuleCondition condition in this)
            {
                if (count > 0)
                {
                    set.Add(UIUtil.GetUIString(lop));
                }
                set.Add(condition.ToString());
                // The operator is remembered here and emitted only when the next condition
                // arrives, which is why it sits after the Add.
                lop = condition.LogicalOperator;
                count++;
            }

            // The display form gets parentheses only when negated.
            if (isNot)
                return "NOT ( " + set.ToString() + " )";
            else
                return set.ToString();
        }

        /// <summary>
        /// Uses the same joining as ToString, including the words from GetUIString, but with each
        /// condition's ToRuleString. The result is always parenthesised: "( A and B )", or "(!( A
        /// and B ))" when isNot is set.
        /// </summary>
        public string ToRuleString()
        {
            StringSet set = new StringSet(" ");

            int count = 0;
            LogicalOperator lop = LogicalOperator.None;
            foreach (IRuleCondition condition in this)
            {
                if (count > 0)
                {
                    set.Add(UIUtil.GetUIString(lop));
                }
                set.Add(condition.ToRuleString());
                lop = condition.LogicalOperator;
                count++;
            }

            if (isNot)
                return "(!( " + set.ToString() + " ))";
            else
                return "( " + set.ToString() + " )";
        }

        public RuleVariableList getVariablesUsed()
        {
            RuleVariableList list = new RuleVariableList();
            // Appends each condition's variables in order, so a variable used twice appears twice.
            foreach (IRuleCondition c in this)
                list.AddRange(c.getVariablesUsed());
            return list;
        }

        /// <summary>
        /// A list has no storage model: the getter always returns null and the setter discards the
        /// value.
        /// </summary>
        public IStorageModel Representation
        {
            get { return null; }
            set { }
        }


        #region ILoggable Members

        public string ToHtmlLogString()
        {
            StringBuilder log = new StringBuilder();
            log.AppendFormat("Operator : {0} <br/>", Operator.ToString());
            log.AppendFormat("isNot : {0} <br/>", isNot.ToString());
            log.Append("Conditions : <br/>");

            foreach (IRuleCondition condition in this)
            {
                log.Append(condition.ToHtmlLogString() + "<br/>");
            }
            return log.ToString();
        }

        public string ToLogString()
        {
            StringBuilder log = new StringBuilder();
            // The operator and isNot entries are written with no line break between them. Only the
            // "Conditions :" header and each condition end a line.
            log.AppendFormat("Operator : {0}", Operator.ToString());
            log.AppendFormat("isNot : {0} ", isNot.ToString());
            log.Append("Conditions :").AppendLine();

            foreach (IRuleCondition condition in this)
            {
                log.Append(condition.ToLogString()).AppendLine();
            }
            return log.ToString();
        }

        #endregion
    }

    #endregion

    #region UI utilities

    public static class UIUtil
    {
        /// <summary>
        /// Produces display symbols, so NotEqualTo becomes "≠". Unlisted values, such as None, give
        /// "".
        /// </summary>
        public static string GetRuleOperatorForRelationalOperator(RelationalOperator op)
        {
            switch (op)
            {
                case RelationalOperator.EqualTo: return "=";
                case RelationalOperator.NotEqualTo: return "≠";
                case RelationalOperator.LessThan: return "<";
                case RelationalOperator.EqualToOrGreaterThan: return ">=";
                case RelationalOperator.EqualToOrLessThan: return "<=";
                case RelationalOperator.GreaterThan: return ">";
                case RelationalOperator.In: return "in";
                case RelationalOperator.NotIn: return "not in";
                case RelationalOperator.Contains: return "Contains";
                case RelationalOperator.Among: return "Among";
                case RelationalOperator.Between: return "Between";
                case RelationalOperator.StartsWith: return "Starts With";
                case RelationalOperator.EndsWith: return "Ends With";
                case RelationalOperator.Expression: return "Expression"; 
                case RelationalOperator.Length: return "Length"; 
                case RelationalOperator.LengthBetween: return "Length Between"; 
                case RelationalOperator.Today: return "Today"; 
                case RelationalOperator.Append: return "+=";
                default: return "";
            }
        }
        /// <summary>
        /// Reverses GetRuleOperatorForRelationalOperator and also accepts "!=" for NotEqualTo. Any
        /// unknown string, including "", falls back to EqualTo, so None shown as "" reads back as
        /// EqualTo.
        /// </summary>
        public static RelationalOperator GetRelationalOperatorForDisplayName(string operatorString)
        {
            switch (operatorString)
            {
                case "=": return RelationalOperator.EqualTo;
                case "!=": 
                case "≠": return RelationalOperator.NotEqualTo;
                case "<": return RelationalOperator.LessThan;
                case ">=": return RelationalOperator.EqualToOrGreaterThan;
                case "<=": return RelationalOperator.EqualToOrLessThan;
                case ">": return RelationalOperator.GreaterThan;
                case "in": return RelationalOperator.In;
                case "not in": return RelationalOperator.NotIn;
                case "Contains": return RelationalOperator.Contains;
                case "Among": return RelationalOperator.Among;
                case "Between": return RelationalOperator.Between;
                case "Starts With": return RelationalOperator.StartsWith;
                case "Ends With": return RelationalOperator.EndsWith;
                case "Expression": return RelationalOperator.Expression;
                case "Length": return RelationalOperator.Length;
                case "Length Between": return RelationalOperator.LengthBetween;
                case "Today": return RelationalOperator.Today; 
                case "+=": return RelationalOperator.Append; 
                default: return RelationalOperator.EqualTo;
            }
        }

        /// <summary>
        /// Writes the six comparison operators as HTML entities, for example "&amp;lt;&amp;#61;"
        /// for EqualToOrLessThan. Every other operator gives "".
        /// </summary>
        public static string GetHtmlDisplayString(RelationalOperator op)
        {
            switch (op)
            {
                case RelationalOperator.EqualTo: return "&#61;";
                case RelationalOperator.NotEqualTo: return "&#33;&#61;";
                case RelationalOperator.LessThan: return "&lt;";
                case RelationalOperator.EqualToOrGreaterThan: return "&gt;&#61;";
                case RelationalOperator.EqualToOrLessThan: return "&lt;&#61;";
                case RelationalOperator.GreaterThan: return "&gt;";
                default: return "";
            }
        }

        /// <summary>
        /// Lower-case words used to join conditions in both the display form and the rule-script
        /// form of RuleConditionList. None gives "".
        /// </summary>
        public static string GetUIString(LogicalOperator op)
        {
            switch (op)
            {
                case LogicalOperator.And: return "and";
                case LogicalOperator.Or: return "or";
                default: return "";
            }
        }

        /// <summary>
        /// Space-padded "&amp;&amp;" and "||" connectors. Any other value gives "".
        /// </summary>
        public static string GetRuleString(LogicalOperator op)
        {
            switch (op)
            {
                case LogicalOperator.And: return " && ";
                case LogicalOperator.Or: return " || ";
                default: return "";
            }
        }
    }

    #endregion
}

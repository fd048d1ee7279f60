/*
 * Turns a condition made of a variable, a relational operator and a value into two kinds of text:
 * a readable display string used by ToString and both log outputs, and a rule-expression string
 * from ToRuleString. Both paths return an empty string while Value is null, send In and NotIn to
 * the shared HandleInOperators, and otherwise switch on the operator, reading Variable.Name and
 * the value text. Length and Between get extra parsing of the value text or range bounds.
 * getVariablesUsed reports the single referenced variable, which
 * RuleBase.UpdateMetaDataFromContents records into the rule metadata.
 */
#region Using directives

using System;
using System.Linq;
using NorbeVex.Rules.Utils;
using System.Globalization;
#endregion

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Class containing a variable reference, operator and value operands
    /// </summary>
    public class VariableLogicalCondition : RuleConditionBase, IRuleConditionWithOperator
    {
        /// <summary>
        /// Variable reference
        /// </summary>
        public Variable Variable = null;

        /// <summary>
        /// Comparison operator
        /// </summary>
        public RelationalOperator ComparisonOperator;

        /// <summary>
        /// Value to compare against
        /// </summary>
        public IRuleValue Value = null;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public VariableLogicalCondition()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="representation">Representation storage model</param>
        public VariableLogicalCondition(IStorageModel representation)
            : base(representation)
        {
        }

        #endregion

        #region IRuleConditionWithOperator Members

        /// <summary>
        /// Comparison operator
        /// </summary>
        public RelationalOperator Operator
        {
            // Operator and ComparisonOperator share one store, so setting either changes what both
            // string builders emit.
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

        #region IRuleCondition Members

        /// <summary>
        /// Converts and returns the current instance as a string
        /// </summary>
        /// <returns>String represenation of the current instance</returns>
        public override string ToString()
        {
            return ToDisplayString();
        }

        /// <summary>
        /// Converts the current instance to a display string
        /// </summary>
        /// <returns>Display string</returns>
        private string ToDisplayString()
        {
            // Stays empty when Value is null, so a condition without a value displays as nothing
            // instead of failing on Value.ToString.
            string conditionRuleString = string.Empty;
            // In and NotIn are handled before the general switch, so their display text is the
            // same as their rule string.
            if (Value != null && (ComparisonOperator == RelationalOperator.In || ComparisonOperator == RelationalOperator.NotIn))
            {
                conditionRuleString = HandleInOperators(conditionRuleString);
            }
            else if (Value != null)
            {
                // Variable must be set whenever Value is, since its Name is read; the right-hand
                // side comes from Value.ToString, not ToRuleString. For Age, GreaterThan and 18
                // this yields "Age > 18".
                conditionRuleString = string.Format(CultureInfo.InvariantCulture, "{0}{1}", Variable.Name, GetDisplayRightHandSideValue(ComparisonOperator, Value.ToString()));
            }

            return conditionRuleString;
        }

        /// <summary>
        /// Returns the operator-and-value part of the display text, each form starting with a space
        /// so it can follow the variable name directly.
        /// </summary>
        private string GetDisplayRightHandSideValue(RelationalOperator op, string value)
        {
            switch (op)
            {
                case RelationalOperator.EqualTo:
                    return string.Format(CultureInfo.InvariantCulture, " = {0}", value);

                case RelationalOperator.NotEqualTo:
                    return string.Format(CultureInfo.InvariantCulture, " != {0}", value);

                case RelationalOperator.LessThan:
                    return string.Format(CultureInfo.InvariantCulture, " < {0}", value);

                case RelationalOperator.EqualToOrGreaterThan:
                    return string.Format(CultureInfo.InvariantCulture, " >= {0}", value);

                case RelationalOperator.EqualToOrLessThan:
                    return string.Format(CultureInfo.InvariantCulture, " <= {0}", value);

                case RelationalOperator.GreaterThan:
                    return string.Format(CultureInfo.InvariantCulture, " > {0}", value);

                // Among and Contains produce identical text.
                case RelationalOperator.Among:
                case RelationalOperator.Contains:
                    return string.Format(CultureInfo.InvariantCulture, " Contains({0})", value);

                case RelationalOperator.StartsWith:
                    return string.Format(CultureInfo.InvariantCulture, " Startswith({0})", value);

                case RelationalOperator.EndsWith:
                    return string.Format(CultureInfo.InvariantCulture, " Endswith({0})", value);

                case RelationalOperator.Between:
                    return string.Format(CultureInfo.InvariantCulture, " Between {0}", value);

                case RelationalOperator.Today:
                    return string.Format(CultureInfo.InvariantCulture, " {0}", value);

                case RelationalOperator.Length:
                    // Length value text has the form "n", "n;op" or "n1,n2;op"; null or empty text
                    // falls through to the non-zero length form.
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Quotes are stripped so the numbers and the operator can be read as bare
                        // tokens.
                        value = value.Replace("\"", string.Empty);
                        string[] operandsOrValues = value.Split(';');
                        if (operandsOrValues.Length == 1)
                        {
                            // A single token means an exact length: "5" gives " Has Length = 5".
                            return string.Format(CultureInfo.InvariantCulture, " Has Length = {0}", operandsOrValues[0].Trim());
                        }
                        else
                        {
                            string[] operatorsAndValues = operandsOrValues[0].Split(',');
                            if (operatorsAndValues.Length == 1)
                            {
                                // One number plus an operator: "5;<" gives " Has Length < 5".
                                return string.Format(CultureInfo.InvariantCulture, " Has Length {1} {0}", operatorsAndValues[0].Trim(), operandsOrValues[1].Trim());
                            }
                            else
                            {
                                // Two numbers bound the length on both sides, the second with the
                                // mirrored operator from GetOppOperator: for Name and "3,8;>" this
                                // gives " Has Length > 3 and Name Has Length < 8".
                                return string.Format(CultureInfo.InvariantCulture, " Has Length {3} {0} and {2} Has Length {4} {1}", operatorsAndValues[0].Trim(), operatorsAndValues[1].Trim(), Variable.Name, operandsOrValues[1].Trim(), GetOppOperator(operandsOrValues[1].Trim()));
                            }
                        }
                    }
                    // With no value text the display shows only a non-zero length check.
                    return string.Format(CultureInfo.InvariantCulture, " Has Length != 0");
            case RelationalOperator.LengthBetween:
                // LengthBetween shows the raw value text without reading its bounds.
                return string.Format(CultureInfo.InvariantCulture, " Length {0} ", value);
                // Any operator not listed here displays as equality.
                default:
                    return string.Format(CultureInfo.InvariantCulture, " = {0}", value);
            }
        }

        /// <summary>
        /// Converts the current instance as a rule string
        /// </summary>
        /// <returns>Rule string</returns>
        public override string ToRuleString()
        {
            // Same null and In/NotIn handling as ToDisplayString, but the remaining operators
            // produce expression text instead of readable text.
            string conditionRuleString = string.Empty;
            if (Value != null && (ComparisonOperator == RelationalOperator.In || ComparisonOperator == RelationalOperator.NotIn))
            {
                conditionRuleString = HandleInOperators(conditionRuleString);
            }
            else if (Value != null)
            {
                conditionRuleString = GetRuleString();
            }
            return conditionRuleString;
        }

        /// <summary>
        /// Builds "name op value" text from Value.ToRuleString, so quoting of the value comes from
        /// the value type; Between, Length and LengthBetween build their own operands instead.
        /// </summary>
        private string GetRuleString()
        {
            string variableName = Variable.Name;
            string valueString = Value.ToRuleString();

            switch (ComparisonOperator)
            {
                case RelationalOperator.EqualTo:
                    return string.Format(CultureInfo.InvariantCulture, "{0} = {1}", variableName, valueString);
                case RelationalOperator.NotEqualTo:
                    return string.Format(CultureInfo.InvariantCulture, "{0} != {1}", variableName, valueString);
                case RelationalOperator.LessThan:
                    return string.Format(CultureInfo.InvariantCulture, "{0} < {1}", variableName, valueString);
                case RelationalOperator.EqualToOrGreaterThan:
                    return string.Format(CultureInfo.InvariantCulture, "{0} >= {1}", variableName, valueString);
                case RelationalOperator.EqualToOrLessThan:
                    return string.Format(CultureInfo.InvariantCulture, "{0} <= {1}", variableName, valueString);
                case RelationalOperator.GreaterThan:
                    return string.Format(CultureInfo.InvariantCulture, "{0} > {1}", variableName, valueString);
                case RelationalOperator.Among:
                case RelationalOperator.Contains:
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Contains({1})", variableName, valueString);
                case RelationalOperator.StartsWith:
                    return string.Format(CultureInfo.InvariantCulture, "{0}.StartsWith({1})", variableName, valueString);
                case RelationalOperator.EndsWith:
                    return string.Format(CultureInfo.InvariantCulture, "{0}.EndsWith({1})", variableName, valueString);
                case RelationalOperator.Today:
                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", variableName, valueString);
                case RelationalOperator.Between:

                    // These stay null when Value is none of the three range types, and
                    // string.Format then renders them as empty text.
                    string strStartValue = null;
                    string strEndValue = null;

                    if (Value is IntValueRange) //IntValueRange
                    {
                        strStartValue = string.Format(CultureInfo.InvariantCulture, "Convert.ToInt32(\"{0}\")", ((IntValueRange)Value).StartValue);
                        strEndValue = string.Format(CultureInfo.InvariantCulture, "Convert.ToInt32(\"{0}\")", ((IntValueRange)Value).EndValue);
                    }
                    else if (Value is DecimalValueRange) //DecimalValueRange
                    {
                        strStartValue = string.Format(CultureInfo.InvariantCulture, "Convert.ToDecimal(\"{0}\")", ((DecimalValueRange)Value).StartValue);
                        strEndValue = string.Format(CultureInfo.InvariantCulture, "Convert.ToDecimal(\"{0}\")", ((DecimalValueRange)Value).EndValue);
                    }
                    else if (Value is DateValueRange) //DateValueRange
                    {
                        strStartValue = string.Format(CultureInfo.InvariantCulture, "Convert.ToDateTime(\"{0}\")", ((DateValueRange)Value).StartValue);
                        strEndValue = string.Format(CultureInfo.InvariantCulture, "Convert.ToDateTime(\"{0}\")", ((DateValueRange)Value).EndValue);
                    }

                    // Both bounds are exclusive: an int range 1 to 10 on X gives (X >
                    // Convert.ToInt32("1") && X < Convert.ToInt32("10")), so X equal to 1 or 10
                    // fails.
                    return string.Format(CultureInfo.InvariantCulture, "({1} > {0} && {1} < {2})", strStartValue, Variable.Name, strEndValue);

                case RelationalOperator.Length:

                    // Same "n", "n;op", "n1,n2;op" parsing as the display path, but applied to the
                    // rule-string form of the value, with each number wrapped in Convert.ToInt32.
                    if (!string.IsNullOrEmpty(valueString))
                    {
                        valueString = valueString.Replace("\"", string.Empty);
                        string[] operandsOrValues = valueString.Split(';');
                        if (operandsOrValues.Length == 1)
                        {
                            // "5" on Name gives Name.Length = Convert.ToInt32("5").
                            return string.Format(CultureInfo.InvariantCulture, "{0}.Length = Convert.ToInt32(\"{1}\")", variableName, operandsOrValues[0].Trim());
                        }
                        else
                        {
                            string[] operatorsAndValues = operandsOrValues[0].Split(',');
                            if (operatorsAndValues.Length == 1)
                            {
                                return string.Format(CultureInfo.InvariantCulture, "{0}.Length {2} Convert.ToInt32(\"{1}\")", variableName, operatorsAndValues[0].Trim(), operandsOrValues[1].Trim());
                            }
                            else
                            {
                                // "3,8;>=" on Name gives Name.Length >= Convert.ToInt32("3") &&
                                // Name.Length <= Convert.ToInt32("8").
                                return string.Format(CultureInfo.InvariantCulture, "{2}.Length {3} Convert.ToInt32(\"{0}\") && {2}.Length {4} Convert.ToInt32(\"{1}\")", operatorsAndValues[0].Trim(), operatorsAndValues[1].Trim(), Variable.Name, operandsOrValues[1].Trim(), GetOppOperator(operandsOrValues[1].Trim()));
                            }
                        }
                    }
                    // With no value text the rule only requires a non-zero length.
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Length != 0", variableName);

                case RelationalOperator.LengthBetween :
                    // A Value that is not an IntValueRange is replaced by a new IntValueRange so
                    // StartValue and EndValue can still be read.
                    IntValueRange intRange = (Value as IntValueRange) ?? new IntValueRange();
                    // Exclusive bounds as in Between, applied to the variable's Length rather than
                    // its value.
                    return string.Format(CultureInfo.InvariantCulture, "({1}.Length > Convert.ToInt32(\"{0}\") && {1}.Length < Convert.ToInt32(\"{2}\"))", intRange.StartValue, Variable.Name, intRange.EndValue);

                default:
                    return string.Format(CultureInfo.InvariantCulture, "{0} = {1}", variableName, valueString);

            }
        }
        /// <summary>
        /// Mirrors a comparison operator to express the upper bound of a two-sided length check:
        /// "&lt;" becomes "&gt;" and "&gt;=" becomes "&lt;=".
        /// </summary>
        private static string GetOppOperator(string op)
        {
            switch (op)
            {
                // "!=" maps to itself.
                case "!=":
                    return "!=";
                case "<":
                    return ">";
                case ">":
                    return "<";
                case "<=":
                    return ">=";
                case ">=":
                    return "<=";
            }
            // Any other token, including "=" or an empty one, becomes "!=".
            return "!=";
        }
        /// <summary>
        /// Expands an In or NotIn list into one comparison per item; the argument is returned
        /// unchanged when Value is neither a StringListValue nor a StringValue.
        /// </summary>
        private string HandleInOperators(string conditionRuleString)
        {
            string textReplacable = "";
            string logicalOp = "";
            // In compares each item with " = " and uses " OR "; NotIn uses " != " and " AND ".
            if (ComparisonOperator == RelationalOperator.In)
            {
                textReplacable = " = ";
                logicalOp = " OR ";
            }
            else if (ComparisonOperator == RelationalOperator.NotIn)
            {
                textReplacable = " != ";
                logicalOp = " AND ";
            }

            if (Value is StringListValue || Value is StringValue)
            {
                string strvalue = Value.ToString();
                // The StringSet is built with the logical operator, and the final text comes from
                // its ToString.
                StringSet ruleStr = new StringSet(logicalOp);
                // Items are split on commas without trimming, so spaces next to a comma stay
                // inside the quotes; "A,B" with In on Code gives the items Code = "A" and Code =
                // "B".
                foreach (string str in strvalue.Split(','))
                {
                    // Quotes and backslashes in an item are escaped, as StringValue.ToRuleString does.
                    ruleStr.Add(Variable.Name + textReplacable + "\"" + str.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
                }
                conditionRuleString = ruleStr.ToString();
            }
            return conditionRuleString;
        }

        #endregion

        #region ILoggable Members

        /// <summary>
        /// Converts and returns the instance as a Html log string
        /// </summary>
        /// <returns>Html log string</returns>
        public override string ToHtmlLogString()
        {
            // The HTML log and the plain log both reuse the display string, with no HTML markup
            // added.
            return ToDisplayString();
        }

        /// <summary>
        /// Converts and returns the instance as a log string
        /// </summary>
        /// <returns></returns>
        public override string ToLogString()
        {
            return ToDisplayString();
        }

        /// <summary>
        /// Retrieves the variables used in the current rule
        /// </summary>
        /// <returns>Used variables list</returns>
        public override RuleVariableList getVariablesUsed()
        {
            // The list holds exactly one entry, the Variable field.
            RuleVariableList list = new RuleVariableList();
            list.Add(Variable);
            return list;
        }

        #endregion
    }
}

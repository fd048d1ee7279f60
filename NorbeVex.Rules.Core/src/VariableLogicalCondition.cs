/*
 * Compares one variable against a value with a relational operator and renders the comparison as
 * text in two forms. ToString, ToLogString and ToHtmlLogString all return the readable display
 * form built by ToDisplayString, while ToRuleString builds an expression string through
 * GetRuleString. In both paths In and NotIn go to HandleInOperators, which expands a
 * comma-separated value into a chain of single comparisons. When Value is null, both forms are an
 * empty string. The Length operator reads its value as a small "bounds;operator" text, and
 * GetOppOperator supplies the mirrored operator for the upper bound.
 */
using NorbeVex.Rules.Utils;
using System;
using System.Globalization;


namespace NorbeVex.Rules.Core
{
    public class VariableLogicalCondition : RuleConditionBase, IRuleConditionWithOperator
    {
        /// <summary>
        /// Variable.Name appears in every generated string, and Value decides whether any text is
        /// produced at all.
        /// </summary>
        public Variable Variable;
        public RelationalOperator ComparisonOperator;
        public IRuleValue Value;

        public VariableLogicalCondition()
        {
        }

        public VariableLogicalCondition(IStorageModel representation) : base(representation) { }

        /// <summary>
        /// Exposes ComparisonOperator under the name the interface expects, so reading or setting
        /// either one changes the same field.
        /// </summary>
        public RelationalOperator Operator
        {
            get
            {
                return ComparisonOperator;
            }
            set
            {
                this.ComparisonOperator = value;
            }
        }

        public override string ToString()
        {
            return ToDisplayString();
        }

        /// <summary>
        /// Unless the operator is In or NotIn, the result is the variable name followed by the
        /// right-hand side text. For example, Age with GreaterThan and value "18" gives "Age &gt;
        /// 18".
        /// </summary>
        private string ToDisplayString()
        {
            string ret = String.Empty;
            // In and NotIn reuse HandleInOperators, so their display text is the same as their
            // rule string.
            if (Value != null && (ComparisonOperator == RelationalOperator.In || ComparisonOperator == RelationalOperator.NotIn))
            {
                ret = HandleInOperators(ret);
            }
            else if (Value != null)
                ret = String.Format(CultureInfo.InvariantCulture, "{0}{1}", Variable.Name, GetDisplayRightHandSideValue(ComparisonOperator, Value.ToString()));

            return ret;
        }

        /// <summary>
        /// Every result starts with a space so it can be appended straight after the variable name,
        /// and any operator not listed falls back to " = ".
        /// </summary>
        private string GetDisplayRightHandSideValue(RelationalOperator op, string value)
        {
            string ret;
            switch (op)
            {
                case RelationalOperator.EqualTo:

                    ret = string.Format(CultureInfo.InvariantCulture, " = {0}", value);
                    break;

                case RelationalOperator.NotEqualTo:

                    ret = string.Format(CultureInfo.InvariantCulture, " != {0}", value);
                    break;

                case RelationalOperator.LessThan:

                    ret = string.Format(CultureInfo.InvariantCulture, " < {0}", value);
                    break;

                case RelationalOperator.EqualToOrGreaterThan:

                    ret = string.Format(CultureInfo.InvariantCulture, " >= {0}", value);
                    break;

                case RelationalOperator.EqualToOrLessThan:

                    ret = string.Format(CultureInfo.InvariantCulture, " <= {0}", value);
                    break;

                case RelationalOperator.GreaterThan:

                    ret = string.Format(CultureInfo.InvariantCulture, " > {0}", value);
                    break;

                // Among and Contains share one rendering, so they cannot be told apart in log
                // text.
                case RelationalOperator.Among:
                case RelationalOperator.Contains:
                    ret = string.Format(CultureInfo.InvariantCulture, " Contains({0})", value);
                    break;

                case RelationalOperator.StartsWith:
                    ret = string.Format(CultureInfo.InvariantCulture, " Startswith({0})", value);
                    break;

                case RelationalOperator.EndsWith:
                    ret = string.Format(CultureInfo.InvariantCulture, " Endswith({0})", value);
                    break;

                case RelationalOperator.Between:

                    ret = string.Format(CultureInfo.InvariantCulture, " Between {0}", value);
                    break;
                case RelationalOperator.Today:

                    ret = string.Format(CultureInfo.InvariantCulture, " {0}", value);
                    break;

                // Quotes are stripped and the value is split on ';' into bounds and operator. For
                // example, "5" gives " Has Length = 5" and "5;>" gives " Has Length > 5". The
                // value "3,8;>" gives " Has Length > 3 and Age Has Length < 8", where the second
                // operator is mirrored by GetOppOperator.
                case RelationalOperator.Length:
                    if (!string.IsNullOrEmpty(value))
                    {
                        value = value.Replace("\"", string.Empty);
                        var condition = value.Split(';');
                        if (condition.Length == 1)
                        {
                            ret = string.Format(CultureInfo.InvariantCulture, " Has Length = {0}", condition[0].Trim());
                        }
                        else
                        {
                            var sideValues = condition[0].Split(',');
                            if (sideValues.Length == 1)
                            {
                                ret = string.Format(CultureInfo.InvariantCulture, " Has Length {1} {0}", sideValues[0].Trim(), condition[1].Trim());
                            }
                            else
                            {
                                ret = string.Format(CultureInfo.InvariantCulture, " Has Length {3} {0} and {2} Has Length {4} {1}", sideValues[0].Trim(), sideValues[1].Trim(), this.Variable.Name, condition[1].Trim(), GetOppOperator(condition[1].Trim()));
                            }
                        }
                    }
                    else
                    {
                        // An empty value means the condition only requires a length that is not
                        // zero.
                        ret = string.Format(CultureInfo.InvariantCulture, " Has Length != 0");
                    }
                    break;
                case RelationalOperator.LengthBetween:

                    ret = string.Format(CultureInfo.InvariantCulture, " Length {0} ", value);
                    break;

                default:

                    ret = string.Format(CultureInfo.InvariantCulture, " = {0}", value);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Follows the same branching as ToDisplayString but emits expression text, and it returns
        /// an empty string when Value is null.
        /// </summary>
        public override string ToRuleString()
        {
            string ret = string.Empty;

            if (Value != null && (ComparisonOperator == RelationalOperator.In || ComparisonOperator == RelationalOperator.NotIn))
                ret = HandleInOperators(ret);
            else if (Value != null)
                ret = GetRuleString();

            return ret;
        }

        /// <summary>
        /// Uses the value's ToRuleString form rather than its ToString form, so the right-hand side
        /// can differ from the display text.
        /// </summary>
        private string GetRuleString()
        {
            var variableexp = Variable.Name;
            var valueexp = Value.ToRuleString();
            switch (ComparisonOperator)
            {
                case RelationalOperator.EqualTo:

                    return string.Format(CultureInfo.InvariantCulture, "{0} = {1}", variableexp, valueexp);

                case RelationalOperator.NotEqualTo:

                    return string.Format(CultureInfo.InvariantCulture, "{0} != {1}", variableexp, valueexp);

                case RelationalOperator.LessThan:

                    return string.Format(CultureInfo.InvariantCulture, "{0} < {1}", variableexp, valueexp);

                case RelationalOperator.EqualToOrGreaterThan:

                    return string.Format(CultureInfo.InvariantCulture, "{0} >= {1}", variableexp, valueexp);

                case RelationalOperator.EqualToOrLessThan:

                    return string.Format(CultureInfo.InvariantCulture, "{0} <= {1}", variableexp, valueexp);

                case RelationalOperator.GreaterThan:

                    return string.Format(CultureInfo.InvariantCulture, "{0} > {1}", variableexp, valueexp);

                case RelationalOperator.Among:
                case RelationalOperator.Contains:
                    return string.Format(CultureInfo.InvariantCulture, "{0}.Contains({1})", variableexp, valueexp);

                case RelationalOperator.StartsWith:
                    return string.Format(CultureInfo.InvariantCulture, "{0}.StartsWith({1})", variableexp, valueexp);

                case RelationalOperator.EndsWith:
                    return string.Format(CultureInfo.InvariantCulture, "{0}.EndsWith({1})", variableexp, valueexp);

                case RelationalOperator.Today:

                    return string.Format(CultureInfo.InvariantCulture, "{0} {1}", variableexp, valueexp);

                // Both bounds are exclusive and are wrapped in a Convert call chosen by the range
                // type. For example, an IntValueRange from 1 to 10 on X gives (X >
                // Convert.ToInt32("1") && X < Convert.ToInt32("10")). For any other value type
                // both bounds stay null and format as empty text.
                case RelationalOperator.Between:
                    object startValueString = null, endValueString = null;
                    if (Value is IntValueRange)
                    {
                        startValueString = string.Format(CultureInfo.InvariantCulture, "Convert.ToInt32(\"{0}\")", (Value as IntValueRange).StartValue);
                        endValueString = string.Format(CultureInfo.InvariantCulture, "Convert.ToInt32(\"{0}\")", (Value as IntValueRange).EndValue);
                    }
                    else if (Value is DecimalValueRange)
                    {
                        startValueString = string.Format(CultureInfo.InvariantCulture, "Convert.ToDecimal(\"{0}\")", (Value as DecimalValueRange).StartValue);
                        endValueString = string.Format(CultureInfo.InvariantCulture, "Convert.ToDecimal(\"{0}\")", (Value as DecimalValueRange).EndValue);
                    }
                    else if (Value is DateValueRange)
                    {
                        startValueString = string.Format(CultureInfo.InvariantCulture, "Convert.ToDateTime(\"{0}\")", (Value as DateValueRange).StartValue);
                        endValueString = string.Format(CultureInfo.InvariantCulture, "Convert.ToDateTime(\"{0}\")", (Value as DateValueRange).EndValue);
                    }
                    return String.Format(CultureInfo.InvariantCulture, "({1} > {0} && {1} < {2})", startValueString, this.Variable.Name, endValueString);

                // Parses the same "bounds;operator" text as the display form. For example, "3,8;>"
                // on X gives X.Length > Convert.ToInt32("3") && X.Length < Convert.ToInt32("8").
                case RelationalOperator.Length:
                    if (!string.IsNullOrEmpty(valueexp))
                    {
                        valueexp = valueexp.Replace("\"", string.Empty);
                        var condition = valueexp.Split(';');
                        if (condition.Length == 1)
                            return string.Format(CultureInfo.InvariantCulture, "{0}.Length = Convert.ToInt32(\"{1}\")", variableexp, condition[0].Trim());
                        else
                        {
                            var sideValues = condition[0].Split(',');
                            if (sideValues.Length == 1)
                                return string.Format(CultureInfo.InvariantCulture, "{0}.Length {2} Convert.ToInt32(\"{1}\")", variableexp, sideValues[0].Trim(), condition[1].Trim());
                            else
                                return string.Format(CultureInfo.InvariantCulture, "{2}.Length {3} Convert.ToInt32(\"{0}\") && {2}.Length {4} Convert.ToInt32(\"{1}\")", sideValues[0].Trim(), sideValues[1].Trim(), this.Variable.Name, condition[1].Trim(), GetOppOperator(condition[1].Trim()));
                        }
                    }
                    else
                        return string.Format(CultureInfo.InvariantCulture, "{0}.Length != 0", variableexp);
                case RelationalOperator.LengthBetween:
                    // A value that is not an IntValueRange is replaced by a new IntValueRange, so
                    // the bounds are read from an object that is never null. Both bounds are
                    // exclusive.
                    var lenVal = Value as IntValueRange ?? new IntValueRange();
                    return string.Format(CultureInfo.InvariantCulture, "({1}.Length > Convert.ToInt32(\"{0}\") && {1}.Length < Convert.ToInt32(\"{2}\"))", lenVal.StartValue, this.Variable.Name, lenVal.EndValue);
                default:

                    return string.Format(CultureInfo.InvariantCulture, "{0} = {1}", variableexp, valueexp);
            }
        }

        /// <summary>
        /// Turns the lower-bound operator into its mirror for the upper bound of a two-value length
        /// test. Any text other than the four listed operators, including "=", maps to "!=".
        /// </summary>
        private static string GetOppOperator(string op)
        {
            switch (op)
            {
                case "<":
                    return ">";
                case ">":
                    return "<";
                case "<=":
                    return ">=";
                case ">=":
                    return "<=";
                default:
                    return "!=";
            }
        }

        /// <summary>
        /// In compares each item with " = " and joins the results with " OR ", while NotIn uses "
        /// != " joined with " AND ". For example, In on Code with "a,b" produces the pieces Code =
        /// "a" and Code = "b". Only StringListValue and StringValue are expanded; for any other
        /// type the incoming string is returned unchanged, which is empty from both callers.
        /// </summary>
        private string HandleInOperators(string conditionRuleString)
        {
            // Both stay empty when the operator is neither In nor NotIn, but both callers only
            // reach this method for those two operators.
            string op = "", join = "";
            if (ComparisonOperator == RelationalOperator.In)
            {
                op = " = ";
                join = " OR ";
            }
            else if (ComparisonOperator == RelationalOperator.NotIn)
            {
                op = " != ";
                join = " AND ";
            }
            //Prepare rule string here
            if (Value is StringListValue || Value is StringValue)
            {
                var values = Value.ToString();
                StringSet strset = new StringSet(join);
                // Items are not trimmed, so "a, b" keeps the leading space inside the second
                // quoted item.
                foreach (var val in values.Split(','))
                {
                    // Quotes and backslashes in an item are escaped, as StringValue.ToRuleString does.
                    strset.Add(Variable.Name + op + "\"" + val.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
                }

                // The pieces are collected in a StringSet created with the joiner text, and its
                // string form becomes the result.
                conditionRuleString = strset.ToString();
            }

            return conditionRuleString;
        }

        public override string ToHtmlLogString()
        {
            return ToDisplayString();
        }

        public override string ToLogString()
        {
            return ToDisplayString();
        }

        /// <summary>
        /// Reports only the single variable this condition tests, because the value side is a
        /// literal.
        /// </summary>
        public override NorbeVex.Rules.Core.RuleVariableList getVariablesUsed()
        {
            return new RuleVariableList { Variable };
        }
    }
}

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Utility to work with Rule display representation
    /// </summary>
#if !LOGIC_DESIGNER
    public static class UIUtil
    {
        public static string GetRuleOperatorForRelationalOperator(RelationalOperator op)
        {
            switch (op)
            {
                case RelationalOperator.EqualTo:
                    return "=";
                case RelationalOperator.NotEqualTo:
                    return "≠";
                case RelationalOperator.LessThan:
                    return "<";
                case RelationalOperator.EqualToOrGreaterThan:
                    return ">=";
                case RelationalOperator.EqualToOrLessThan:
                    return "<=";
                case RelationalOperator.GreaterThan:
                    return ">";

                case RelationalOperator.In:
                    return "in";
                case RelationalOperator.NotIn:
                    return "not in";

                case RelationalOperator.Contains:
                    return "Contains";

                case RelationalOperator.Among:
                    return "Among";

                case RelationalOperator.Between:
                    return "Between";

                case RelationalOperator.StartsWith:
                    return "Starts With";

                case RelationalOperator.EndsWith:
                    return "Ends With";

                case RelationalOperator.Expression:
                    return "Expression";

                case RelationalOperator.Length:
                    return "Length";
                case RelationalOperator.LengthBetween:
                    return "Length Between";
                case RelationalOperator.Today:
                    return "Today";
                case RelationalOperator.Append:
                    return "+=";
                case RelationalOperator.None:
                default:
                    return "";
            }
        }

        public static RelationalOperator GetRelationalOperatorForDisplayName(string operatorString)
        {
            switch (operatorString)
            {
                case "=":
                    return RelationalOperator.EqualTo;
                case "≠":
                case "!=":
                    return RelationalOperator.NotEqualTo;
                case "<":
                    return RelationalOperator.LessThan;
                case ">=":
                    return RelationalOperator.EqualToOrGreaterThan;
                case "<=":
                    return RelationalOperator.EqualToOrLessThan;
                case ">":
                    return RelationalOperator.GreaterThan;
                case "in":
                    return RelationalOperator.In;
                case "not in":
                    return RelationalOperator.NotIn;

                case "Contains":
                    return RelationalOperator.Contains;

                case "Among":
                    return RelationalOperator.Among;

                case "Between":
                    return RelationalOperator.Between;

                case "Starts With":
                    return RelationalOperator.StartsWith;

                case "Ends With":
                    return RelationalOperator.EndsWith;

                case "Expression":
                    return RelationalOperator.Expression;

                case "Length":
                    return RelationalOperator.Length;
                case "Length Between":
                    return RelationalOperator.LengthBetween;
                case "Today":
                    return RelationalOperator.Today;
                case "+=":
                    return RelationalOperator.Append;
                default:
                    return RelationalOperator.EqualTo;
            }
        }

        public static string GetHtmlDisplayString(RelationalOperator op)
        {
            switch (op)
            {
                case RelationalOperator.EqualTo:
                    return "&#61;";
                case RelationalOperator.NotEqualTo:
                    return "&#33;&#61;";
                case RelationalOperator.LessThan:
                    return "&lt;";
                case RelationalOperator.EqualToOrGreaterThan:
                    return "&gt;&#61;";
                case RelationalOperator.EqualToOrLessThan:
                    return "&lt;&#61;";
                case RelationalOperator.GreaterThan:
                    return "&gt;";
                case RelationalOperator.None:
                default:
                    return "";
            }
        }

        public static string GetUIString(LogicalOperator op)
        {
            switch (op)
            {
                case LogicalOperator.Or:
                    return "or";
                case LogicalOperator.And:
                    return "and";
                case LogicalOperator.None:
                default:
                    return "";
            }
        }

        public static string GetRuleString(LogicalOperator op)
        {
            switch (op)
            {
                case LogicalOperator.Or:
                    return " || ";
                case LogicalOperator.And:
                    return " && ";
                case LogicalOperator.None:
                default:
                    return "";
            }

        }


       
    }

#endif
}

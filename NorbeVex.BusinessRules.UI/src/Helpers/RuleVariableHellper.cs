/*
 * Extension methods that map a Variable's VariableType to the CLR type a control works with, and
 * to the rule value wrapper class whose Type RuleValueConvertor.ConvertBack tests for.
 */
using System;
using NorbeVex.Rules.Core;
using System.Windows.Controls;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    public static class RuleVariableHellper
    {
        public static Type GetSystemType(this Variable var)
        {
            switch (var.Type)
            {
                case VariableType.Int:
                    return typeof(int);
                case VariableType.Decimal:
                    return typeof(decimal);
                case VariableType.Date:
                    return typeof(DateTime);
                case VariableType.Bool:
                    return typeof(bool);
                // String and any unlisted kind, including LOV, map to string.
                case VariableType.String:
                default:
                    return typeof(string);
            }
        }

        public static Type GetIRuleValueType(this Variable var)
        {
            switch (var.Type)
            {
                case VariableType.Int:
                    return typeof(IntValue);
                case VariableType.Decimal:
                    return typeof(DecimalValue);
                case VariableType.Date:
                    return typeof(DateValue);
                case VariableType.Bool:
                    return typeof(BoolValue);
                case VariableType.String:
                    return typeof(StringValue);
                // LOV variables get LookupValue, and anything unrecognised falls back to
                // StringValue, the same wrapper ConvertBack builds when nothing else matches.
                case VariableType.LOV:
                    return typeof(LookupValue);
                   
                default:
                    return typeof(StringValue);
            }
        }
    }
	    
}

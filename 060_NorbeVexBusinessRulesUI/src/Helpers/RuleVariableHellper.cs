using System;
using NorbeVex.Rules.Core;
using System.Windows.Controls;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    public static class RuleVariableHellper
    {
        /// <summary>
        /// Gives the plain CLR type a variable's value is edited as. Lookup and any unlisted type
        /// fall through to string.
        /// </summary>
        public static Type GetSystemType(this Variable var)
        {
            switch (var.Type)
            {
                case VariableType.Number:
                    return typeof(int);
                case VariableType.Money:
                    return typeof(decimal);
                case VariableType.Date:
                    return typeof(DateTime);
                case VariableType.Boolean:
                    return typeof(bool);
                case VariableType.String:
                default:
                    return typeof(string);
            }
        }

        /// <summary>
        /// Gives the rule value class for a variable's type. Unlike GetSystemType, Lookup maps to
        /// its own class. Unlisted types become StringValue.
        /// </summary>
        public static Type GetIRuleValueType(this Variable var)
        {
            switch (var.Type)
            {
                case VariableType.Number:
                    return typeof(IntValue);
                case VariableType.Money:
                    return typeof(DecimalValue);
                case VariableType.Date:
                    return typeof(DateValue);
                case VariableType.Boolean:
                    return typeof(BoolValue);
                case VariableType.String:
                    return typeof(StringValue);
                case VariableType.Lookup:
                    return typeof(LookupValue);
                   
                default:
                    return typeof(StringValue);
            }
        }
    }
	    
}

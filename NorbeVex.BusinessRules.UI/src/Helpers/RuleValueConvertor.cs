/*
 * Translates between rule value wrapper objects and the plain values that bound controls display
 * and edit. Convert unwraps an IntValue, DecimalValue, DateValue, BoolValue or LookupValue into
 * the CLR type the binding target asks for, passes range and today-date objects through untouched,
 * and turns anything else into text. ConvertBack goes the other way. It picks the wrapper to build
 * from targetType or, when the target property is untyped, from a Type passed as the converter
 * parameter. Range objects coming back from range editors are returned as they are.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    public class RuleValueConvertor : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// A missing or mismatched wrapper never throws here, because each typed branch falls back
        /// to a default. For example, a null value bound to an int target yields 0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(int))
            {
                IntValue intValue = value as IntValue;
                return intValue != null ? intValue.Value : 0;
            }
            else if (targetType == typeof(decimal))
            {
                DecimalValue decimalValue = value as DecimalValue;
                return decimalValue == null ? (decimal)0 : decimalValue.Value;
            }
            else if (targetType == typeof(DateTime) || targetType == typeof(DateTime?))
            {
                DateValue dateValue = value as DateValue;
                // An unset date displays as the current date and time instead of being left empty,
                // so even a nullable DateTime target always receives a value.
                return dateValue == null ? DateTime.Now : dateValue.Value;
            }
            else if (targetType == typeof(bool) || targetType == typeof(bool?))
            {
                BoolValue boolValue = value as BoolValue;
                return boolValue != null ? boolValue.Value : false;
            }
            else if ((value is LookupValue) && targetType == typeof(object))
            {
                // Only untyped targets, such as a selected-value property, receive the lookup Id.
                // An entry with Id "7" gives "7", and a LookupValue with no entry gives an empty
                // string.
                LookupEntry lookupEntry = ((LookupValue)value).Value;
                return lookupEntry != null ? lookupEntry.Id : string.Empty;
            }
            else if (targetType == typeof(DateValueRange) || targetType == typeof(IntValueRange) ||
               targetType == typeof(DecimalValueRange) || targetType == typeof(TodayDateRuleValue))
            {
                return value;
            }
            else return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// parameter is compared by reference against Type objects. It therefore selects a branch
        /// only when the binding passes the Type itself, such as one returned by GetIRuleValueType,
        /// and not a type name string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(NorbeVex.Rules.Core.IntValue) || parameter == typeof(NorbeVex.Rules.Core.IntValue))
            {
                if (value is IntValueRange)
                {
                    return value;
                }
                // System.Convert.ToInt32 throws on text it cannot parse, such as "12a", while a
                // null value becomes 0 instead of an error.
                return new IntValue() {Value = value == null ? 0 : System.Convert.ToInt32(value) };
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.DecimalValue) || parameter == typeof(NorbeVex.Rules.Core.DecimalValue))
            {
                if (value is DecimalValueRange)
                {
                    return value;
                }
                return new NorbeVex.Rules.Core.DecimalValue() {Value = value == null ? 0 : System.Convert.ToDecimal(value) };
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.DateValue) || parameter == typeof(NorbeVex.Rules.Core.DateValue))
            {
                if (value is DateValueRange)
                {
                    return value;
                }
                return new NorbeVex.Rules.Core.DateValue() { Value=value == null ? DateTime.Now : System.Convert.ToDateTime(value) };
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.BoolValue) || parameter == typeof(NorbeVex.Rules.Core.BoolValue))
            {
                return new NorbeVex.Rules.Core.BoolValue() {Value = value == null ? false : System.Convert.ToBoolean(value) };
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.LookupValue) || parameter == typeof(NorbeVex.Rules.Core.LookupValue) || parameter is LookupList)
            {
                if (value == null)
                    return null;

                // The raw value is used for both Id and Name, so a selected Tag of "7" comes back
                // as an entry whose Id and Name are both "7". The display name is not looked up.
                return new LookupValue() {
                    Value = new LookupEntry() {
                    Id = value.ToString(),
                    Name = value.ToString() }};
            }
            else if (parameter == typeof(IntValueRange))
            {
                if (value is IntValueRange)
                {
                    return value;
                }
                // Anything that is not already a range is replaced by a new empty range.
                return new IntValueRange();
            }
            else if (parameter == typeof(DecimalValueRange))
            {
                if (value is DecimalValueRange)
                {
                    return value;
                }
                return new DecimalValueRange();
            }
            else if (parameter == typeof(DateValueRange))
            {
                if(value is DateValueRange)
                {
                    return value;
                }
                return new DateValueRange();
            }
            else if (parameter == typeof(TodayDateRuleValue))
            {
                return value;
            }
            // When no wrapper type matches, the value's text, or an empty string for null, is
            // wrapped as a StringValue.
            return new StringValue() {Value = value == null ? string.Empty : value.ToString() };
        }

        #endregion
    }
}

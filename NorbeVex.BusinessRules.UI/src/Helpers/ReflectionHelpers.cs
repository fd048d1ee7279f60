using System;

namespace NorbeVex.BusinessRules.UI.Helpers
{
    /// <summary>
    /// Reflection Helper for managing types
    /// </summary>
    public static class ReflectionHelpers
    {
        /// <summary>
        /// Gets the default instance of a type
        /// </summary>
        /// <param name="targetType">Type of the target.</param>
        /// <returns>The default value for the type.</returns>
        public static object GetDefaultForType(this Type targetType)
        {
            // first the special cases that map to rule value types
            if (targetType == typeof(NorbeVex.Rules.Core.IntValue) || targetType == typeof(int))
            {
                // Matching is by exact type, so a derived type or a nullable such as int? falls
                // through to the end. A plain CLR type maps to its rule wrapper: int gives a new
                // IntValue, not 0.
                return new NorbeVex.Rules.Core.IntValue();
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.DecimalValue) || targetType == typeof(decimal))
            {
                return new NorbeVex.Rules.Core.DecimalValue();
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.DateValue) || targetType == typeof(DateTime))
            {
                return new NorbeVex.Rules.Core.DateValue();
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.BoolValue) || targetType == typeof(bool))
            {
                return new NorbeVex.Rules.Core.BoolValue();
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.StringValue) || targetType == typeof(string))
            {
                return new NorbeVex.Rules.Core.StringValue();
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.IntValueRange))
            {
                // Range and list types have no CLR counterpart and match only their own type.
                return new NorbeVex.Rules.Core.IntValueRange();
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.DecimalValueRange))
            {
                return new NorbeVex.Rules.Core.DecimalValueRange();
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.StringListValue))
            {
                return new NorbeVex.Rules.Core.StringListValue();
            }
            else if (targetType == typeof(NorbeVex.Rules.Core.DateValueRange))
            {
                return new NorbeVex.Rules.Core.DateValueRange();
            }

            // everything else: a default instance for value types, otherwise null
            return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
        }
    }
}

/*
 * Checks the text of an extended field against its type and an optional constraint string, and
 * returns whether it passes. Text fields are matched with a regular expression. Integer, decimal
 * and date fields must first parse, and then their constraint string is split on commas into
 * bounds, which are read and compared. The methods are static and share no state. Date values and
 * date bounds both use the format from DateTimeHelper.GetDateFormat.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using NorbeVex.Library.Helpers;

namespace NorbeVex.View
{
    /// <summary>
    /// Range constraints are written as "&lt;max", "&gt;min", or both joined by a comma in either
    /// order.
    /// </summary>
    public static class FieldValidators
    {
        /// <summary>
        /// An empty or null pattern lets any value through, null included. Otherwise Regex.IsMatch
        /// succeeds on a match anywhere in the value unless the pattern anchors itself with ^ and
        /// $.
        /// </summary>
        public static bool ValidateVarchar(string extendedFieldValue, string regularExpression)
        {
            // Throws if a pattern is given and the value is null.
            return (string.IsNullOrEmpty(regularExpression))
                    || Regex.IsMatch(extendedFieldValue, regularExpression);
        }

        /// <summary>
        /// Parses the value, reads up to two bounds from the constraint, then compares. Both bounds
        /// are inclusive: "&lt;100,&gt;10" keeps 10 through 100, so 50 passes and 101 fails.
        /// </summary>
        public static bool ValidateInt(string extendedFieldValue, string regularExpression)
        {
            int num = 0;

            // Text that is not an integer always fails, even when there is no constraint.
            if (!int.TryParse(extendedFieldValue, out num))
                return false;

            if (string.IsNullOrEmpty(regularExpression))
            {
                return true;
            }

            int minValue = 0;
            int maxValue = 0;
            bool valueToValidate = true;

            // With more than two parts, no bounds are read and the default case lets the value
            // pass.
            var constraints = regularExpression.Split(new char[] { ',' });
            switch (constraints.Length)
            {
                case 1:
                    {
                        // "<" is tested before ">", so a part holding both is read as a maximum.
                        // The leftover symbol stops the parse, and the value passes, e.g. "<>5"
                        // becomes ">5".
                        if (constraints[0].Contains("<"))
                        {
                            if (valueToValidate)
                                valueToValidate = int.TryParse(constraints[0].Replace("<", string.Empty), out maxValue);
                        }
                        else if (constraints[0].Contains(">"))
                        {
                            if (valueToValidate)
                                valueToValidate = int.TryParse(constraints[0].Replace(">", string.Empty), out minValue);
                        }
                        // A single part with neither symbol, such as "5", leaves both bounds at
                        // zero, and the value passes.
                        break;
                    }
                case 2:
                    {
                        if (constraints[0].Contains("<") && constraints[1].Contains(">"))
                        {
                            if (valueToValidate)
                                valueToValidate = int.TryParse(constraints[0].Replace("<", string.Empty), out maxValue);
                            if (valueToValidate)
                                valueToValidate = int.TryParse(constraints[1].Replace(">", string.Empty), out minValue);
                        }
                        else if (constraints[0].Contains(">") && constraints[1].Contains("<"))
                        {
                            if (valueToValidate)
                                valueToValidate = int.TryParse(constraints[0].Replace(">", string.Empty), out minValue);
                            if (valueToValidate)
                                valueToValidate = int.TryParse(constraints[1].Replace("<", string.Empty), out maxValue);
                        }
                        break;
                    }
            }

            // A constraint that cannot be parsed is ignored, and the value passes.
            if (!valueToValidate)
            {
                return true;
            }

            switch (constraints.Length)
            {
                case 1:
                    {
                        // Zero also means "unset", so "<0" or ">0" alone put no limit on the
                        // value.
                        if (minValue == 0 && maxValue != 0)
                        {
                            // Inclusive: "<100" accepts 100 and rejects 101.
                            return maxValue >= num;
                        }
                        else if (maxValue == 0 && minValue != 0)
                        {
                            // Inclusive: ">10" accepts 10 and rejects 9.
                            return minValue <= num;
                        }
                        else
                        {
                            return true;
                        }
                    }
                case 2:
                    {
                        // Inverted bounds such as "<5,>10" are ignored, and the value passes.
                        if (maxValue < minValue)
                        {
                            return true;
                        }
                        else
                        {
                            // Example: "<20,>5" gives maxValue 20 and minValue 5, so 5 and 20 pass
                            // and 4 fails.
                            return maxValue >= num && minValue <= num;
                        }
                    }
                default:
                    {
                        return true;
                    }
            }
        }

        /// <summary>
        /// Uses the same constraint grammar and zero-as-unset rule as ValidateInt, parsed as
        /// decimal.
        /// </summary>
        public static bool ValidateFloat(string extendedFieldValue, string regularExpression)
        {
            decimal number = 0.0M;

            // decimal.TryParse uses the current culture, so whether "1.5" or "1,5" parses depends
            // on that culture's separators.
            if (!decimal.TryParse(extendedFieldValue, out number))
                return false;

            if (string.IsNullOrEmpty(regularExpression))
            {
                return true;
            }

            decimal minValue = default(decimal);
            decimal maxValue = default(decimal);

            bool valueToValidate = true;

            var constraints = regularExpression.Split(new char[] { ',' });

            switch (constraints.Length)
            {
                case 1:
                    {
                        if (constraints[0].Contains("<"))
                        {
                            if (valueToValidate)
                                valueToValidate = decimal.TryParse(constraints[0].Replace("<", string.Empty), out maxValue);
                        }
                        else if (constraints[0].Contains(">"))
                        {
                            if (valueToValidate)
                                valueToValidate = decimal.TryParse(constraints[0].Replace(">", string.Empty), out minValue);
                        }
                        break;
                    }
                case 2:
                    {
                        if (constraints[0].Contains("<") && constraints[1].Contains(">"))
                        {
                            if (valueToValidate)
                                valueToValidate = decimal.TryParse(constraints[0].Replace("<", string.Empty), out maxValue);
                            if (valueToValidate)
                                valueToValidate = decimal.TryParse(constraints[1].Replace(">", string.Empty), out minValue);
                        }
                        else if (constraints[0].Contains(">") && constraints[1].Contains("<"))
                        {
                            if (valueToValidate)
                                valueToValidate = decimal.TryParse(constraints[0].Replace(">", string.Empty), out minValue);
                            if (valueToValidate)
                                valueToValidate = decimal.TryParse(constraints[1].Replace("<", string.Empty), out maxValue);
                        }
                        break;
                    }
            }

            if (!valueToValidate)
            {
                return true;
            }

            switch (constraints.Length)
            {
                case 1:
                    {
                        // As in ValidateInt, a single bound of zero counts as unset, so "<0"
                        // accepts any number.
                        if (minValue == decimal.Zero && maxValue != decimal.Zero)
                        {
                            return maxValue >= number;
                        }
                        else if (maxValue == decimal.Zero && minValue != decimal.Zero)
                        {
                            return minValue <= number;
                        }
                        else
                        {
                            return true;
                        }
                    }
                case 2:
                    {
                        // Inverted bounds pass any value here too, for example "<1.5,>2.5".
                        if (maxValue < minValue)
                        {
                            return true;
                        }
                        else
                        {
                            // Both ends are inclusive, so "<2.5,>1.5" accepts 1.5 and 2.5.
                            return maxValue >= number && minValue <= number;
                        }
                    }
                default:
                    {
                        return true;
                    }
            }
        }

        /// <summary>
        /// outputDate holds the parsed value whenever parsing succeeds, even when the range check
        /// then fails. When both parses fail it is left at DateTime.MinValue.
        /// </summary>
        public static bool ValidateDate(string extendedFieldValue, string regularExpression, out DateTime outputDate)
        {
            // A value may parse in the general culture format or the exact configured format;
            // range constraints are checked either way.
            bool dateParse = DateTime.TryParse(extendedFieldValue, out outputDate);

            // The same format is used for the fallback parse of the value and for the exact parse
            // of both bounds. Bound text must therefore follow this format in the current culture.
            var dateFormat = DateTimeHelper.GetDateFormat();

            if (!dateParse)
            {
                // Only reached when the general parse fails. It accepts text in exactly the
                // configured format.
                dateParse = DateTime.TryParseExact(extendedFieldValue, dateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out outputDate);
            }

            if (!dateParse)
            {
                return false;
            }

            if (string.IsNullOrEmpty(regularExpression))
            {
                return true;
            }

            DateTime dateFrom = default(DateTime);
            DateTime dateTo = default(DateTime);

            // Only two-part ranges are honoured; a single "<date" or ">date" leaves both bounds
            // unset and passes.
            var constraints = regularExpression.Split(new char[] { ',' });

            // Parts that match neither "<,>" nor ">,<" leave both bounds unset, so the value
            // passes.
            if (constraints.Length == 2)
            {
                if (constraints[0].Contains("<") && constraints[1].Contains(">"))
                {
                    // Bounds that fail to parse stay at DateTime.MinValue; when only dateTo is
                    // unset, dateTo < dateFrom and the value passes.
                    DateTime.TryParseExact(constraints[0].Replace("<", string.Empty), dateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTo);
                    DateTime.TryParseExact(constraints[1].Replace(">", string.Empty), dateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateFrom);
                }
                else if (constraints[0].Contains(">") && constraints[1].Contains("<"))
                {
                    DateTime.TryParseExact(constraints[0].Replace(">", string.Empty), dateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateFrom);
                    DateTime.TryParseExact(constraints[1].Replace("<", string.Empty), dateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out dateTo);
                }
            }

            // When only dateFrom fails to parse, it stays at MinValue while dateTo is set. The
            // check below then acts as an upper bound alone, because every parsed date is at least
            // MinValue.
            if ((dateFrom == DateTime.MinValue && dateTo == DateTime.MinValue) || dateTo < dateFrom)
            {
                return true;
            }

            // Both ends are inclusive. If the configured format has no time part, dateTo is
            // midnight, so a value on the last day with a later time of day fails.
            return (dateTo >= outputDate && dateFrom <= outputDate);
        }

    }
}

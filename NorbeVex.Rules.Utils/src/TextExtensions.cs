using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// Reading values back from the texts that rule values write (ranges, lists of type names).
    /// </summary>
    public static class TextExtensions
    {
        /// <summary>
        /// Reads the values of a text laid out as the format says: %d takes a whole number, %s a
        /// text, and spaces match any spacing. Gives no values when the text does not fit.
        /// </summary>
        public static List<object> scanf(this string text, string format)
        {
            var pattern = new StringBuilder("^\\s*");
            var kinds = new List<char>();
            for (int i = 0; i < format.Length; i++)
            {
                if (format[i] == '%' && i + 1 < format.Length && (format[i + 1] == 'd' || format[i + 1] == 's'))
                {
                    kinds.Add(format[++i]);
                    pattern.Append(format[i] == 'd' ? "([-+]?\\d+)" : "(.+?)");
                }
                else if (char.IsWhiteSpace(format[i]))
                {
                    pattern.Append("\\s*");
                }
                else
                {
                    pattern.Append(Regex.Escape(format[i].ToString()));
                }
            }
            pattern.Append("\\s*$");

            var values = new List<object>();
            Match match = Regex.Match(text ?? string.Empty, pattern.ToString());
            if (!match.Success)
            {
                return values;
            }
            for (int i = 0; i < kinds.Count; i++)
            {
                string value = match.Groups[i + 1].Value;
                values.Add(kinds[i] == 'd' ? (object)int.Parse(value, CultureInfo.InvariantCulture) : value);
            }
            return values;
        }

        /// <summary>
        /// The first part of a text split by the separator, trimmed.
        /// </summary>
        public static string GetFirst(this string text, char separator)
        {
            return text == null ? null : text.Split(separator)[0].Trim();
        }

        /// <summary>
        /// Replaces the items of the set with the parts of the text.
        /// </summary>
        public static void FromString(this StringSet set, string text)
        {
            set.StringValue = text;
        }
    }
}

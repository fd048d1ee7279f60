/*
 * String helpers: a case-insensitive ordinal comparison, a lenient string-to-Guid conversion, and
 * a private bracket-shape test for JSON text.
 */
using System;

namespace NorbeVex.AuthServer.Client.Ancilliary
{
    public static class StringExtensions
    {
        public static bool EqualsIgnoreCase(this string input, string toCompare)
        {
            // Throws for an empty input as well as a null one, while a null toCompare just yields
            // false.
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentException("input cannot be null");
            }

            return input.Equals(toCompare, StringComparison.OrdinalIgnoreCase);
        }

        public static Guid ToGuid(this string input)
        {
            // Null or empty maps to Guid.Empty; any other text goes to Guid.Parse, which throws
            // FormatException when it is not a valid Guid.
            if (string.IsNullOrEmpty(input))
            {
                return Guid.Empty;
            }

            return Guid.Parse(input);
        }

        private static bool IsJson(string input)
        {
            // Only the trimmed outer characters are checked, so "{x}" passes although it is not
            // valid JSON.
            input = input.Trim();
            return input.StartsWith("{") && input.EndsWith("}")
                   || input.StartsWith("[") && input.EndsWith("]");
        }
    }
}

/*
 * String helpers for case-insensitive comparison, Guid parsing and pattern checks, and a quick
 * JSON shape test.
 */
namespace NorbeVex.AuthServer.Core.Ancilliary
{
    using System;
    using System.Diagnostics;
    using System.Text.RegularExpressions;

    [DebuggerStepThrough]
    public static class StringExtensions
    {
        /// <summary>
        /// Throws for null or empty input, but a null toCompare just yields false.
        /// </summary>
        public static bool EqualsIgnoreCase(this string input, string toCompare)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentException("input cannot be null");
            }

            return input.Equals(toCompare, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Null or empty yields Guid.Empty; any other text must parse, or Guid.Parse throws
        /// FormatException.
        /// </summary>
        public static Guid ToGuid(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return Guid.Empty;
            }

            return Guid.Parse(input);
        }

        public static bool IsValidGuid(this string input)
        {
            if (input == null || string.IsNullOrEmpty(input))
            {
                throw new ArgumentNullException("input string cannot be null or empty");
            }

            // Accepts 32 bare hex digits, the dashed 8-4-4-4-12 form with optional braces or
            // parentheses, or a brace-wrapped hex-list form.
            var regex = new Regex("^[A-Fa-f0-9]{32}$|^({|\\()?[A-Fa-f0-9]{8}-([A-Fa-f0-9]{4}-){3}[A-Fa-f0-9]{12}(}|\\))?$|^({)?[0xA-Fa-f0-9]{3,10}(, {0,1}[0xA-Fa-f0-9]{3,6}){2}, {0,1}({)([0xA-Fa-f0-9]{3,4}, {0,1}){7}[0xA-Fa-f0-9]{3,4}(}})$");
            var match = regex.Match(input);

            return match.Success;
        }

        public static bool IsJson(this string input)
        {
            // Only the first and last characters are checked, so {abc} passes; null input throws
            // at Trim.
            input = input.Trim();

            return (input.StartsWith("{") && input.EndsWith("}")) || (input.StartsWith("[") && input.EndsWith("]"));
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorbeVex.Reporting.DataSources.Helpers
{
    /// <summary>
    /// Checks the data source services and DALs make on their input.
    /// </summary>
    public static class Helpers
    {
        // A source's content may only read: statements that change data or the schema, batches,
        // comments and extended procedures mark it as injected.
        private static readonly Regex InfectionPattern = new Regex(
            @"\b(INSERT|UPDATE|DELETE|MERGE|DROP|ALTER|TRUNCATE|CREATE|EXEC|EXECUTE|GRANT|REVOKE|DENY|SHUTDOWN|BACKUP|RESTORE)\b|;|--|/\*|\bxp_\w*|\bsp_executesql\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static bool IsInfected(string input)
        {
            return !string.IsNullOrEmpty(input) && InfectionPattern.IsMatch(input);
        }

        public static bool IsNullOrEmpty<T>(IEnumerable<T> values)
        {
            return values == null || !values.Any();
        }

        public static bool IsNullOrEmptyOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}

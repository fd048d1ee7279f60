/*
 * Produces identifiers from newly generated GUIDs, optionally followed by the local time.
 */
using System;

namespace NorbeVex.Rules.Utils
{
    public static class IdGenerator
    {
        public static Guid GenerateId()
        {
            return Guid.NewGuid();
        }

        public static string GenerateStringId()
        {
            return GenerateId().ToString();
        }

        /// <summary>
        /// Id = Guid-Timestamp
        /// </summary>
        /// <returns></returns>
        public static string GenerateNewRuleId()
        {
            // The result is the 36-character hyphenated GUID, a hyphen, an 8-digit date, a hyphen
            // and a 6-digit time, 52 characters in all.
            return string.Format("{0}-{1}", GenerateStringId(), System.DateTime.Now.ToString("yyyyMMdd-hhmmss"));
        }
    }
}

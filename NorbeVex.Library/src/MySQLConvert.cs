namespace NorbeVex.Library
{
    public static class MySQLConvert
    {
        /// <summary>
        /// Returns Boolean
        /// </summary>
        /// <param name="value">boolean as number or text</param>
        /// <returns>Returns Boolean Output</returns>
        public static bool ToBoolean(object value)
        {
            // Only "1" or any casing of "true" map to true. Null, "0", other numbers and other
            // text all give false.
            if (value == null) return false;
            string val = value.ToString();
            return val == "1" || val.ToUpperInvariant() == "TRUE";
        }
    }
}

/*
 * Builds the text of log lines that describe values, each through string.Format, so a null
 * argument prints as empty text.
 */
namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// The wording of the log lines that describe values.
    /// </summary>
    public static class LogMask
    {
        public static string KeyValue(string key, object value)
        {
            // For example, key "count" and value 3 give "count = 3".
            return string.Format("{0} = {1}", key, value);
        }

        public static string TwoInfo(string key1, string value1, string key2, string value2)
        {
            return string.Format("{0}: {1}, {2}: {3}", key1, value1, key2, value2);
        }

        public static string NullCollection(string name)
        {
            return string.Format("'{0}' is empty", name);
        }
    }
}

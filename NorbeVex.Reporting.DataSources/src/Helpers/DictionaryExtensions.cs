using System.Collections.Generic;

namespace NorbeVex.Reporting.DataSources.Helpers
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// True when the dictionary is null or holds nothing.
        /// </summary>
        public static bool IsNullOrEmpty<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return dictionary == null || dictionary.Count == 0;
        }
    }
}

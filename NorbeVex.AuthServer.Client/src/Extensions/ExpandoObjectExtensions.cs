using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;

namespace NorbeVex.AuthServer.Client.Extensions
{
    public static class ExpandoObjectExtensions
    {
        /// <summary>
        /// The member's value as invariant text, or null when the object lacks it or holds null.
        /// </summary>
        public static string TryGetStringValue(this ExpandoObject input, string key)
        {
            object value;
            if (input == null || !((IDictionary<string, object>)input).TryGetValue(key, out value) || value == null)
            {
                return null;
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

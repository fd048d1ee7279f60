/*
 * URI helpers used for three jobs: reading one query parameter from an absolute URL string,
 * building a URL-encoded query string from a dictionary, and cutting an audience URL down to its
 * base by removing its path segments and its query.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class UriHelpers
    {
        public static bool TryGetQueryParameter(this string input, string queryParameterName, out string parameterValue)
        {
            parameterValue = null;

            if (string.IsNullOrEmpty(input)) return false;

            Uri uri = null;

            // Relative or malformed strings fail here and return false with parameterValue still
            // null.
            if (!Uri.TryCreate(input, UriKind.Absolute, out uri)) return false;

            if (uri == null) return false;

            try
            {
                var queryString = HttpUtility.ParseQueryString(uri.Query);
                // The value is null when the name is missing. When the name repeats, the values
                // are comma-joined, so "a=1&a=2" gives "1,2".
                parameterValue = queryString[queryParameterName];

                return parameterValue != null;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
        }

        public static string AsQueryParameters(this Dictionary<string, string> routeValues)
        {
            if (routeValues == null || routeValues.Count < 1) return null;

            // Keys and values are both URL-encoded, so {"a b": "x&y"} gives "a+b=x%26y". Pairs
            // follow the dictionary's enumeration order.
            return string.Join("&", routeValues.Keys.Select(key => string.Format(CultureInfo.InvariantCulture, "{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(routeValues[key]))));
        }

        public static string GetBaseUri(string audienceUrlString, Uri audienceUri)
        {
            if (audienceUri.Segments == null || audienceUri.Segments.Length < 1) return audienceUrlString; 
            
            var authorityIndex = audienceUrlString.IndexOf(audienceUri.Authority, Math.Min(audienceUri.Scheme.Length, audienceUrlString.Length), StringComparison.OrdinalIgnoreCase);
            var prefix = authorityIndex < 0 ? string.Empty : audienceUrlString.Substring(0, authorityIndex + audienceUri.Authority.Length);
            var path = audienceUrlString.Substring(prefix.Length);

            // Each segment except "/" is removed by string Replace, which drops every occurrence
            // in the remaining path. In the example, "app/" and then "api" leave "/?x=1".
            foreach (var token in audienceUri.Segments)
            {
                if (token.EqualsIgnoreCase("/")) continue;

                path = path.Replace(token, string.Empty);
            }

            audienceUrlString = prefix + path;

            if (audienceUrlString.Contains("?"))
                return audienceUrlString.Replace(audienceUrlString.Substring(audienceUrlString.IndexOf('?')), string.Empty);

            return audienceUrlString;
        }
    }
}

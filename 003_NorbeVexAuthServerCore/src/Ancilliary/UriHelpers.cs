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

            if (!Uri.TryCreate(input, UriKind.Absolute, out uri)) return false;

            if (uri == null) return false;

            try
            {
                var queryString = HttpUtility.ParseQueryString(uri.Query);
                parameterValue = queryString[queryParameterName];

                return true;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
        }

        public static string AsQueryParameters(this Dictionary<string, string> routeValues)
        {
            if (routeValues == null || routeValues.Count < 1) return null;

            return string.Join("&", routeValues.Keys.Select(key => string.Format(CultureInfo.InvariantCulture, "{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(routeValues[key]))));
        }

        public static string GetBaseUri(string audienceUrlString, Uri audienceUri)
        {
            if (audienceUri.Segments == null || audienceUri.Segments.Length < 1) return audienceUrlString; 
            
            foreach (var token in audienceUri.Segments)
            {
                if (token.EqualsIgnoreCase("/")) continue;

                audienceUrlString = audienceUrlString.Replace(token, string.Empty);
            }

            if (audienceUrlString.Contains("?"))
                return audienceUrlString.Replace(audienceUrlString.Substring(audienceUrlString.IndexOf('?')), string.Empty);

            return audienceUrlString;
        }
    }
}

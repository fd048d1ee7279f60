using System;
using System.Text.RegularExpressions;
using NorbeVex.Library.Helpers;

namespace NorbeVex.Owin.Core.Analytics.Middlewares
{
    /// <summary>
    /// Helpers methods to validated pages
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Read once when the class is first used, so configuration changes need a restart to
        /// apply.
        /// </summary>
        static string FileNamesPattern = ConfigHelper.AllowableFileExtensions();
        /// <summary>
        /// Validates the http handler or httpmodule or resource/style file requested
        /// </summary>
        /// <param name="requestUri">The request URI.</param>
        /// <returns></returns>
        public static bool ValidateUrl(Uri requestUri)
        {
            // Matching is done on the full URI string, so the prefix checks only succeed when the
            // URI is relative.
            string url = requestUri.ToString();
            if (url.Equals("/Account/FederatedResult", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("/bundles/") || url.StartsWith(ConfigHelper.APIRoute))
                return false;
            
            // Returns true for page requests; URLs matching the allowed file-extension pattern are
            // treated as static resources.
            return !Regex.IsMatch(url, FileNamesPattern, RegexOptions.IgnoreCase);
        }
    }
}

using System;

namespace NorbeVex.Library
{
    /// <summary>
    /// Checks of values that users enter.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// True when the text is an absolute http or https address.
        /// </summary>
        public static bool ValidateURL(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}

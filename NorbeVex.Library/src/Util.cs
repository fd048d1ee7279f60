using System;
using System.IO;
using System.Text.RegularExpressions;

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

        /// <summary>
        /// True when the text is an identifier: letters, digits and underscores only.
        /// </summary>
        public static bool ValidateIdentifier(string value)
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, "^[A-Za-z0-9_]+$");
        }

        /// <summary>
        /// True when the text is an identifier that may also hold spaces (a role or field name):
        /// letters, digits, underscores and spaces only.
        /// </summary>
        public static bool ValidateIdentifierWithSpace(this string value)
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, "^[A-Za-z0-9_ ]+$");
        }

        /// <summary>
        /// True when the text holds letters and digits only.
        /// </summary>
        public static bool ValidateAlphaNumeric(this string value)
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, "^[A-Za-z0-9]+$");
        }

        /// <summary>
        /// True when the text is one e-mail address matching the pattern (name@domain.tld when
        /// none is given).
        /// </summary>
        public static bool ValidateEmailId(this string value, string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$")
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, pattern);
        }

        /// <summary>
        /// True when the text is a phone number matching the pattern.
        /// </summary>
        public static bool ValidatePhoneNumber(this string value, string pattern)
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, pattern);
        }

        /// <summary>
        /// The scheme, host and port of the address, such as "http://host:8080".
        /// </summary>
        public static string GetBaseUrl(this Uri uri)
        {
            return uri == null ? null : uri.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>
        /// Copies the folder with its files and subfolders into the target folder.
        /// </summary>
        public static void CopyDirectory(string sourcePath, string targetPath)
        {
            Directory.CreateDirectory(targetPath);
            foreach (string file in Directory.GetFiles(sourcePath))
            {
                File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)), true);
            }
            foreach (string folder in Directory.GetDirectories(sourcePath))
            {
                CopyDirectory(folder, Path.Combine(targetPath, Path.GetFileName(folder)));
            }
        }
    }
}

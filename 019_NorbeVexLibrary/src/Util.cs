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
        /// True when the text is an e-mail address of the given pattern (by default, name@domain).
        /// </summary>
        public static bool ValidateEmailId(this string emailId, string pattern = @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$")
        {
            return !string.IsNullOrEmpty(emailId) && Regex.IsMatch(emailId, pattern);
        }

        /// <summary>
        /// True when the text is an identifier: letters, digits and underscores only.
        /// </summary>
        public static bool ValidateIdentifier(string value)
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, "^[A-Za-z0-9_]+$");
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

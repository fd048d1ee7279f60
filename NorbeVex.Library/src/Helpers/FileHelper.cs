/*
 * Rejects, by throwing, any path that resolves outside the folders listed in the comma-separated
 * AllowableFilePath setting; returning normally means the path is allowed.
 */
using System;
using System.Configuration;
using System.IO;

namespace NorbeVex.Library.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Check directory traversal.
        /// </summary>
        /// <param name="checkValue">The check value.</param>
        public static void CheckDirectoryTravesal(string checkValue)
        {
            // Null or empty input returns without any check.
            if (string.IsNullOrEmpty(checkValue))
            {
                return;
            }
            string filePath = ConfigurationManager.AppSettings["AllowableFilePath"];

            string fullPath = Path.GetFullPath(checkValue);
            string[] filelist = filePath.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string l in filelist)
            {
                string allowed = Path.GetFullPath(l.Trim()).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // Appending the separator stops a sibling folder that only shares a prefix from
                // matching: with allowed C:\data, C:\data\a.txt passes but C:\database\a.txt does
                // not; both comparisons ignore case.
                if (fullPath.Equals(allowed, StringComparison.OrdinalIgnoreCase)
                    || fullPath.StartsWith(allowed + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            throw new Exception("the File path is Unauthorised ");
        }
    }
}

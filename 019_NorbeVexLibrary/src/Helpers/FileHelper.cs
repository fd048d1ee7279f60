using System;
using System.Configuration;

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
            if (string.IsNullOrEmpty(checkValue))
            {
                return;
            }
            string filePath = ConfigurationManager.AppSettings["AllowableFilePath"];

            string[] filelist = filePath.Split(new char[] { ',' });
            foreach (string l in filelist)
            {
                if (checkValue.StartsWith(l))
                {
                    return;
                }
            }
            throw new Exception("the File path is Unauthorised ");
        }
    }
}

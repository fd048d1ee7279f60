using System;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace NorbeVex.Configuration.Helper
{
    /// <summary>
    /// This class can be used for Configuration related activities.
    /// </summary>
    class CelloConfigurationHelper
    {
        /// <summary>This constant is module cofiguration.</summary>
        /// <description>This constant is used to define module configuration xml tag.</description>
        public const string ModuleConfiguration = "ModuleConfiguration";

        /// <summary>This constant indicate module.</summary>
        /// <description>This constant is used to declare module xml tags.</description>
        public const string Modules = "Modules";

        /// <summary>
        /// This method is used to load configuration xml.
        /// </summary>
        /// <param name="xml">xml string or path.</param>
        /// <returns>instance of xmlDocument.</returns>
        public static XmlDocument LoadXml(string xml)
        {
            // An empty document is returned for null or whitespace input and for a path-like
            // string whose file does not exist; callers never get null.
            XmlDocument doc = new XmlDocument();

            if (!string.IsNullOrWhiteSpace(xml))
            {
                // Only strings passing ValidatePath are treated as paths; anything else is parsed
                // as raw XML, so a malformed relative path such as "sub\a.xml" reaches LoadXml and
                // throws.
                if (ValidatePath(xml))
                {
                    if (File.Exists(xml))
                    {
                        doc.Load(xml);
                    }
                }
                else
                {
                    doc.LoadXml(xml);
                }
            }

            return doc;
        }

        /// <summary>
        /// This method will validate the given path.
        /// </summary>
        /// <param name="path">string path parameter.</param>
        /// <returns>boolean.</returns>
        public static bool ValidatePath(string path)
        {
            // A path must be under 400 characters, hold no invalid path characters and end in
            // ".xml" in any letter case.
            if (path.Length < 400 && path.IndexOfAny(Path.GetInvalidPathChars()) == -1 && path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                if (Path.IsPathRooted(path))
                {
                    return true;
                }
                else
                {
                    // Relative paths count only with a backslash prefix, so "./a.xml" is parsed as
                    // XML text, not loaded as a file.
                    if (path.StartsWith("..\\") || path.StartsWith(".\\"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This method validates the provided path to armor against any directory travelsal issues.
        /// </summary>
        /// <param name="path">path value.</param>
        /// <returns>True/False</returns>
        public static bool ValidateAbsolutePath(string path)
        {
            // Accepts a drive letter or a leading backslash followed by backslash-separated
            // segments; forward slashes are rejected, and the file must also exist.
            Regex r = new Regex(@"^(([a-zA-Z]\:)|(\\))(\\{1}|((\\{1})[^\\]([^/:*?<>""|]*))+)$");
            return r.IsMatch(path) && File.Exists(path);
        }

        /// <summary>
        /// This method used to get file by directory and file search string.
        /// </summary>
        /// <param name="searchString">file extension search.</param>
        /// <returns>array of string files.</returns>
        public static string[] GetFiles(string searchString)
        {
            // An app setting that is present but blank takes this branch's else path and falls
            // back to the Modules folder.
            if (ConfigurationManager.AppSettings != null
                && ConfigurationManager.AppSettings.HasKeys()
                && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[ModuleConfiguration]))
            {
                string searchDir = ConfigurationManager.AppSettings[ModuleConfiguration];

                // A relative setting is resolved in full against the application base, so
                // "..\\Config\\Mods" resolves to the Config\\Mods folder beside BaseDirectory.
                if (searchDir.StartsWith("..\\") || searchDir.StartsWith(".\\") || searchDir.StartsWith("./") || searchDir.StartsWith("../"))
                {
                    searchDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, searchDir));
                }

                if (Directory.Exists(searchDir))
                {
                    // The search pattern covers only the top directory, not subfolders.
                    return Directory.GetFiles(searchDir, searchString);
                }
            }
            else
            {
                string defaultPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Modules);
                if (Directory.Exists(defaultPath))
                {
                    return Directory.GetFiles(defaultPath, searchString);
                }
            }
            // Null is returned when the resolved folder is missing, so callers must check before
            // iterating.
            return null;
        }
    }
}

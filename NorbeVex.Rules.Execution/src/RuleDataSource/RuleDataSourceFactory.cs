/*
 * Maps data source names to provider types listed in a JSON file and creates a provider on each
 * lookup. The static initialiser resolves the file path once, then Init reads the file and
 * deserializes it into a name-to-string dictionary. GetProvider calls Init again while that
 * dictionary is still null, then builds a provider from the matching entry. GetKeyValues and
 * GetValues return null when no provider is found.
 */
using System;
using System.Collections.Generic;
using NorbeVex.Rules.Core.Facts;
using System.Configuration;
using Newtonsoft.Json;
using System.IO;

namespace NorbeVex.Rules.Execution.RuleDataSource
{
    public static class RuleDataSourceFactory
    { 
        static Dictionary<string, string> _dataSources;
        /// <summary>
        /// Static initializers run in textual order, so _pathString must stay above _path, whose
        /// initializer calls GetPath before the static constructor runs Init.
        /// </summary>
        static string _pathString = "RuleDataSourcesConfigPath";
        static string _path = GetPath();
        static RuleDataSourceFactory()
        {
            Init();
        }

        static string GetPath()
        {
            string path = null;
            
            if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[_pathString]))
            {
                path = ConfigurationManager.AppSettings[_pathString];
                // A relative path keeps only its file name and is placed in the application base
                // directory, so ..\Config\Rules.json becomes BaseDirectory\Rules.json.
                if (path.StartsWith(@"..\") || path.StartsWith(@".\") || path.StartsWith(@"./") || path.StartsWith(@"../"))
                {
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(path));
                }

            }
            else
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules", "RuleDataSource.json");
            }
            // A missing file yields null, which GetConfig and Init pass through, leaving
            // _dataSources null.
            if (!File.Exists(path))
            {
                return null;
            }

            return path;
            
        }

        static void Init()
        {
            if (_dataSources == null)
            {
                string ruleDataSourceConfigPath = GetConfig(_path);
                if (!string.IsNullOrEmpty(ruleDataSourceConfigPath))
                {
                    _dataSources = JsonConvert.DeserializeObject<Dictionary<string, string>>(ruleDataSourceConfigPath);
                }
            }
        }

        static string GetConfig(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            string configText = null;
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                configText = new StreamReader(fs).ReadToEnd();
            }

            return configText;
        }

        public static Dictionary<string, string> GetKeyValues(string sourceName)
        {
            IRuleDataSourceProvider p = GetProvider(sourceName);
            if (p != null)
            {
                return p.GetKeyValues();
            }
            return null;
        }
        public static List<string> GetValues(string sourceName)
        {
            IRuleDataSourceProvider p = GetProvider(sourceName);
            if (p != null)
            {
                return p.GetValues();
            }
            return null;
        }

        public static IRuleDataSourceProvider GetProvider(string sourceKey)
        {
            if (string.IsNullOrEmpty(sourceKey))
            {
                return null;
            }
            if (_dataSources == null)
            {
                Init();
            }

            if (_dataSources != null && _dataSources.ContainsKey(sourceKey))
            {
                string s = _dataSources[sourceKey];
                // The value is split on commas: the part before the first comma is the type name
                // and the part after it the assembly name, so a value with no comma throws
                // IndexOutOfRangeException. A new instance is created on every call, and a type
                // that does not implement IRuleDataSourceProvider gives null.
                return Activator.CreateInstance(s.Split(',')[1], s.Split(',')[0]).Unwrap() as NorbeVex.Rules.Core.Facts.IRuleDataSourceProvider;
            }
            return null;
        }

    }

}

/*
 * Builds settings configs from the children of a config file's Settings node, creating a
 * RulesetSettingsConfig for a node named rulesetfetch.
 */
using Newtonsoft.Json;
using System;
using NorbeVex.Rules.Utils;


namespace NorbeVex.Rules.Execution
{
    public class SettingsConfigFile : ConfigFile
    {
        public SettingsConfigFile() : base() { }
        public SettingsConfigFile(string filename) : base(filename) { }

        /// <summary>
        /// Reads from the file's own DataRoot; the internal overload accepts any root.
        /// </summary>
        public SettingsConfigList GetConfigs()
        {
            return GetConfigs(DataRoot);
        }

        internal SettingsConfigList GetConfigs(IHierarchicalData root)
        {
            SettingsConfigList settingsConfigList = new SettingsConfigList();

            ISettingConfig setting = null;
            foreach (IHierarchicalData settingNode in root.getChild("Settings"))
            {
                // Names are lowercased before the comparison, so a node named 'RulesetFetch'
                // matches too.
                string name = settingNode.Name.ToLower();

                if (name == "rulesetfetch")
                {
                    setting = new RulesetSettingsConfig(settingNode);
                }
                settingsConfigList.Add(setting);
            }
            return settingsConfigList;
        
        }
    }
}

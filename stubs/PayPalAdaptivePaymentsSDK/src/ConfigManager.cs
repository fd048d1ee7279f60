// Stand-in for PayPal.Manager.ConfigManager of the PayPal SDK: the SDK properties are read from
// the application's appSettings whose keys start with "PayPal." (for example "PayPal.endpoint").
using System;
using System.Collections.Generic;
using System.Configuration;

namespace PayPal.Manager
{
    public sealed class ConfigManager
    {
        private static readonly ConfigManager instance = new ConfigManager();

        public static ConfigManager Instance
        {
            get { return instance; }
        }

        public Dictionary<string, string> GetProperties()
        {
            var properties = new Dictionary<string, string>();
            foreach (string key in ConfigurationManager.AppSettings.AllKeys)
            {
                if (key.StartsWith("PayPal.", StringComparison.Ordinal))
                {
                    properties[key.Substring("PayPal.".Length)] = ConfigurationManager.AppSettings[key];
                }
            }
            return properties;
        }
    }
}

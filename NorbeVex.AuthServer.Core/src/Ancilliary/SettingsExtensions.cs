/*
 * Contains/GetValue pairs for three setting containers. Tenant settings keep their values in an
 * Attributes dictionary nested under Setting. Client and user settings are themselves keyed
 * collections, read through Count, ContainsKey and the indexer. GetValue returns null when the key
 * is not found.
 */
using System.Diagnostics;
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using NorbeVex.Model.SettingsManagement;
using UserSettings = NorbeVex.AuthServer.Core.SettingsManagement.Models.UserSettings;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class SettingsExtensions
    {
        /// <summary>
        /// Each missing level (setting, Setting, Attributes) or an empty attribute map counts as
        /// "key absent", so GetValue can rely on this check alone.
        /// </summary>
        public static bool Contains(this TenantSetting setting, string keyName)
        {
            if (setting == null)
                return false;
            if (setting.Setting == null)
                return false;
            if (setting.Setting.Attributes == null)
                return false;
            if (setting.Setting.Attributes.Count <= 0)
                return false;
            if (!setting.Setting.Attributes.ContainsKey(keyName))
                return false;
            return true;
        }

        public static string GetValue(this TenantSetting setting, string keyName)
        {
            if (!setting.Contains(keyName)) return null;

            // This is reached only after Contains has confirmed every level and the key, so the
            // indexer lookup cannot miss.
            return setting.Setting.Attributes[keyName];
        }

        public static bool Contains(this ClientSettings setting, string keyName)
        {
            return setting != null && setting.Count > 0 && setting.ContainsKey(keyName);
        }

        public static string GetValue(this ClientSettings setting, string keyName)
        {
            if (!setting.ContainsKey(keyName)) return null;
            return setting[keyName];
        }

        public static bool Contains(this UserSettings setting, string keyName)
        {
            return setting != null && setting.Count > 0 && setting.ContainsKey(keyName);
        }

        public static string GetValue(this UserSettings setting, string keyName)
        {
            // Goes through Contains, so a null or empty UserSettings returns null instead of being
            // indexed.
            if (!setting.Contains(keyName)) return null;
            return setting[keyName];
        }
    }
}

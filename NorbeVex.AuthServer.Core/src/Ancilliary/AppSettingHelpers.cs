/*
 * Static facade over one IAppSettingsProvider, resolved from the ServiceLocator the first time the
 * class is touched and then shared by every caller for the life of the process. Each lookup, each
 * claim-map property and Flush is passed straight to that provider.
 */
using System.Collections.Generic;
using System.Diagnostics;
using NorbeVex.AuthServer.Core.Contracts.Settings;
using NorbeVex.Library;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class AppSettingHelpers
    {
        private static IAppSettingsProvider _provider;

        static AppSettingHelpers()
        {
            if (_provider == null)
            {
                _provider = ServiceLocator.Resolve<IAppSettingsProvider>();
            }
        }

        public static T GetValue<T>(string propertyName)
        {
            return _provider.GetValue<T>(propertyName);
        }

        /// <summary>
        /// The setting, or the given value when the setting is absent.
        /// </summary>
        public static T GetValue<T>(string propertyName, T defaultValue)
        {
            var value = _provider.GetValue<T>(propertyName);
            // Any result equal to default(T) is swapped for the fallback. For example,
            // GetValue<int>("X", 5) returns 5 both when X is missing and when X is stored as 0.
            return EqualityComparer<T>.Default.Equals(value, default(T)) ? defaultValue : value;
        }

        public static Dictionary<string, List<string>> IdProviderErrorKeys => _provider.IdProviderErrorKeys;

        public static Dictionary<string, string> AuthenticationTypeClaimMaps => _provider.AuthenticationTypeClaimMaps;

        public static Dictionary<string, string> LDAPAttributeClaimMap => _provider.LDAPAttributeClaimMap;

        public static void Flush()
        {
            _provider.Flush();
        }
    }
}

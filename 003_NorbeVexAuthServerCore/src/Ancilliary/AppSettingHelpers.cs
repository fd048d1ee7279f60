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

        public static Dictionary<string, List<string>> IdProviderErrorKeys => _provider.IdProviderErrorKeys;

        public static Dictionary<string, string> AuthenticationTypeClaimMaps => _provider.AuthenticationTypeClaimMaps;

        public static Dictionary<string, string> LDAPAttributeClaimMap => _provider.LDAPAttributeClaimMap;

        public static void Flush()
        {
            _provider.Flush();
        }
    }
}

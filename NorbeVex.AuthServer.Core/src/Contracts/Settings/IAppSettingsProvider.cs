/*
 * Declares typed reads of application settings, three parsed mapping dictionaries, and Flush.
 */
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Core.Contracts.Settings
{
    public interface IAppSettingsProvider
    {
        /// <summary>
        /// propertyName takes key strings such as those in AppSettingConstants.
        /// </summary>
        T GetValue<T>(string propertyName);
        Dictionary<string,List<string>> IdProviderErrorKeys { get; }
        Dictionary<string, string> AuthenticationTypeClaimMaps { get; }
        Dictionary<string, string> LDAPAttributeClaimMap { get; }

        void Flush();
    }
}

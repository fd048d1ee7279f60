/*
 * Use sample(JSON):
 * =========================================
 *
   Initialization
   --------------
   <appSettings>
         <add key="AuthServerConfigFileName" value="authServerConfig.json" />
         <add key="AuthServerConfigFilePath" value="~/Config" />
   </appSettings> 

 * ----------------------------------------
   {
    "ExternalIdPEndUserErrorRedirectionUrl": "http://localhost/LoginError",
    "BackChannelAuthenticationHttpHandlerType": "Microsoft.Owin.Security.Infrastructure.DelegatingHandler, Microsoft.Owin.Host.SystemWeb",
    "AuthenticationTypeClaimMap": 
    {
      "Windows": "http://schemas.microsoft.com/ws/2008/06/identity/claims/windowsaccountname",
      "LDAP": "http://schemas.microsoft.com/ws/2008/06/identity/claims/name"
    },
    "LDAPAttributeClaimMap":
    {
      "cn": "http://schemas.microsoft.com/ws/2008/06/identity/claims/name"
    },
    "IdProviderErrorKey": 
    {
      "Linkedin": [ "denied" ],
      "Facebook": [ "error", "error_description" ],
      "Google": [ "error" ],
      "Twitter": [ "denied" ],
      "Yahoo": [ "openid.mode" ],
      "Microsoft": [ "error", "error_description" ]
    }
   }
 * ----------------------------------------
 
   GetValue
   --------                                
   fileSettingsProvider.GetValue<string>("ExternalIdPEndUserErrorRedirectionUrl");
   fileSettingsProvider.GetValue<string>("BackChannelAuthenticationHttpHandlerType");
   
   Flush
   -----
   fileSettingsProvider.Flush();
 *
 * =========================================
*/

using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web.Hosting;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using NorbeVex.AuthServer.Core.Contracts.Settings;

namespace NorbeVex.AuthServer.Core.Services.Settings
{
    /// <summary>
    /// Loads a JSON settings file once into a static JObject that every instance shares, then
    /// answers lookups from it. The constructor and GetValue both call Init, which does nothing
    /// while the cached object exists. Otherwise Init takes the file name and folder from
    /// appSettings, falls back to defaults, and parses the file. Each read of the three map
    /// properties builds a fresh dictionary from one section of the cached object. Flush clears the
    /// cache so that the next Init reads the file again.
    /// </summary>
    public sealed class FileSettingsProvider : IAppSettingsProvider
    {
        #region Constants
        private const string AuthServerConfigFileName = "AuthServerConfigFileName";
        private const string AuthServerConfigFilePath = "AuthServerConfigFilePath";
        /// <summary>
        /// Used when the AuthServerConfigFileName app setting is missing or empty.
        /// </summary>
        private const string _defaultFileName = "authServerConfig.json";
        #endregion

        #region Private Fields
        /// <summary>
        /// Being static, one parsed file serves every instance in the application domain; null
        /// means it has not been loaded yet or was flushed.
        /// </summary>
        private static JObject _authServerConfig = null;

        /// <summary>
        /// Config file path 
        /// </summary>
        private static string _configFileName;
        private static string _configFilePath;
        #endregion

        #region Public Constructor
        public FileSettingsProvider()
        {
            Init();
        }
        #endregion

        #region Private Method

        private void Init()
        {
            // Once loaded, later constructors and GetValue calls reuse the cached object instead
            // of rereading the file, until Flush is called.
            if (_authServerConfig != null)
                return;

            string authServerConfigFileName = ConfigurationManager.AppSettings[AuthServerConfigFileName];
            string authServerConfigFilePath = ConfigurationManager.AppSettings[AuthServerConfigFilePath];

            // An empty setting counts as missing, the same as null.
            _configFileName = string.IsNullOrEmpty(authServerConfigFileName) ? _defaultFileName : authServerConfigFileName;
            // Only the default folder is mapped from the virtual ~/Config to a physical path; a
            // configured path is passed to Path.Combine unchanged.
            _configFilePath = string.IsNullOrEmpty(authServerConfigFilePath) ? HostingEnvironment.MapPath("~/Config") : authServerConfigFilePath;

            //Appended physical name with the file name
            string filePath = Path.Combine(_configFilePath, _configFileName);

            StreamReader streamReader = null;

            try
            {
                streamReader = File.OpenText(filePath);

                using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
                {
                    // The cast requires the file's root to be a JSON object. If reading or casting
                    // throws, the cache stays null, so the next Init tries the file again.
                    _authServerConfig = (JObject)JToken.ReadFrom(jsonReader);
                }
            }
            finally
            {
                // Releases the file handle even when opening the JSON reader or parsing throws.
                if (streamReader != null)
                    streamReader.Dispose();
            }
        }
        #endregion

        #region Publica Methods
        public T GetValue<T>(string propertyName)
        {
            if (_authServerConfig == null)
                Init();

            IDictionary<string, JToken> properties = _authServerConfig;

            // ContainsKey through IDictionary compares names case-sensitively, so the
            // case-insensitive lookup below only runs for exact matches. With the sample file,
            // asking for "externalIdPEndUserErrorRedirectionUrl" returns default(T), which is null
            // for string.
            if (properties.ContainsKey(propertyName) == false)
                return default(T);

            // Value<T> converts the token to the requested type, for example a JSON string to
            // string.
            return _authServerConfig.GetValue(propertyName, StringComparison.OrdinalIgnoreCase).Value<T>();
        }

        public Dictionary<string, List<string>> IdProviderErrorKeys
        {
            get
            {
                // A new dictionary is built on every read, so callers can change it without
                // touching the cached configuration.
                Dictionary<string, List<string>> _idProviderErrorKeys = new Dictionary<string, List<string>>();
                JToken errorKeyJTokens = _authServerConfig.GetValue("IdProviderErrorKey", StringComparison.OrdinalIgnoreCase);

                foreach (JToken errorKeyJToken in errorKeyJTokens)
                {
                    // The cast holds because the children of a JSON object are its properties; the
                    // section must therefore be an object, not an array.
                    JProperty errorKeyJProperty = (JProperty)errorKeyJToken;

                    if (!_idProviderErrorKeys.ContainsKey(errorKeyJProperty.Name))
                    {
                        // For example, "Facebook": ["error", "error_description"] becomes the key
                        // "Facebook" with a two-item list. Each array element must be a string.
                        List<string> errorKeys = errorKeyJProperty.Value.Values<string>().Select(x => { return x.ToString(); }).ToList();
                        _idProviderErrorKeys.Add(errorKeyJProperty.Name, errorKeys);
                    }
                }

                return _idProviderErrorKeys;
            }
            private set
            {

            }
        }
        public Dictionary<string, string> AuthenticationTypeClaimMaps
        {
            get
            {
                // Keys compare without regard to case. If the section held both "Windows" and
                // "windows", the ContainsKey check would keep the first and skip the second
                // instead of letting Add throw.
                Dictionary<string, string> _idProviderErrorKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                JToken errorKeyJTokens = _authServerConfig.GetValue("AuthenticationTypeClaimMap", StringComparison.OrdinalIgnoreCase);

                foreach (JToken errorKeyJToken in errorKeyJTokens)
                {
                    JProperty errorKeyJProperty = (JProperty)errorKeyJToken;

                    if (!_idProviderErrorKeys.ContainsKey(errorKeyJProperty.Name))
                    {
                        // Each entry's value must be a single JSON string, such as a claim type
                        // URI.
                        string claimType = errorKeyJProperty.Value.Value<string>();
                        _idProviderErrorKeys.Add(errorKeyJProperty.Name, claimType);
                    }
                }

                return _idProviderErrorKeys;
            }
            private set
            {

            }
        }
        public Dictionary<string, string> LDAPAttributeClaimMap
        {
            get
            {
                // Unlike AuthenticationTypeClaimMaps, this dictionary uses the default comparer,
                // so "cn" and "CN" would be separate entries.
                Dictionary<string, string> ldapAttributeClaimMaps = new Dictionary<string, string>();
                JToken errorKeyJTokens = _authServerConfig.GetValue("LDAPAttributeClaimMap", StringComparison.OrdinalIgnoreCase);

                foreach (JToken errorKeyJToken in errorKeyJTokens)
                {
                    JProperty errorKeyJProperty = (JProperty)errorKeyJToken;

                    if (!ldapAttributeClaimMaps.ContainsKey(errorKeyJProperty.Name))
                    {
                        string claimType = errorKeyJProperty.Value.Value<string>();
                        ldapAttributeClaimMaps.Add(errorKeyJProperty.Name, claimType);
                    }
                }

                return ldapAttributeClaimMaps;
            }
            private set
            {

            }
        }

        public void Flush()
        {
            // Because the field is static, this affects all instances; the next constructor or
            // GetValue call reloads the file.
            _authServerConfig = null;
        }
        #endregion
    }
}

/*
 * Asks an authentication server for its sign-in providers and, for each provider, its
 * authentication types, and returns them as case-insensitive dictionaries. Both methods build a
 * URL from the configured server address, send a blocking GET through one shared HttpClient, and
 * deserialize the JSON body. HTTP failures are logged and turned into a null result; this includes
 * non-success status codes, which EnsureSuccessStatusCode turns into exceptions. Any other
 * exception reaches the caller.
 */
using NorbeVex.AuthServer.Client.Extensions;
using NorbeVexWebClient.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace NorbeVexWebClient.Services
{
    public static class AuthenticationService
    {
        /// <summary>
        /// Both methods send every request through this client. It is set once in the static
        /// constructor, which runs before either method, and may be replaced there by a client
        /// built on a custom handler.
        /// </summary>
        private static HttpClient _client;

        static AuthenticationService()
        {
            _client = new HttpClient();

            if (AppSettingsHelpers.DisableSSLCheck)
            {
                // This handler is built only when the setting is on. Its callback accepts a server
                // certificate only when there are no policy errors.
                var httpClientHandler = new WebRequestHandler
                {
                    ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
                };
                _client = new HttpClient(httpClientHandler);
            }
        }

        public static Dictionary<string, string> GetAuthenticationProviders()
        {
            try
            {
                var authServerUrl = NorbeVex.View.AppSettingHelper.GetAuthServerUri();
                var providerUri = new UriBuilder(authServerUrl) { Path = "authentication/getproviders" }.Uri;
                // The call blocks on the async request. A non-success status throws
                // HttpRequestException, which the catch below logs before null is returned.
                var providerResponce = _client.GetAsync(providerUri.ToString()).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                var providers = JsonConvert.DeserializeObject<List<ExpandoObject>>(providerResponce.Content.ReadAsStringAsync().Result);
                var providerList = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (providers != null && providers.Count >= 1)
                {
                    foreach (var provider in providers)
                    {
                        // Add throws if this Id is already present, compared ignoring case, and
                        // that exception is not caught here.
                        providerList.Add(provider.TryGetStringValue("Id"), provider.TryGetStringValue("Name"));
                    }
                    // The result is rebuilt in Name order, so names "Zeta" then "Alpha" are
                    // inserted with "Alpha" first.
                    return providerList.OrderBy(o => o.Value).ToDictionary(t => t.Key, t => t.Value);
                }
                return providerList;
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is caught; other failures propagate.
                NorbeVex.Library.LogService.Write("AuthServer", ex);
            }
            return null;
        }
        public static Dictionary<string, Dictionary<string, string>> GetAuthenticationTypes(string providerId)
        {
            try
            {
                var authServerUrl = NorbeVex.View.AppSettingHelper.GetAuthServerUri();
                var uriBuilder = new UriBuilder(authServerUrl);
                uriBuilder.Path = string.IsNullOrEmpty(providerId) ? "authentication/gettypes/" : string.Format(CultureInfo.InvariantCulture, "authentication/gettypes?providerId={0}", providerId);
                var providerUri = uriBuilder.Uri;
                // UriBuilder's Path setter escapes the '?' into %3F. Decoding the whole URL
                // restores it, so providerId is sent as a query string.
                var providerResponce = _client.GetAsync(HttpUtility.UrlDecode(providerUri.ToString())).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                var providers = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<string, string>>>(providerResponce.Content.ReadAsStringAsync().Result);
                var providerList = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                // A null or empty result is returned as it was deserialized, without being copied
                // into the case-insensitive form below.
                if (providers == null || providers.Count < 1)
                {
                    return providers;
                }
                // Keys that differ only by case merge here, at both levels. For inner keys
                // "Mode"="a" followed by "mode"="b", the single remaining entry ends up as "b".
                foreach (var kvPair in providers)
                {
                    if (!providerList.ContainsKey(kvPair.Key))
                        providerList.Add(kvPair.Key, new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase));
                    foreach (var kv in kvPair.Value)
                    {
                        if (!providerList[kvPair.Key].ContainsKey(kv.Key))
                            providerList[kvPair.Key].Add(kv.Key, null);
                        providerList[kvPair.Key][kv.Key] = kv.Value;
                    }
                }

                return providerList;
            }
            catch (HttpRequestException ex)
            {
                NorbeVex.Library.LogService.Write("AuthServer", ex);
            }
            return null;
        }
    }
}

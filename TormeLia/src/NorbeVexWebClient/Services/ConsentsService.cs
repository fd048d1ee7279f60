/*
 * Posts a list of client subjects as JSON to the auth server's clients/addsubjects endpoint,
 * through one HttpClient built in the static constructor and shared by every call, and turns any
 * unsuccessful response status into an exception.
 */
using NorbeVex.View;
using NorbeVexWebClient.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace NorbeVexWebClient.Services
{
    public static class ConsentsService
    {
        private static HttpClient _client;

        static ConsentsService()
        {
            _client = new HttpClient();
            if (AppSettingsHelpers.DisableSSLCheck)
                _client = new HttpClient(new WebRequestHandler { ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) => true });
        }

        public static async Task AddSubjects(List<object> clientSubjects)
        {
            UriBuilder bldr = new UriBuilder(AppSettingHelper.GetAuthServerUri());
            // Assigning Path replaces any path already in the configured auth server URI, so a
            // base path such as /api is dropped, not prefixed.
            bldr.Path = "clients/addsubjects";
            var UserProfileUrl = bldr.Uri;

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, UserProfileUrl.ToString());
            requestMessage.Content = new StringContent(JsonConvert.SerializeObject(clientSubjects), Encoding.UTF8, "application/json");
            requestMessage.SetAdminAuthHeadersForClient();
            var response = await _client.SendAsync(requestMessage);
            // Throws HttpRequestException for any non-2xx status; the response body is never read.
            response.EnsureSuccessStatusCode();
        }
    }
}

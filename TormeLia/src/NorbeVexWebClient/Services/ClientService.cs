/*
 * Wraps the auth server's client endpoints for the web client. Each async method builds a URL from
 * the configured auth server address, sends one request through the single static HttpClient
 * created in the static constructor, and turns the JSON body into an ExpandoObject, a list, a
 * string or an int. On a non-success status the response body is stored in the shared static
 * ExceptionMessage and the method returns null or -1, so a caller should read ExceptionMessage
 * right after seeing that value. GetTenantClient works differently: it is synchronous, checks
 * CacheManager first, otherwise asks AuthServerClientService, and caches any non-null result.
 */
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Extensions.Models;
using NorbeVex.AuthServer.Extensions.Services;
using NorbeVex.Library;
using NorbeVex.Services;
using NorbeVex.View;
using NorbeVexWebClient.Models;
using ApplicationTypes = NorbeVex.AuthServer.Core.Models.ApplicationTypes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace NorbeVexWebClient.Services
{
    public static class ClientService
    {
        /// <summary>
        /// Prefix of the cache key; GetTenantClient appends the tenant id and the application type
        /// to it.
        /// </summary>
        private const string CacheKey = "TenantClientKey_";

        /// <summary>
        /// Policy name passed to ExceptionService when GetTenantClient catches an exception.
        /// </summary>
        private const string LoggingPolicy = "GlobalExceptionLogger";

        /// <summary>
        /// One instance is shared by all the async methods below; the static constructor creates it
        /// before its first use.
        /// </summary>
        private static HttpClient _client;

        /// <summary>
        /// Holds the body of the most recent failed response from any method; a later successful
        /// call does not clear it.
        /// </summary>
        private static string exceptionMessage;

        public static string ExceptionMessage
        {
            get { return exceptionMessage; }
            set { exceptionMessage = value; }
        }

        static ClientService()
        {
            _client = new HttpClient();
        }

        /// <summary>
        /// Fetches one client with GET clients/get/{id} and returns the deserialized JSON object,
        /// or null on a non-success status with the body saved in ExceptionMessage.
        /// </summary>
        public static async Task<ExpandoObject> GetClientAsync(string clientId)
        {
            ExpandoObject client = null;
            var uri = new UriBuilder(AppSettingHelper.GetAuthServerUri());
            // Setting Path replaces whatever path the configured base address had, so the endpoint
            // is addressed from the server root.
            uri.Path = string.Format(CultureInfo.InvariantCulture, "clients/get/{0}", clientId);
            var requestUri = uri.Uri;

            // set the header for admin authentication
            _client.SetAdminAuthenticationHeaders();

            // submits an asynchronous request.
            HttpResponseMessage response = await _client.GetAsync(requestUri.ToString());
            if (!response.IsSuccessStatusCode)
            {
                ExceptionMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
            // read the contents of the response
            string content = await response.Content.ReadAsStringAsync();

            client = JsonConvert.DeserializeObject<ExpandoObject>(content);
            return client;
        }

        /// <summary>
        /// Sends clientDetail as JSON with PUT clients/add and returns the raw response body as a
        /// string, without deserializing it; null means the status was not a success.
        /// </summary>
        public static async Task<string> AddClientAsync(dynamic clientDetail)
        {
            string status = null;
            var uri = new UriBuilder(AppSettingHelper.GetAuthServerUri());
            uri.Path = "clients/add";
            var requestUri = uri.Uri;

            // set admin authentication header
            _client.SetAdminAuthenticationHeaders();

            var request = new ObjectContent<dynamic>(clientDetail, new JsonMediaTypeFormatter());
            // submits an asynchronous request.
            HttpResponseMessage response = await _client.PutAsync(requestUri.ToString(), request);

            if (!response.IsSuccessStatusCode)
            {
                ExceptionMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
            // read the contents of the response
            string content = await response.Content.ReadAsStringAsync();
            status = content;
            return status;
        }

        /// <summary>
        /// Posts the ClientDetail as JSON to clients/update and parses the body as an int; -1
        /// signals a non-success status, so a server reply of -1 would look the same as a failure.
        /// </summary>
        public static async Task<int> UpdateClientAsync(ClientDetail clientDetail)
        {
            // return value
            int status;

            // build the request uri
            var uri = new UriBuilder(AppSettingHelper.GetAuthServerUri());
            uri.Path = "clients/update";
            var requestUri = uri.Uri;

            // set admin authentication header
            _client.SetAdminAuthenticationHeaders();

            // submits an asynchronous request.
            HttpResponseMessage response = await _client.PostAsync(requestUri.ToString(), clientDetail, new JsonMediaTypeFormatter());

            if (!response.IsSuccessStatusCode)
            {
                // store the http client exception message in client service for the controller
                ExceptionMessage = response.Content.ReadAsStringAsync().Result;
                return -1;
            }
            // read the contents of the response
            string content = await response.Content.ReadAsStringAsync();

            // The body must be a JSON integer, for example "3" gives 3; anything else makes
            // JsonConvert throw, and this method does not catch it.
            status = JsonConvert.DeserializeObject<int>(content);
            return status;
        }

        /// <summary>
        /// Sends DELETE clients/delete/{id}; it uses the same int result and -1 failure value as
        /// UpdateClientAsync.
        /// </summary>
        public static async Task<int> DeleteClientAsync(string clientId)
        {
            int status;
            var uri = new UriBuilder(AppSettingHelper.GetAuthServerUri());
            uri.Path = string.Format(CultureInfo.InvariantCulture, "clients/delete/{0}", clientId);
            var requestUri = uri.Uri;

            // set admin authentication header
            _client.SetAdminAuthenticationHeaders();

            // submits an asynchronous request.
            HttpResponseMessage response = await _client.DeleteAsync(requestUri.ToString());

            if (!response.IsSuccessStatusCode)
            {
                // store the http client exception message in client service for the controller.
                ExceptionMessage = response.Content.ReadAsStringAsync().Result;
                return -1;
            }
            // read the contents of the response
            string content = await response.Content.ReadAsStringAsync();

            status = JsonConvert.DeserializeObject<int>(content);
            return status;
        }

        /// <summary>
        /// Posts a filter object to clients/clients and returns the matching clients as
        /// ExpandoObjects, or null on a non-success status.
        /// </summary>
        public static async Task<List<ExpandoObject>> SearchClientsAsync(Guid tenantId, string applicationType,
            string clientType = null, string uri = null, string Id = null)
        {
            var uriBuilder = new UriBuilder(AppSettingHelper.GetAuthServerUri());
            uriBuilder.Path = string.Format(CultureInfo.InvariantCulture, "clients/clients");
            var requestUri = uriBuilder.Uri;

            // Only properties assigned to the ExpandoObject are serialized, so skipped filters are
            // left out of the JSON; Uri is always assigned and is sent as null when not given.
            dynamic clientFilter = new ExpandoObject();
            clientFilter.Uri = uri;
            if (!string.IsNullOrEmpty(applicationType))
                clientFilter.ApplicationTypes = applicationType;
            if (!string.IsNullOrEmpty(clientType))
                clientFilter.ClientType = clientType;
            if (!string.IsNullOrEmpty(Id))
                clientFilter.Id = Guid.Parse(Id);
            // Guid.Empty is treated as no tenant filter.
            if (tenantId != Guid.Empty)
                clientFilter.TenantId = tenantId;

            // submits an asynchronous request.
            HttpResponseMessage response = await _client.PostAsync(requestUri.ToString(), new ObjectContent<dynamic>(clientFilter, new JsonMediaTypeFormatter()));
            if (!response.IsSuccessStatusCode)
            {
                ExceptionMessage = response.Content.ReadAsStringAsync().Result;
                return null;
            }
            // read the contents of the response
            string content = await response.Content.ReadAsStringAsync();

            var clients = JsonConvert.DeserializeObject<List<ExpandoObject>>(content);
            return clients;
        }

        /// <summary>
        /// Returns the ClientDetail for a tenant and application type, from the cache when
        /// possible; it returns null for an empty tenant id or application type, when the lookup
        /// finds nothing, or on any exception.
        /// </summary>
        public static ClientDetail GetTenantClient(Guid tenantId, string applicationType,
           string clientType = null, string uri = null, string Id = null)
        {
            if (tenantId == Guid.Empty || string.IsNullOrEmpty(applicationType))
                return null;

            try
            {
                // Key example: "TenantClientKey_" followed by the tenant GUID in its default
                // hyphenated form, "_" and the application type.
                var cachedResult = CacheManager.GetData(CacheKey + tenantId.ToString() + "_" + applicationType);
                // The key holds the tenant id and the application type, so a cached client is
                // returned only for the applicationType it was looked up with.
                if (cachedResult != null && cachedResult as ClientDetail != null)
                    return cachedResult as ClientDetail;

                // Enum.Parse is case-insensitive here, so applicationType matches an
                // ApplicationTypes member regardless of case; an unknown name throws
                // ArgumentException, which the catch block turns into null.
                var client = new AuthServerClientService().GetTenantClient(new ClientSearchCondition { TenantId = tenantId, ApplicationTypes = (ApplicationTypes)Enum.Parse(typeof(ApplicationTypes), applicationType, true) });
                // A null result is not cached, so a missing client is looked up again on every
                // call.
                if (client == null)
                    return null;
                // Adding tenant client to cache
                CacheManager.AddToCache(CacheKey + tenantId.ToString() + "_" + applicationType, client);
                return client;
            }
            catch (Exception ex)
            {
                // The exception is logged on a thread-pool task that is not awaited, so returning
                // null does not wait for logging to finish.
                Task.Run(() => ExceptionService.HandleException(ex, LoggingPolicy));
                return null;
            }
        }
    }
}

/*
 * Wraps one shared static HttpClient with GET, PUT, POST and DELETE helpers that log, time and
 * optionally JSON-parse each call. Every send follows the same order: queue a request log entry,
 * call OnBeforeRequest, await the client, call OnRequestComplete, then queue a failure log entry
 * if asked. The hooks are replaceable delegates whose defaults start and stop a shared Stopwatch
 * and log empty bodies. The parse variants reuse the plain senders and then pass the body through
 * OnBeforeResponseParse before Json.NET deserializes it into T. All log writes run on pool threads
 * through Task.Run and are not awaited.
 */
using NorbeVex.AuthServer.Client.Factories.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Client.Factories.RestClients
{
    public static class RestClientFactory
    {
        /// <summary>
        /// The single client every helper sends through; reading BasicClient replaces it with a new
        /// instance.
        /// </summary>
        public static HttpClient _client { get; set; }
        public static bool UseGMT { get; set; }
        public static Action<HttpClient> SetRequestHeaders { get; set; }

        static RestClientFactory()
        {
            // These defaults give timing and empty-body logging; assigning a new delegate to any
            // hook replaces that behaviour for every later call.
            OnRequestComplete = (client, uri) => { RequestComplete(client, uri); };
            OnBeforeRequest = (client, uri) => { RequestStart(client, uri); };
            OnBeforeResponseParse = (uri, content) => { return ParseResponse(uri, content); };
            // BasicClient's getter already assigns _client, so this line sets it to the instance
            // the getter just created.
            _client = BasicClient;
            swatch = new Stopwatch();
        }


        public static HttpClient BasicClient
        {
            get
            {
                // Each read of this property creates a new HttpClient and makes it the shared
                // client for all later requests.
                _client = new HttpClient();
                return _client;
            }
            private set { }
        }

        public static Action<HttpClient, String> OnRequestComplete { get; set; }

        public static Action<HttpClient, String> OnBeforeRequest { get; set; }

        public static Func<String, string, string> OnBeforeResponseParse { get; set; }

        /// <summary>
        /// RequestStart swaps in a fresh instance per request, and RequestComplete reads whichever
        /// instance the property holds at that moment.
        /// </summary>
        private static Stopwatch swatch { get; set; }

        /// <summary>
        /// The response is returned whatever its status; ensureSuccessStatus only decides whether a
        /// non-success status is logged, and nothing here throws for it.
        /// </summary>
        public static async Task<HttpResponseMessage> GetAsync(string uri, CancellationToken token = default(CancellationToken), Boolean ensureSuccessStatus = true)
        {
            // Queued on a pool thread without awaiting, so the entry can be written after the
            // request has already been sent.
            _logRequest(uri, HttpMethod.Get);

            OnBeforeRequest(_client, uri);

            var response = await _client.GetAsync(uri, token);

            OnRequestComplete(_client, uri);
            _logResponse(ensureSuccessStatus, response);


            return response;
        }

        public static async Task<T> GetParsedResponseAsync<T>(string uri, CancellationToken token = default(CancellationToken), bool ensureSuccessStatus = true)
        {
            _logRequest(uri, HttpMethod.Get);
            OnBeforeRequest(_client, uri);
            var response = await _client.GetAsync(uri, token);
            OnRequestComplete(_client, uri);
            _logResponse(ensureSuccessStatus, response);
            // The body is parsed even when the status is not a success, so T is built from
            // whatever an error response contains.
            return await DoParseResponse<T>(uri, response);
        }

        public static async Task<HttpResponseMessage> PutAsync(string uri, HttpContent content, CancellationToken token = default(CancellationToken), Boolean ensureSuccessStatus = true)
        {
            _logRequest(uri, HttpMethod.Put);

            OnBeforeRequest(_client, uri);

            var response = await _client.PutAsync(uri, content, token);

            OnRequestComplete(_client, uri);

            _logResponse(ensureSuccessStatus, response);

            return response;
        }

        public static async Task<T> PutAndParseResponseAsync<T>(string uri, HttpContent content, CancellationToken token = default(CancellationToken), Boolean ensureSuccessStatus = true)
        {
            // Delegates to PutAsync so logging and hooks run exactly once before parsing.
            var response = await PutAsync(uri, content, token, ensureSuccessStatus);
            return await DoParseResponse<T>(uri, response);

        }

        public static async Task<HttpResponseMessage> PostAsync(string uri, HttpContent content, MediaTypeFormatter formatter = null, CancellationToken token = default(CancellationToken), Boolean ensureSuccessStatus = true)
        {
            _logRequest(uri, HttpMethod.Post);

            OnBeforeRequest(_client, uri);

            // With a formatter the Formatting extension overload is used and receives the token;
            // without one the plain PostAsync(uri, content) overload is called.
            var response = formatter == null ? await _client.PostAsync(uri, content) : await _client.PostAsync(uri, content, formatter, token);

            OnRequestComplete(_client, uri);


            _logResponse(ensureSuccessStatus, response);

            return response;
        }

        public static async Task<T> PostAndParseResponseAsync<T>(string uri, HttpContent content, MediaTypeFormatter formatter = null, CancellationToken token = default(CancellationToken), Boolean ensureSuccessStatus = true)
        {
            var response = await PostAsync(uri, content, formatter, token, ensureSuccessStatus);
            return await DoParseResponse<T>(uri, response);
        }

        public static async Task<HttpResponseMessage> DeleteAsync(string uri, CancellationToken token = default(CancellationToken), Boolean ensureSuccessStatus = true)
        {
            _logRequest(uri, HttpMethod.Delete);
            OnBeforeRequest(_client, uri);
            var response = await _client.DeleteAsync(uri, token);
            OnRequestComplete(_client, uri);

            _logResponse(ensureSuccessStatus, response);
            return response;
        }

        public static async Task<T> DeleteAndParseResponseAsync<T>(string uri, CancellationToken token = default(CancellationToken), Boolean ensureSuccessStatus = true)
        {
            var response = await DeleteAsync(uri, token, ensureSuccessStatus);
            return await DoParseResponse<T>(uri, response);
        }

        private static void _logRequest(string uri, HttpMethod method)
        {
            Task.Run(() =>
            {
                // The timestamp is taken when the pool task runs, in UTC if UseGMT is set and
                // local time otherwise.
                var msg = string.Format(CultureInfo.InvariantCulture, "Request URI: \t {0} \t Request Method : \t {1} \t Request timestamp: {2}\n", uri, method, ((UseGMT) ? DateTime.UtcNow : DateTime.Now));
                LogFactory.Log("servicetracelogger", msg, LogCategory.Info);
            });
        }

        private static void _logResponse(Boolean ensureSuccessStatus, HttpResponseMessage response)
        {

            // Logs only when checking is requested and the status is outside 200–299; a 404 with
            // ensureSuccessStatus false leaves no entry.
            if (ensureSuccessStatus && !response.IsSuccessStatusCode)
            {
                Task.Run(() =>
                {
                    var msg = string.Format("Response Status Code: \t{0} \t Response Reason Phrase: \t {1} \t Response Encoding: \t {2} \t Responded on: {3} \n Stack Trace: {4}", response.StatusCode, response.ReasonPhrase, response.Headers.TransferEncoding, ((UseGMT) ? DateTime.UtcNow : DateTime.Now), Environment.StackTrace);
                    // The failure entry is written at Info level under the same trace logger name
                    // as request entries.
                    LogFactory.Log("servicetracelogger", msg, LogCategory.Info);
                });
            }
        }

        internal static Boolean IsAuthorizationUsed(HttpRequestMessage request, out string scheme)
        {
            scheme = null;
            // True only with an Authorization header that has a non-empty parameter: "Bearer abc"
            // gives true and scheme "Bearer", while "Bearer" alone gives false and scheme null.
            var isJwt = request != null && request.Headers != null && request.Headers.Authorization != null
               && !string.IsNullOrEmpty(request.Headers.Authorization.Parameter);

            if (isJwt)
            {
                scheme = request.Headers.Authorization.Scheme;
            }

            return isJwt;

        }

        private static async Task<T> DoParseResponse<T>(string uri, HttpResponseMessage response)
        {
            // The whole body is read as a string so OnBeforeResponseParse can inspect or rewrite
            // it before deserialization.
            var responseContent = await response.Content.ReadAsStringAsync();
            responseContent = OnBeforeResponseParse(uri, responseContent);
            return JsonConvert.DeserializeObject<T>(responseContent);
        }


        private static string ParseResponse(string uri, string responseContent)
        {
            // Null or empty content triggers an Error entry, but the content is still returned
            // unchanged for parsing.
            if (string.IsNullOrEmpty(responseContent))
            {
                Task.Run(() =>
                {
                    string msg = string.Format(CultureInfo.InvariantCulture, "The REST call to : {0}, yielded the null result. The stack trace is : {1}", uri, Environment.StackTrace);
                    LogFactory.Log("servicetracelogger", msg, LogCategory.Error);
                });
            }

            return responseContent;
        }

        #region Perf Logger

        private static void RequestStart(HttpClient client, string uri)
        {
            // A new Stopwatch never runs, so the stop check below only matters for an instance
            // that was already started.
            swatch = new Stopwatch();
            if (swatch.IsRunning)
            {
                swatch.Stop();
            }

            swatch.Start();
        }

        private static void RequestComplete(HttpClient client, string uri)
        {
            if (swatch.IsRunning)
            {
                swatch.Stop();
            }

            // ElapsedMilliseconds is read when the pool task runs, so an overlapping request that
            // has started its own stopwatch changes the value logged here.
            Task.Run(() => { LogFactory.Log("restclientperflogger", string.Format(CultureInfo.InvariantCulture, "The URI :\t {0}, took :\t {1} milliseconds \n", uri, swatch.ElapsedMilliseconds), LogCategory.Info); });
        }
        #endregion
    }
}

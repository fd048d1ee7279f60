/*
 * Base for every service client. It owns one HttpClient, fixes its base address and sets default
 * headers that every derived call reuses. A Basic Authorization header is added only when both a
 * user name and an API key are non-empty; otherwise requests carry none.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Text;
using System.Web;

namespace NorbeVex.RestApiSDK
{
    public abstract class CelloHttpClient : IDisposable
    {

        protected System.Net.Http.HttpClient Client { get { return _client; } }

        private HttpClient _client;

        public CelloHttpClient(string baseAddress = @"https://localhost/api", string username = "", string api_key="")
        {
            // new Uri throws UriFormatException if baseAddress is not an absolute URI, so
            // construction fails before any request.
            _client = new HttpClient();
            _client.BaseAddress = new Uri(baseAddress);

            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(api_key))
            {
                // Joins the name and key as "name:key", encodes that as ISO-8859-1 bytes and
                // Base64-encodes the result, which is the Basic scheme's credential form.
                var ue = Encoding.GetEncoding("iso-8859-1");
                string value = System.String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                       "{0}:{1}", username, api_key);
                var byteArray = ue.GetBytes(value);
                var data = Convert.ToBase64String(byteArray);
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", data);
            }

            // Clearing first leaves application/json as the only Accept value, and derived classes
            // can add more through AddAcceptHeader.
            _client.DefaultRequestHeaders.Accept.Clear();
            
            AddAcceptHeader(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        protected void AddAcceptHeader(MediaTypeWithQualityHeaderValue value)
        {
            _client.DefaultRequestHeaders.Accept.Add(value);
        }

        /// <summary>
        /// Releases the HttpClient, after which this object can no longer send requests.
        /// </summary>
        public void Dispose()
        {
            if(_client != null)
                _client.Dispose();
        }
    }

    


}

/*
 * Returns the user info profile as a 200 JSON response that clients are told not to store.
 */
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace NorbeVex.AuthorizationServer
{
    /// <summary>
    /// The user's profile as the user info endpoint answers it: a JSON object, not cached.
    /// </summary>
    public class ProfileResult : IHttpActionResult
    {
        private readonly object _profile;

        public ProfileResult(object profile)
        {
            _profile = profile;
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The JSON formatter is fixed, so the response is JSON whatever format the request's
            // Accept header asks for.
            var response = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new ObjectContent<object>(_profile, new System.Net.Http.Formatting.JsonMediaTypeFormatter())
            };
            // Setting no-store keeps browsers and proxies from saving the user's profile in their
            // caches.
            response.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoStore = true };
            return Task.FromResult(response);
        }
    }
}

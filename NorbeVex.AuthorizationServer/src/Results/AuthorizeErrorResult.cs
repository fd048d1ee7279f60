using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core;
using NorbeVex.AuthServer.Core.Models.Authorization;

namespace NorbeVex.AuthorizationServer
{
    /// <summary>
    /// A refused authorization request. An error of the user (a consent not given) goes back to
    /// the client's redirect URI as error and state; an error of the client (unknown client, a
    /// redirect URI not registered, ...) is never sent to that URI: it is shown here (400).
    /// </summary>
    public class AuthorizeErrorResult : IHttpActionResult
    {
        private readonly AuthorizeError _error;

        public AuthorizeErrorResult(AuthorizeError error)
        {
            _error = error;
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            HttpResponseMessage response;
            if (_error.ErrorType == ErrorTypes.User && _error.ErrorUri != null)
            {
                var query = "error=" + Uri.EscapeDataString(_error.Error ?? "access_denied");
                if (!string.IsNullOrEmpty(_error.State))
                {
                    query += "&state=" + Uri.EscapeDataString(_error.State);
                }

                response = new HttpResponseMessage(HttpStatusCode.Found);
                response.Headers.Location = new Uri(_error.ErrorUri.AbsoluteUri + (string.IsNullOrEmpty(_error.ErrorUri.Query) ? "?" : "&") + query);
            }
            else
            {
                response = new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent("<html><body><h1>Authorization failed</h1><p>" + WebUtility.HtmlEncode(_error.Error) + "</p></body></html>", Encoding.UTF8, "text/html")
                };
            }

            return Task.FromResult(response);
        }
    }
}

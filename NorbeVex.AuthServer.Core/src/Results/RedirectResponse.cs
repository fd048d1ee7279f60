using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Results;
namespace NorbeVex.AuthServer.Core.Results
{
    /// <summary>
    /// Redirect Response
    /// </summary>
    public class RedirectResponse : System.Web.Http.IHttpActionResult
    {
        /// <summary>
        /// Redirects the URI.
        /// </summary>
        private string _redirectUri;

        /// <summary>
        /// Initializes a new instance of the <see cref="RedirectResponse" /> class.
        /// </summary>
        /// <param name="redirectUri">The redirect URI.</param>
        public RedirectResponse(string redirectUri)
        {
            // The value is not checked here. new Uri in ExecuteAsync needs an absolute URI; it
            // throws for null, relative or malformed text at execution time.
            this._redirectUri = redirectUri;
        }

        /// <summary>
        /// Execute the response content asynchronously as an operation.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token assigned for this task.
        /// The cancellation token associated with the current request.
        /// </param>
        /// <returns>
        /// A task that, when executed, will result in one <see cref="HttpResponseMessage"></see>. The
        /// task is responsible for completing asynchronously.
        /// </returns>
        public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The reply is a 302 with only a Location header and no body.
            return new HttpResponseMessage(HttpStatusCode.Found)
            {
                Headers = { Location = new Uri(_redirectUri) }
            };
        }
    }
}

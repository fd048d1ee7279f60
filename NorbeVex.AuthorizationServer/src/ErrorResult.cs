#region Using Directives
using NorbeVex.AuthorizationServer.Localization;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
#endregion

/// <summary>
/// The NorbeVex namespace.
/// </summary>
namespace NorbeVex.AuthorizationServer.Controllers
{
    /// <summary>
    /// Class ErrorResult.
    /// </summary>
    public class ErrorResult : IHttpActionResult
    {
        /// <summary>
        /// The _error message
        /// </summary>
        private readonly string _errorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorResult"/> class.
        /// </summary>
        public ErrorResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorResult"/> class.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public ErrorResult(string errorMessage)
        {
            this._errorMessage = errorMessage;
        }

        /// <summary>
        /// Executes the asynchronous.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task{HttpResponseMessage}.</returns>
        public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // Both null and empty messages fall back to the localized text, so the body is never
            // empty; a whitespace-only message is still sent as given.
            if (!string.IsNullOrEmpty(_errorMessage))
            {
                // The reason phrase is always the localized cache-clear failure text, whatever the
                // message; only the body carries the caller's message.
                return new HttpResponseMessage(HttpStatusCode.InternalServerError) { ReasonPhrase = CacheResource.ex_CacheClearFail, Content = new StringContent(_errorMessage) };
            }

            // Reached from the parameterless constructor or with a null or empty message, so the
            // body repeats the localized reason phrase.
            return new HttpResponseMessage(HttpStatusCode.InternalServerError) { ReasonPhrase = CacheResource.ex_CacheClearFail, Content = new StringContent(CacheResource.ex_CacheClearFail) };
        }
    }
}

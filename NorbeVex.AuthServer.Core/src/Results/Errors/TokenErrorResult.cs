using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Results;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Security.Attributes;
namespace NorbeVex.AuthServer.Core.Results.Errors
{
    /// <summary>
    /// Token error result.
    /// </summary>
    public class TokenErrorResult : System.Web.Http.IHttpActionResult
    {
        /// <summary>
        /// The _error message
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenErrorResult" /> class.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public TokenErrorResult(string errorMessage)
        {
            // A null message is accepted and is sent as {"error":null}.
            _errorMessage = errorMessage;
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
            // Status is 400 and the body is {"error": message}. Caching is disabled so an error
            // reply is not stored and served again. Nothing is awaited, so the returned task is
            // already complete.
            var response = new HttpResponseMessage(HttpStatusCode.BadRequest)
            {
                Content = new ObjectContent<object>(new { error = _errorMessage }, new JsonMediaTypeFormatter())
            }.DisableResponseCaching();

            return response;
        }
    }
}

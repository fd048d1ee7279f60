using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Models.Tokens;
namespace NorbeVex.AuthServer.Core.Results.Tokens
{
    /// <summary>
    /// Token response result
    /// </summary>
    public class TokenResponseResult : IHttpActionResult
    {
        /// <summary>
        /// The _response
        /// </summary>
        private TokenResponse _response;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenResponseResult" /> class.
        /// </summary>
        /// <param name="tokenResponse">The token response.</param>
        public TokenResponseResult(TokenResponse tokenResponse)
        {
            // The token response is kept as given and is serialized only when the result executes.
            this._response = tokenResponse;
        }

        /// <summary>
        /// Execute the response content asynchronously as an operation.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token assigned for this task.
        /// The cancellation token associated with the current request.
        /// </param>
        /// <returns>
        /// A task that, when executed, will result in one <see cref="HttpResponseMessage" />. The
        /// task is responsible for completing asynchronously.
        /// </returns>
        public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // Status is 200 with the TokenResponse as JSON. Token replies carry credentials, so
            // caching is disabled. Nothing is awaited, so the returned task is already complete.
            var response = new HttpResponseMessage(System.Net.HttpStatusCode.OK)
            {
                Content = new ObjectContent<TokenResponse>(_response, new JsonMediaTypeFormatter())
            }.DisableResponseCaching();

            return response;
        }
    }
}

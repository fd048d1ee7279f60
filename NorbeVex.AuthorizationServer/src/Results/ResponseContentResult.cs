using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace NorbeVex.AuthorizationServer
{
    /// <summary>
    /// The answer of an API action: its content as JSON (200), a message alone when the request
    /// could not be served (400), or a message with the value it concerns (200).
    /// </summary>
    public class ResponseContentResult<T> : IHttpActionResult
    {
        private readonly HttpStatusCode _status;
        private readonly object _content;

        public ResponseContentResult(T content)
        {
            _status = HttpStatusCode.OK;
            _content = content;
        }

        public ResponseContentResult(string message)
        {
            _status = HttpStatusCode.BadRequest;
            _content = new { message };
        }

        public ResponseContentResult(string message, string value)
        {
            _status = HttpStatusCode.OK;
            _content = new { message, value };
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(new HttpResponseMessage(_status)
            {
                Content = new ObjectContent<object>(_content, new System.Net.Http.Formatting.JsonMediaTypeFormatter())
            });
        }
    }
}

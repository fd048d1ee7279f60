/*
 * Wraps any value as a Web API action result that answers with status 200 OK and the value
 * serialized as JSON in the body.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
namespace ProjectManagementWeb.WebApp.api
{
    public class JsonResponse<T> : IHttpActionResult
    {
        T _input;

        public JsonResponse(T input)
        {
            this._input = input;
        }

        public async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The status is fixed at 200 whatever _input holds, including a null value.
            var response = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new ObjectContent<T>(_input, new JsonMediaTypeFormatter())
            };
            return response;
        }
    }
}

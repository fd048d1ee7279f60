/*
 * Web API exception filter. It logs the exception through ExceptionService on a background task,
 * builds an error response with ErrorViewResult, and throws that response as an
 * HttpResponseException so Web API sends it to the client.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using NorbeVex.AuthServer.Core.Results.Errors;
using NorbeVex.Library;

namespace NorbeVex.AuthServer.Core.Extensions
{
    [DebuggerStepThrough]
    public class ExceptionHandlingAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext context)
        {
            // Logging is started but not awaited, so the response does not wait for the log write.
            Task.Run(() => NorbeVex.Library.ExceptionService.HandleException(context.Exception, "AuthServerLogger"));
            var errorViewResult = new ErrorViewResult(context.Exception);
            // .Result blocks the filter until ErrorViewResult has produced its
            // HttpResponseMessage.
            throw new HttpResponseException(errorViewResult.ExecuteAsync(default(CancellationToken)).Result);
        }
    }
}

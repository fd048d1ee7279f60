/*
 * Wraps Web API action invocation so that an invocation already faulted when checked becomes a
 * plain 500 response carrying only exception messages, while any other invocation is awaited and
 * returned unchanged. The fault is also handed to the exception service on a background task under
 * the AuthServerLogger name.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;

namespace NorbeVex.AuthServer.Core.Extensions
{
    [DebuggerStepThrough]
    public class CelloApiControllerActionInvoker : ApiControllerActionInvoker
    {
        [DebuggerStepThrough]
        public override async Task<HttpResponseMessage> InvokeActionAsync(HttpActionContext actionContext, System.Threading.CancellationToken cancellationToken)
        {
            // The task is not awaited here, so the fault check below sees only a task that has
            // already faulted by this point; a task that faults later surfaces through the await
            // in the else branch instead.
            var result = base.InvokeActionAsync(actionContext, cancellationToken);
            if (result.Exception != null)
            {
                Task.Run(() => Library.ExceptionService.HandleException(result.Exception, "AuthServerLogger"));
                // Don't expose stack trace.
                var exception = result.Exception;
                // The body holds the aggregate's own message, skipped when empty, then one line
                // per inner exception message, and the reason phrase comes from the resource
                // string.
                var builder = new StringBuilder();

                if (!String.IsNullOrEmpty(exception.Message))
                {
                    builder.AppendLine(exception.Message);
                }

                if (exception.InnerExceptions != null && exception.InnerExceptions.Count > 0)
                {
                    foreach (var item in exception.InnerExceptions)
                    {
                        builder.AppendLine(item.Message);
                    }
                }

                return new HttpResponseMessage(HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(builder.ToString()),
                    ReasonPhrase = NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement.AuthServerResourceManager.GetResourceString("Exception_RequestProcessing")
                };
            }
            else
            {
                var response = await result;
                return response;
            }
        }
    }
}

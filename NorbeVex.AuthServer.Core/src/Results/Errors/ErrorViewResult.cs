using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
namespace NorbeVex.AuthServer.Core.Results.Errors
{
    /// <summary>
    /// Error view result
    /// </summary>
    public class ErrorViewResult : BaseViewResult
    {
        /// <summary>
        /// The _ex
        /// </summary>
        private Exception _ex;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorViewResult" /> class.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public ErrorViewResult(Exception ex)
        {
            // The exception is only read in ExecuteAsync. It must not be null when the template
            // holds the message placeholder, because its Message is read there.
            _ex = ex;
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
        public override async Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            var errorContent = StaticResourceHelpers.ErrorResource;

            // Only the placeholders in errorPlaceholders are filled, and each is matched by its
            // exact text.
            StaticResourceHelpers.errorPlaceholders.ForEach(
                placeholder =>
                    {
                        // This writes the enum name, "BadRequest", not the number 400.
                        if (placeholder == "{{errorcode}}") errorContent = errorContent.Replace(placeholder, HttpStatusCode.BadRequest.ToString());

                        // The message goes into HTML markup, so it is encoded first. For example,
                        // "<" becomes "&lt;".
                        if (placeholder == "{{message}}") errorContent = errorContent.Replace(placeholder, WebUtility.HtmlEncode(_ex.Message));
                        // The stack-trace placeholder is always emptied, so no stack trace text
                        // reaches the page.
                        if (placeholder == "{{stringwithstacktrace}}") errorContent = errorContent.Replace(placeholder, string.Empty);
                    });

            return new HttpResponseMessage(HttpStatusCode.InternalServerError)
            {
                Content = new StringContent(SetLocaleInResponse(errorContent), Encoding.UTF8, "text/html")
            };
        }
    }
}

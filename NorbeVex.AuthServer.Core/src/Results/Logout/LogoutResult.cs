using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
namespace NorbeVex.AuthServer.Core.Results.Logout
{
    /// <summary>
    /// Class LogoutResult.
    /// </summary>
    public class LogoutResult : BaseViewResult
    {
        /// <summary>
        /// The _redirect URI
        /// </summary>
        private string _redirectUri;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogoutResult" /> class.
        /// </summary>
        public LogoutResult(string redirectUri)
        {
            // A null URI is allowed. HtmlEncode returns null, and Replace with null removes the
            // placeholder.
            this._redirectUri = redirectUri;
        }

        /// <summary>
        /// Asynchronously executes this result.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token associated with the current request.
        /// </param>
        /// <returns>
        /// A task that, when executed, will result in one <see cref="HttpResponseMessage" />. The
        /// task is responsible for completing asynchronously.
        /// </returns>
        public override async Task<HttpResponseMessage> ExecuteAsync(
            CancellationToken cancellationToken)
        {
            var content = StaticResourceHelpers.LogoutResource; 

            // If the template is missing or empty, or has no placeholder, it is sent without
            // replacement.
            if (!string.IsNullOrEmpty(content) && content.Contains("{{redirectUri}}"))
            {
                // The URI is encoded because it goes into HTML. Characters such as & and quotes
                // are escaped.
                content = content.Replace("{{redirectUri}}", WebUtility.HtmlEncode(_redirectUri));
            }

            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(SetLocaleInResponse(content), Encoding.UTF8, "text/html")
            };
        }
    }
}

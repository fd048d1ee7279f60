/*
 * Renders the registration success page, with only the redirect URI serialized into its
 * placeholder, as a 200 UTF-8 HTML response with the locale set.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Factories;

namespace NorbeVex.AuthServer.Core.Results.Login
{
    /// <summary>
    /// The page that tells a user the registration went through, linking on to the client's
    /// redirect URI.
    /// </summary>
    public class RegistrationSuccessResult : BaseViewResult
    {
        private readonly string _redirectUri;

        public RegistrationSuccessResult(string redirectUri)
        {
            _redirectUri = redirectUri;
        }

        public override Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // Wrapping the URI in an anonymous object gives the JSON a single RedirectUri member
            // instead of a bare string.
            var model = JsonSerializerFactory.SerializeToString(new { RedirectUri = _redirectUri });
            var content = StaticResourceHelpers.RegistrationSuccessResource.Replace(StaticResourceHelpers.RegistrationSuccessPlaceholder, model);
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(SetLocaleInResponse(content), Encoding.UTF8, "text/html")
            });
        }
    }
}

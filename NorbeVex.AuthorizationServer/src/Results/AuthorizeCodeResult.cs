using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core.Models.Authorization;

namespace NorbeVex.AuthorizationServer
{
    /// <summary>
    /// The end of the code flow: back to the client's redirect URI with the authorization code,
    /// the state and the company the user signed in for.
    /// </summary>
    public class AuthorizeCodeResult : IHttpActionResult
    {
        private readonly AuthorizeResponse _response;
        private readonly string _companyCode;

        public AuthorizeCodeResult(AuthorizeResponse response, string companyCode)
        {
            _response = response;
            _companyCode = companyCode;
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            var query = "code=" + Uri.EscapeDataString(_response.Code);
            if (!string.IsNullOrEmpty(_response.State))
            {
                query += "&state=" + Uri.EscapeDataString(_response.State);
            }

            if (!string.IsNullOrEmpty(_companyCode))
            {
                query += "&company_code=" + Uri.EscapeDataString(_companyCode);
            }

            var uri = _response.RedirectUri.AbsoluteUri;
            var response = new HttpResponseMessage(HttpStatusCode.Found);
            response.Headers.Location = new Uri(uri + (uri.Contains("?") ? "&" : "?") + query);
            return Task.FromResult(response);
        }
    }
}

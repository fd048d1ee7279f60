/*
 * Builds the implicit-flow redirect: the token response is written as fragment parameters after
 * the client's redirect URI and returned as a 302 Found.
 */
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
    /// The end of the implicit flow: back to the client's redirect URI with the tokens in the
    /// fragment, where the browser keeps them from the client's server.
    /// </summary>
    public class ImplicitFragmentResult : IHttpActionResult
    {
        private readonly AuthorizeResponse _response;

        public ImplicitFragmentResult(AuthorizeResponse response)
        {
            _response = response;
        }

        public Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The token_type and expires_in parameters are always sent; each of the other
            // parameters is appended, escaped, only when it is non-empty, in a fixed order.
            var fragment = "token_type=Bearer&expires_in=" + _response.AccessTokenLifetime;
            if (!string.IsNullOrEmpty(_response.AccessToken))
            {
                fragment += "&access_token=" + Uri.EscapeDataString(_response.AccessToken);
            }

            if (!string.IsNullOrEmpty(_response.IdentityToken))
            {
                fragment += "&id_token=" + Uri.EscapeDataString(_response.IdentityToken);
            }

            if (!string.IsNullOrEmpty(_response.Scope))
            {
                fragment += "&scope=" + Uri.EscapeDataString(_response.Scope);
            }

            if (!string.IsNullOrEmpty(_response.State))
            {
                fragment += "&state=" + Uri.EscapeDataString(_response.State);
            }

            var response = new HttpResponseMessage(HttpStatusCode.Found);
            // Any fragment already on the redirect URI is dropped; for example, ".../cb#old" with
            // lifetime 3600 and state "s1" becomes
            // ".../cb#token_type=Bearer&expires_in=3600&state=s1".
            response.Headers.Location = new Uri(_response.RedirectUri.AbsoluteUri.Split('#')[0] + "#" + fragment);
            return Task.FromResult(response);
        }
    }
}

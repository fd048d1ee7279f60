/*
 * Values produced by an authorize request: redirect target, identity and access tokens with the
 * access token lifetime, authorization code, state, scope and client_id.
 */
namespace NorbeVex.AuthServer.Core.Models.Authorization
{
    using System;

    [Serializable()]
    public class AuthorizeResponse
    {
        public Uri RedirectUri { get; set; }

        public string IdentityToken { get; set; }

        public string AccessToken { get; set; }

        public long AccessTokenLifetime { get; set; }

        public string Code { get; set; }

        public string State { get; set; }

        public string Scope { get; set; }

        public string client_id { get; set; }
    }
}

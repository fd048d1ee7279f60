using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Claims;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Validators;

namespace NorbeVex.AuthServer.Core.Authorization
{
    /// <summary>
    /// An authorize request as AuthorizeRequestValidator reads and checks it: the raw parameters,
    /// the client, tenant, scopes, response type and mode, and the signed-in subject.
    /// </summary>
    [Serializable]
    public class ValidatedAuthorizeRequest
    {
        public NameValueCollection Raw { get; set; }
        public string ClientId { get; set; }
        public ClientDetail Client { get; set; }
        public string TenantId { get; set; }
        public string CompanyCode { get; set; }
        public Uri RedirectUri { get; set; }
        public string State { get; set; }
        public string Nonce { get; set; }
        public string ResponseType { get; set; }
        public string ResponseMode { get; set; }
        public Flows Flow { get; set; }
        public List<string> RequestedScopes { get; set; }
        public ScopeValidator ValidatedScopes { get; set; }
        public bool IsOpenIdRequest { get; set; }
        public bool IsResourceRequest { get; set; }
        public string PromptMode { get; set; }
        public string UiLocales { get; set; }
        public int? MaxAge { get; set; }
        public ClaimsPrincipal Subject { get; set; }

        /// <summary>
        /// True when the response type asks for an access token ("token" or "id_token token").
        /// </summary>
        public bool AccessTokenRequested
        {
            get
            {
                return ResponseType == OpenIdConnectConstants.ResponseType.Token
                    || ResponseType == OpenIdConnectConstants.ResponseType.IdTokenToken;
            }
        }
    }
}

/*
 * Carries a token request after validation: the raw name/value parameters, client, subject, grant
 * type, authorization code and scopes. It has no behaviour, so whoever fills it must keep the
 * fields consistent.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Claims;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Validators;

namespace NorbeVex.AuthServer.Core.Models.Tokens
{
    [System.Serializable]
    public class ValidatedTokenRequest
    {
        public NameValueCollection Raw { get; set; }
        public ClaimsPrincipal Subject { get; set; }
        public ClientDetail Client { get; set; }
        public string GrantType { get; set; }
        public AuthorizationCodeDetail AuthorizationCode { get; set; }
        public IEnumerable<string> Scopes { get; set; }
        /// <summary>
        /// Holds the scope validator alongside the plain Scopes list, and nothing here keeps the
        /// two in step.
        /// </summary>
        public ScopeValidator ValidatedScopes { get; set; }
        public string UserName { get; set; }
        public string Assertion { get; set; }
    }
}

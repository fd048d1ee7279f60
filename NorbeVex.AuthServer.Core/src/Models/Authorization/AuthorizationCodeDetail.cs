/*
 * Authorization code enriched for use in the flow with the owning client, the authenticated
 * principal, the requested scopes and the redirect URI. Every added member is marked for
 * data-contract serialization.
 */
namespace NorbeVex.AuthServer.Core.Models.Authorization
{
    using NorbeVex.AuthServer.Core.Models.Clients;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Security.Claims;

    [Serializable()]
    [DataContract()]
    public class AuthorizationCodeDetail : AuthorizationCode
    {
        [DataMember()]
        public ClientDetail Client { get; set; }

        [DataMember()]
        public ClaimsPrincipal Subject { get; set; }

        [DataMember()]
        public bool IsOpenId { get; set; }

        [DataMember()]
        public List<Scope> RequestedScopes { get; set; }

        [DataMember()]
        public Uri RedirectUri { get; set; }
    }
}

namespace NorbeVex.AuthServer.Core.Models
{
    using NorbeVex.AuthServer.Core.Models.Authorization;
    using System;

    /// <summary>
    /// What the authorization server's sign-in carries along with a login result: the company,
    /// client and page the login came from, the authorization request it answers and the
    /// authentication claim with the sign-in's data.
    /// </summary>
    public partial class CelloAuthenticationContext
    {
        public string Scheme { get; set; }

        public string CompanyCode { get; set; }

        public string ClientId { get; set; }

        public string PostbackUrl { get; set; }

        public string CelloApplicationUrl { get; set; }

        public string Title { get; set; }

        public CelloAuthorizationContext CelloAuthorizeRequest { get; set; }

        public MetaDataAttribute AuthenticationClaim { get; set; }
    }
}

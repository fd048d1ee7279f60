using System.Collections.Generic;
using System.Security.Claims;

namespace NorbeVex.AuthServer.Core.Models.Identity
{
    /// <summary>
    /// A user as an external identity provider reports it: the provider (the subject claim's
    /// issuer), the user's id there, and the remaining claims.
    /// </summary>
    public class ExternalIdentity
    {
        public string Provider { get; set; }

        public string ProviderId { get; set; }

        public IEnumerable<Claim> Claims { get; set; }
    }
}

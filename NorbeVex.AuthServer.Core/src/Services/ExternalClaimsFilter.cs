using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using NorbeVex.AuthServer.Core.ServiceContracts;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// Keeps of an external provider's claims those that carry a value, each type and value once.
    /// </summary>
    public class ExternalClaimsFilter : IExternalClaimsFilter
    {
        public IEnumerable<Claim> Filter(string provider, IEnumerable<Claim> claims)
        {
            if (claims == null)
            {
                return Enumerable.Empty<Claim>();
            }

            return claims.Where(c => !string.IsNullOrEmpty(c.Value))
                         .GroupBy(c => new { c.Type, c.Value })
                         .Select(g => g.First())
                         .ToList();
        }
    }
}

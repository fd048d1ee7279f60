using NorbeVex.AuthServer.Core.Models;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    /// <summary>
    /// Contract to build up the OpenID scopes - i.e. providing the claims for a specific scope.
    /// </summary>
    public interface IScopeProvider
    {
        /// <summary>
        /// Gets all identity scopes
        /// </summary>
        Task<IEnumerable<Scope>> GetDefaultScopes();
        /// <summary>
        /// Scopes that apply only to the given client inside the given tenant, as opposed to the
        /// defaults above.
        /// </summary>
        Task<IEnumerable<Scope>> GetTenantSpecificScopes(string clientId, string tenantId);
    }
}

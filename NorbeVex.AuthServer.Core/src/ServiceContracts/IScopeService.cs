/*
 * Supplies scopes asynchronously, either every scope or only those for one client within one
 * tenant.
 */
using NorbeVex.AuthServer.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    public interface IScopeService
    {
        Task<IEnumerable<Scope>> GetAllScopesAsync();
        Task<IEnumerable<Scope>> GetClientScopesAsync(string clientId, string tenantId);
    }
}

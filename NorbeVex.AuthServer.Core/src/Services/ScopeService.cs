using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.ServiceContracts;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// Implements IScopeService
    /// </summary>
    public class ScopeService : IScopeService
    {
        /// <summary>
        /// Set only by the constructor; every lookup in this class goes through this provider.
        /// </summary>
        private IScopeProvider _scopeProvider;

        /// <summary>
        /// Initializes Instance of Scope Service
        /// </summary>
        /// <param name="scopeProvider"></param>
        [InjectionConstructor]
        public ScopeService(IScopeProvider scopeProvider)
        {
            // No null check here, so a null provider surfaces only later as a
            // NullReferenceException on the first scope lookup.
            _scopeProvider = scopeProvider;
        }

        /// <summary>
        /// Gets all the default scopes
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<Scope>> GetAllScopesAsync()
        {
            // Returns the provider's default scopes unchanged, with no filtering by client or
            // tenant.
            var defaultScopes = await _scopeProvider.GetDefaultScopes();
            return defaultScopes;
        }

        /// <summary>
        /// Returns the Scope for the tenant
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public async Task<IEnumerable<Scope>> GetClientScopesAsync(string clientId, string tenantId)
        {
            // Null and empty client ids are rejected before the provider is called;
            // whitespace-only ids still pass.
            if (string.IsNullOrEmpty(clientId))
            {
                // The message text comes from the resource manager, so its wording depends on the
                // resource key and culture.
                throw new ArgumentException(AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"));
            }

            // Checked after clientId, so when both are missing the client error is the one thrown.
            if (string.IsNullOrEmpty(tenantId))
            {
                throw new ArgumentException(AuthServerResourceManager.GetResourceString("Exception_TenantIdentifierInvalid"));
            }

            //Apply filter on the scopes based on Tenant schema :
            var tenantSpecificScopes = await _scopeProvider.GetTenantSpecificScopes(clientId, tenantId);

            // The provider's result is returned as is; this method neither checks it for null nor
            // merges it with the default scopes.
            return tenantSpecificScopes;
        }
    }
}

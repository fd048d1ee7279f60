/*
 * Validates tenants by company code or by tenant id. Each check returns a different shape: a bool,
 * an authentication context, a Tenant or TenantDetails.
 */
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.Model.TenantManagement;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts.Validators
{
    public interface ITenantValidator
    {
        /// <summary>
        /// ITenant validation for AuthServer
        /// </summary>
        /// <param name="companyCode"></param>
        Task<bool> IsCompanyCodeValid(string companyCode);
        Task<CelloAuthenticationContext> ValidateTenant(string companyCode);
        Task<Tenant> ValidateTenantId(string tenantId);
        Task<TenantDetails> ValidateTenantFromCode(string companyCode);


    }
}

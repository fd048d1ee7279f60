/*
 * Authenticates a caller that presents a tenant ID and a secret. It checks that the tenant exists
 * and that the secret equals the WCFSharedKey value in that tenant's client settings. When
 * isISVAdmin is set, the tenant must also be the product admin tenant.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Services.Validation
{
    public class TenantAuthenticationValidator : IAuthenticationValidator
    {


        private NorbeVex.AuthServer.Core.SettingsManagement.Contracts.IClientSettingsService _tenantSettingsService;
        private ITenantService _tenantService;


        public TenantAuthenticationValidator(NorbeVex.AuthServer.Core.SettingsManagement.Contracts.IClientSettingsService tenantSettingsService,
            ITenantService tenantService)
        {
            this._tenantService = tenantService ?? ServiceLocator.Resolve<ITenantService>();
            this._tenantSettingsService = tenantSettingsService ?? ServiceLocator.Resolve<NorbeVex.AuthServer.Core.SettingsManagement.Contracts.IClientSettingsService>();
        }

        public async Task<bool> Validate(string identifier, string secret, bool isISVAdmin)
        {
            // An empty identifier or secret fails before any service lookup is made.
            if (string.IsNullOrEmpty(identifier) || string.IsNullOrEmpty(secret))
            {
                return false;
            }


            var tenant = _tenantService.GetTenantDetailsByTenantId(identifier);
            // With isISVAdmin true, a tenant whose code differs from the product admin tenant ID
            // is rejected even when its key is correct. With it false, any existing tenant may go
            // on to the key check.
            if (tenant == null || tenant.TenantDetails == null ||
                isISVAdmin && !tenant.TenantDetails.TenantCode.Equals(ProductAdminConstants.ProductAdminTenantId))
            {
                return false;
            }
            // Settings are fetched with the same identifier used to find the tenant, so the key
            // belongs to that tenant.
            var tenantSettings = _tenantSettingsService.Get(identifier);

            string sharedKey = tenantSettings.GetValue("WCFSharedKey");

            // The key comparison is case-sensitive, and a tenant with no configured key is always
            // rejected.
            if (string.IsNullOrEmpty(sharedKey) || !sharedKey.Equals(secret))
            {
                return false;
            }
            return true;
        }
    }
}

namespace NorbeVex.AuthServer.Core.Services.Validators
{
    using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
    using NorbeVex.Library;
    using NorbeVex.ServiceContracts.LicenseManagement;
    using NorbeVex.ServiceContracts.TenantManagement;
    using Microsoft.Owin.Security;
    using Microsoft.Practices.Unity;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using System.Web.Configuration;
    using System.Web.Security;

    /// <summary>
    /// This class contains methods to validate and return a tenant based on the company code.
    /// </summary>
    public class TenantValidator : ITenantValidator
    {
        /// <summary>
        /// Instance of Tenant Service
        /// </summary>
        ITenantService _tenantService;
        ILicenseService _licenseService;
        Contracts.Validators.ITenantLicenseValidator _tenantLicenseValidator;

        /// <summary>
        /// Constructor
        /// </summary>
        [InjectionConstructor]
        public TenantValidator()
        {
            // Dependencies come from the service locator rather than constructor parameters, so
            // the parameterless constructor is the one the container uses.
            _tenantService = ServiceLocator.Resolve<ITenantService>();
            _licenseService = ServiceLocator.Resolve<ILicenseService>();
            _tenantLicenseValidator = ServiceLocator.Resolve<Contracts.Validators.ITenantLicenseValidator>();
        }


        /// <summary>
        /// Method to return a tenant based on the tenant id.
        /// </summary>
        /// <param name="tenantId">The tenant id of the tenant</param>
        /// <returns>The tenant details</returns>
        public async Task<NorbeVex.Model.TenantManagement.Tenant> ValidateTenantId(string tenantId)
        {
            if (string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            // A null result from the tenant service is passed straight back to the caller.
            return _tenantService.GetTenantDetailsByTenantId(tenantId);
        }


        /// <summary>
        /// Method to validate tenant based on company code and also check if tenant is licensed.
        /// </summary>
        /// <param name="companyCode">The tenant code of the tenant</param>
        /// <returns>Auth Context describing the status of the validation.</returns>
        public async Task<NorbeVex.AuthServer.Core.Models.CelloAuthenticationContext> ValidateTenant(string companyCode)
        {
            var tenantDetails = _tenantService.GetTenantDetailsByTenantCodeString(companyCode);

            if (tenantDetails == null)
            {
                return new Models.CelloAuthenticationContext(
                    Models.Status.UserStatus.InvalidCompanyCode.ToString());
            }

            // A tenant is refused when its status flag is false or its approval status is exactly
            // "Rejected"; the comparison is case sensitive.
            if (tenantDetails.Status.Equals(false) || tenantDetails.ApprovalStatus == "Rejected")
            {
                return new Models.CelloAuthenticationContext(
                    Models.Status.UserStatus.AccountDeactivated.ToString());
            }

            var license = _licenseService.GetTenantLicense(tenantDetails.TenantCode);
            // A license with no ValidityEnd never expires here; the end is compared with local
            // time, not UTC.
            if (license == null || (license.ValidityEnd.HasValue && license.ValidityEnd.Value < System.DateTime.Now))
            {
                return new Models.CelloAuthenticationContext(
                    "Tenant License Expired");
            }

            // Waiting for approval only blocks sign-in while the license has no price plan; once a
            // plan is set, the tenant proceeds to the root license check.
            if (tenantDetails.ApprovalStatus == "WaitingForApproval" && string.IsNullOrEmpty(license.PricePlanId))
            {
                return new Models.CelloAuthenticationContext(
                    Models.Status.UserStatus.WaitingApproval.ToString());
            }

            // This runs after the tenant's own license checks, so a tenant with a valid license
            // can still be refused here.
            var tenantValid = await _tenantLicenseValidator.ValidateRootTenantLicense(tenantDetails.TenantCode);

            if (!tenantValid)
            {
                return new Models.CelloAuthenticationContext("Tenant License Expired");
            }

            // A null message signals that every tenant check passed.
            return new Models.CelloAuthenticationContext(null);
        }

        /// <summary>
        /// Method to check the validity of a company code.
        /// </summary>
        /// <param name="companyCode">The company code of the tenant</param>
        /// <returns>true if the company code is valid</returns>
        public async Task<bool> IsCompanyCodeValid(string companyCode)
        {
            return !string.IsNullOrEmpty(_tenantService.GetTenantIdFromTenantCode(companyCode));
        }

        /// <summary>
        /// Validates the tenant for the given company code
        /// </summary>
        /// <param name="companyCode">Tenant CompanyCode</param>
        /// <returns>Tenant Details if no validation error</returns>
        public async Task<NorbeVex.Model.TenantManagement.TenantDetails> ValidateTenantFromCode(string companyCode)
        {
            // The code is resolved twice, once to an id and once to details, so a tenant removed
            // between the calls yields whatever the second lookup returns.
            if (!await IsCompanyCodeValid(companyCode))
            {
                return null;
            }
            else
            {
                return _tenantService.GetTenantDetailsByTenantCodeString(companyCode);
            }
        }
    }
}

/*
 * Decides whether a tenant's license allows sign-in by finding a governing ancestor tenant and
 * checking that ancestor's license dates. ValidateRootTenantLicense asks
 * GetParentTenantsTillBoundaryRoot for the ancestor's code, then loads that tenant's license from
 * the license service. The helper uses the tenant-type service to decide whether the tenant is
 * subject to the check at all. It then walks the parent chain from the tenant relation service
 * until it finds an ancestor of a matching type. Tenants outside the qualifying type, and chains
 * with no matching ancestor, pass with no license check.
 */
using NorbeVex.AuthServer.Core.Contracts.Validators;
using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Services
{
    public class TenantLicenseValidator : ITenantLicenseValidator
    {
        private ITenantTypesService _tenantTypesService;
        private ILicenseService _licenseService;
        private ITenantRelationService _tenantRelationService;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tenantTypesService">tenant types service</param>
        /// <param name="licenseService">license service</param>
        /// <param name="tenantRelationService">tenant relation service</param>
        [InjectionConstructor]
        public TenantLicenseValidator(ITenantTypesService tenantTypesService, ILicenseService licenseService, ITenantRelationService tenantRelationService)
        {
            // A null argument is replaced by whatever the service locator resolves, so
            // construction with null arguments still yields populated fields.
            this._tenantRelationService = tenantRelationService ?? ServiceLocator.Resolve<ITenantRelationService>();
            this._tenantTypesService = tenantTypesService ?? ServiceLocator.Resolve<ITenantTypesService>();
            this._licenseService = licenseService ?? ServiceLocator.Resolve<ILicenseService>();
        }

        /// <summary>
        /// validate root tenant license
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <returns>return boolean</returns>
        public async Task<bool> ValidateRootTenantLicense(string tenantId)
        {
            var boundaryRootTenant = await this.GetParentTenantsTillBoundaryRoot(tenantId);
            // A null or empty ancestor code means no license governs this tenant, so control falls
            // through to the final true.
            if (!String.IsNullOrEmpty(boundaryRootTenant))
            {
                // A missing license fails, and so does either date that is set and already past,
                // compared with local time. Unset dates impose no limit, so a license with neither
                // date set passes. Example: a ValidityEnd of yesterday fails even when
                // TrialEndDate is unset.
                TenantLicense license = this._licenseService.GetTenantLicense(boundaryRootTenant);
                // check license valid
                if (license == null ||
                   (license.ValidityEnd.HasValue && license.ValidityEnd.Value < DateTime.Now) ||
                   (license.TrialEndDate.HasValue && license.TrialEndDate.Value < DateTime.Now))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// get boundary tenant license details
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <returns>return parent tenant id</returns>
        private async Task<string> GetParentTenantsTillBoundaryRoot(string tenantId)
        {

            // Only a tenant whose types include the first ID is walked. A null type list does not
            // stop the method here, so the walk also runs when no types are returned.
            List<TenantType> tenantTypes = _tenantTypesService.GetTenantTypes(tenantId);

            if (tenantTypes != null && !tenantTypes.Any(x =>
                x.ID == "a459db23-d2bd-4b7a-a761-deb236499c1a"))
            {
                return null;
            }

            // The walk starts at the parent, never at the tenant itself. Higher levels come from
            // ParentTenant links on the returned object rather than from further service calls.
            TenantDetails parent = _tenantRelationService.GetParentTenantInHierarchy(tenantId);

            while (parent != null)
            {
                tenantTypes = _tenantTypesService.GetTenantTypes(parent.TenantCode);

                // The first ancestor holding either of these two type IDs is returned, so a nearer
                // ancestor wins over a farther one.
                if (tenantTypes != null && tenantTypes.Any(x =>
                x.ID == "1056db3b-a45d-414b-8dff-4c9833a9988e" ||
                x.ID == "88144449-0a44-4da7-950c-d18c937dcf44"))
                {
                    return parent.TenantCode;
                }

                parent = parent.ParentTenant;
            }

            // Reached when the chain ends with no matching ancestor.
            return null;
        }
    }
}

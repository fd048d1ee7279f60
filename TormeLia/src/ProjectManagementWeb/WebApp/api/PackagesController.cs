/*
 * Returns license packages together with their billing price plans, combining the license service
 * with the billing plan service. The price plans for each package are fetched separately by
 * package id. They are attached to the DTO only when the plan service returns any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.ComponentModel.DataAnnotations;

using NorbeVex.RestApiSDK;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.ProductAnalytics;
using NorbeVex.Billing.ServiceContracts;

namespace ProjectManagementWeb.WebApp.api
{
    public class PackagesController : CelloApiController
    {
        ILicenseService service;
        IBillingPlanService planService;
        #region Constructor
        public PackagesController()
        {
            service = NorbeVex.Library.ServiceLocator.Resolve<ILicenseService>();
            planService = NorbeVex.Library.ServiceLocator.Resolve<IBillingPlanService>();
        }
        #endregion

        public IEnumerable<PackageDTO> get_all_packages(Guid? tenant_id = null)
        {
            /* Fetch all packages available for the tenant */
            if (tenant_id == null) tenant_id = TenantId;

            // A null package dictionary produces an empty list rather than null.
            var packages = service.GetAllPackageDetails(tenant_id.ToString());

            var list = 
                new List<PackageDTO>();

            if (packages != null)
            {
                foreach (var package in packages.Values)
                {
                    PackageDTO dto = package.ToViewModel();

                    // This makes one plan lookup per package; Guid.Parse throws a FormatException
                    // if a stored PackageId is not a GUID string.
                    var plans = planService.GetPricePlansByPackageId(Guid.Parse(package.PackageId), tenant_id.Value);

                    if (plans != null)
                    {
                        dto.plans = plans.Values.ToViewModel().ToArray();
                    }

                    list.Add(dto);
                }
            }

            return list;
        }

        public PackageDTO get_package([Required]Guid package_id) 
        {
            var package = service.GetPackageDetailsByPackageId(package_id.ToString());

            if (package == null)
            {
                // Answers 404 with no body when the package id is unknown.
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            var result = 
                package.ToViewModel();

            // Plans are looked up under the package's own TenantId, not under the caller's.
            var plans = planService.GetPricePlansByPackageId(Guid.Parse(package.PackageId), Guid.Parse(package.TenantId));

            if (plans != null)
            {
                result.plans = plans.Values.ToViewModel().ToArray();
            }

            return result;
        }
    }
}

/*
 * Exposes tenant license operations over Web API by passing each request to a license service
 * resolved once in the constructor. Most actions take an optional tenant id. When it is absent
 * they use the caller's TenantId from the base controller, and they send the id to the service as
 * a Guid string. Reads convert service results to view models, and a null result becomes a 404.
 * Activation and deactivation reply 204 with no body.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.Library;
using NorbeVex.RestApiSDK;
using NorbeVex.Model.LicenseManagement;

namespace ProjectManagementWeb.WebApp.api
{
    public class TenantLicensesController : CelloApiController
    {
        /// <summary>
        /// Set only in the constructor and used by every action.
        /// </summary>
        ILicenseService service;

        public TenantLicensesController()
        {
            service = ServiceLocator.Resolve<ILicenseService>();
        }

        public IEnumerable<TenantLicenseDTO> get_all_tenant_licenses(Guid? tenant_id = null)
        {
            // A missing id means the caller's own tenant, so a request without tenant_id returns
            // the history for the current TenantId.
            if (tenant_id == null)
                tenant_id = this.TenantId;

            var licenseList = service.GetTenantLicenseHistory(tenant_id.ToString());
            return licenseList.ToViewModel();
        }

        public TenantLicenseDTO get_tenant_license(Guid? tenant_id = null)
        {
            if (tenant_id == null)
                tenant_id = this.TenantId;

            var tenantLicense = service.GetTenantLicense(tenant_id.ToString());
            if (tenantLicense == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            return tenantLicense.ToViewModel();
        }

        public void put_tenant_license(TenantLicenseDTO vm)
        {
            // The default is applied before the lookup so that the existence check and the update
            // target the same tenant.
            if (vm.tenant_id == null)
                vm.tenant_id = this.TenantId;

            // The stored license is fetched first so that a missing tenant gives a 404 instead of
            // an update. The stored license is then passed to ToBusinessEntity along with the
            // incoming values.
            var oldVersion = service.GetTenantLicense(vm.tenant_id.ToString());
            if (oldVersion == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            var entity = vm.ToBusinessEntity(oldVersion);
            service.UpdateTenantLicense(entity);
        }
        
        public HttpResponseMessage delete_tenant_license(Guid? tenant_id = null)
        {
            if (tenant_id == null)
                tenant_id = this.TenantId;

            // Deactivates rather than removes the license. The reply is 204 unless the service
            // throws.
            service.DeactivateTenantLicense(tenant_id.ToString());

            return new HttpResponseMessage(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// The method name has no HTTP verb prefix, so this attribute is what lets a plain GET
        /// reach the action.
        /// </summary>
        [HttpGet]
        public HttpResponseMessage activate_tenant_license(Guid? tenant_id = null)
        {
            if (tenant_id == null)
                tenant_id = this.TenantId;

            service.ActivateTenantLicense(tenant_id.ToString());

            return new HttpResponseMessage(HttpStatusCode.NoContent);
        }

        [HttpGet]
        public bool validate_tenant_license(Guid? tenant_id = null)
        {
            if (tenant_id == null)
                tenant_id = this.TenantId;

            var result = service.ValidateTenantLicense(tenant_id.ToString());

            return result;
        }

        [HttpPost]
        public Dictionary<string, Dictionary<string, FeatureDTO>> get_feature_by_moduleIds([Required] string[] module_ids)
        {
            var result = service.GetFeatureByModuleIds(module_ids);

            // Only a null result gives a 404. An empty dictionary passes through and is returned
            // as an empty map.
            if (result == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            return result.ToViewModel();
        }

        [HttpPost]
        public Dictionary<string, Dictionary<string, UsageDTO>> get_usage_by_moduleIds([Required] string[] module_ids)
        {
            var result = service.GetUsageByModuleIds(module_ids);

            // Same rule as the feature lookup: null gives a 404 and an empty result is returned as
            // is.
            if (result == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            return result.ToViewModel();
        }
    }
}

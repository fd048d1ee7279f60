/*
 * Serves tenant lookups and one user-tenant unlinking action over HTTP, turning request DTOs into
 * service calls and service models back into DTOs through ToViewModel. The tenant and
 * tenant-relation services are resolved in the constructor. Lookups by URL or friendly code first
 * resolve a TenantDetails record and then load the full Tenant by its TenantCode. Single-item
 * lookups answer 404 when nothing is found, whereas the collection handlers return null for an
 * empty result.
 */
using NorbeVex.RestApiSDK;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.Library;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using NorbeVex.Model.TenantManagement;
namespace ProjectManagementWeb.WebApp.api
{
    public class TenantsController : CelloApiController
    {
        private ITenantService service;
        private ITenantRelationService relationService;

        public TenantsController()
        {
            service = ServiceLocator.Resolve<ITenantService>();
            relationService = ServiceLocator.Resolve<ITenantRelationService>();
        }

        /// <summary>
        /// Search all tenants matching the given criteria.
        /// </summary>
        [HttpPost]
        public TenantSearchResultDTO search_tenants(TenantSearchConditionDTO condition)
        {
            // Missing criteria are filled in on the caller's condition object itself, so the
            // condition echoed in the result shows the defaults that were used.
            if (!condition.parent_id.HasValue)
                condition.parent_id = this.TenantId;

            // Paging defaults: a page_size of 0 and a page_no of -3 become 100 and 1, so the
            // service is asked for the first 100 matches.
            if (condition.page_size <= 0)
                condition.page_size = 100;
            if (condition.page_no <= 0)
                condition.page_no = 1;

            // A missing data_partition_id is sent as Guid.Empty; the other filters are passed
            // through unchanged, nulls included.
            TenantDetailsSearchResult tenants = service.SearchTenantDetails(
                new TenantDetailsSearchCondition()
                {
                    ParentTenantId = condition.parent_id.Value,
                    TenantIds = condition.tenant_ids,
                    ContactEmail = condition.email,
                    ContactFirstName = condition.first_name,
                    ContactLastName = condition.last_name,
                    ContactPhone = condition.phone,
                    WebSite = condition.website,
                    Url = condition.login_url,
                    DataPartitionId = condition.data_partition_id.HasValue ? condition.data_partition_id.Value : Guid.Empty,
                    EnableAutoDebit = condition.enable_auto_debit,
                    HasChildTenants = condition.has_child_tenants,
                    HasOnlineUsers = condition.has_online_users,
                    IsSelfRegistered = condition.is_self_registered,
                    WithOutPaymentAccount = condition.without_payment_account,
                    PageNo = condition.page_no,
                    PageSize = condition.page_size,
                });

            // Only a non-empty page produces a result; a null result, null Items or zero items all
            // return null, so total_count is never reported as zero.
            if (tenants != null && tenants.Items != null && tenants.Items.Count > 0)
            {
                return new TenantSearchResultDTO()
                {
                    condition = condition,
                    total_count = tenants.TotalCount,
                    result = tenants.Items.Values.ToViewModel(),
                };
            }
            return null;
        }

        /// <summary>
        /// Get tenant by ID.
        /// </summary>
        public TenantDTO get_tenant([Required] Guid tenant_id)
        {
            Guard.NullGuid("tenant_id", tenant_id, true);

            // The Guid is passed in its string form; a null result becomes 404.
            Tenant tenantDetails = service.GetTenantDetailsByTenantId(tenant_id.ToString());

            if (tenantDetails == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            return tenantDetails.ToViewModel();
        }

        /// <summary>
        /// Get tenant by URL.
        /// </summary>
        public TenantDTO get_tenant_by_url([Required] Uri login_url)
        {
            Tenant tenant = null;

            // Two steps: the URL resolves to a TenantDetails, whose TenantCode is then used to
            // load the full Tenant; failing either step ends in the same 404.
            NorbeVex.Model.TenantManagement.TenantDetails tenantDetailsUrl = service.GetTenantDetailsByURL(login_url.ToString());
            if (tenantDetailsUrl != null)
            {
                tenant = service.GetTenantDetailsByTenantId(tenantDetailsUrl.TenantCode);
            }

            if (tenant == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            return tenant.ToViewModel();
        }

        /// <summary>
        /// Get tenant details based on their tenant_name.
        /// </summary>
        public TenantDTO get_tenant_details_by_friendly_code([Required] string friendly_code)
        {
            Tenant tenant = null;

            // Same two-step lookup as get_tenant_by_url, keyed by the friendly code instead of the
            // URL.
            NorbeVex.Model.TenantManagement.TenantDetails tenantDetails = service.GetTenantDetailsByTenantCodeString(friendly_code);
            if (tenantDetails != null)
            {
                tenant = service.GetTenantDetailsByTenantId(tenantDetails.TenantCode);
            }

            if (tenant == null)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound));
            }

            return tenant.ToViewModel();
        }

        /// <summary>
        /// Get tenantId from friendly_code.
        /// </summary>
        public Guid get_tenantId_from_friendly_code([Required] string friendly_code)
        {
            string tenantId = service.GetTenantIdFromTenantCode(friendly_code);

            // A null, empty or whitespace-only identifier from the service means the code is
            // unknown, and the caller gets 404 with a text message.
            if (string.IsNullOrWhiteSpace(tenantId))
            {
                var response = new HttpResponseMessage(HttpStatusCode.NotFound)
                {
                    Content = new StringContent("Invalid friendly_code is passed!.")
                };
                throw new HttpResponseException(response);
            }
            return Guid.Parse(tenantId);
        }

        /// <summary>
        /// Get the tenants in Trail.
        /// </summary>
        public Dictionary<string, TenantDTO> get_tenants_in_Trail()
        {
            // Null is returned both when the service gives null and when it finds no tenants in
            // trial.
            var tenants = service.GetTenantsInTrial();

            if (tenants != null && tenants.Count > 0)
                return tenants.ToViewModel();

            return null;
        }

        /// <summary>
        /// Get all tenants with basic info details.
        /// </summary>
        public IEnumerable<TenantDTO> get_tenant_info()
        {
            // Same empty-to-null rule as above, applied to the full list of tenants with basic
            // info.
            var tenants = service.GetTenantInfoDetails();

            if (tenants != null && tenants.Count > 0)
                return tenants.ToViewModel();

            return null;
        }

        /// <summary>
        /// Get the stratified tenants based on the users.
        /// </summary>
        public Dictionary<string, TenantDTO> get_stratified_tenant_by_user([Required] Guid user_id, [Required] Guid tenant_id)
        {
            Guard.NullGuid("userId", user_id, true);
            Guard.NullGuid("tenant_id", tenant_id, true);

            // Both identifiers go to the service as strings; a null or empty result returns null.
            Dictionary<string, NorbeVex.Model.TenantManagement.TenantDetails> details = service.GetStratifiedTenantsByUser(user_id.ToString(), tenant_id.ToString());
            if (details != null && details.Count > 0)
            {
                return details.ToViewModel();
            }

            return null;
        }

        /// <summary>
        /// Delete the tenant with the given user.
        /// </summary>
        public HttpResponseMessage delete_user_roles_and_tenant_mapping([Required] Guid user_id, [Required] string role_id, [Required] Guid tenant_id)
        {
            Guard.NullGuid("user_id", user_id, true);
            Guard.NullOrEmpty("role_id", role_id, true);
            Guard.NullGuid("tenant_id", tenant_id, true);

            // Removal is handed to the service in one call; the handler answers 204 without
            // reading anything back.
            service.DeleteUserRoleAndTenantMapping(user_id.ToString(), role_id, tenant_id.ToString());
            return new HttpResponseMessage(HttpStatusCode.NoContent);
        }

    }
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// Client for tenant license, feature and usage endpoints. Each method waits synchronously on
    /// .Result.
    /// </summary>
    public class TenantLicensesClient : CelloHttpClient
    {
        public TenantLicensesClient(string baseAddress = "https://localhost/api/tenantlicenses/", string username = "", string api_key = "")
            : base(baseAddress, username, api_key)
        {
        }

        /// <Summary>Gets the Tenant License Version for the given tenant</summary>
        ///  <returns>A list of TenantLicenseDTO object</returns>
        public IEnumerable<TenantLicenseDTO> GetAllTenantLicenses(Guid? tenant_id = null)
        {
            string url = "get_all_tenant_licenses";

            if (tenant_id.HasValue)
            {
                url += "?tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            if (response.IsSuccessStatusCode)
            {
                // The list is read as IEnumerable here, whereas the other clients read lists into
                // arrays. Either way the JSON must be an array.
                return response.Content.ReadAsAsync<IEnumerable<TenantLicenseDTO>>().Result;
            }

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <Summary>Gets the Tenant License Version for the given tenant</summary>
        /// <param name="tenant_id">Tenant Id</param>
        /// <returns>A TenantLicenseDTO object</returns>
        public TenantLicenseDTO GetTenantLicense(Guid? tenant_id = null)
        {
            string url = "get_tenant_license";

            if (tenant_id.HasValue)
            {
                url += "?tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsAsync<TenantLicenseDTO>().Result;
            }

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <Summary>Puts a tenant license for a given tenant</summary>
        /// <param name="entity">TenantLicenseDTO</param>
        public void PutTenantLicense(TenantLicenseDTO entity)
        {
            string url = "put_tenant_license";

            var response = Client.PutAsJsonAsync(url, entity).Result;

            // Any 2xx status is accepted here. DeleteTenantLicense and ActivateTenantLicense, by
            // contrast, require exactly 204.
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <Summary>Deletes the license for a given tenant</summary>
        /// <param name="tenant_id">Tenant Id</param>
        public void DeleteTenantLicense(Guid? tenant_id = null)
        {
            string url = "delete_tenant_license";

            if (tenant_id.HasValue)
            {
                url += "?tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.DeleteAsync(url).Result;

            // Only 204 No Content is success. A 200 with a body throws.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return;
            }

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <Summary>Activates the license for a given tenant</summary>
        /// <param name="tenant_id">Tenant Id</param>
        public void ActivateTenantLicense(Guid? tenant_id = null)
        {
            string url = "activate_tenant_license";

            if (tenant_id.HasValue)
            {
                url += "?tenant_id=" + tenant_id.Value.ToString();
            }

            // Activation is issued as a GET, and success is exactly 204 No Content.
            var response = Client.GetAsync(url).Result;

            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return;
            }

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <Summary>Validates the license for a given tenant</summary>
        /// <param name="tenant_id">Tenant Id</param>
        /// <returns></returns>
        public bool ValidateTenantLicense(Guid? tenant_id = null)
        {
            string url = "validate_tenant_license";

            if (tenant_id.HasValue)
            {
                url += "?tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            if (response != null)
            {
                return (response.Content.ReadAsAsync<bool>().Result);
            }

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Gets dictionary of module id and dictionary of feature name and FeatureDTO object</summary>
        /// <param name="modules_ids">Module Ids</param>
        /// <returns>A dictionary of module id and dictionary of features and FeatureDTO object</returns>
        public Dictionary<string, Dictionary<string, FeatureDTO>> GetFeatureByModuleIds(string[] modules_ids)
        {
            string url = "get_feature_by_moduleIds";
            // The module ids are posted as a JSON array. The reply is keyed first by module id,
            // then by feature name, e.g. {"m1": {"f1": {...}}}.
            var response = Client.PostAsJsonAsync(url, modules_ids).Result;

            if (response != null)
            {
                return (response.Content.ReadAsAsync<Dictionary<string, Dictionary<string, FeatureDTO>>>().Result);
            }

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Gets dictionary of module id and dictionary of usage name and UsageDTO object</summary>
        /// <param name="modules_ids">Module Ids</param>
        /// <returns>A dictionary of module id and dictionary of usage name and UsageDTO object</returns>
        public Dictionary<string, Dictionary<string, UsageDTO>> GetUsageByModuleIds(string[] modules_ids)
        {
            string url = "get_usage_by_moduleIds";
            // Same shape as GetFeatureByModuleIds, with usage names as the inner keys and UsageDTO
            // values.
            var response = Client.PostAsJsonAsync(url, modules_ids).Result;

            if (response != null)
            {
                return (response.Content.ReadAsAsync<Dictionary<string, Dictionary<string, UsageDTO>>>().Result);
            }

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
    }
}

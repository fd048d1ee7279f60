using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// Client for tenant settings, which are exchanged as name-to-value string dictionaries. Every
    /// call blocks on .Result.
    /// </summary>
    public class TenantSettingsClient : CelloHttpClient
    {
        public TenantSettingsClient(string baseAddress = "https://localhost/api/tenantsettings/", string username = "", string api_key = "")
            : base(baseAddress, username, api_key)
        {
        }

        /// <Summary>Gets the Tenant Setting for the given tenant</summary>
        /// <param name="tenant_id">Tenant Id</param>
        /// <returns>A Dictionary with the setting name and Setting Value</returns>
        public Dictionary<string, string> GetTenantSetting(Guid? tenant_id = null)
        {
            string url = "get_tenant_setting";

            if (tenant_id.HasValue)
            {
                url += "?tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            // The JSON object is read into a Dictionary, so setting names become keys.
            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<Dictionary<string, string>>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <Summary>Gets the Tenant Setting for the given tenant and attributeset</summary>
        /// <param name="tenant_id">Tenant Id</param>
        /// <param name="attributeSet_id">Attribute set Id</param>
        /// <returns>A Dictionary with the setting name and Setting Value</returns>
        public Dictionary<string, string> GetTenantSettings(string tenant_id, string attributeSet_id)
        {
            string url = "get_tenant_setting";

            // This overload hits the same path but uses the tenantId and attributeSetId parameter
            // names, not tenant_id. The values are inserted exactly as passed.
            url += "?tenantId=" + tenant_id;
            url += "&attributeSetId=" + attributeSet_id.ToString();

            var response = Client.GetAsync(url).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<Dictionary<string, string>>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <Summary>Puts a setting for a given tenant</summary>
        /// <param name="attributes">>Dictionary of Setting Name and SettingValue</param>
        /// <param name="tenant_id">Tenant Id</param>
        public void PutTenantSetting(Dictionary<string, string> attributes, Guid? tenant_id = null)
        {
            string url = "put_tenant_setting";

            if (tenant_id.HasValue)
            {
                url += "?tenant_id=" + tenant_id.Value.ToString();
            }

            // attributes is serialized as a JSON object of setting name to value. Any 2xx status
            // counts as success.
            var response = Client.PutAsJsonAsync(url, attributes).Result;

            if (response.IsSuccessStatusCode)
                return;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <Summary>Deletes the settings for a given tenant</summary>
        /// <param name="attribute_id">Attribute Id</param>
        /// <param name="tenant_id">Tenant Id</param>
        public void DeleteTenantSetting(string attribute_id = null, Guid? tenant_id = null)
        {
            // The fixed first parameter lets each optional parameter below be appended with "&",
            // whichever of them are present.
            string url = "delete_tenant_setting?a=1";

            if (tenant_id.HasValue)
            {
                url += "&tenant_id=" + tenant_id.Value.ToString();
            }

            // attribute_id is added only when non-null and non-empty. With neither argument given,
            // only the fixed parameter is sent.
            if (!string.IsNullOrEmpty(attribute_id))
            {
                url += "&attribute_id=" + attribute_id;
            }

            var response = Client.DeleteAsync(url).Result;

            // Only 204 No Content counts as success.
            if (response.StatusCode == HttpStatusCode.NoContent)
                return;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
    }
}

/*
 * Exposes the tenant service: searching tenants, loading one tenant by id, login URL or friendly
 * code, listing tenant collections, and removing user-role mappings. Lookups use GET with query
 * parameters, the search and two removals post a JSON body, and one removal uses DELETE. Success
 * checks differ by call. Most accept any 2xx status, the by-id and by-URL lookups turn 404 into
 * null, and two removals require 204 No Content. Every rejected response throws with the body
 * text.
 */
using NorbeVex.RestApiSDK;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using NorbeVex.RestApiSDK.DomainModels;
using System.Net;

namespace NorbeVex.RestApiSDK
{
    public class TenantsClient : CelloHttpClient
    {
        public TenantsClient(string baseAddress = @"https://localhost/api/tenants/", string username = "", string api_key = "") : 
            base(baseAddress, username, api_key) { }

        /// <summary>
        /// Posts the condition typed explicitly as TenantSearchConditionDTO and returns the
        /// deserialized result.
        /// </summary>
        public TenantSearchResultDTO SearchTenants(TenantSearchConditionDTO condition)
        {
            string uri = "search_tenants";

            var response = Client.PostAsJsonAsync<TenantSearchConditionDTO>(uri, condition).Result;

            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsAsync<TenantSearchResultDTO>().Result;
            }
            else
            {
                throw new Exception(response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// A 404 returns null rather than throwing, so callers must check for null; other failures
        /// throw.
        /// </summary>
        public TenantDTO GetTenant(Guid tenantId)
        {

            string uri = "get_tenant?tenant_id=" + tenantId.ToString();

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<TenantDTO>().Result;
            if (response.StatusCode == HttpStatusCode.NotFound)
                return null;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
        
        /// <summary>
        /// The whole login URI is URL-encoded into one parameter, so its slashes, colon and query
        /// marks cannot split the outer query string. A 404 again returns null.
        /// </summary>
        public TenantDTO GetTenantByUrl(Uri loginURL)
        {

            string uri = "get_tenant_by_url?login_url=" + HttpUtility.UrlEncode(loginURL.ToString());

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<TenantDTO>().Result;

            if (response.StatusCode == HttpStatusCode.NotFound)
                return null;

            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
        
        /// <summary>
        /// Takes no arguments and returns the tenants from the reply, read as an array.
        /// </summary>
        public IEnumerable<TenantDTO> GetTenantInfo()
        {

            string uri = "get_tenant_info";

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<TenantDTO[]>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
        
        /// <summary>
        /// Both the user and tenant ids are required, and the reply is returned as a map of string
        /// keys to tenants.
        /// </summary>
        public Dictionary<string, TenantDTO> GetStratfiedTenantByUser(Guid userId, Guid tenantId)
        {

            string uri = "get_stratified_tenant_by_user?user_id=" + userId;

            uri += "&tenant_id=" + tenantId;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<Dictionary<string, TenantDTO>>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
        
        /// <summary>
        /// Unlike GetTenant, a 404 here throws instead of returning null, since only success
        /// statuses return a value.
        /// </summary>
        public TenantDTO GetTenantDetailsByFriendlyCode(string friendlyCode)
        {

            string uri = "get_tenant_details_by_friendly_code?friendly_code=" + friendlyCode;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<TenantDTO>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
        
        /// <summary>
        /// Returns the tenant's Guid read from the reply, and any non-success status throws.
        /// </summary>
        public Guid GetTenantIdFromFriendlyCode(string friendlyCode)
        {
            string uri = "get_tenantId_from_friendly_code?friendly_code=" + friendlyCode;
            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<Guid>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
        
        /// <summary>
        /// Returns the string-keyed dictionary of tenants exactly as deserialized.
        /// </summary>
        public Dictionary<string, TenantDTO> GetTenantsInTrail()
        {

            string uri = "get_tenants_in_Trail";

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<Dictionary<string, TenantDTO>>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
        
        /// <summary>
        /// Uses DELETE with all three values in the query. Only 204 No Content counts as success,
        /// so a 200 reply still throws.
        /// </summary>
        public void DeleteUserRolesandTenantMapping(Guid userId, string roleId, Guid tenantId)
        {
            string uri = "delete_user_roles_and_tenant_mapping?user_id=" + userId;

            uri += "&role_id=" + roleId;

            uri += "&tenant_id=" + tenantId;

            var response = Client.DeleteAsync(uri).Result;

            if (response.StatusCode != HttpStatusCode.NoContent)
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Posts a UserRolesDTO using the plural role_ids field. The check reduces to requiring 204
        /// No Content, so any other status, even 200, throws.
        /// </summary>
        public void DeleteUserRoleByTenant(Guid userId, string[] roleIds, Guid tenantId)
        {

            string uri = "delete_user_role_by_tenant";
            var data = new UserRolesDTO();
            data.user_id = userId;
            data.tenant_id = tenantId;
            data.role_ids = roleIds;
            var response = Client.PostAsJsonAsync(uri, data).Result;

            if (!response.IsSuccessStatusCode || response.StatusCode != HttpStatusCode.NoContent)
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Fills the singular role_id and plural tenant_ids fields of UserRolesDTO, the reverse of
        /// DeleteUserRoleByTenant, and accepts any success status.
        /// </summary>
        public void DeleteUserRoleByTenants(Guid userId, string roleId, Guid[] tenantIds)
        {

            string uri = "delete_user_role_by_tenants";

            var data = new UserRolesDTO();
            data.user_id = userId;
            data.tenant_ids = tenantIds;
            data.role_id = roleId;

            var response = Client.PostAsJsonAsync(uri, data).Result;

            if (!response.IsSuccessStatusCode)
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

    }//class

}//namespace

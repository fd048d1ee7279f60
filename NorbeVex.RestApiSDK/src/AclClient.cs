/*
 * Wraps the access-control service's HTTP endpoints as blocking calls. Each method builds a path
 * relative to the constructor's base address, then sends either a JSON body with POST or PUT or a
 * query string with GET, and waits on .Result for the reply. A success status is read into the
 * return type with ReadAsAsync. Any other status raises an Exception whose message is the response
 * body text. Credentials and the JSON Accept header come from the HttpClient set up in
 * CelloHttpClient, so the calls share only that client and need no particular order.
 */
using NorbeVex.RestApiSDK;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using NorbeVex.RestApiSDK.DomainModels;

namespace NorbeVex.RestApiSDK
{
    public class AclClient : CelloHttpClient
    {
        public AclClient(string baseAddress = @"https://localhost/api/acl/", string username = "", string api_key = "") : 
            base(baseAddress, username, api_key) { }

        /// <summary>
        /// Sends the company code, user name and password in a LogOnDTO JSON body rather than the
        /// query string, and returns the boolean the service answers with.
        /// </summary>
        public bool ValidateUser(string companyCode, string username, string password)
        {

            string uri = "validate_user";

            // .Result blocks the calling thread until the request completes, and transport
            // failures surface as an AggregateException rather than the Exception thrown below.
            var response = Client.PostAsJsonAsync(uri, new LogOnDTO() { company_code = companyCode, username = username, password = password }).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<bool>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Posts without real content and returns the string in the reply. The only identity sent
        /// is the default Authorization header, which exists only if the constructor got both a
        /// user name and an API key.
        /// </summary>
        public string Login()
        {

            string uri = "login";

            // Casting null to object fixes the generic type argument, so the call compiles and a
            // JSON null is sent as the body.
            var response = Client.PostAsJsonAsync(uri, (object)null).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<string>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Posts the whole array as one JSON array and returns the string-to-bool dictionary
        /// exactly as deserialized; no keys are added or checked here.
        /// </summary>
        public Dictionary<string, bool> CheckPrivileges(string[] privilegeIds)
        {

            string uri = "check_privileges";

            var response = Client.PostAsJsonAsync(uri, privilegeIds).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<Dictionary<string, bool>>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Adds tenant_id only when tenantId has a value, so a null tenant sends the user id alone.
        /// </summary>
        public IEnumerable<string> GetUserRoles(Guid userId, Guid? tenantId = null)
        {
            // Guid.ToString gives the hyphenated hex form, which needs no URL encoding.
            string uri = "get_user_roles?user_id=" + userId.ToString();

            if (tenantId != null)
                uri += "&tenant_id=" + tenantId.Value.ToString();

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<string[]>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Same query shape as GetUserRoles, with the optional tenant_id appended after user_id,
        /// and the reply read as a string array.
        /// </summary>
        public IEnumerable<string> GetUserPrivileges(Guid userId, Guid? tenantId = null)
        {
            string uri = "get_user_privileges?user_id=" + userId.ToString();

            if (tenantId != null)
                uri += "&tenant_id=" + tenantId.Value.ToString();

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<string[]>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// All three values are required. Only the privilege text is URL-encoded, because both
        /// Guids are already URL-safe.
        /// </summary>
        public bool CheckTenantAccessPrivilege(Guid userId, string privilege, Guid tenantId)
        {
            string uri = "check_tenant_access_privilege?user_id=" + userId.ToString();

            uri += "&privilege=" + System.Web.HttpUtility.UrlEncode(privilege);

            uri += "&tenant_id=" + tenantId.ToString();

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<bool>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }


        /// <summary>
        /// The path is URL-encoded so its slashes and query characters stay inside one parameter
        /// value. The reply is read as a string and passed to Convert.ToBoolean: "True" or "false"
        /// parse in any letter case, a null string gives false, and any other text throws
        /// FormatException.
        /// </summary>
        public bool CheckUrlAccess(string path, string resourceType)
        {

            string uri = "check_access_for_resource?resource=" + System.Web.HttpUtility.UrlEncode(path);

            uri += "&resource_type=" + resourceType;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return Convert.ToBoolean(response.Content.ReadAsAsync<string>().Result);
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Differs from GetAllTenantRoleDetails only in the endpoint path, so which roles each one
        /// returns is decided by the service.
        /// </summary>
        public List<RoleDTO> GetTenantRoleDetails(Guid tenantId)
        {

            string uri = "get_tenant_role_details?tenant_id=" + tenantId;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<List<RoleDTO>>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }


        public List<RoleDTO> GetAllTenantRoleDetails(Guid tenantId)
        {

            string uri = "get_all_tenant_role_details?tenant_id=" + tenantId;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<List<RoleDTO>>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Takes no parameters and, like GetAllGlobalRoleDetails, returns RoleDTO items; the two
        /// differ only in endpoint.
        /// </summary>
        public List<RoleDTO> GetGlobalRoleDetails()
        {

            string uri = "get_global_role_details";

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<List<RoleDTO>>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        public List<RoleDTO> GetAllGlobalRoleDetails()
        {

            string uri = "get_all_global_role_details";

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<List<RoleDTO>>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }


        /// <summary>
        /// All three Guids are required and appended in this order: the user, the stratified tenant
        /// and the role-assigning tenant.
        /// </summary>
        public IEnumerable<string> GetUserRolesForTenant(Guid userId, Guid stratifiedTenantId, Guid roleAssigningTenantId)
        {

            string uri = "get_user_roles_for_tenant?user_id=" + userId;

            uri += "&stratified_tenant_id=" + stratifiedTenantId;

            uri += "&role_assigning_tenant_id=" + roleAssigningTenantId;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<string[]>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Reads the reply as List&lt;RoleDTO&gt; and hands it back through the IEnumerable return
        /// type.
        /// </summary>
        public IEnumerable<RoleDTO> GetGlobalRolesForTenant(Guid tenantId)
        {

            string uri = "get_global_roles_by_tenant?tenant_id=" + tenantId;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<List<RoleDTO>>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Packs the arguments into a UserRolesDTO and posts it. Nothing is returned; a non-success
        /// status is reported only by throwing with the response text.
        /// </summary>
        public void DeleteUserRoles(Guid userId, string[] roleIds, Guid tenantId)
        {
            var obj = new UserRolesDTO();
            obj.user_id = userId;
            obj.role_ids = roleIds;
            obj.tenant_id = tenantId;

            string uri = "delete_user_roles";

            var response = Client.PostAsJsonAsync(uri, obj).Result;

            if (!response.IsSuccessStatusCode)
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Here the caller builds the UserRolesDTO, and it is sent with PUT rather than POST.
        /// </summary>
        public void AddUserToRoles(UserRolesDTO userRoles)
        {
            string uri = "put_user_to_roles";

            var response = Client.PutAsJsonAsync(uri, userRoles).Result;

            if (!response.IsSuccessStatusCode)
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Sends the same DTO type as AddUserToRoles to a different PUT endpoint; which fields
        /// matter is left to the service.
        /// </summary>
        public void AddUsersToRole(UserRolesDTO userRoles)
        {
            string uri = "put_users_to_role";

            var response = Client.PutAsJsonAsync(uri, userRoles).Result;

            if (!response.IsSuccessStatusCode)
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// The implicit and explicit updates take different DTO types, UserRolesDTO and
        /// UpdateUserRolesDTO, post to separate endpoints, and both only throw on failure.
        /// </summary>
        public void ImplictUpdateUserRoles(UserRolesDTO userRoles)
        {
            string uri = "post_update_user_roles_implicit";

            var response = Client.PostAsJsonAsync(uri, userRoles).Result;

            if (!response.IsSuccessStatusCode)
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        public void ExplicitUpdateUserRoles(UpdateUserRolesDTO userRoles)
        {
            string uri = "post_update_user_roles_explicit";

            var response = Client.PostAsJsonAsync(uri, userRoles).Result;

            if (!response.IsSuccessStatusCode)
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// The anonymous object's PascalCase property names become the JSON keys EntityId,
        /// ReferenceIds and DataviewId, so renaming them changes the request body.
        /// </summary>
        public string ApplyDatascope(string entityId, string[] referenceIds, string dataviewId)
        {

            string uri = "apply_datascope";

            var response = Client.PostAsJsonAsync(uri, new { EntityId = entityId, ReferenceIds = referenceIds, DataviewId = dataviewId }).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<string>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        
    }//class

}//namespace

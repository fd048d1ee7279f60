/*
 * Reads entity metadata, and reads, writes and deletes custom data records, over HTTP through the
 * inherited Client. Each method builds a path relative to the base address, adds URL-encoded ids
 * and an optional tenant_id to the query, and blocks on the request's Result. On the expected
 * status the body is deserialized into EntityMetadataDTO or CustomDataDTO; otherwise an Exception
 * is thrown with the raw response body as its message. The read methods accept any 2xx status,
 * while AddCustomData accepts only 201 and DeleteCustomData only 204.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace NorbeVex.RestApiSDK
{
    public class EntityMetadatasClient : CelloHttpClient
    {
        public EntityMetadatasClient(string baseAddress = "https://localhost/api/entitymetadatas/", string username = "", string api_key = "")
            : base(baseAddress, username, api_key)
        {
        }

        /// <summary>Gets all entity metadatas</summary>
        /// <param name="tenant_id">(Optional) Tenant Id</param>
        /// <returns>A list of EntityMetadataDTO object</returns>
        public IEnumerable<EntityMetadataDTO> GetAllEntityMetadatas(Guid? tenant_id = null)
        {
            string url = "get_all_entity_metadatas";

            if (tenant_id.HasValue)
            {
                // Starts the query with '?' because nothing precedes it; a null tenant_id leaves
                // the query off entirely.
                url += "?tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<EntityMetadataDTO[]>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Gets the entity metadata for given entity id</summary>
        /// <param name="entity_id">Entity Id</param>
        /// <param name="tenant_id">(Optional) Tenant Id</param>
        /// <returns>A EntityMetadataDTO object</returns>
        public EntityMetadataDTO GetEntityMetadata(string entity_id, Guid? tenant_id = null)
        {
            string url = "get_entity_metadata?entity_id=" + System.Web.HttpUtility.UrlEncode(entity_id);

            if (tenant_id.HasValue)
            {
                url += "&tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<EntityMetadataDTO>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Get the Custom Data</summary>
        /// <param name="ref_id">Reference Id</param>
        /// <param name="entity_id">Entity Id</param>
        /// <param name="tenant_id">(Optional) Tenant Id</param>
        /// <returns>A CustomDataDTO object</returns>
        public CustomDataDTO GetCustomData(string ref_id, string entity_id, Guid? tenant_id = null)
        {
            string url = "get_custom_data?entity_id=" + System.Web.HttpUtility.UrlEncode(entity_id);

            // ref_id joins with '&' because entity_id already opened the query. For entity "order"
            // and ref "7/1" the path becomes get_custom_data?entity_id=order&ref_id=7%2f1.
            url += "&ref_id=" + System.Web.HttpUtility.UrlEncode(ref_id.ToString());

            if (tenant_id.HasValue)
            {
                url += "&tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<CustomDataDTO>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Add Custom Data</summary>
        /// <param name="data">CustomDataDTO</param>
        public CustomDataDTO AddCustomData(CustomDataDTO data)
        {
            string url = "put_custom_data";

            // The whole CustomDataDTO, including its data array, goes as a JSON PUT body, and its
            // Required attributes are not checked before sending.
            var response = Client.PutAsJsonAsync(url, data).Result;

            // Only 201 Created counts as success, so a 200 OK from the server still ends in the
            // exception below. The returned object is the server's copy, read from the response
            // body.
            if (response.StatusCode == HttpStatusCode.Created)
                return response.Content.ReadAsAsync<CustomDataDTO>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Deletes the custom data</summary>
        /// <param name="ref_id">Reference Id</param>
        /// <param name="entity_id">Entity Id</param>
        /// <param name="tenant_id">(Optional) Tenant Id</param>
        public void DeleteCustomData(string ref_id, string entity_id, Guid? tenant_id = null)
        {
            string url = "delete_custom_data?entity_id=" + System.Web.HttpUtility.UrlEncode(entity_id);

            url += "&ref_id=" + System.Web.HttpUtility.UrlEncode(ref_id.ToString());

            if (tenant_id.HasValue)
            {
                url += "&tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.DeleteAsync(url).Result;

            // Success here is only 204 No Content; any other status, even 200, throws with the
            // body text.
            if (response.StatusCode == HttpStatusCode.NoContent)
                return;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
    }
}

/*
 * Fetches dataview definitions over HTTP through the inherited Client. Each method builds a path
 * relative to the base address and appends tenant_id as a query parameter only when one is given.
 * It blocks on the request, then either deserializes the body into DataViewDTO objects or throws
 * an Exception carrying the raw response body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace NorbeVex.RestApiSDK
{
    public class DataViewsClient : CelloHttpClient
    {
        public DataViewsClient(string baseAddress = "https://localhost/api/dataviews/", string username = "", string api_key = "")
            : base(baseAddress, username, api_key)
        {
        }

        /// <summary>Gets all dataviews</summary>
        /// <param name="tenant_id">(Optional) Tenant Id</param>
        /// <returns>A list of DataViewDTO</returns>
        public IEnumerable<DataViewDTO> GetAllDataViews(Guid? tenant_id = null)
        {
            string url = "get_all_dataviews";

            if (tenant_id.HasValue)
            {
                url += "?tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<DataViewDTO[]>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Get the dataview with specific dataview id</summary>
        /// <param name="dataview_id">Dataview Id</param>
        /// <param name="tenant_id">(Optional) Tenant Id</param>
        /// <returns>A DataViewDTO object</returns>
        public DataViewDTO GetDataView(string dataview_id, Guid? tenant_id = null)
        {
            // UrlEncode keeps reserved characters from splitting the query: an id of "a b&c"
            // becomes "a+b%26c". The tenant Guid needs no encoding because its default format has
            // only hex digits and hyphens.
            string url = "get_dataview?dataview_id=" + System.Web.HttpUtility.UrlEncode(dataview_id);

            if (tenant_id.HasValue)
            {
                url += "&tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<DataViewDTO>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
    }
}

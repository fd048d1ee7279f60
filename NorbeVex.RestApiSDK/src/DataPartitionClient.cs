/*
 * Wraps the data-partition service: reading and setting the default partition id, and fetching one
 * or all connection strings. Each call is a blocking request, and any non-success status throws
 * with the response text.
 */
using NorbeVex.RestApiSDK;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using NorbeVex.RestApiSDK.DomainModels;

namespace NorbeVex.RestApiSDK
{
    public class DataPartitionClient : CelloHttpClient
    {
        public DataPartitionClient(string baseAddress = @"https://localhost/api/datapartition/", string username = "", string api_key = "") : 
            base(baseAddress, username, api_key) { }

        public Guid GetDefaultPartitionId()
        {

            string uri = "get_default_partition_id";

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<Guid>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        public void SetDefaultPartitionId(Guid partition_id)
        {

            string uri = "set_default_partition_id?partition_id=" + partition_id.ToString();

            // Uses PUT with a null body, so the partition id travels only in the query string. On
            // success nothing is read from the reply.
            var response = Client.PutAsync(uri, null).Result;

            if (response.IsSuccessStatusCode)
                return;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// module_code is URL-encoded, and partition_id is sent only when given; otherwise the
        /// request names just the module.
        /// </summary>
        public string GetConnectionString(string module_code, Guid? partition_id = null)
        {

            string uri = "get_connection_string?module_code=" + HttpUtility.UrlEncode(module_code);

            if (partition_id != null)
                uri += "&partition_id=" + partition_id.Value.ToString();

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<string>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }


        public IEnumerable<DataPartitionConnDTO> GetAllConnectionStrings(Guid? partition_id = null)
        {
            // The fixed a=1 parameter opens the query string, so the optional partition_id can
            // always be appended with an ampersand; with no partition the request is just
            // get_all_connection_strings?a=1.
            string uri = "get_all_connection_strings?a=1";

            if (partition_id != null)
                uri += "&partition_id=" + partition_id.Value.ToString();

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<DataPartitionConnDTO[]>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }


    }//class

}//namespace

/*
 * Reads and records product usage or download analytics over HTTP through the inherited Client,
 * blocking on each call. GetAllProductAnalytics posts its search condition as JSON and returns the
 * deserialized array on any 2xx. PostProductAnalytics posts one record and returns only on 201
 * Created. Any other status throws an Exception with the response body as its message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace NorbeVex.RestApiSDK
{
    public class ProductAnalyticsClient : CelloHttpClient
    {
        public ProductAnalyticsClient(string baseAddress = "https://localhost/api/productanalytics/", string username = "", string api_key = "")
            : base(baseAddress, username, api_key)
        {
        }

        /// <summary>Get all product usage/download analytics</summary>
        /// <param name="condition">ProductAnalyticsSearchConditionDTO</param>
        /// <returns>A list of ProductAnalyticsDTO</returns>
        public IEnumerable<ProductAnalyticsDTO> GetAllProductAnalytics(ProductAnalyticsSearchConditionDTO condition)
        {
            string url = "get_all_product_analytics?a=1";

            var response = Client.PostAsJsonAsync(url, condition).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<ProductAnalyticsDTO[]>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Post a product usage/download analytics</summary>
        /// <param name="data">ProductAnalyticsDTO</param>
        public void PostProductAnalytics(ProductAnalyticsDTO data)
        {
            string url = "post_product_analytics";

            var response = Client.PostAsJsonAsync(url, data).Result;

            // A 200 OK does not count here: only 201 passes both checks, so the method throws on
            // every other status.
            if (response.StatusCode == HttpStatusCode.Created && response.IsSuccessStatusCode)
                return;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
    }
}

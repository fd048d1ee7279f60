/*
 * Calls the metering service to read, increase and decrease a usage amount, and to run metering
 * and usage searches. Each call blocks on the response. Reads and searches accept any success
 * status, whereas Decrement accepts only 204 No Content. Every rejected response throws an
 * Exception carrying the body text.
 */
using NorbeVex.RestApiSDK;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using NorbeVex.RestApiSDK.DomainModels;
using System.Net;

namespace NorbeVex.RestApiSDK
{
    public class MeteringClient : CelloHttpClient
    {
        public MeteringClient(string baseAddress = @"https://localhost/api/metering/", string username = "", string api_key = "") : 
            base(baseAddress, username, api_key) { }

        /// <summary>
        /// usage_code is URL-encoded so codes with spaces or symbols stay one value (a space
        /// becomes +), and the reply is read as a double.
        /// </summary>
        public double GetMeterAmount(string usage_code)
        {

            string uri = "get_meter_amount?usage_code=" + HttpUtility.UrlEncode(usage_code);

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<double>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Sends the usage code and amount in the query string and again in an anonymous JSON body,
        /// then returns the boolean from the reply.
        /// </summary>
        public bool Increment(string usage_code, double amount)
        {
            string uri = "increment?usage_code=" + HttpUtility.UrlEncode(usage_code);

            // The amount is appended encoded using the invariant culture, so the decimal
            // separator is always a period, for example "1.5".
            uri += "&amount=" + HttpUtility.UrlEncode(amount.ToString("R", System.Globalization.CultureInfo.InvariantCulture));

            var response = Client.PostAsJsonAsync(uri, new { usage_code = usage_code, amount = amount }).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<bool>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Uses HTTP DELETE with both values in the query. The "R" round-trip format keeps the
        /// double exact, so 0.1 is sent as 0.1 and not as longer rounded text.
        /// </summary>
        public void Decrement(string usage_code, double amount)
        {

            string uri = "decrement?usage_code=" + HttpUtility.UrlEncode(usage_code);

            uri += "&amount=" + HttpUtility.UrlEncode(amount.ToString("R", System.Globalization.CultureInfo.InvariantCulture));

            var response = Client.DeleteAsync(uri).Result;

            // Only 204 No Content counts as success, so a 200 OK with a body still throws.
            if (response.StatusCode == HttpStatusCode.NoContent)
                return;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Posts the condition typed explicitly as MeteringSearchConditionDTO and returns the
        /// deserialized result.
        /// </summary>
        public MeteringSearchResultDTO Search(MeteringSearchConditionDTO condition)
        {

            string uri = "search";

            var response = Client.PostAsJsonAsync<MeteringSearchConditionDTO>(uri, condition).Result;

            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsAsync<MeteringSearchResultDTO>().Result;
            }
            else
            {
                throw new Exception(response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Same pattern as Search, using the search_usage endpoint and the usage DTO types.
        /// </summary>
        public UsageSearchResultDTO SearchUsage(UsageSearchConditionDTO condition)
        {

            string uri = "search_usage";

            var response = Client.PostAsJsonAsync<UsageSearchConditionDTO>(uri, condition).Result;

            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsAsync<UsageSearchResultDTO>().Result;
            }
            else
            {
                throw new Exception(response.Content.ReadAsStringAsync().Result);
            }
        }


    }//class

}//namespace

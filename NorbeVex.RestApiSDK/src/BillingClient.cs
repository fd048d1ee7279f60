/*
 * Reaches the billing service's invoice search, single-invoice lookup, bill statistics and revenue
 * endpoints, blocking on each request. Search and statistics post a condition DTO as JSON, while
 * lookups pass their arguments in the query string. Every non-success status throws with the
 * response body as the message.
 */
using NorbeVex.RestApiSDK;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using NorbeVex.RestApiSDK.DomainModels;

namespace NorbeVex.RestApiSDK
{
    public class BillingClient : CelloHttpClient
    {
        public BillingClient(string baseAddress = @"https://localhost/api/billing/", string username = "", string api_key = "") : 
            base(baseAddress, username, api_key) { }

        /// <summary>
        /// The explicit type argument makes PostAsJsonAsync serialize the body as
        /// InvoiceSearchConditionDTO.
        /// </summary>
        public InvoiceSearchResultDTO SearchInvoices(InvoiceSearchConditionDTO condition)
        {

            string uri = "search_invoice";

            var response = Client.PostAsJsonAsync<InvoiceSearchConditionDTO>(uri, condition).Result;

            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsAsync<InvoiceSearchResultDTO>().Result;
            }
            else
            {
                throw new Exception(response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Both ids are required, and these query keys are camelCase (id, tenantId), unlike the
        /// snake_case keys most other clients here use.
        /// </summary>
        public InvoiceDTO GetInvoiceById(Guid id, Guid tenantId)
        {
            string uri = "get_invoice_byId?id=" + id;

            uri += "&tenantId=" + tenantId;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<InvoiceDTO>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Posts the condition and returns statistics keyed by Guid, exactly as deserialized from
        /// the reply.
        /// </summary>
        public Dictionary<Guid, BillStatisticsDTO> GetBillStatistics(BillStatisticsSearchConditionDTO condition)
        {

            string uri = "get_bill_statistics";

            var response = Client.PostAsJsonAsync<BillStatisticsSearchConditionDTO>(uri, condition).Result;

            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsAsync<Dictionary<Guid, BillStatisticsDTO>>().Result;
            }
            else
            {
                throw new Exception(response.Content.ReadAsStringAsync().Result);
            }
        }

        public Dictionary<DateTime, Tuple<int, double, double, double>> GetRevenues(DateTime? fromDate, DateTime? toDate, string childTenantId)
        {

            // A null date yields an empty string, giving "fromDate=&toDate=..."; non-null
            // dates are formatted as invariant round-trip strings and URL-encoded.
            string uri = "get_revenues?fromDate=" + (fromDate.HasValue ? Uri.EscapeDataString(fromDate.Value.ToString("o", CultureInfo.InvariantCulture)) : "");

            uri += "&toDate=" + (toDate.HasValue ? Uri.EscapeDataString(toDate.Value.ToString("o", CultureInfo.InvariantCulture)) : "");

            // childTenantId is appended without encoding, and string concatenation turns a null
            // value into an empty parameter.
            uri += "&childTenantId=" + childTenantId;

            var response = Client.GetAsync(uri).Result;

            // The reply is read as a dictionary keyed by DateTime whose values are tuples of one
            // int and three doubles; what each holds is set by the service.
            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<Dictionary<DateTime, Tuple<int, double, double, double>>>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }


    }//class

}//namespace

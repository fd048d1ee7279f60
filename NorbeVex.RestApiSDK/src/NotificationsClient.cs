/*
 * Searches email audit records and submits emails over HTTP through the inherited Client, each
 * call blocking on its Result. Both methods POST a JSON body. The search returns an
 * EmailAuditSearchResultDTO on any 2xx, while SendEmail returns only on 202 Accepted. Other
 * statuses throw an Exception carrying the response body.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace NorbeVex.RestApiSDK
{
    public class NotificationsClient : CelloHttpClient
    {
        public NotificationsClient(string baseAddress = "https://localhost/api/notifications/", string username = "", string api_key = "")
            : base(baseAddress, username, api_key)
        {
        }

        /// <summary>Gets the email audit based on the search condition</summary>
        /// <param name="condition">EmailAuditSearchConditionDTO</param>
        /// <returns>A EmailAuditSearchResultDTO object</returns>
        public EmailAuditSearchResultDTO SearchEmailAudits(EmailAuditSearchConditionDTO condition)
        {
            string url = "search_email_audits";

            var response = Client.PostAsJsonAsync(url, condition).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<EmailAuditSearchResultDTO>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Send Email</summary>
        /// <param name="data">EmailDTO</param>
        public void SendEmail(EmailDTO data)
        {
            string url = "send_email";

            var response = Client.PostAsJsonAsync(url, data).Result;

            // 202 Accepted is the only success, so a 200 or 201 from the server ends in the
            // exception below.
            if (response.StatusCode == HttpStatusCode.Accepted)
                return;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
    }
}

/*
 * Queries and registers events over HTTP through the inherited Client, blocking on each request.
 * GetAllEvents sends its filter as a POST body rather than a query string, GetEvent looks one
 * event up by Guid, and RegisterEvent posts a new EventDTO. Failures throw an Exception whose
 * message is the raw response body.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace NorbeVex.RestApiSDK
{
    public class EventsClient : CelloHttpClient
    {
        public EventsClient(string baseAddress = "https://localhost/api/events/", string username = "", string api_key = "")
            : base(baseAddress, username, api_key)
        {
        }

        /// <summary>Gets all events based on the search condition</summary>
        /// <param name="condition">EventAduitSearchConditionDTO</param>
        /// <returns>A list of EventDTO object</returns>
        public IEnumerable<EventDTO> GetAllEvents(EventAduitSearchConditionDTO condition)
        {
            string url = "get_all_events";

            // The filter travels as a JSON POST body, so its eventIds array needs no query-string
            // encoding.
            var response = Client.PostAsJsonAsync(url, condition).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<EventDTO[]>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Gets the events with the specified event id</summary>
        /// <param name="event_id">Event Id</param>
        /// <param name="tenant_id">(Optional) Tenant Id</param>
        /// <returns>A EventDTO object</returns>
        public EventDTO GetEvent(Guid event_id, Guid? tenant_id = null)
        {
            // A Guid's default string form has only hex digits and hyphens, so it is appended
            // without UrlEncode, unlike the string ids in the other clients.
            string url = "get_event?event_id=" + event_id.ToString();

            if (tenant_id.HasValue)
            {
                url += "&tenant_id=" + tenant_id.Value.ToString();
            }

            var response = Client.GetAsync(url).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<EventDTO>().Result;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Registers Event</summary>
        /// <param name="data">EventDTO</param>
        public void RegisterEvent(EventDTO data)
        {
            string url = "register_event";

            var response = Client.PostAsJsonAsync(url, data).Result;

            // Only 201 Created returns normally; a 200 or 202 from the server still throws.
            if (response.StatusCode == HttpStatusCode.Created && response.IsSuccessStatusCode)
                return;

            throw new Exception(response.Content.ReadAsStringAsync().Result);
        }
    }
}

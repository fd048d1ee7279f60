/*
 * Fetches all pickup lists, or one list by id, from the pickup-list service. Each call blocks
 * until the reply and throws an Exception with the response text on failure, except that a missing
 * single list yields null.
 */
using NorbeVex.RestApiSDK;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using NorbeVex.RestApiSDK.DomainModels;
using System.Net;

namespace NorbeVex.RestApiSDK
{
    public class PickuplistsClient : CelloHttpClient
    {
        public PickuplistsClient(string baseAddress = @"https://localhost/api/pickuplists/", string username = "", string api_key = "") : 
            base(baseAddress, username, api_key) { }

        public IEnumerable<PickuplistDTO> GetPickuplists()
        {

            string uri = "get_pickup_lists";

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<PickuplistDTO[]>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        public PickuplistDTO GetPickuplist(Guid pickuplist_id)
        {

            string uri = "get_pickup_list?pickuplist_id=" + pickuplist_id;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<PickuplistDTO>().Result;
            // 404 Not Found returns null instead of throwing, so a missing list is an ordinary
            // result; every other non-success status still throws.
            if (response.StatusCode == HttpStatusCode.NotFound)
                return null;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }


    }//class

}//namespace

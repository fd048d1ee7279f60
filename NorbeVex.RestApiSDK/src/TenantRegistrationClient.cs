/*
 * Submits a tenant self-registration, checks a price-plan map code, and lists the packages offered
 * for self-registration. Registration counts as successful only on 201 Created, while the other
 * two calls accept any success status. Failures throw with the response body text.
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
    public class TenantRegistrationClient : CelloHttpClient
    {
        public TenantRegistrationClient(string baseAddress = @"https://localhost/api/tenantregistration/", string username = "", string api_key = "") : 
            base(baseAddress, username, api_key) { }

        public Guid PostSelfRegistratedTenant(TenantRegistrationDTO data)
        {
            string uri = "put_tenant_self_registration";

            var response = Client.PutAsJsonAsync(uri, data).Result;

            // Only 201 Created returns the new Guid read from the body; any other status, even
            // another 2xx, throws.
            if (response.StatusCode == HttpStatusCode.Created && response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<Guid>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// All four Guids are required and sent in the query, and the service's answer comes back
        /// as a bool.
        /// </summary>
        public bool IsPricePlanMapCodeValid(Guid planMapCode, Guid planMapPickupListId, Guid packageId, Guid parentTenantId)
        {
            string uri = "is_priceplan_mapcode_Valid?planmap_code=" + planMapCode.ToString();

            uri += "&planmap_pickuplist_id=" + planMapPickupListId.ToString();

            uri += "&package_id=" + packageId.ToString();

            uri += "&parenttenant_id=" + parentTenantId.ToString();

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<bool>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        public IEnumerable<PackageDTO> GetPackagesForSelfRegistration(Guid defaultPricePlanPickupListId, BillingFrequency frequency)
        {

            string uri = "packages_for_self_registration?default_priceplan_pickuplist_id=" + defaultPricePlanPickupListId;

            // frequency is appended through its ToString form, so the service receives its text in
            // the query rather than a JSON value.
            uri += "&frequency=" + frequency;

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<PackageDTO[]>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }


    }//class

}//namespace

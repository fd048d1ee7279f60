/*
 * Lists packages, optionally filtered to one tenant, and fetches a single package by id from the
 * packages service, blocking on each request. Failures throw with the response text, except that a
 * missing single package yields null.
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
    public class PackagesClient : CelloHttpClient
    {
        public PackagesClient(string baseAddress = @"https://localhost/api/packages/", string username = "", string api_key = "") : 
            base(baseAddress, username, api_key) { }

        public IEnumerable<PackageDTO> GetAllPackages(Guid? tenant_id = null)
        {

            string uri = "get_all_packages";

            // get_all_packages has no other parameters, so the tenant id opens the query with a
            // question mark rather than an ampersand.
            if (tenant_id != null)
                uri += "?tenant_id=" + tenant_id.Value.ToString();

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<PackageDTO[]>().Result;
            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

        public PackageDTO GetPackage(Guid package_Id)
        {

            string uri = "get_package?package_id=" + package_Id.ToString();

            var response = Client.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
                return response.Content.ReadAsAsync<PackageDTO>().Result;

            // A 404 is mapped to null so callers can test for a missing package without catching,
            // while any other failure throws.
            if (response.StatusCode == HttpStatusCode.NotFound)
                return null;

            else
                throw new Exception(response.Content.ReadAsStringAsync().Result);
        }

    }//class

}//namespace

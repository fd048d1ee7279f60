using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using NorbeVex.Tests.TormeLia;
using Xunit;

namespace NorbeVex.Tests.WcfEndpoints
{
    /// <summary>
    /// The NorbeVex.ServiceContracts services as .svc endpoints of the running services application.
    /// </summary>
    public class WcfEndpointsTests : IClassFixture<ServicesSite>
    {
        private const string AdminTenant = "b590cd25-3093-df11-8deb-001ec9dab123";
        // The admin tenant's API key (its WCFSharedKey setting in the base data).
        private const string ApiKey = "7d3f9a2c-5b1e-4c8d-a6f0-2e9b4d1c8a53";
        private const string DeleteSetting = "UserSettingsService.svc/PermananentDeleteUserSetting/7";
        private readonly HttpClient client;

        public WcfEndpointsTests(ServicesSite site)
        {
            client = site.Client;
        }

        [Fact]
        public void WebGetOperationAnswersWithTheServicesResult()
        {
            // The reply's format follows Accept (XML here; Mono's web encoder can't send the JSON one).
            var request = new HttpRequestMessage(HttpMethod.Get, "UserSettingsService.svc/GetUserSettings/42");
            request.Headers.Accept.ParseAdd("application/xml");
            var response = client.SendAsync(request).Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("<UserId>42</UserId>", response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>The application's start configures the data views (project management's) the metadata service reads.</summary>
        [Fact]
        public void ConfiguredDataViewIsServed()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "ViewMetaDataService.svc/GetDataView/ProjectGrid");
            request.Headers.Accept.ParseAdd("application/xml");

            Assert.Contains("<DataViewID>ProjectGrid</DataViewID>", client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void BasicAuthenticationModuleRefusesCallsWithoutValidCredentials()
        {
            var anonymous = client.SendAsync(new HttpRequestMessage(HttpMethod.Delete, DeleteSetting)).Result;
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
            Assert.Equal("Basic", anonymous.Headers.WwwAuthenticate.ToString());

            var wrongKey = client.SendAsync(WithCredentials(new HttpRequestMessage(HttpMethod.Delete, DeleteSetting), "admin", "Admin@123")).Result;
            Assert.Equal(HttpStatusCode.Unauthorized, wrongKey.StatusCode);
            Assert.StartsWith("Logon failed.", wrongKey.ReasonPhrase);
        }

        /// <summary>
        /// With the tenant's API key the module goes on to the membership, whose DAL the licence
        /// manager stand-in refuses: the WebInvoke call, and the SOAP call whose inspector meters it,
        /// end in the licence's refusal before they reach the service.
        /// </summary>
        [Fact]
        public void CallsWithTheApiKeyAreRefusedByTheLicence()
        {
            var webInvoke = client.SendAsync(WithCredentials(new HttpRequestMessage(HttpMethod.Delete, DeleteSetting), "admin", ApiKey)).Result;
            Assert.Equal(HttpStatusCode.InternalServerError, webInvoke.StatusCode);
            Assert.Contains("LicenseException", webInvoke.Content.ReadAsStringAsync().Result);

            var soap = new HttpRequestMessage(HttpMethod.Post, "UserSettingsService.svc/soap")
            {
                Content = new StringContent("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><GetUserSettings xmlns=\"http://tempuri.org/\"><userId>42</userId></GetUserSettings></s:Body></s:Envelope>", Encoding.UTF8, "text/xml"),
            };
            soap.Headers.Add("SOAPAction", "\"http://tempuri.org/IUserSettingsService/GetUserSettings\"");
            var metered = client.SendAsync(WithCredentials(soap, "admin", ApiKey)).Result;
            Assert.Contains("LicenseException", metered.Content.ReadAsStringAsync().Result);
        }

        private static HttpRequestMessage WithCredentials(HttpRequestMessage request, string user, string key)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(Encoding.GetEncoding("iso-8859-1").GetBytes(AdminTenant + "/" + user + ":" + key)));
            return request;
        }
    }
}

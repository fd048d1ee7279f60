using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using NorbeVex.Tests.TormeLia;
using Xunit;

namespace NorbeVex.Tests.WcfEndpoints
{
    /// <summary>
    /// The 034 services as .svc endpoints of the running services application.
    /// </summary>
    public class WcfEndpointsTests : IClassFixture<ServicesSite>
    {
        private const string AdminTenant = "b590cd25-3093-df11-8deb-001ec9dab123";
        private const string DeleteSetting = "UserSettingsService.svc/PermananentDeleteUserSetting/7";
        private readonly HttpClient client;

        public WcfEndpointsTests(ServicesSite site)
        {
            client = site.Client;
            // The admin tenant's WCF shared key, stored as SaveClientValidatorSetting stores it (3DES
            // with the tenant's key): the admin's own stored password, so the key is Admin@123.
            using (var connection = new SqlConnection("Data Source=127.0.0.1,1433;Initial Catalog=NorbeVex;User ID=sa;Password=x;Enlist=false"))
            {
                connection.Open();
                var insert = new SqlCommand("INSERT INTO TenantSetting (TenantSetting_TenantID, TenantSetting_AttributeID, TenantSetting_AttributeValue, TenantSetting_Status) SELECT Membership_TenantID, @attribute, Membership_Password, 1 FROM Membership WHERE Membership_UserName = @name AND Membership_TenantID = @tenant AND NOT EXISTS (SELECT 1 FROM TenantSetting WHERE TenantSetting_TenantID = @tenant AND TenantSetting_AttributeID = @attribute)", connection);
                insert.Parameters.AddWithValue("@attribute", "WCFSharedKey");
                insert.Parameters.AddWithValue("@name", "admin");
                insert.Parameters.AddWithValue("@tenant", AdminTenant);
                insert.ExecuteNonQuery();
            }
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

            var wrongKey = client.SendAsync(WithCredentials(new HttpRequestMessage(HttpMethod.Delete, DeleteSetting), "admin", "not-the-key")).Result;
            Assert.Equal(HttpStatusCode.Unauthorized, wrongKey.StatusCode);
            Assert.StartsWith("Logon failed.", wrongKey.ReasonPhrase);
        }

        /// <summary>
        /// With the tenant's shared key the module goes on to the membership, whose DAL the licence
        /// manager stand-in refuses: the WebInvoke call, and the SOAP call whose inspector meters it,
        /// end in the licence's refusal before they reach the service.
        /// </summary>
        [Fact]
        public void CallsWithTheSharedKeyAreRefusedByTheLicence()
        {
            var webInvoke = client.SendAsync(WithCredentials(new HttpRequestMessage(HttpMethod.Delete, DeleteSetting), "admin", "Admin@123")).Result;
            Assert.Equal(HttpStatusCode.InternalServerError, webInvoke.StatusCode);
            Assert.Contains("LicenseException", webInvoke.Content.ReadAsStringAsync().Result);

            var soap = new HttpRequestMessage(HttpMethod.Post, "UserSettingsService.svc/soap")
            {
                Content = new StringContent("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><GetUserSettings xmlns=\"http://tempuri.org/\"><userId>42</userId></GetUserSettings></s:Body></s:Envelope>", Encoding.UTF8, "text/xml"),
            };
            soap.Headers.Add("SOAPAction", "\"http://tempuri.org/IUserSettingsService/GetUserSettings\"");
            var metered = client.SendAsync(WithCredentials(soap, "admin", "Admin@123")).Result;
            Assert.Contains("LicenseException", metered.Content.ReadAsStringAsync().Result);
        }

        private static HttpRequestMessage WithCredentials(HttpRequestMessage request, string user, string key)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(Encoding.GetEncoding("iso-8859-1").GetBytes(AdminTenant + "/" + user + ":" + key)));
            return request;
        }
    }
}

using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using NorbeVex.Library;

namespace NorbeVexWebClient.Services
{
    /// <summary>
    /// Signs the web client's administrative calls to the authorization server with the product
    /// admin's Basic credentials: base64 of "tenant id/user name:api key", the form the server's
    /// admin authorization reads (ProductAdminTenantId, ProductAdminUserName and
    /// ProductAdminWCFApiKey settings).
    /// </summary>
    public static class AdminAuthenticationExtensions
    {
        private static AuthenticationHeaderValue AdminHeader()
        {
            string credentials = string.Format("{0}/{1}:{2}", ProductAdminConstants.ProductAdminTenantId,
                ConfigurationManager.AppSettings["ProductAdminUserName"], ConfigurationManager.AppSettings["ProductAdminWCFApiKey"]);
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
        }

        public static void SetAdminAuthenticationHeaders(this HttpClient client)
        {
            client.DefaultRequestHeaders.Authorization = AdminHeader();
        }

        public static void SetAdminAuthHeadersForClient(this HttpRequestMessage request)
        {
            request.Headers.Authorization = AdminHeader();
        }
    }
}

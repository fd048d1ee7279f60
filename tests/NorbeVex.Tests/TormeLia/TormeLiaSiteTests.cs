using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xunit;

namespace NorbeVex.Tests.TormeLia
{
    /// <summary>
    /// The web application through its running site: sign-in, and the REST API's authentication
    /// handler. The licence manager stand-in refuses every licence, so sign-in ends at its refusal.
    /// The handler's 401 answers pass the sign-in cookie middleware, which turns them into its
    /// redirect to Account/Logon with the handler's reason as the body.
    /// </summary>
    public class TormeLiaSiteTests : IClassFixture<TormeLiaSite>
    {
        private readonly HttpClient client;

        public TormeLiaSiteTests(TormeLiaSite site)
        {
            client = site.Client;
        }

        private static string Body(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void Home_sends_an_unsigned_user_to_sign_in()
        {
            var response = client.GetAsync("").Result;

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/Account/Logon", response.Headers.Location.AbsolutePath);
        }

        /// <summary>
        /// A delete answers its screen's form (POST), which goes to sign-in as every screen does, and
        /// no link or image (GET): that finds no action.
        /// </summary>
        [Fact]
        public void Deletes_answer_a_post_only()
        {
            foreach (var path in new[] { "TableSources/DeleteSource?sourceId=s1", "DataScopeRoles/DeactivateRole?roleId=r1" })
            {
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(path).Result.StatusCode);
                Assert.Equal("/Account/Logon", client.PostAsync(path, new StringContent("")).Result.Headers.Location.AbsolutePath);
            }
        }

        /// <summary>
        /// The sign-in form's post reaches its action (no module of the site asks for Basic
        /// credentials) and ends at the licence refusal.
        /// </summary>
        [Fact]
        public void Sign_in_reaches_the_licence_refusal()
        {
            var response = client.PostAsync("Account/LogOn", new StringContent("CompanyCode=productadmin&UserName=admin&Password=Admin@123", Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("LicenseException", Body(response));
        }

        /// <summary>
        /// The account controller asks for no sign-in: the password change form opens as a page
        /// of the site (its master, the default theme's stylesheet).
        /// </summary>
        [Fact]
        public void Password_change_form_opens_without_sign_in()
        {
            var response = client.GetAsync("Account/ChangePassword").Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("action=\"/Account/ChangePassword\"", Body(response));
        }

        /// <summary>
        /// An anonymous self-registration page signs in the self-registration service user
        /// (TenantSelfRegisterModule) instead of redirecting to sign-in; looking the user up ends at
        /// the licence refusal.
        /// </summary>
        [Fact]
        public void Self_registration_page_signs_in_its_service_user_without_sign_in()
        {
            var response = client.GetAsync("TenantSelfRegistration/Index").Result;

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("RoboUserLogin", Body(response));
            Assert.Contains("LicenseException", Body(response));
        }

        private static void AssertRefused(HttpResponseMessage response, string reason)
        {
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/Account/Logon", response.Headers.Location.AbsolutePath);
            Assert.Contains(reason, Body(response));
        }

        [Fact]
        public void Api_without_a_token_is_asked_for_basic_credentials()
        {
            AssertRefused(client.GetAsync("api/Tenants/get_tenant_info").Result, "Set Basic Authorization header");
        }

        [Fact]
        public void Api_refuses_bad_tokens_and_unknown_tenants()
        {
            var malformed = new HttpRequestMessage(HttpMethod.Get, "api/Packages/get_all_packages");
            malformed.Headers.Authorization = new AuthenticationHeaderValue("Basic", "!!!notbase64");
            var badCookie = new HttpRequestMessage(HttpMethod.Get, "api/Pickuplists/get_pickup_lists");
            badCookie.Headers.Add("Cookie", "ApiAuthToken=forged");
            var unknownTenant = new HttpRequestMessage(HttpMethod.Get, "api/tenantLicenses/get_tenant_license");
            unknownTenant.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(Guid.NewGuid() + "/admin:key")));

            var malformedResponse = client.SendAsync(malformed).Result;
            var badCookieResponse = client.SendAsync(badCookie).Result;
            var unknownTenantResponse = client.SendAsync(unknownTenant).Result;

            Assert.Equal(HttpStatusCode.BadRequest, malformedResponse.StatusCode);
            Assert.Contains("Invalid Authorization header", Body(malformedResponse));
            AssertRefused(badCookieResponse, "Invalid ApiAuthToken cookie");
            AssertRefused(unknownTenantResponse, "Authentication failed");
        }

        /// <summary>
        /// The password of a Basic call is the tenant's API key: the admin tenant's (base data) passes
        /// the key check, and the user lookup behind it ends at the licence refusal. The admin's own
        /// password is refused: the cookie middleware's redirect takes the client to sign-in.
        /// </summary>
        [Fact]
        public void Sdk_client_with_the_admin_credentials_ends_at_the_licence_refusal()
        {
            Func<string, Exception> call = key =>
            {
                using (var settings = new NorbeVex.RestApiSDK.TenantSettingsClient(client.BaseAddress + "api/tenantsettings/",
                           "b590cd25-3093-df11-8deb-001ec9dab123/admin", key))
                {
                    return Assert.ThrowsAny<Exception>(() => settings.GetTenantSetting());
                }
            };

            var rightKey = call("7d3f9a2c-5b1e-4c8d-a6f0-2e9b4d1c8a53");
            var wrongKey = call("Admin@123");

            Assert.Contains("LicenseException", rightKey.Message);
            Assert.Contains("ValidateWCFUser", rightKey.Message);
            Assert.Contains("AccountController.LogOn", wrongKey.Message);
        }
    }
}

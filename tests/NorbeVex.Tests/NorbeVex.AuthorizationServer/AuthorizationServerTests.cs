/*
 * Drives the running authorization server over HTTP through the HttpClient of a shared
 * AuthServerSite, which xUnit creates once for the class and passes to every test. Most tests
 * first register a new client through AddClient and use the returned id in later requests. The
 * server is shared, but each test works with its own clients. Every call blocks on .Result. The
 * assertions check status codes, Location headers and the text the server sends back. The
 * authorization request and the sign-in are expected to stop with a 500 carrying the licence
 * message.
 */
using System;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NorbeVex.Tests.AuthorizationServer
{
    /// <summary>
    /// The authorization server's jobs through the running server (run-authserver.sh): client
    /// management, cache refresh, metadata, user info, the authorization endpoint and the form
    /// sign-in, which a registered client's request and the product admin's sign-in take as far as
    /// the licence check (the licence manager stand-in refuses).
    /// </summary>
    public class AuthorizationServerTests : IClassFixture<AuthServerSite>
    {
        private readonly HttpClient client;
        private readonly AuthServerSite site;

        public AuthorizationServerTests(AuthServerSite site)
        {
            this.site = site;
            // Requests use relative paths, so this client must already carry the server's base
            // address.
            client = site.Client;
        }

        /// <summary>
        /// A web client of a tenant of its own: a tenant keeps one client of each application and
        /// client type.
        /// </summary>
        private string AddClient(string redirectUri)
        {
            // A new TenantId Guid on each call means the one-client-per-type limit of a tenant is
            // never hit, however often tests register clients. Name and URI are random too.
            var body = new JObject
            {
                ["TenantId"] = Guid.NewGuid(), ["Name"] = "Test client " + Guid.NewGuid().ToString("N"), ["Secret"] = "s3cret",
                ["Uri"] = "http://127.0.0.1:18080/" + Guid.NewGuid().ToString("N"), ["ApplicationTypes"] = "InternalWeb", ["ClientType"] = "Web",
                ["Flows"] = "Code", ["RedirectUris"] = redirectUri, ["ScopeRestrictions"] = "all", ["SigningKeyType"] = "Default",
                ["AccessTokenType"] = "JWT", ["AccessTokenLifetime"] = 3600, ["AuthorizationCodeLifetime"] = 300, ["IdentityTokenLifetime"] = 3600,
                ["RefreshTokenLifetime"] = 3600, ["CreatedBy"] = Guid.NewGuid(), ["CreatedOn"] = DateTime.UtcNow, ["Status"] = true
            };
            // The client is registered with a PUT whose body is this object's JSON text.
            var response = client.PutAsync("clients/add", new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
            var answer = response.Content.ReadAsStringAsync().Result;
            // On any status other than 200, the answer text becomes the failure message.
            Assert.True(response.StatusCode == HttpStatusCode.OK, answer);
            // The new client's id comes back in the answer's "value" property.
            return (string)JObject.Parse(answer)["value"];
        }

        [Fact]
        public void A_client_is_registered_read_back_found_by_its_tenant_and_deactivated()
        {
            var redirectUri = "http://127.0.0.1:18080/" + Guid.NewGuid().ToString("N") + "/Account/AuthorizationCallBack";
            var id = AddClient(redirectUri);

            var stored = JObject.Parse(client.GetStringAsync("clients/get/" + id).Result);
            Assert.Equal(id, (string)stored["Id"]);
            Assert.Contains(redirectUri, (string)stored["RedirectUris"]);
            // Reading the client back returns the secret exactly as it was sent.
            Assert.Equal("s3cret", (string)stored["Secret"]);

            // The search body is written by hand. Its TenantId comes from the stored record, and
            // that tenant holds only this client, so Single succeeds.
            var search = new StringContent("{\"TenantId\":\"" + stored["TenantId"] + "\",\"Status\":true}", Encoding.UTF8, "application/json");
            var found = JArray.Parse(client.PostAsync("clients/clients", search).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal(id, (string)found.Single()["Id"]);

            var deleted = client.DeleteAsync("clients/delete/" + id).Result;
            Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
            // Deactivating answers "1" in value for the one client it changed.
            Assert.Equal("1", (string)JObject.Parse(deleted.Content.ReadAsStringAsync().Result)["value"]);
        }

        [Fact]
        public void The_caches_are_refreshed()
        {
            foreach (var path in new[] { "cache/clearobjectcache", "cache/clearresourcecache", "cache/clearstaticresourcecache", "cache/clearapplicationsettings" })
            {
                // Each of the four cache endpoints must answer a plain GET with 200.
                Assert.Equal(HttpStatusCode.OK, client.GetAsync(path).Result.StatusCode);
            }
        }

        [Fact]
        public void An_authorization_request_of_a_registered_client_ends_at_the_licence_check()
        {
            var redirectUri = "http://127.0.0.1:18080/" + Guid.NewGuid().ToString("N") + "/Account/AuthorizationCallBack";
            var id = AddClient(redirectUri);

            // company_code productadmin takes the request past the client checks. The redirect URI
            // is escaped so it travels as one query value.
            var response = client.GetAsync("authorize?response_type=code&scope=all&state=s1&company_code=productadmin&client_id=" + id
                + "&redirect_uri=" + Uri.EscapeDataString(redirectUri)).Result;

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("No valid licence", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void A_login_form_without_its_state_token_is_shown_again_and_with_it_the_sign_in_ends_at_the_licence_check()
        {
            // This first post has no State and no CompanyCode, so the server shows the form again
            // with "Request stale." and a new state embedded in the page.
            var stale = client.PostAsync("Authentication/locallogin", Form("UserName=admin&Password=Admin%40123")).Result;
            var page = stale.Content.ReadAsStringAsync().Result;
            Assert.Equal(HttpStatusCode.OK, stale.StatusCode);
            Assert.Contains("Request stale.", page);
            // Pulls the state token out of the JSON in the page; an empty group means the pattern
            // found nothing.
            var state = System.Text.RegularExpressions.Regex.Match(page, "\"State\":\"([^\"]+)\"").Groups[1].Value;
            Assert.NotEmpty(state);

            // The second post sends that state back with the company code and credentials, and
            // only then reaches the licence check.
            var signIn = client.PostAsync("Authentication/locallogin", Form("CompanyCode=productadmin&State=" + state + "&UserName=admin&Password=Admin%40123")).Result;
            Assert.Equal(HttpStatusCode.InternalServerError, signIn.StatusCode);
            Assert.Contains("No valid licence", signIn.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void User_info_answers_a_token_signed_with_the_servers_certificate_and_refuses_a_forged_one()
        {
            var id = AddClient("http://127.0.0.1:18080/" + Guid.NewGuid().ToString("N") + "/Account/AuthorizationCallBack");
            var stored = JObject.Parse(client.GetStringAsync("clients/get/" + id).Result);
            var userId = Guid.NewGuid().ToString();
            var handler = new JwtSecurityTokenHandler();
            // Builds a token the way the server would. Its audience is id~type~application types
            // taken from the stored client. It carries sub, client_id and scope claims, lasts five
            // minutes, and is signed with the pfx that run-authserver.sh made.
            var token = handler.WriteToken(handler.CreateToken("http://127.0.0.1:8081/", id + "~" + stored["ClientType"] + "~" + stored["ApplicationTypes"],
                new ClaimsIdentity(new[] { new Claim("sub", userId), new Claim("client_id", id), new Claim("scope", "all") }), DateTime.UtcNow, DateTime.UtcNow.AddMinutes(5),
                new X509SigningCredentials(new X509Certificate2(File.ReadAllBytes(site.SigningCertificatePath), "authserver-signing"))));

            var profile = UserInfo(id, token);
            Assert.Equal(HttpStatusCode.OK, profile.StatusCode);
            // user_info is expected to echo the token's sub claim as user_id.
            Assert.Equal(userId, (string)JObject.Parse(profile.Content.ReadAsStringAsync().Result)["user_id"]);

            var parts = token.Split('.');
            // Keeps header and signature but swaps in a new base64url payload: padding trimmed,
            // then + and / turned into - and _. Only the signature check can reject it.
            var forged = parts[0] + "." + Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"sub\":\"someone-else\",\"client_id\":\"" + id + "\"}")).TrimEnd('=').Replace('+', '-').Replace('/', '_') + "." + parts[2];
            var refused = UserInfo(id, forged);
            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            Assert.Equal("Security token validation failed.", refused.Content.ReadAsStringAsync().Result);

            // Without a token the caller is challenged.
            Assert.Equal(HttpStatusCode.Unauthorized, client.GetAsync("api/userinfo?client_id=" + id).Result.StatusCode);
        }

        [Fact]
        public void A_password_reset_is_refused_without_its_security_question_instead_of_signing_in()
        {
            var reset = client.PostAsync("Authentication/ForgotPassword", Form("UserName=admin&SecurityAnswer=blue")).Result;

            // Only the page text is checked, so any status code passes as long as the
            // authentication error appears.
            Assert.Contains("User authentication information is invalid.", reset.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Logout_returns_with_its_status_only_to_an_address_of_the_client()
        {
            var id = AddClient("http://127.0.0.1:18080/" + Guid.NewGuid().ToString("N") + "/Account/AuthorizationCallBack");

            // The client's URI and redirect URIs sit on this host and port, so its root counts as
            // a client address and gets the logout status added to its query.
            var back = client.GetAsync("api/Authentication/LogOut?client_id=" + id + "&redirectUri=" + Uri.EscapeDataString("http://127.0.0.1:18080/")).Result;
            Assert.Equal("http://127.0.0.1:18080/?status=logoutsuccess", back.Headers.Location.ToString());

            var other = client.GetAsync("api/Authentication/LogOut?client_id=" + id + "&redirectUri=" + Uri.EscapeDataString("http://127.0.0.1:18090/")).Result;
            // A different port is not a client address, so there is no redirect, only the sign-out
            // page.
            Assert.Null(other.Headers.Location);
            Assert.Contains("Signed out", other.Content.ReadAsStringAsync().Result);
        }

        private HttpResponseMessage UserInfo(string clientId, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "api/userinfo?client_id=" + clientId);
            // The token travels as a Bearer Authorization header, and the client id travels in the
            // query.
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return client.SendAsync(request).Result;
        }

        private static StringContent Form(string fields)
        {
            // Sent as urlencoded form text; callers must encode the field values themselves.
            return new StringContent(fields, Encoding.UTF8, "application/x-www-form-urlencoded");
        }

        [Fact]
        public void The_metadata_lists_no_sign_in_providers_when_none_is_stored()
        {
            var response = client.GetAsync("meta/getproviders").Result;

            // With no providers stored, meta/getproviders answers 400 and a message, not an empty
            // list.
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("Auth type fetch failed", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Errors_unknown_client_unregistered_redirect_and_incomplete_registration()
        {
            // An unknown client is told so on the server's page, never sent to the redirect URI it named.
            var unknown = client.GetAsync("authorize?response_type=code&scope=all&state=s1&client_id=" + Guid.NewGuid()
                + "&redirect_uri=" + Uri.EscapeDataString("http://evil.example/cb")).Result;
            // Neither a redirect status nor a Location header: the redirect URI that the unknown
            // client named is never used.
            Assert.NotEqual(HttpStatusCode.Found, unknown.StatusCode);
            Assert.Null(unknown.Headers.Location);
            Assert.Contains("Client has not been registered", unknown.Content.ReadAsStringAsync().Result);

            // Reading a client that is not registered.
            var missing = client.GetAsync("clients/get/" + Guid.NewGuid()).Result;
            // An unregistered id gives 400 with the same message the authorization endpoint shows.
            Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
            Assert.Contains("Client has not been registered", missing.Content.ReadAsStringAsync().Result);

            // A registration without its signing key type is refused and stores nothing.
            var body = new StringContent("{\"Name\":\"x\",\"Secret\":\"y\",\"RedirectUris\":\"http://127.0.0.1/cb\"}", Encoding.UTF8, "application/json");
            // The body leaves out SigningKeyType and most other fields; the test asks only for a
            // status other than 200.
            Assert.NotEqual(HttpStatusCode.OK, client.PutAsync("clients/add", body).Result.StatusCode);
        }
    }
}

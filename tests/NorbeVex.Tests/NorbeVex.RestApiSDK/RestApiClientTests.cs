/*
 * Tests the REST SDK clients against a local TinyHttpServer. Each test sets the server's Reply
 * delegate to choose the status and body for each request. It then calls the clients and checks
 * either what they return or throw, or the request the server recorded last. Clients are rooted at
 * Api(area), so every call goes to the same server under a per-area path.
 */
namespace NorbeVex.Tests.RestApiSDK
{
    using System;
    using System.Collections.Generic;
    using NorbeVex.RestApiSDK;
    using NorbeVex.RestApiSDK.DomainModels;
    using Newtonsoft.Json.Linq;
    using Xunit;

    /// <summary>
    /// xUnit creates a new instance of this class for each test and calls Dispose after it, so each
    /// test gets its own server, port and request list.
    /// </summary>
    public class RestApiClientTests : IDisposable
    {
        private readonly TinyHttpServer server = new TinyHttpServer();

        private string Api(string area) { return server.BaseUrl + "api/" + area + "/"; }

        public void Dispose() { server.Dispose(); }

        [Fact]
        public void FailedStatusesBecomeExceptionsWithTheBodyOrNullOn404()
        {
            // Any URL containing get_tenant_info gets a 500; every other request gets a 404 whose
            // body is "missing".
            server.Reply = r => r.Url.Contains("get_tenant_info") ? Tuple.Create(500, "tenant store down") : Tuple.Create(404, "missing");

            using (var tenants = new TenantsClient(Api("tenants")))
            using (var packages = new PackagesClient(Api("packages")))
            using (var users = new UserDetailsClient(Api("users")))
            {
                // Assert.Throws<Exception> matches only the exact type System.Exception, so the
                // client must throw that type with the response body as its message.
                Assert.Equal("tenant store down", Assert.Throws<Exception>(() => tenants.GetTenantInfo()).Message);

                // 404 means "no such thing" only where the client says so.
                Assert.Null(tenants.GetTenant(Guid.NewGuid()));
                Assert.Null(packages.GetPackage(Guid.NewGuid()));
                // The same 404 makes GetTenantDetailsByFriendlyCode throw with the body as the
                // message, and ActivateUser throw with its own fixed text instead.
                Assert.Equal("missing", Assert.Throws<Exception>(() => tenants.GetTenantDetailsByFriendlyCode("acme")).Message);
                Assert.Equal("user not found or already in active state", Assert.Throws<Exception>(() => users.ActivateUser(Guid.NewGuid())).Message);
            }
        }

        [Fact]
        public void CallsThatNeedOneExactStatusRejectOtherSuccesses()
        {
            // The lambda captures this local, so each later assignment changes the status of every
            // following reply.
            var status = 200;
            // The server echoes a non-empty request body back, so AddCustomData receives its own
            // DTO; bodiless calls get the JSON string "done".
            server.Reply = r => Tuple.Create(status, r.Body.Length > 0 ? r.Body : "\"done\"");
            var data = new CustomDataDTO { entity_id = "Order", ref_id = "7", data = new[] { new FieldDataDTO { field_id = "f", value = "v" } } };

            using (var metadata = new EntityMetadatasClient(Api("entitymetadatas")))
            using (var notifications = new NotificationsClient(Api("notifications")))
            using (var events = new EventsClient(Api("events")))
            using (var licenses = new TenantLicensesClient(Api("tenantlicenses")))
            {
                // With 200, each of these five calls throws because it accepts only one particular
                // success status. PutTenantLicense accepts 200.
                Assert.Throws<Exception>(() => metadata.AddCustomData(data));
                Assert.Throws<Exception>(() => metadata.DeleteCustomData("7", "Order"));
                Assert.Throws<Exception>(() => notifications.SendEmail(new EmailDTO { to = "a@b.c" }));
                Assert.Throws<Exception>(() => events.RegisterEvent(new EventDTO()));
                Assert.Throws<Exception>(() => licenses.ActivateTenantLicense());
                licenses.PutTenantLicense(new TenantLicenseDTO());

                // AddCustomData and RegisterEvent need 201. AddCustomData parses the echoed body,
                // so data[0].value comes back as "v".
                status = 201;
                Assert.Equal("v", metadata.AddCustomData(data).data[0].value);
                events.RegisterEvent(new EventDTO());

                // SendEmail accepts 202, and DeleteCustomData and ActivateTenantLicense accept
                // 204.
                status = 202;
                notifications.SendEmail(new EmailDTO { to = "a@b.c" });

                status = 204;
                metadata.DeleteCustomData("7", "Order");
                licenses.ActivateTenantLicense();
            }
        }

        [Fact]
        public void RequestsCarryCredentialsQueryAndBody()
        {
            var tenant = Guid.NewGuid();
            // DELETE requests get 204 and the rest get 200. check_access URLs answer the JSON
            // string "True", which CheckUrlAccess turns into true; other calls get "null".
            server.Reply = r => Tuple.Create(r.Method == "DELETE" ? 204 : 200, r.Url.Contains("check_access") ? "\"True\"" : "null");

            using (var metadata = new EntityMetadatasClient(Api("entitymetadatas"), "a", "b"))
            {
                metadata.GetCustomData("r 1&x", "Order", tenant);
                // The two extra constructor arguments become a Basic Authorization header, and
                // every request asks for JSON.
                Assert.Equal("Basic YTpi", server.Last.Authorization);
                Assert.Equal("application/json", server.Last.Accept);
                // The query order is entity_id, ref_id, tenant_id, and ref_id is form-encoded: "r
                // 1&x" becomes r+1%26x.
                Assert.Equal("/api/entitymetadatas/get_custom_data?entity_id=Order&ref_id=r+1%26x&tenant_id=" + tenant, server.Last.Url);
            }

            using (var settings = new TenantSettingsClient(Api("tenantsettings"), "a", ""))
            {
                settings.DeleteTenantSetting("Theme", tenant);
                // With an empty second credential, no Authorization header is sent at all.
                Assert.Null(server.Last.Authorization);
                Assert.Equal("DELETE", server.Last.Method);
                Assert.Equal("/api/tenantsettings/delete_tenant_setting?a=1&tenant_id=" + tenant + "&attribute_id=Theme", server.Last.Url);
            }

            using (var registration = new TenantRegistrationClient(Api("tenantregistration")))
            {
                registration.GetPackagesForSelfRegistration(tenant, BillingFrequency.Quarterly);
                // The BillingFrequency enum goes into the query by its name, not its number.
                Assert.EndsWith("&frequency=Quarterly", server.Last.Url);
            }

            using (var acl = new AclClient(Api("acl")))
            {
                Assert.True(acl.CheckUrlAccess("/Tenant/Edit", "UI"));
                // The resource path is percent-encoded, so each "/" is sent as %2f.
                Assert.Equal("/api/acl/check_access_for_resource?resource=%2fTenant%2fEdit&resource_type=UI", server.Last.Url);

                var user = Guid.NewGuid();
                acl.DeleteUserRoles(user, new[] { "Admin" }, tenant);
                // DeleteUserRoles sends its arguments as a JSON POST body with the fields user_id,
                // role_ids (an array) and tenant_id.
                var body = JObject.Parse(server.Last.Body);
                Assert.Equal("POST", server.Last.Method);
                Assert.Equal(user, (Guid)body["user_id"]);
                Assert.Equal("Admin", (string)body["role_ids"][0]);
                Assert.Equal(tenant, (Guid)body["tenant_id"]);
            }
        }
    }
}

/*
 * Sends requests through the OWIN bridge into three pipelines, each built from a Startup class and
 * ending in Report. Report writes the resulting user name and any Privileges environment entry
 * into the X-User and X-Privileges response headers. The services that the Cello middlewares call
 * are RecordingService proxies registered in ServiceLocator. Each test registers them with their
 * Results before building its pipeline, then reads their Calls to see what the middleware asked.
 * The xUnit collection attribute keeps these tests from running in parallel with the other tests
 * of "Configured services", which share those global registrations.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Owin;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.DataHandler;
using Microsoft.Owin.Security.DataProtection;
using Microsoft.Owin.Security.OAuth;
using NorbeVex.Library.Encryption;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Security.Extensions;
using NorbeVex.Security.Options.BasicAuthentication;
using NorbeVex.Security.Options.BearerAuthentication;
using NorbeVex.Security.Options.CookieAuthentication;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.ServiceContracts.LicenseManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Tests.Owin;
using NorbeVex.Tests.ServiceProxies;
using global::Owin;
using Xunit;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace NorbeVex.Tests.Security
{
    /// <summary>Requests through the OWIN bridge into pipelines that use 033's bearer, basic and cookie middlewares, the services they ask answered by recording services.</summary>
    [Collection("Configured services")]
    public class SecurityMiddlewareTests
    {
        /// <summary>
        /// The signed-in cookie identity carries its tenant under this claim type. The privilege
        /// lookup is later called with that tenant, "T1".
        /// </summary>
        private const string TenantIdClaim = "http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid";

        /// <summary>
        /// Shared by BearerStartup and the bearer test, so a token protected by the test can be
        /// unprotected by the middleware with the same data protector.
        /// </summary>
        public static readonly OAuthBearerAuthenticationOptions Bearer = new OAuthBearerAuthenticationOptions
        {
            AccessTokenFormat = new TicketDataFormat(new DpapiDataProtectionProvider("NorbeVex.Tests.Security").Create("Access_Token"))
        };

        /// <summary>Writes what the pipeline made of the request: the user, and the privileges a Cello middleware put in the environment.</summary>
        private static void Report(IAppBuilder app)
        {
            // This is terminal: it never calls next, so nothing after it in the pipeline runs.
            app.Use((context, next) =>
            {
                context.Response.Headers["X-User"] = context.Request.User?.Identity?.Name ?? "none";
                object privileges;
                // The header reads "none" when no middleware stored Privileges, for example when
                // authentication failed.
                context.Response.Headers["X-Privileges"] = context.Environment.TryGetValue("Privileges", out privileges) ? string.Join(",", (IEnumerable<string>)privileges) : "none";
                return Task.FromResult(0);
            });
        }

        public class CookieStartup
        {
            public void Configuration(IAppBuilder app)
            {
                // Cookie authentication runs first, so /signin can issue the cookie and later
                // requests arrive with the identity restored. The /signin branch ends there. The
                // Cello cookie middleware and Report run only for other paths.
                app.UseCookieAuthentication(new CookieAuthenticationOptions { AuthenticationType = "ApplicationCookie" });
                app.Map(new PathString("/signin"), signIn => signIn.Run(context =>
                {
                    context.Authentication.SignIn(new ClaimsIdentity(new[]
                    {
                        new Claim(ClaimTypes.Name, "ann"),
                        new Claim(TenantIdClaim, "T1"),
                        new Claim(ClaimTypes.Role, "GR$Admin,GR$Sales")
                    }, "ApplicationCookie"));
                    return Task.FromResult(0);
                }));
                app.UseCelloCookieAuthentication(new CelloCookieAuthenticationOptions());
                Report(app);
            }
        }

        public class BearerStartup
        {
            public void Configuration(IAppBuilder app)
            {
                // The standard bearer middleware unprotects the token first. The Cello bearer
                // middleware then uses the services registered by the test to look up privileges
                // for that identity.
                app.UseOAuthBearerAuthentication(Bearer);
                app.UseCelloBearerAuthentication(new CelloBearerAuthenticationOptions());
                Report(app);
            }
        }

        public class BasicStartup
        {
            public void Configuration(IAppBuilder app)
            {
                // Credentials are decoded with the UTF-8 code page and checked by the Cello
                // middleware itself. A refusal leaves status 401.
                app.UseCelloBasicAuthentication(new CelloBasicAuthenticationOptions { AuthenticationType = "Basic", CodePage = Encoding.UTF8.CodePage });
                Report(app);
            }
        }

        /// <summary>
        /// Both the begin and end stages are waited on synchronously, so headers written late, such
        /// as the Set-Cookie from sign-in, are in the response before it is returned. The header
        /// and value are optional.
        /// </summary>
        private static HttpResponseBase Send(AppFunc pipeline, string path, string header = null, string value = null)
        {
            var context = new FakeHttpContext(path, header, value);
            OwinHttpModule.BeginRequestAsync(context, pipeline).Wait();
            OwinHttpModule.EndRequestAsync(context).Wait();
            return context.Response;
        }

        /// <summary>
        /// Registers a privilege service whose GetPrivilegeNames answers the given names. It also
        /// registers a tenant settings service with no Results, so its calls get a null return.
        /// </summary>
        private static RecordingService<IPrivilegeService> PrivilegesOf(params string[] privileges)
        {
            var service = new RecordingService<IPrivilegeService>();
            service.Results["GetPrivilegeNames"] = new List<string>(privileges);
            new RecordingService<ITenantSettingsService>();
            return service;
        }

        [Fact]
        public void CookieTicketRoundTripsAndItsRolesBringTheTenantsPrivileges()
        {
            var privilegeService = PrivilegesOf("View_Tenant", "Edit_Tenant");
            // Each Startup is built under its own name.
            var pipeline = OwinHttpModule.Build(typeof(CookieStartup), "NorbeVex.Tests.Security.Cookie");

            // Only the name=value part before the first ";" of Set-Cookie is sent back as the
            // Cookie header.
            var cookie = Send(pipeline, "/signin").Headers["Set-Cookie"].Split(';')[0];
            var response = Send(pipeline, "/home", "Cookie", cookie);

            Assert.Equal("ann", response.Headers["X-User"]);
            Assert.Equal("View_Tenant,Edit_Tenant", response.Headers["X-Privileges"]);
            var call = Assert.Single(privilegeService.Calls);
            Assert.Equal("T1", call.GetArg(0));
            // The comma-joined role claim reaches the service split into two role ids.
            Assert.Equal(new[] { "GR$Admin", "GR$Sales" }, call.GetArg(1));

            // When the cookie ends in "A" the tail becomes "BBB", otherwise "AAA", so the last
            // character always changes. The ticket then fails to unprotect and the request stays
            // anonymous.
            var tampered = cookie.Substring(0, cookie.Length - 3) + (cookie.EndsWith("A") ? "BBB" : "AAA");
            response = Send(pipeline, "/home", "Cookie", tampered);
            Assert.Equal("none", response.Headers["X-User"]);
            Assert.Equal("none", response.Headers["X-Privileges"]);
        }

        [Fact]
        public void BearerTokenOfAKnownUserBringsThePrivilegesAndABadTokenNone()
        {
            // These answer the lookups the Cello bearer middleware makes: tenant id from tenant
            // code, user details for user id "U1" (the sub claim below), roles, and privileges.
            new RecordingService<ITenantService>().Results["GetTenantIdFromTenantCode"] = "T1";
            new RecordingService<IUserDetailsService>().Results["GetUserDetailsByUserId"] = new UserDetails
            {
                User = new User { UserId = "U1" },
                MembershipDetails = new MembershipDetails { UserName = "bob", TenantCode = "T1" }
            };
            new RecordingService<IRoleService>().Results["GetUserRolesForTenant"] = new[] { "GR$Admin" };
            PrivilegesOf("View_Tenant");
            var pipeline = OwinHttpModule.Build(typeof(BearerStartup), "NorbeVex.Tests.Security.Bearer");

            // The token expires an hour from now, so it is still valid while the test runs.
            var token = Bearer.AccessTokenFormat.Protect(new AuthenticationTicket(
                new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "bob"), new Claim("sub", "U1"), new Claim("company_code", "ACME") }, "Bearer"),
                new AuthenticationProperties { ExpiresUtc = DateTimeOffset.UtcNow.AddHours(1) }));

            var response = Send(pipeline, "/api/tenants", "Authorization", "Bearer " + token);
            Assert.Equal("bob", response.Headers["X-User"]);
            Assert.Equal("View_Tenant", response.Headers["X-Privileges"]);

            // Changing the last four characters makes the token unreadable, and the request passes
            // through with no user and no privileges.
            response = Send(pipeline, "/api/tenants", "Authorization", "Bearer " + token.Substring(0, token.Length - 4) + "abcd");
            Assert.Equal("none", response.Headers["X-User"]);
            Assert.Equal("none", response.Headers["X-Privileges"]);
        }

        [Fact]
        public void BasicCredentialsAreRefusedWhileTheTenantHasNoLicenceAndWhenMalformed()
        {
            // None of these services has Results, so the licence lookup for "T1" returns null and
            // the request is refused.
            var licences = new RecordingService<ILicenseService>();
            new RecordingService<IUserDetailsService>();
            new RecordingService<ITenantService>();
            new RecordingService<IRoleService>();
            PrivilegesOf("View_Tenant");
            var pipeline = OwinHttpModule.Build(typeof(BasicStartup), "NorbeVex.Tests.Security.Basic");

            // The Basic credential has the form tenant/user:key. The single licence call shows
            // that "T1" was taken from the part before the "/".
            var response = Send(pipeline, "/api/tenants", "Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("T1/bob:key")));
            Assert.Equal(401, response.StatusCode);
            Assert.Equal("none", response.Headers["X-User"]);
            Assert.Equal("T1", Assert.Single(licences.Calls).GetArg(0));

            // Without a ":" the credential cannot be split into a user and a key, and the request
            // is refused.
            response = Send(pipeline, "/api/tenants", "Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("bob-without-password")));
            Assert.Equal(401, response.StatusCode);
            Assert.Equal("none", response.Headers["X-User"]);

            // The value after "Basic " here is not Base64, so decoding fails and the answer is
            // 401.
            response = Send(pipeline, "/api/tenants", "Authorization", "Basic T1/bob:key");
            Assert.Equal(401, response.StatusCode);
        }

        /// <summary>The tenant's WCFSharedKey setting is stored encrypted: the caller's plain key signs the user in.</summary>
        [Fact]
        public void BasicCredentialsWithTheTenantsApiKeySignTheUserIn()
        {
            PrivilegesOf("View_Tenant");
            // Any non-null licence gets past the licence check that refused the earlier test.
            new RecordingService<ILicenseService>().Results["GetTenantLicense"] = new TenantLicense();
            new RecordingService<ITenantSettingsService>().Results["GetTenantSettings"] = new TenantSetting
            {
                Setting = new Settings { Attributes = new Dictionary<string, string> { { "WCFSharedKey", "encrypted-key" }, { "Language", "en-US" } } }
            };
            // The decrypted setting equals the key part of the credential below, which is the
            // comparison that lets bob in.
            new RecordingService<IPasswordEncrptionService>().Results["DecryptPassword"] = "key";
            new RecordingService<IUserDetailsService>().Results["GetUserDetailsByName"] = new UserDetails
            {
                User = new User { UserId = "U1" },
                MembershipDetails = new MembershipDetails { UserName = "bob", TenantCode = "T1" }
            };
            new RecordingService<IRoleService>().Results["GetUserRolesForTenant"] = new[] { "GR$Admin" };
            new RecordingService<ITenantService>().Results["GetTenantDetailsByTenantId"] = new Tenant { TenantDetails = new TenantDetails { TenantCodeString = "acme" } };
            var pipeline = OwinHttpModule.Build(typeof(BasicStartup), "NorbeVex.Tests.Security.Basic");

            // The same credential that was refused without a licence now gives 200 and the user
            // name.
            var response = Send(pipeline, "/api/tenants", "Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("T1/bob:key")));
            Assert.Equal(200, response.StatusCode);
            Assert.Equal("bob", response.Headers["X-User"]);
        }
    }
}

/*
 * Runs requests through OwinHttpModule into the pipeline that CookieStartup builds, checking
 * cookie sign-in, rejection of tampered cookies, the login redirect after a 401, and bearer
 * tokens. The pipeline is built once and shared by every test. The Bearer options are shared
 * between the pipeline and the test that issues tokens, so both use the same protection. Each
 * request follows the module's steps: begin request, then a status set in place of ASP.NET's
 * handler, then end request.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Owin;
using Microsoft.Owin.Host.SystemWeb;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.DataHandler;
using Microsoft.Owin.Security.DataProtection;
using Microsoft.Owin.Security.OAuth;
using global::Owin;
using Xunit;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace NorbeVex.Tests.Owin
{
    /// <summary>Requests run through the OWIN bridge into a startup's pipeline, as the web applications run them.</summary>
    public class OwinPipelineTests
    {
        /// <summary>
        /// Tokens are protected with DPAPI under the application name "NorbeVex.Tests" and the
        /// purpose "Access_Token". The pipeline and the token-issuing test must use this one
        /// instance.
        /// </summary>
        public static readonly OAuthBearerAuthenticationOptions Bearer = new OAuthBearerAuthenticationOptions
        {
            AccessTokenFormat = new TicketDataFormat(new DpapiDataProtectionProvider("NorbeVex.Tests").Create("Access_Token"))
        };

        public class CookieStartup
        {
            /// <summary>
            /// Order matters here. Cookie authentication comes first, so it sees every response.
            /// The /signin branch ends the request before later middleware runs. Bearer
            /// authentication can then set the user. The last step reports the user's name in
            /// X-User, or "none" when no named identity is present.
            /// </summary>
            public void Configuration(IAppBuilder app)
            {
                app.UseCookieAuthentication(new CookieAuthenticationOptions
                {
                    AuthenticationType = "ApplicationCookie",
                    LoginPath = new PathString("/Account/Logon")
                });
                app.Map(new PathString("/signin"), signIn => signIn.Run(context =>
                {
                    context.Authentication.SignIn(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "ann") }, "ApplicationCookie"));
                    return Task.FromResult(0);
                }));
                app.UseOAuthBearerAuthentication(Bearer);
                app.Use((context, next) =>
                {
                    context.Response.Headers["X-User"] = context.Request.User?.Identity?.Name ?? "none";
                    return next();
                });
            }
        }

        /// <summary>
        /// Built once for the whole class, so every request shares the same cookie protection and a
        /// cookie issued in one Send is read in the next.
        /// </summary>
        private static readonly AppFunc Pipeline = OwinHttpModule.Build(typeof(CookieStartup), "NorbeVex.Tests");

        /// <summary>Runs one request as the module does: into the pipeline, then ASP.NET (here a status code), then its end.</summary>
        private static HttpResponseBase Send(string path, string header = null, string value = null, int aspNetStatus = 200)
        {
            var context = new FakeHttpContext(path, header, value);
            // Blocks until the pipeline's begin-request work has finished.
            OwinHttpModule.BeginRequestAsync(context, Pipeline).Wait();
            // Only a status other than 200 is applied, so a normal request keeps whatever status
            // the pipeline set. End request then lets cookie authentication act on the final
            // status.
            context.Response.StatusCode = aspNetStatus == 200 ? context.Response.StatusCode : aspNetStatus;
            OwinHttpModule.EndRequestAsync(context).Wait();
            return context.Response;
        }

        [Fact]
        public void SignInCookieAuthenticatesLaterRequestsUnlessTampered()
        {
            var setCookie = Send("/signin").Headers["Set-Cookie"];
            Assert.StartsWith(".AspNet.ApplicationCookie=", setCookie);
            // Keeps only the name=value part before the first ';' and drops attributes such as the
            // path.
            var cookie = setCookie.Split(';')[0];

            Assert.Equal("ann", Send("/home", "Cookie", cookie).Headers["X-User"]);

            // Replaces the last three characters, choosing "BBB" when the cookie ends in "A" and
            // "AAA" otherwise, so the last character always changes. For example, …xyA becomes
            // …BBB.
            var tampered = cookie.Substring(0, cookie.Length - 3) + (cookie.EndsWith("A") ? "BBB" : "AAA");
            Assert.Equal("none", Send("/home", "Cookie", tampered).Headers["X-User"]);
        }

        [Fact]
        public void UnauthorizedRequestIsRedirectedToLoginAfterAspNetAnswered()
        {
            // The 401 stands in for ASP.NET refusing the request. Cookie authentication turns it
            // into a 302 to LoginPath, with "/reports" encoded into ReturnUrl as %2Freports.
            var response = Send("/reports", aspNetStatus: 401);

            Assert.Equal(302, response.StatusCode);
            Assert.Equal("http://localhost/Account/Logon?ReturnUrl=%2Freports", response.RedirectLocation);
        }

        [Fact]
        public void IssuedBearerTokenAuthenticatesButTamperedOrExpiredDoesNot()
        {
            // Issues a ticket for "bob" with the given expiry, using the same format the
            // pipeline's bearer middleware reads.
            Func<DateTimeOffset, string> issue = expires => Bearer.AccessTokenFormat.Protect(new AuthenticationTicket(
                new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "bob") }, "Bearer"),
                new AuthenticationProperties { ExpiresUtc = expires }));
            var token = issue(DateTimeOffset.UtcNow.AddHours(1));

            Assert.Equal("bob", Send("/api/x", "Authorization", "Bearer " + token).Headers["X-User"]);
            // A token whose last four characters are replaced, and a token that expired an hour
            // ago, both leave no user, so X-User is "none".
            Assert.Equal("none", Send("/api/x", "Authorization", "Bearer " + token.Substring(0, token.Length - 4) + "abcd").Headers["X-User"]);
            Assert.Equal("none", Send("/api/x", "Authorization", "Bearer " + issue(DateTimeOffset.UtcNow.AddHours(-1))).Headers["X-User"]);
        }
    }
}

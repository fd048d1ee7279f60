/*
 * Drives an OWIN pipeline built in memory: the generic OAuth2 middleware sits in front of a
 * terminal handler that issues a challenge, and a fake back-channel handler answers the token and
 * user-info endpoints. Send builds a bare OWIN environment for each request, runs the pipeline,
 * then replays the registered OnSendingHeaders callbacks, which is when the middleware writes its
 * redirects and cookies. The first test follows the challenge redirect, carries the state and the
 * correlation cookie back to the callback path, and checks the token request, the user-info call
 * and the resulting identity. The second shows that a tampered state or a missing correlation
 * cookie ends the sign-in before the back channel is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Builder;
using Microsoft.Owin.Security;
using NorbeVex.Owin.Security.GenericOAuth2Authentication;
using NorbeVex.Owin.Security.GenericOAuth2Authentication.Provider;
using global::Owin;
using Xunit;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace NorbeVex.Tests.OwinSecurity
{
    /// <summary>
    /// The sign-in of a web client against the authorization server through the generic OAuth2
    /// middleware, set up as the web client's Startup sets it up; the server's back channel answers
    /// from memory.
    /// </summary>
    public class GenericOAuth2AuthenticationTests
    {
        private sealed class AuthServerBackchannel : HttpMessageHandler
        {
            public readonly List<string> Requests = new List<string>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var body = request.Content == null ? "" : await request.Content.ReadAsStringAsync();
                // Each call is logged as method, URI, Authorization header and body, and the
                // assertions search these strings with Contains and StartsWith.
                Requests.Add(request.Method + " " + request.RequestUri + " " + request.Headers.Authorization + " " + body);
                // Only the path picks the answer: /api/token gets the bearer token at-1, and any
                // other path gets the user-info JSON whose user_id, user_name and user_roles
                // become the claims checked later.
                var json = request.RequestUri.AbsolutePath == "/api/token"
                    ? "{\"access_token\":\"at-1\",\"token_type\":\"bearer\",\"expires_in\":3600}"
                    : "{\"user_id\":\"u-7\",\"user_name\":\"ann\",\"user_email\":\"ann@contoso.com\",\"user_roles\":\"Admin,User\",\"client_id\":\"c-1\",\"scopes\":\"all\"}";
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            }
        }

        private readonly AuthServerBackchannel _backchannel = new AuthServerBackchannel();
        private readonly AppFunc _pipeline;

        public GenericOAuth2AuthenticationTests()
        {
            var app = new AppBuilder();
            app.Properties["host.AppName"] = "NorbeVex.Tests";
            // The provider's claims callback adds a loggedinuserroles claim from context.Role,
            // which the first test finds holding the user_roles value Admin,User.
            app.UseGenericOAuth2Authentication(new GenericOAuth2AuthenticationOptions("CelloAuth")
            {
                SignInAsAuthenticationType = "ExternalCookie",
                AuthorizationEndpointUri = "http://auth.local/authorize",
                TokenEndpointUri = "http://auth.local/api/token",
                UserInfoEndpointUri = "http://auth.local/api/userinfo",
                ClientId = "default-client",
                ClientSecret = "s3cret",
                Scope = new List<string> { "all" },
                BackchannelHttpHandler = _backchannel,
                Provider = new GenericOAuth2AuthenticationProvider
                {
                    InitRequestFromAuthenticationProperties = endpoint => true,
                    OnMapContextToClaims = async context => new List<Claim> { new Claim("loggedinuserroles", context.Role) }
                }
            });
            app.Run(context =>
            {
                // The web client's log-on action: a challenge carrying the client id, then 401.
                var properties = new AuthenticationProperties { RedirectUri = "http://client.local/home" };
                // This client_id entry, not the options' default-client, is what the assertions
                // find in the authorize URL, the token request and the user-info query.
                properties.Dictionary.Add("client_id", "c-1");
                context.Authentication.Challenge(properties, "CelloAuth");
                context.Response.StatusCode = 401;
                return Task.FromResult(0);
            });
            _pipeline = (AppFunc)app.Build(typeof(AppFunc));
        }

        /// <summary>
        /// Each call starts a fresh environment. The only state carried between requests is the
        /// cookie string passed in and the back channel's request log.
        /// </summary>
        private IOwinContext Send(string path, string query = "", string cookie = null)
        {
            var sendingHeaders = new List<Tuple<Action<object>, object>>();
            var context = new OwinContext();
            // Registrations are captured instead of run at once. Without replaying them after the
            // pipeline finishes, no 302, Location or Set-Cookie would reach the response.
            context.Environment["server.OnSendingHeaders"] = new Action<Action<object>, object>((callback, state) => sendingHeaders.Add(Tuple.Create(callback, state)));
            context.Environment["owin.CallCancelled"] = CancellationToken.None;
            context.Request.Method = "GET";
            context.Request.Scheme = "http";
            context.Request.Host = new HostString("client.local");
            context.Request.PathBase = PathString.Empty;
            context.Request.Path = new PathString(path);
            context.Request.QueryString = new QueryString(query);
            // A writable body is supplied because the bare environment has none.
            context.Response.Body = new MemoryStream();
            if (cookie != null)
            {
                context.Request.Headers["Cookie"] = cookie;
            }
            _pipeline(context.Environment).Wait();
            // Callbacks run last-registered first.
            foreach (var callback in Enumerable.Reverse(sendingHeaders))
            {
                callback.Item1(callback.Item2);
            }
            return context;
        }

        /// <summary>
        /// Returns the unescaped value of one query parameter, or null when the name is absent; for
        /// ?scope=all&amp;state=x, the name scope gives all. SingleOrDefault throws if the name
        /// appears twice.
        /// </summary>
        private static string QueryValue(string uri, string name)
        {
            return new Uri(uri).Query.TrimStart('?').Split('&').Select(p => p.Split('='))
                .Where(p => p[0] == name).Select(p => Uri.UnescapeDataString(p[1])).SingleOrDefault();
        }

        [Fact]
        public void ChallengeRedirectsToAuthorizeAndCallbackSignsTheUserIn()
        {
            var challenge = Send("/Account/LogOn");

            Assert.Equal(302, challenge.Response.StatusCode);
            var authorize = challenge.Response.Headers["Location"];
            Assert.StartsWith("http://auth.local/authorize?", authorize);
            Assert.Equal("code", QueryValue(authorize, "response_type"));
            Assert.Equal("c-1", QueryValue(authorize, "client_id"));
            Assert.Equal("http://client.local/signin-genericoauth2", QueryValue(authorize, "redirect_uri"));
            Assert.Equal("all", QueryValue(authorize, "scope"));
            // Only the part before the first semicolon is kept, the name=value pair the callback
            // request must send back as its Cookie header.
            var correlation = challenge.Response.Headers["Set-Cookie"].Split(';')[0];

            // The callback path signin-genericoauth2 is the redirect_uri asserted above, and the
            // state is passed back exactly as the authorize URL carried it.
            var callback = Send("/signin-genericoauth2", "code=abc&state=" + Uri.EscapeDataString(QueryValue(authorize, "state")), correlation);

            Assert.Equal(302, callback.Response.StatusCode);
            Assert.Equal("http://client.local/home", callback.Response.Headers["Location"]);
            // The first back-channel call is the token request, posting the code with the
            // challenge's client_id and the configured secret.
            Assert.Contains("grant_type=authorization_code&code=abc", _backchannel.Requests[0]);
            Assert.Contains("client_id=c-1&client_secret=s3cret", _backchannel.Requests[0]);
            // The second is the user-info GET, carrying the client id in its query and the access
            // token at-1 as a bearer header.
            Assert.StartsWith("GET http://auth.local/api/userinfo?client_id=c-1 Bearer at-1", _backchannel.Requests[1]);

            // The signed-in identity is read from the response grant, and its authentication type
            // is the SignInAsAuthenticationType from the options.
            var identity = callback.Authentication.AuthenticationResponseGrant.Identity;
            Assert.Equal("ExternalCookie", identity.AuthenticationType);
            Assert.Equal("u-7", identity.FindFirst(ClaimTypes.NameIdentifier).Value);
            Assert.Equal("ann", identity.Name);
            Assert.Equal("Admin,User", identity.FindFirst("loggedinuserroles").Value);
        }

        [Fact]
        public void CallbackWithForgedStateOrWithoutCorrelationCookieSignsNoOneIn()
        {
            var authorize = Send("/Account/LogOn").Response.Headers["Location"];
            var state = QueryValue(authorize, "state");

            // Replacing the last four characters of the protected state makes it fail to
            // unprotect, and the callback answers 400.
            var forged = Send("/signin-genericoauth2", "code=abc&state=" + Uri.EscapeDataString(state.Substring(0, state.Length - 4) + "AAAA"));
            Assert.Equal(400, forged.Response.StatusCode);

            var noCookie = Send("/signin-genericoauth2", "code=abc&state=" + Uri.EscapeDataString(state));
            // A valid state without the correlation cookie redirects to the stored RedirectUri
            // with error=access_denied and grants nothing.
            Assert.Equal("http://client.local/home?error=access_denied", noCookie.Response.Headers["Location"]);
            Assert.Null(noCookie.Authentication.AuthenticationResponseGrant);
            // xUnit builds a new instance for each test, so this log holds only this test's calls,
            // and neither failed callback reached the back channel.
            Assert.Empty(_backchannel.Requests);
        }
    }
}

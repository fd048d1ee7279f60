/*
 * Runs the OAuth2 authorization code flow for one request. On a 401 that challenges this type,
 * ApplyResponseChallengeAsync redirects the browser to the authorize address. That redirect
 * carries a state value: the challenge's properties, protected, holding the return address and a
 * correlation id. On the callback, AuthenticateCoreAsync unprotects that state, checks the
 * correlation, exchanges the code through RequestToken and reads the user through RequestProfile.
 * InvokeAsync then signs the resulting identity in and redirects back. ClientId and EndpointUri
 * let provider hooks choose a client and its endpoints per request, and other hooks can reshape
 * each request and read each answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin.Infrastructure;
using Microsoft.Owin.Logging;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.DataHandler.Encoder;
using Microsoft.Owin.Security.Infrastructure;
using Newtonsoft.Json.Linq;
using NorbeVex.Owin.Security.GenericOAuth2Authentication.Context;
using NorbeVex.Owin.Security.GenericOAuth2Authentication.Provider;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Provider;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication
{
    /// <summary>
    /// The authorization code flow for one request: a challenge becomes a redirect to the
    /// provider's authorize address; the callback's code is exchanged for tokens, the user is read
    /// and signed in as the options' sign-in type.
    /// </summary>
    internal class GenericOAuth2AuthenticationHandler : AuthenticationHandler<GenericOAuth2AuthenticationOptions>
    {
        /// <summary>
        /// The key under which a challenge's properties may carry a per-request client id; ClientId
        /// reads it only where the provider allows it for that endpoint.
        /// </summary>
        private const string ClientIdProperty = "client_id";

        /// <summary>
        /// The backchannel client shared by the token POST and the user info GET; this handler
        /// never disposes it.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly ILogger _logger;

        public GenericOAuth2AuthenticationHandler(HttpClient httpClient, ILogger logger)
        {
            _httpClient = httpClient;
            _logger = logger;
        }

        private IGenericOAuth2AuthenticationProvider Provider
        {
            get { return Options.Provider; }
        }

        public override async Task<bool> InvokeAsync()
        {
            // Only a request to the configured callback path is handled here; any other request
            // goes on down the pipeline because false is returned.
            if (!Options.CallbackPath.HasValue || Options.CallbackPath != Request.Path)
            {
                return false;
            }

            // A null ticket means the state could not be unprotected, so there is no return
            // address to send the browser to; the request ends with 400 instead.
            var ticket = await AuthenticateAsync();
            if (ticket == null)
            {
                _logger.WriteWarning("Invalid return state, unable to redirect.");
                Response.StatusCode = 400;
                return true;
            }

            // RedirectUri comes from the properties that travelled inside state, so it is the
            // address fixed when the challenge was sent.
            var context = new GenericOAuth2ReturnEndpointContext(Context, ticket)
            {
                SignInAsAuthenticationType = Options.SignInAsAuthenticationType,
                RedirectUri = ticket.Properties.RedirectUri
            };
            // The provider may change the identity, the sign-in type or the redirect address here,
            // or complete the request itself.
            await Provider.ReturnEndpoint(context);

            if (context.SignInAsAuthenticationType != null && context.Identity != null)
            {
                var identity = context.Identity;
                // Example: an identity built as type "X" with a sign-in type of "External" is
                // copied into a new identity of type "External", keeping its claims and its name
                // and role claim types, so the sign-in goes to that type.
                if (!string.Equals(identity.AuthenticationType, context.SignInAsAuthenticationType, StringComparison.Ordinal))
                {
                    identity = new ClaimsIdentity(identity.Claims, context.SignInAsAuthenticationType, identity.NameClaimType, identity.RoleClaimType);
                }
                Context.Authentication.SignIn(context.Properties, identity);
            }

            // Skipped when the provider already completed the request or no return address is
            // known.
            if (!context.IsRequestCompleted && context.RedirectUri != null)
            {
                // A refused or failed sign-in still goes back, told so by the error parameter.
                var redirectUri = context.Identity == null
                    ? WebUtilities.AddQueryString(context.RedirectUri, "error", "access_denied")
                    : context.RedirectUri;
                Response.Redirect(redirectUri);
                context.RequestCompleted();
            }

            // True stops the pipeline after the redirect; false lets a callback that had no return
            // address reach later middleware.
            return context.IsRequestCompleted;
        }

        protected override async Task ApplyResponseChallengeAsync()
        {
            // Only a 401 can become a challenge; any other status leaves the response untouched.
            if (Response.StatusCode != 401)
            {
                return;
            }

            // Null means this middleware was not challenged, so nothing is sent.
            var challenge = Helper.LookupChallenge(Options.AuthenticationType, Options.AuthenticationMode);
            if (challenge == null)
            {
                return;
            }

            var baseUri = Request.Scheme + Uri.SchemeDelimiter + Request.Host + Request.PathBase;
            var properties = challenge.Properties ?? new AuthenticationProperties();
            if (string.IsNullOrEmpty(properties.RedirectUri))
            {
                properties.RedirectUri = baseUri + Request.Path + Request.QueryString;
            }

            // The client id is resolved first because OnDemandEndpoints needs it to pick that
            // client's authorize address.
            var clientId = ClientId(properties, EndpointUriTypes.AuthorizeEndpointUri);
            var authorizeUri = await EndpointUri(clientId, EndpointUriTypes.AuthorizeEndpointUri, Options.AuthorizationEndpointUri);
            // With no authorize address there is nowhere to redirect, so the 401 stays as it is.
            if (string.IsNullOrEmpty(authorizeUri))
            {
                _logger.WriteWarning("No authorization endpoint for " + Options.AuthenticationType + ", the challenge is not sent.");
                return;
            }

            // Writes a correlation cookie and stores its value in the properties; it must come
            // before Protect below, or the callback's ValidateCorrelationId finds nothing to
            // compare.
            GenerateCorrelationId(properties);

            // The redirect_uri built here is rebuilt from the same parts in RequestToken, since
            // OAuth2 requires the token request to repeat it unchanged.
            IDictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "response_type", "code" },
                { "client_id", clientId },
                { "redirect_uri", baseUri + Options.CallbackPath }
            };
            if (!Options.SkipScopeInRequests && Options.Scope != null && Options.Scope.Count > 0)
            {
                // Example: Scope "openid" and "profile" are sent as "openid profile".
                parameters.Add("scope", string.Join(" ", Options.Scope));
            }
            if (!string.IsNullOrEmpty(Options.AccessType))
            {
                parameters.Add("access_type", Options.AccessType);
            }
            // Protected last, after the return address and correlation id are set, because the
            // callback reads the properties back only from this value.
            parameters.Add("state", Options.StateDataFormat.Protect(properties));
            if (Provider.AppendAuthorizeRequestParamters != null)
            {
                // A hook that returns null keeps the parameters built so far.
                parameters = Provider.AppendAuthorizeRequestParamters(clientId, parameters) ?? parameters;
            }

            await Run(Provider.OnBeforeAuthorizeRequest, clientId, EndpointUriTypes.AuthorizeEndpointUri);

            // The full address with its query goes to ApplyRedirect, which decides how the browser
            // is sent there.
            var redirectContext = new GenericOAuth2ApplyRedirectContext(Context, Options, properties, WebUtilities.AddQueryString(authorizeUri, parameters));
            Provider.ApplyRedirect(redirectContext);
        }

        protected override async Task<AuthenticationTicket> AuthenticateCoreAsync()
        {
            // Declared outside try so the catch can still return the properties read from state,
            // letting InvokeAsync send the user back with the error flag.
            AuthenticationProperties properties = null;
            try
            {
                var error = Request.Query.Get("error");
                // The error is only logged; with no code in the query, the flow then ends below
                // with a ticket that has no identity.
                if (error != null)
                {
                    _logger.WriteVerbose("The provider answered with an error: " + error);
                }

                var state = Request.Query.Get("state");
                properties = Options.StateDataFormat.Unprotect(state);
                // Missing or altered state unprotects to null, which InvokeAsync answers with 400.
                if (properties == null)
                {
                    return null;
                }
                if (!ValidateCorrelationId(properties, _logger))
                {
                    // A ticket with properties but no identity makes InvokeAsync redirect back
                    // with error=access_denied.
                    return new AuthenticationTicket(null, properties);
                }

                var code = Request.Query.Get("code");
                if (string.IsNullOrEmpty(code))
                {
                    return new AuthenticationTicket(null, properties);
                }

                var token = await RequestToken(properties, code, state);
                // Value<string> gives null when the answer has no access_token key.
                var accessToken = token.Value<string>("access_token");
                if (string.IsNullOrEmpty(accessToken))
                {
                    _logger.WriteWarning("The token endpoint gave no access token.");
                    return new AuthenticationTicket(null, properties);
                }

                var profileText = await RequestProfile(properties, token, accessToken);
                var profile = Provider.ParseUserProfile != null
                    ? Provider.ParseUserProfile(profileText)
                    : new DefaultUserProfileParser { ProfileLogger = _logger }.ParseFullProfile(profileText);

                int expiresIn;
                var context = new GenericOAuth2AuthenticatedContext(Context, Options, profile, accessToken, token.Value<string>("refresh_token"),
                    int.TryParse(token.Value<string>("expires_in"), out expiresIn) ? TimeSpan.FromSeconds(expiresIn) : (TimeSpan?)null);
                // The identity must exist before OnMapContextToClaims and Authenticated run, since
                // both add to it.
                context.Identity = Identity(context);
                context.Properties = properties;

                var mapped = Provider.OnMapContextToClaims == null ? null : Provider.OnMapContextToClaims(context);
                // Either the hook or its task may be null; a null claim list adds nothing.
                var claims = mapped == null ? null : await mapped;
                if (claims != null)
                {
                    context.Identity.AddClaims(claims);
                }

                // Authenticated may replace Identity or Properties; the ticket takes whatever it
                // leaves.
                await Provider.Authenticated(context);

                return new AuthenticationTicket(context.Identity, context.Properties);
            }
            catch (Exception ex)
            {
                // Any failure, such as an error status, a non-JSON answer, an unreadable token or
                // a throwing hook, is logged and becomes a ticket without an identity.
                _logger.WriteError("The sign-in through " + Options.AuthenticationType + " failed.", ex);
                return new AuthenticationTicket(null, properties);
            }
        }

        /// <summary>Exchanges the code for the token endpoint's answer.</summary>
        private async Task<JObject> RequestToken(AuthenticationProperties properties, string code, string state)
        {
            // Resolved from the properties that came back in state, so the same per-request client
            // that was challenged is used here.
            var clientId = ClientId(properties, EndpointUriTypes.TokenEndpointUri);
            var tokenUri = await EndpointUri(clientId, EndpointUriTypes.TokenEndpointUri, Options.TokenEndpointUri);

            var body = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "authorization_code"),
                new KeyValuePair<string, string>("code", code),
                new KeyValuePair<string, string>("redirect_uri", Request.Scheme + Uri.SchemeDelimiter + Request.Host + RequestPathBase + Options.CallbackPath),
                new KeyValuePair<string, string>("client_id", clientId),
                new KeyValuePair<string, string>("client_secret", Options.ClientSecret)
            };
            if (Options.IncludeStateInTokenRequests)
            {
                body.Add(new KeyValuePair<string, string>("state", state));
            }

            await Run(Provider.OnBeforeTokenRequest, clientId, EndpointUriTypes.TokenEndpointUri);

            // A custom builder gets the same fields, for a provider that wants another body
            // format.
            var content = Provider.TokenRequestContent != null ? Provider.TokenRequestContent(body) : new FormUrlEncodedContent(body);
            // Cancelled along with the incoming request.
            var response = await _httpClient.PostAsync(tokenUri, content, Request.CallCancelled);
            return JObject.Parse(await Read(response, EndpointUriTypes.TokenEndpointUri));
        }

        /// <summary>
        /// The user info endpoint's answer; in OpenIdConnect1 mode, or where a client has no user
        /// info endpoint, the claims of the id token (else of the access token).
        /// </summary>
        private async Task<string> RequestProfile(AuthenticationProperties properties, JObject token, string accessToken)
        {
            var clientId = ClientId(properties, EndpointUriTypes.UserInfoEndpointUri);
            // In OpenIdConnect1 mode no user info call is made; the token itself is read.
            var userInfoUri = Options.Mode == OperationalMode.OAuth2
                ? await EndpointUri(clientId, EndpointUriTypes.UserInfoEndpointUri, Options.UserInfoEndpointUri)
                : null;

            if (string.IsNullOrEmpty(userInfoUri))
            {
                // Example: an id_token "h.p.s" yields the decoded "p". Without an id_token, the
                // access token is read the same way and must itself be a JSON web token.
                return JwtPayload(token.Value<string>("id_token") ?? accessToken);
            }

            if (Options.IncludeClientIdInProfileRequests)
            {
                userInfoUri = WebUtilities.AddQueryString(userInfoUri, "client_id", clientId);
            }
            var request = new HttpRequestMessage(HttpMethod.Get, userInfoUri);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

            // The hook may add headers to the request; a null task means there is nothing to
            // await.
            var before = Provider.OnBeforeUserInfoRequest == null ? null : Provider.OnBeforeUserInfoRequest(request, EndpointUriTypes.UserInfoEndpointUri);
            if (before != null)
            {
                await before;
            }

            var response = await _httpClient.SendAsync(request, Request.CallCancelled);
            return await Read(response, EndpointUriTypes.UserInfoEndpointUri);
        }

        private async Task<string> Read(HttpResponseMessage response, EndpointUriTypes endpoint)
        {
            // A non-success status throws here, and AuthenticateCoreAsync's catch turns that into
            // a failed sign-in.
            response.EnsureSuccessStatusCode();
            if (Provider.EnforceResponseMimeType != null && Provider.EnforceResponseMimeType(endpoint))
            {
                var mediaType = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.MediaType;
                // Example: "application/json" and "application/problem+json" pass; "text/html" or
                // a missing content type throws.
                if (mediaType == null || !mediaType.EndsWith("json", StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("The " + endpoint + " answered " + (mediaType ?? "no content type") + ", not JSON.");
                }
            }

            var text = await response.Content.ReadAsStringAsync();
            // The hook sees the raw text before any parsing.
            await Run(Provider.OnRequestCompleted, text, endpoint);
            return text;
        }

        /// <summary>The identity of the sign-in type, with the user's id, name and e-mail.</summary>
        private ClaimsIdentity Identity(GenericOAuth2AuthenticatedContext context)
        {
            var issuer = Options.AuthenticationType;
            // Claims carry the options' authentication type as issuer; the default name claim type
            // makes identity.Name return context.Name.
            var identity = new ClaimsIdentity(Options.AuthenticationType, ClaimsIdentity.DefaultNameClaimType, ClaimsIdentity.DefaultRoleClaimType);
            // Empty values are left out, so no claim is ever added with an empty value.
            if (!string.IsNullOrEmpty(context.Id))
            {
                identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, context.Id, ClaimValueTypes.String, issuer));
            }
            if (!string.IsNullOrEmpty(context.Name))
            {
                identity.AddClaim(new Claim(ClaimsIdentity.DefaultNameClaimType, context.Name, ClaimValueTypes.String, issuer));
            }
            if (!string.IsNullOrEmpty(context.Email))
            {
                identity.AddClaim(new Claim(ClaimTypes.Email, context.Email, ClaimValueTypes.String, issuer));
            }
            return identity;
        }

        /// <summary>
        /// The client id that the challenge carried in its properties, where the provider asks for
        /// it for this endpoint; else the options' client id.
        /// </summary>
        private string ClientId(AuthenticationProperties properties, EndpointUriTypes endpoint)
        {
            string clientId;
            // All three must hold: the hook exists, it approves this endpoint, and a non-empty
            // value sits under client_id; otherwise the options' client id is used.
            if (Provider.InitRequestFromAuthenticationProperties != null && Provider.InitRequestFromAuthenticationProperties(endpoint)
                && properties.Dictionary.TryGetValue(ClientIdProperty, out clientId) && !string.IsNullOrEmpty(clientId))
            {
                return clientId;
            }
            return Options.ClientId;
        }

        /// <summary>The client's own endpoint where the provider resolves one, else the options' address.</summary>
        private async Task<string> EndpointUri(string clientId, EndpointUriTypes endpoint, string configured)
        {
            var resolving = Provider.OnDemandEndpoints == null ? null : Provider.OnDemandEndpoints(clientId, endpoint);
            var resolved = resolving == null ? null : await resolving;
            // A null hook, task or result falls back to the configured address, which may itself
            // be empty, as the challenge checks.
            return resolved != null ? resolved.AbsoluteUri : configured;
        }

        /// <summary>Runs a hook; the defaults give null for "nothing to do".</summary>
        private static Task Run(Func<string, EndpointUriTypes, Task> hook, string value, EndpointUriTypes endpoint)
        {
            // Both a missing hook and a hook that returns null become a completed task, so callers
            // never await null.
            return (hook == null ? null : hook(value, endpoint)) ?? Task.FromResult(0);
        }

        /// <summary>The claims part of a JSON web token, as JSON text.</summary>
        private static string JwtPayload(string jwt)
        {
            // A null token becomes an empty string, which splits into one part and so throws
            // below.
            var parts = (jwt ?? string.Empty).Split('.');
            if (parts.Length < 2)
            {
                throw new InvalidOperationException("The token endpoint gave no JSON web token to read the user from.");
            }
            // Base64Url decoding takes the payload as it appears in the token, without padding.
            return Encoding.UTF8.GetString(TextEncodings.Base64Url.Decode(parts[1]));
        }
    }
}

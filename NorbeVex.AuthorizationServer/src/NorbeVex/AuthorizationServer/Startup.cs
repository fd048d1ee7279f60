/*
 * Sets up the OWIN pipeline for the authorization server: cookie authentication first, then seven
 * external identity providers, then Web API last. Each provider is registered in passive mode and
 * signs its result into the "cello.ext" external cookie. A single claims transformer is resolved
 * once and shared by every provider's callbacks. LinkedIn, Azure AD, ADFS and LDAP use a generic
 * OAuth2 middleware whose per-provider callbacks choose endpoints, request encoding and profile
 * parsing. Google, Facebook and Twitter use the stock Katana middlewares and only hook the
 * authenticated event.
 */
namespace NorbeVex.AuthorizationServer
{
    using AuthServer.Core.Ancilliary;
    using AuthServer.Core.Contracts.Clients;
    using Library;
    using Microsoft.Owin;
    using Microsoft.Owin.Security;
    using Microsoft.Owin.Security.Cookies;
    using Microsoft.Owin.Security.DataHandler.Encoder;
    using Microsoft.Owin.Security.Facebook;
    using Microsoft.Owin.Security.Google;
    using Microsoft.Owin.Security.Twitter;
    using global::Owin;
    using System;
    using System.Configuration;
    using System.Net.Http;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Http;
    using App_Start;
    using System.Collections.Generic;

    using AuthServer.Core.Contracts.Claims;
    using Owin.Security.GenericOAuth2Authentication;
    using Owin.Security.GenericOAuth2Authentication.Provider;
    using Owin.Security.GenericOAuthMiddleware.Provider;
    using Owin.Security.GenericOAuthMiddleware.Profile;

    using Owin.Security.GenericOAuth2Authentication.Context;

    /// <summary>
    /// All the startup configuration goes here
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Configurations this instance.
        /// </summary>
        public void Configuration(IAppBuilder app)
        {
            // OWIN runs middleware in registration order, so authentication is registered before
            // Web API; if the order were reversed, Web API could handle a request before any
            // cookie or external identity has been read.
            AuthenticationMiddlewares(app);
            app.UseWebApi(WebApiConfig.Configure(new HttpConfiguration()));
        }

        /// <summary>
        /// Configure Authentication Middleware
        /// </summary>
        private static void AuthenticationMiddlewares(IAppBuilder app)
        {
            // The primary application cookie, identified by the authentication type "cello".
            app.UseCookieAuthentication(new CookieAuthenticationOptions
                                      {
                                          AuthenticationType = "cello"
                                      });

            // The external sign-in cookie must be registered before the providers below, because
            // they all hand their identities to "cello.ext" to be stored.
            app.UseExternalSignInCookie("cello.ext");

            // The same "cello.ext" string is passed on so the generic providers sign in to this
            // cookie.
            ConfigureExternalIdentityProviders(app, "cello.ext");
        }

        /// <summary>
        /// Configures the external identity providers.
        /// </summary>
        /// <param name="app">The application.</param>
        /// <param name="signInAsType">Type of the sign in as.</param>
        public static void ConfigureExternalIdentityProviders(IAppBuilder app, string signInAsType)
        {

            // Resolved once and captured by every callback below, so all providers share this one
            // transformer instance for the life of the app.
            var claimTransformer = ServiceLocator.Resolve<IClaimsTransformer>();

            // LinkedIn has fixed endpoints and reads its client credentials from app settings.
            // Passive mode means the middleware acts only when challenged by the name "LinkedIn",
            // not on every request.
            var linkedInAuthOptions = new GenericOAuth2AuthenticationOptions("LinkedIn")
            {
                Caption = "LinkedIn",
                SignInAsAuthenticationType = signInAsType,
                AccessType = "LinkedIn",
                Scope = new List<string>() { "all" },
                AuthenticationMode = AuthenticationMode.Passive,
                SkipScopeInRequests = true,
                Mode = OperationalMode.FederatedSSO,
                ClientId = AppSettingHelpers.GetValue<string>("LinkedInAppId"),
                ClientSecret = AppSettingHelpers.GetValue<string>("LinkedInAppSecret"),
                IncludeClientIdInProfileRequests=false,
                AuthorizationEndpointUri = "https://www.linkedin.com/uas/oauth2/authorization",
                TokenEndpointUri = "https://www.linkedin.com/uas/oauth2/accessToken",
                UserInfoEndpointUri = "https://api.linkedin.com/v1/people/~:(id,first-name,last-name,formatted-name,email-address,location,public-profile-url)?format=json",
            };

            // The provider's callbacks are the hooks the generic middleware calls at each step of
            // the OAuth2 flow.
            linkedInAuthOptions.Provider = new GenericOAuth2AuthenticationProvider()
            {
                InitRequestFromAuthenticationProperties = EndpointUriTypes => { return true; },
                EnforceResponseMimeType = endpointUriTypes =>
                {
                    // Only the user-info response has its MIME type enforced. For example,
                    // EndpointUriTypes.AccessToken returns false, so the token response is
                    // accepted whatever its content type. Any value not listed also falls to
                    // false.
                    switch (endpointUriTypes)
                    {
                        case EndpointUriTypes.Authorization:
                            return false;
                        case EndpointUriTypes.AccessToken:
                            return false;
                        case EndpointUriTypes.UserInfo:
                            return true;
                        default:
                            return false;
                    }
                },
                OnMapContextToClaims = context =>
                {
                    // Runs synchronously and wraps the extra claims in a completed task to fit the
                    // asynchronous callback signature.
                    return Task.FromResult(claimTransformer.GetAdditionalClaimsFromContext(context));
                },
                OnAuthenticated = async context =>
                {
                    // Hands the options object to the transformer together with the context, so
                    // the transformer can tell which provider produced the identity.
                    claimTransformer.TransformClaims(context, linkedInAuthOptions);
                },
                OnReturnEndpoint = async context =>
                {
                },
                TokenRequestContent = body => new FormUrlEncodedContent(body),
                ParseUserProfile = (text) =>
                {
                    // Resolved by name on every profile parse rather than once at startup, so each
                    // response is parsed by whatever "LinkedInProfileParser" registration is
                    // current.
                    var profileParser = ServiceLocator.Resolve<IProfileParser>("LinkedInProfileParser");
                    return profileParser.ParseFullProfile(text);
                }
            };

            // Each Use call appends another middleware instance, keyed by its own authentication
            // type.
            app.UseGenericOAuth2Authentication(linkedInAuthOptions);

            // Unlike LinkedIn, no endpoint URIs are set here; they are supplied per request by
            // OnDemandEndpoints below. This provider also sends the state value in token requests.
            var waadAuthOptions = new GenericOAuth2AuthenticationOptions("AzureActiveDirectory")
            {
                Caption = "AzureActiveDirectory",
                SignInAsAuthenticationType = signInAsType,
                AccessType = "AzureActiveDirectory",
                Scope = new List<string>() { "all" },
                AuthenticationMode = AuthenticationMode.Passive,
                SkipScopeInRequests = true,
                Mode = OperationalMode.FederatedSSO,
                ClientId = "YOUR_AZURE_AD_CLIENT_ID",
                ClientSecret = "YOUR_AZURE_AD_CLIENT_SECRET",
                IncludeStateInTokenRequests = true,
                IncludeClientIdInProfileRequests=false,
            };

            waadAuthOptions.Provider = new GenericOAuth2AuthenticationProvider()
            {
                InitRequestFromAuthenticationProperties = EndpointUriTypes => { return true; },
                OnDemandEndpoints = async (clientid, EndpointUriTypes) =>
                {
                    // The client id is passed as the company code, so each tenant can be routed to
                    // its own authorization, token and user-info endpoints.
                    var clientEndpointResolver = ServiceLocator.Resolve<IClientEndpointResolver>();
                    return await clientEndpointResolver.ResolveEndpointUri(EndpointUriTypes, companyCode: clientid);
                },
                OnMapContextToClaims = context =>
                {
                    return Task.FromResult(claimTransformer.GetAdditionalClaimsFromContext(context));
                },
                OnAuthenticated = async context =>
                {
                    claimTransformer.TransformClaims(context, waadAuthOptions);
                },
                OnReturnEndpoint = async context =>
                {
                },
                TokenRequestContent = body =>
                {
                    return new FormUrlEncodedContent(body);
                },
                AppendAuthorizeRequestParamters = (text, queryParameters) =>
                {
                    // Adds the Graph resource to every authorize request, on top of whatever
                    // parameters are already in the collection it receives.
                    queryParameters.Add("resource", "https://graph.windows.net");
                    return queryParameters;
                },
                ParseUserProfile = (text) =>
                {
                    // Same per-call, name-based resolution as LinkedIn, using the Azure AD parser.
                    var profileParser = ServiceLocator.Resolve<IProfileParser>("AzureActiveDirectoryProfileParser");
                    return profileParser.ParseFullProfile(text);
                }
            };

            app.UseGenericOAuth2Authentication(waadAuthOptions);


            // Runs in SelfSSO mode rather than FederatedSSO, and sets no client credentials on the
            // options.
            var adfs3NativeOptions = new GenericOAuth2AuthenticationOptions("ADFSNative")
            {
                Caption = "ADFSNative",
                SignInAsAuthenticationType = signInAsType,
                AccessType = "ADFSNative",
                Scope = new List<string>() { "all" },
                AuthenticationMode = AuthenticationMode.Passive,
                SkipScopeInRequests = true,
                Mode = OperationalMode.SelfSSO,
            };

            adfs3NativeOptions.Provider = new GenericOAuth2AuthenticationProvider()
            {
                InitRequestFromAuthenticationProperties = EndpointUriTypes => { return true; },
                OnDemandEndpoints = async (clientid, EndpointUriTypes) =>
                {
                    var clientEndpointResolver = ServiceLocator.Resolve<IClientEndpointResolver>();
                    // Passes SelfSSO explicitly, whereas the Azure AD and LDAP resolvers use the
                    // resolver's default mode.
                    return await clientEndpointResolver.ResolveEndpointUri(EndpointUriTypes, companyCode: clientid, mode: OperationalMode.SelfSSO);
                },
                OnMapContextToClaims = context =>
                {
                    // Same shared transformer as the other providers, wrapped in a completed task.
                    return Task.FromResult(claimTransformer.GetAdditionalClaimsFromContext(context));
                },
                OnAuthenticated = async context =>
                {
                    claimTransformer.TransformClaims(context, adfs3NativeOptions);
                },
                OnReturnEndpoint = async context =>
                {
                },
                TokenRequestContent = body =>
                {
                    // The token request body is sent form-URL-encoded.
                    return new FormUrlEncodedContent(body);
                },

                AppendAuthorizeRequestParamters = (text, queryParameters) =>
                {
                    // The resource value comes from the "AuthIssuer" app setting, read each time
                    // an authorize request is built, so a changed setting is picked up without
                    // re-registering the middleware.
                    queryParameters.Add("resource", ConfigurationManager.AppSettings["AuthIssuer"]);
                    return queryParameters;
                }
            };
        
            // No ParseUserProfile is set for this provider, so profile parsing falls to whatever
            // default the generic middleware uses.
            app.UseGenericOAuth2Authentication(adfs3NativeOptions);


            // Only the basic options are set. Mode, SkipScopeInRequests and the client-id flags
            // stay at the option type's defaults.
            var ldapAuthOptions = new GenericOAuth2AuthenticationOptions("LDAP")
            {
                Caption = "LDAP",
                SignInAsAuthenticationType = signInAsType,
                AccessType = "LDAP",
                Scope = new List<string>() { "all" },
                AuthenticationMode = AuthenticationMode.Passive,
            };

            // Endpoints are resolved per client, as for Azure AD. No token-content,
            // authorize-parameter or profile-parser callbacks are supplied.
            ldapAuthOptions.Provider = new GenericOAuth2AuthenticationProvider()
            {
                InitRequestFromAuthenticationProperties = EndpointUriTypes => { return true; },
                OnDemandEndpoints = async (clientid, EndpointUriTypes) =>
                {
                    var clientEndpointResolver = ServiceLocator.Resolve<IClientEndpointResolver>();
                    return await clientEndpointResolver.ResolveEndpointUri(EndpointUriTypes, companyCode: clientid);
                },
                OnMapContextToClaims = context =>
                {
                    return Task.FromResult(claimTransformer.GetAdditionalClaimsFromContext(context));
                },
                OnAuthenticated = async context =>
                {
                    claimTransformer.TransformClaims(context, ldapAuthOptions);
                },
                OnReturnEndpoint = async context =>
                {
                }
            };

            // The last of the four generic OAuth2 providers.
            app.UseGenericOAuth2Authentication(ldapAuthOptions);


            // Google, Facebook and Twitter set "cello.ext" directly instead of using signInAsType,
            // so they keep signing in to that cookie even if the method is called with a different
            // type.
            var google = new GoogleOAuth2AuthenticationOptions
            {
                ClientId = AppSettingHelpers.GetValue<string>("GoogleAppId"),
                ClientSecret = AppSettingHelpers.GetValue<string>("GoogleAppSecret"),
                SignInAsAuthenticationType = "cello.ext",
                AuthenticationMode = AuthenticationMode.Passive,
            };

            // Only OnAuthenticated is replaced; the other Google provider events keep their
            // defaults.
            google.Provider = new GoogleOAuth2AuthenticationProvider
            {
                OnAuthenticated = async ctx =>
                {
                    // Receives the Google options so the transformer can identify the source
                    // provider.
                    claimTransformer.TransformClaims(ctx, google);
                },
                

            };

            // Registers the Google middleware with the configured options.
            app.UseGoogleAuthentication(google);


            // Facebook credentials are read from app settings, in the same way as Google's.
            var fbOptions = new FacebookAuthenticationOptions
            {
                AppId = AppSettingHelpers.GetValue<string>("FacebookAppId"),
                AppSecret = AppSettingHelpers.GetValue<string>("FacebookAppSecret"),
                SignInAsAuthenticationType = "cello.ext",
                AuthenticationMode = AuthenticationMode.Passive,
            };

            // Adds the email permission to the Facebook scope collection, which goes out with the
            // authorize request.
            fbOptions.Scope.Add("email");

            fbOptions.Provider = new FacebookAuthenticationProvider
            {
                OnAuthenticated = async ctx =>
                {
                    // Same transformer call as the other providers, with the Facebook options.
                    claimTransformer.TransformClaims(ctx, fbOptions);
                },
                
            };

            // Registers the Facebook middleware with the configured options.
            app.UseFacebookAuthentication(fbOptions);


            // Twitter is configured through a consumer key and consumer secret rather than a
            // client id and secret.
            var twitterOptions = new TwitterAuthenticationOptions()
            {
                ConsumerKey = AppSettingHelpers.GetValue<string>("TwitterAppId"),
                ConsumerSecret = AppSettingHelpers.GetValue<string>("TwitterAppSecret"),
                SignInAsAuthenticationType = "cello.ext",
                AuthenticationMode = AuthenticationMode.Passive,
            };

            twitterOptions.Provider = new TwitterAuthenticationProvider
            {
                OnAuthenticated = async ctx =>
                {
                    // Same transformer call as the other providers, with the Twitter options.
                    claimTransformer.TransformClaims(ctx, twitterOptions);
                },
                
            };

            // Registered last, so it is the final authentication middleware before Web API is
            // added in Configuration.
            app.UseTwitterAuthentication(twitterOptions);

        }
    }
}

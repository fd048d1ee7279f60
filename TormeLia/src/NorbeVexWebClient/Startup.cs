/*
 * Sets up OWIN sign-in for the web client. An application cookie holds the signed-in session, and
 * a separate external cookie receives the result of an OAuth2 exchange with the configured auth
 * server. The OAuth2 middleware is mounted only under the logon path. After the token and userinfo
 * calls, the provider turns the returned id, client, tenant, scope, profile, role and expiry
 * values into claims on the external identity.
 */
using NorbeVex.View;
using Microsoft.Owin;
using Microsoft.Owin.Extensions;
using Microsoft.Owin.Security.OAuth;
using Owin;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Net.Http;
using System.Web;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Google;
using System.Security.Claims;
using NorbeVex.ServiceProxies.UserManagement;
using NorbeVex.ServiceProxies.TenantManagement;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.AuthServer.Client.Extensions;
using System.Web.Configuration;
using NorbeVex.ServiceProxies.AccessControlManagement;
using NorbeVex.Model.UserManagement;
using Microsoft.Owin.Security.Cookies;
using NorbeVex.Owin.Security.GenericOAuth2Authentication;
using NorbeVex.Owin.Security.GenericOAuth2Authentication.Provider;
using NorbeVex.Owin.Security.GenericOAuth2Authentication.Context;
using NorbeVex.ServiceProxies.SettingsManagement;

namespace NorbeVexWebClient
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            // Replacing the default inbound map with an empty one keeps JWT claim types exactly as
            // the token names them, instead of translating short names into long URI types.
            System.IdentityModel.Tokens.JwtSecurityTokenHandler.InboundClaimTypeMap = new Dictionary<string, string>();

            // Requests that end in a 401 are redirected to /Account/Logon, and SlidingExpiration
            // renews the cookie while the user stays active.
            app.UseCookieAuthentication(new CookieAuthenticationOptions
            {
                AuthenticationType = "ApplicationCookie",
                CookieName = "FormAuthentication",
                LoginPath = new PathString("/Account/Logon"),
                SlidingExpiration = true
            });

            // Registers the intermediate cookie that the OAuth2 middleware signs into through
            // SignInAsAuthenticationType below, so the two names must match.
            app.UseExternalSignInCookie("ExternalCookie");

            // Active mode lets this middleware act on 401 responses inside its branch without an
            // explicit challenge call.
            GenericOAuth2AuthenticationOptions authOptions = new GenericOAuth2AuthenticationOptions("CelloAuth")
            {
                SignInAsAuthenticationType = "ExternalCookie",
                AccessType = "CelloAuth",
                AuthenticationMode = Microsoft.Owin.Security.AuthenticationMode.Active,
                AuthorizationEndpointUri = AppSettingHelper.GetAuthServerUri() + "authorize",
                TokenEndpointUri = AppSettingHelper.GetAuthServerUri() + "api/token",
                UserInfoEndpointUri = AppSettingHelper.GetAuthServerUri() + "api/userinfo",
                Scope = new List<string>() { "all" },
                Provider = new GenericOAuth2AuthenticationProvider
                {
                    InitRequestFromAuthenticationProperties = (EndpointUriTypes) =>
                    {
                        // Returns true for every endpoint type it is given.
                        return true;
                    },
                    OnMapContextToClaims = async context =>
                    {
                        // Each claim below is added only when its source value is present, so a
                        // missing field produces no claim rather than an empty one.
                        var retVal = new List<System.Security.Claims.Claim>();

                        if (!string.IsNullOrEmpty(context.Id))
                        {
                            retVal.Add(
                                new System.Security.Claims.Claim(
                                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/userid",
                                        context.Id));
                        }

                        if (!string.IsNullOrEmpty(context.ClientId))
                        {
                            retVal.Add(
                                new System.Security.Claims.Claim(
                                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/clientid",
                                        context.ClientId));
                        }

                        // The tenant id is written twice, as the tenant claim and as the logged-in
                        // tenant claim, so both start out with the same value.
                        if (!string.IsNullOrEmpty(context.TenantId))
                        {
                            retVal.Add(
                                new System.Security.Claims.Claim(
                                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/tenantid",
                                        context.TenantId));

                            retVal.Add(
                               new System.Security.Claims.Claim(
                                   "http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedintenantid",
                                       context.TenantId));
                        }

                        if (!string.IsNullOrEmpty(context.Scope))
                        {
                            retVal.Add(
                                new System.Security.Claims.Claim(
                                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/scopes",
                                        context.Scope));
                        }

                        if (!string.IsNullOrEmpty(context.Profile))
                        {
                            retVal.Add(
                                new System.Security.Claims.Claim(
                                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/profile",
                                        context.Profile));
                        }

                        // Roles are likewise stored under two claim types, role and logged-in user
                        // roles, and both hold the same joined value.
                        if (!string.IsNullOrEmpty(context.Role))
                        {
                            retVal.Add(
                                new System.Security.Claims.Claim(
                                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/role",
                                        string.Join(",", context.Role)));
                            retVal.Add(
                                new System.Security.Claims.Claim(
                                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/loggedinuserroles",
                                        string.Join(",", context.Role)));
                        }

                        // Expiry is stored as a count of seconds in text; for example, a one-hour
                        // lifetime gives the value "3600". A lifetime of zero or less adds no
                        // claim.
                        if (context.ExpiresIn.HasValue && context.ExpiresIn.HasValue && context.ExpiresIn.Value.TotalSeconds > 0)
                        {
                            retVal.Add(
                                new System.Security.Claims.Claim(
                                    "http://schemas.microsoft.com/ws/2008/06/identity/claims/expiration",
                                        context.ExpiresIn.Value.TotalSeconds.ToString()));
                        }

                        // The returned list becomes the claims of the identity signed into the
                        // external cookie.
                        return retVal;
                    }
                }
            };

            // Mounting inside Map means the OAuth2 middleware only sees requests whose path starts
            // with /Account/LogOn; all other requests skip it.
            app.Map(new PathString("/Account/LogOn"), loginApp => { loginApp.UseGenericOAuth2Authentication(authOptions); });
        }



    }
}

using System.Collections.Generic;
using System.Web.Mvc;
using NorbeVex.AuthServer.Client.Models;
using NorbeVex.Library.Helpers;
using NorbeVexWebClient.Services;
using Newtonsoft.Json;

namespace NorbeVexWebClient.Models
{
    /// <summary>
    /// The identity provider choice of the tenant forms: what the form offers and the tenant settings a
    /// choice writes (the settings the authorization server reads).
    /// </summary>
    public class Helpers
    {
        /// <summary>
        /// Puts the identity providers and the chosen provider's authentication types into the view bag
        /// (Providers, AuthenticationTypes), with the chosen provider, type and on-premise server address
        /// (Provider, AuthenticationType, OnPremiseLDAPUri); no choice means the Cello provider.
        /// </summary>
        public void IdentitySetup(Controller controller, string provider, string authenticationType, string serverUri)
        {
            provider = string.IsNullOrEmpty(provider) ? ConfigHelper.CelloOpenIdProvider : provider;
            var providers = AuthenticationService.GetAuthenticationProviders() ?? new Dictionary<string, string>();
            var types = (!string.IsNullOrEmpty(provider) ? AuthenticationService.GetAuthenticationTypes(provider) : null)
                ?? new Dictionary<string, Dictionary<string, string>>();
            var providerTypes = !string.IsNullOrEmpty(provider) && types.ContainsKey(provider) ? types[provider] : new Dictionary<string, string>();

            controller.ViewBag.Providers = new SelectList(providers, "Key", "Value", provider);
            controller.ViewBag.AuthenticationTypes = new SelectList(providerTypes, "Key", "Value", authenticationType);
            controller.ViewBag.Provider = !string.IsNullOrEmpty(provider) && providers.ContainsKey(provider) ? providers[provider] : "CelloOpenId";
            controller.ViewBag.AuthenticationType = !string.IsNullOrEmpty(authenticationType) && providerTypes.ContainsKey(authenticationType)
                ? providerTypes[authenticationType] : "CelloOpenId";
            controller.ViewBag.OnPremiseLDAPUri = serverUri;
        }

        /// <summary>
        /// The tenant settings of a provider choice: IdProviders and DefaultAuthenticationType, and for an
        /// on-premise server its endpoints (AuthorizationSettings, as the endpoint resolver reads them).
        /// </summary>
        public static Dictionary<string, string> ApplyTenantAuthSettings(string provider, string authenticationType, string serverUri)
        {
            var settings = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(provider))
            {
                return settings;
            }

            settings[AuthServerSettingConstants.IdentityProviders] = provider;
            if (!string.IsNullOrEmpty(authenticationType))
            {
                settings[AuthServerSettingConstants.DefaultAuthenticationType] = authenticationType;
            }

            if (!string.IsNullOrEmpty(serverUri))
            {
                string baseUri = serverUri.TrimEnd('/') + "/";
                settings[AuthServerSettingConstants.AuthorizationSettings] = JsonConvert.SerializeObject(new AuthorizationSettings
                {
                    AuthorizationEndpointUri = baseUri + "authorize",
                    TokenEndpointUri = baseUri + "token",
                    UserInfoEndpointUri = baseUri + "api/userinfo"
                });
            }

            return settings;
        }
    }
}

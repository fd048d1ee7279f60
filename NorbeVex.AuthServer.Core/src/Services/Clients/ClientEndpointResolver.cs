/*
 * Turns a company code into one configured OAuth endpoint URI for that company's tenant. The code
 * is mapped to a tenant id through ITenantService, the tenant's client settings are read through
 * IClientSettingsService, and the AuthorizationSettings entry among them is deserialized from
 * JSON. The operating mode decides which endpoints must be configured, and the requested endpoint
 * type then picks the URI to return. A missing company code, tenant, settings entry or required
 * endpoint yields null, as does a deserialization error.
 */
using NorbeVex.AuthServer.Core.Contracts.Clients;
using NorbeVex.AuthServer.Core.ServiceContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorbeVex.Library;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Provider;
using NorbeVex.Owin.Security.GenericOAuth2Authentication;
using NorbeVex.AuthServer.Core.Models.Clients.Settings;

namespace NorbeVex.AuthServer.Core.Services.Clients
{
    public class ClientEndpointResolver : IClientEndpointResolver
    {
        IClientSettingsService _settingService;

        IClientService _clientService;

        public ClientEndpointResolver(IClientSettingsService clientSettingService, IClientService clientService)
        {
            _settingService = clientSettingService;

            _clientService = clientService;
        }

        private static Dictionary<string, ClientSettings> _clientSettings { get; set; }

        /// <summary>
        /// Resolves the endpoint emdpoint.
        /// </summary>
        /// <param name="EndpointUriTypes">The endpoint type.</param>
        /// <param name="companyCode">The company code.</param>
        /// <returns></returns>
        public async Task<Uri> ResolveEndpointUri(EndpointUriTypes EndpointUriTypes, string companyCode, OperationalMode mode = OperationalMode.AuthorizationServer)
        {
            if (string.IsNullOrEmpty(companyCode))
            {
                return null;
            }

            // Get tenant Id from a company code
            var tenantId = ServiceLocator.Resolve<ITenantService>().GetTenantIdFromTenantCode(companyCode);

            if (string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            var clientSettings = ServiceLocator.Resolve<IClientSettingsService>().Get(tenantId);

            // The settings behave as a key/value collection; without an AuthorizationSettings
            // entry there is nothing to deserialize.
            if (clientSettings == null || clientSettings.Count < 1 || !clientSettings.ContainsKey(SettingAttributeConstants.AuthorizationSettings))
            {
                return null;
            }

            AuthorizationSettings endPointSettings = null;

            try
            {
                endPointSettings = JsonSerializerFactory.DeserializeFromString<AuthorizationSettings>(clientSettings[SettingAttributeConstants.AuthorizationSettings]);
            } 
            catch(Exception exc)
            {
                // A malformed JSON value is reported together with the company code and turned
                // into a null result instead of propagating.
                ReportingService.Report("The Excpetion: " + exc.ToString() + "\n occured while deserializing the end points for the company code : " + companyCode);

                return null;
            }            

            switch (mode)
            {
                case OperationalMode.IdentityProvider:

                    // Identity provider mode needs only the authorization and token endpoints; a
                    // user info endpoint is optional here.
                    if (endPointSettings == null
                    || string.IsNullOrEmpty(endPointSettings.AuthorizationEndpointUri)
                    || string.IsNullOrEmpty(endPointSettings.TokenEndpointUri))

                    {
                        return null;
                    }
                    break;

                case OperationalMode.AuthorizationServer:
                // Authorization server mode, and any unrecognised mode value, also requires the
                // user info endpoint, so a tenant with only authorization and token URIs gets null
                // here.
                default:

                    if (endPointSettings == null
                    || string.IsNullOrEmpty(endPointSettings.AuthorizationEndpointUri)
                    || string.IsNullOrEmpty(endPointSettings.TokenEndpointUri)
                    || string.IsNullOrEmpty(endPointSettings.UserInfoEndpointUri))
            
                    {
                        return null;
                    }
                    break;
            }            
            


            switch (EndpointUriTypes)
            {
                // The checks above only reject empty strings; a non-empty value that is not a
                // valid absolute URI makes the Uri constructor throw UriFormatException.
                case NorbeVex.Owin.Security.GenericOAuthMiddleware.Provider.EndpointUriTypes.TokenEndpoint: return new Uri(endPointSettings.TokenEndpointUri);

                case NorbeVex.Owin.Security.GenericOAuthMiddleware.Provider.EndpointUriTypes.UserInfoEndpoint:
                    {
                        // Example: in IdentityProvider mode with a user info URI configured, a
                        // UserInfoEndpoint request still returns null, because that endpoint is
                        // only returned in AuthorizationServer mode.
                        if (mode.Equals(OperationalMode.AuthorizationServer))
                        {
                            return new Uri(endPointSettings.UserInfoEndpointUri);
                        }
                        else
                        {
                            return null;
                        }
                    }                

                case NorbeVex.Owin.Security.GenericOAuthMiddleware.Provider.EndpointUriTypes.AuthorizationEndpoint:
                // AuthorizationEndpoint and any other endpoint type fall through to the
                // authorization URI.
                default: return new Uri(endPointSettings.AuthorizationEndpointUri);
            }
        }
    }
}

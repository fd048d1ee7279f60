/*
 * Resolves one of three endpoint URIs for a company. The company code is mapped to a tenant id
 * through ITenantService, and that tenant's settings are read through ITenantSettingsService. The
 * AuthorizationSettings attribute is then parsed as JSON, and the property matching the requested
 * type is returned. A missing tenant or missing settings throw, while a missing property or an
 * unhandled enum value yields null.
 */
using NorbeVex.Library;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Extensions.Services
{
    public class SettingsbasedEndpointResolver
    {
        /// <summary>
        /// Resolves Endpoints
        /// </summary>
        /// <param name="companyCode"></param>
        /// <param name="uriType"></param>
        /// <returns></returns>
        public async Task<Uri> ResolveEndpoints(string companyCode, string uriType)
        {
            //1. Find out the tenant id from the passed in company code
            //2. Now find out the tenant settings for AuthorizationSettings, try to fetch the requested endpoint URI and return it 

            if(string.IsNullOrEmpty(companyCode))
            {
                // Because the method is async, this exception and every later one is stored on the
                // returned task and is raised only when the caller awaits it.
                throw new System.ArgumentNullException("Company code cannot be null or empty");
            }

            // uriType must exactly match an EndpointUriTypes member name, or Enum.Parse throws
            // before any lookup runs. A numeric string parses even when it matches no defined
            // value, and then falls to the default branch.
            EndpointUriTypes uriTypeEnumValue = (EndpointUriTypes)Enum.Parse(typeof(EndpointUriTypes), uriType);

            string tenantId = ServiceLocator.Resolve<ITenantService>().GetTenantIdFromTenantCode(companyCode);

            if(string.IsNullOrEmpty(tenantId))
            {
                throw new TenantException("Unable to fetch corresponding tenant information fro the company code : " + companyCode);
            }

            TenantSetting setting = ServiceLocator.Resolve<ITenantSettingsService>().GetTenantSettings(tenantId);

            if(setting == null || setting.Setting == null || setting.Setting.Attributes == null || setting.Setting.Attributes.Count < 1 || !setting.Setting.Attributes.ContainsKey("AuthorizationSettings"))
            {
                throw new TenantSettingsException("Could not be able to locate the tenant settings for the given company code : " + companyCode, null);
            }

            // JObject.Parse throws if the attribute is not a JSON object. The lookups below match
            // property names exactly, and AuthorizeEndpointUri reads the AuthorizationEndpointUri
            // property.
            var authenticationSettings = JObject.Parse(setting.Setting.Attributes["AuthorizationSettings"]);
            JToken uri;

            switch (uriTypeEnumValue)
            {
                case EndpointUriTypes.AuthorizeEndpointUri:
                    // A property that is present must hold an absolute URI, since new Uri(string)
                    // throws UriFormatException otherwise.
                    return authenticationSettings.TryGetValue("AuthorizationEndpointUri", out uri) ? new Uri(uri.ToString()) : null;
                case EndpointUriTypes.TokenEndpointUri:
                    return authenticationSettings.TryGetValue("TokenEndpointUri", out uri) ? new Uri(uri.ToString()) : null;
                case EndpointUriTypes.UserInfoEndpointUri:
                    return authenticationSettings.TryGetValue("UserInfoEndpointUri", out uri) ? new Uri(uri.ToString()) : null;
                default:
                    return null;
            }
        }
    }
}

/*
 * Each call creates a new AuthentitcationTypesDAL and returns its dictionary unchanged. No
 * validation, caching or error handling is added, so null or empty arguments reach the data layer
 * as given.
 */
using AuthenticationProvider = NorbeVex.AuthServer.Core.Models.Consents.AuthenticationProvider;
using AuthenticationType = NorbeVex.AuthServer.Core.Models.Consents.AuthenticationType;
using NorbeVex.AuthServer.Extensions.DAL;
using NorbeVex.AuthServer.Extensions.Models;
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Extensions.Services
{
    public class AuthenticationTypesService
    {
        public Dictionary<string, AuthenticationProvider> GetAuthenticationProviders(string providerId)
        {
            return new AuthentitcationTypesDAL().GetAuthenticationProviders(providerId);
        }

        public Dictionary<string, AuthenticationType> GetAuthenticationTypes(string[] providers)
        {
            return new AuthentitcationTypesDAL().GetAuthenticationTypes(providers);
        }
    }
}

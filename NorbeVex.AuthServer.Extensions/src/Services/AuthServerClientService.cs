/*
 * Loads client records through ClientDetailsDAL and prepares each one for use. Each lookup checks
 * its input, fetches the record, and makes sure the client has redirect URIs, building a fallback
 * from app settings when allowed. It then decrypts the stored secret with the encryption service
 * resolved in the constructor and, for most lookups, replaces zero token lifetimes with configured
 * defaults. GetClients widens its search in stages when multi-tenant lookup is enabled. The two
 * duplicate checks only validate their input and pass it to the data layer. A client that cannot
 * be found raises ClientDetailException, while the lookups return null for missing input.
 */
using ApplicationTypes = NorbeVex.AuthServer.Core.Models.ApplicationTypes;
using ClientDetail = NorbeVex.AuthServer.Core.Models.Clients.ClientDetail;
using ClientSearchCondition = NorbeVex.AuthServer.Core.Models.Clients.ClientSearchCondition;
using NorbeVex.AuthServer.Extensions.Localization;
using NorbeVex.AuthServer.Extensions.Models;
using NorbeVex.AuthServer.Extensions.SqlDAL;
using NorbeVex.Library;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.Library.Encryption;
using NorbeVex.ServiceContracts.AccessControlManagement;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;

namespace NorbeVex.AuthServer.Extensions.Services
{
    public class AuthServerClientService
    {
        /// <summary>
        /// Resolved from the service locator once per instance and used for every secret decryption
        /// below.
        /// </summary>
        private IPasswordEncrptionService _encryptionService;

        public AuthServerClientService()
        {
            _encryptionService = ServiceLocator.Resolve<IPasswordEncrptionService>();
        }

        /// <summary>
        /// Gets the Client for given clientId
        /// </summary>
        /// <param name="clientId">Client id as guid</param>
        /// <returns>Client</returns>
        public ClientDetail Get(string clientId)
        {
            // An empty or non-GUID id returns null without any database call, whereas a
            // well-formed id with no matching record throws below.
            if (string.IsNullOrEmpty(clientId) || !clientId.IsValidGuid())
            {
                return null;
            }

            ClientDetail client = new ClientDetailsDAL().Get(clientId);

            if (client == null)
            {
                throw new ClientDetailException(Resources.Exception_ClientNotFound);
            }

            // Redirect URIs are checked before the secret is decrypted, so a client without
            // redirect URIs fails even when its secret is fine. The decryptor gets the client's
            // tenant id as its first argument.
            ManageClientRedirectUris(client);
            client.Secret = _encryptionService.DecryptPassword(client.TenantId.ToString(), client.Secret);

            // Defaults are applied in place, and the same instance is returned.
            return FillTokenLifetimeDefaults(client);
        }

        /// <summary>
        /// Gets the Clients for the given search condition
        /// </summary>
        /// <param name="searchCondition">Client Search Condition having one of the url, tenantId</param>
        /// <returns>Clients</returns>
        public Dictionary<string, ClientDetail> GetClients(ClientSearchCondition searchCondition)
        {
            if (searchCondition == null)
            {
                return null;
            }

            // At least one of Uri or TenantId must be set; with neither, null is returned instead
            // of an exception.
            if (string.IsNullOrEmpty(searchCondition.Uri) && (searchCondition.TenantId == Guid.Empty))
            {
                return null;
            }

            Dictionary<string, ClientDetail> clientDetails = new ClientDetailsDAL().GetClients(searchCondition);
            // A missing setting reads as false; a value that Convert.ToBoolean cannot parse throws
            // FormatException.
            bool enableMultitenantLookup = Convert.ToBoolean(ConfigurationManager.AppSettings["EnableMultiTenantClientLookup"] ?? "false");

            //Input redirect URL did not match with any tenant clients, hence performing a lookup for the same redirect URL in all multi-access enabled clients
            if ((clientDetails == null || clientDetails.Count < 1) && !enableMultitenantLookup)
            {
                throw new ClientDetailException(Resources.Exception_ClientNotFound);    
            }

            // First widening step: the search is repeated with ApplicationTypes set to
            // MultiTenantAccess, keeping the caller's Uri and TenantId.
            if ((clientDetails == null || clientDetails.Count < 1) && enableMultitenantLookup)
            {
                // This assignment, and those in the next step, change the caller's own search
                // condition object, which keeps the new values after the call returns.
                searchCondition.ApplicationTypes = ApplicationTypes.MultiTenantAccess;
                clientDetails = new ClientDetailsDAL().GetClients(searchCondition);
            }

            //Lookup across Portal, If we could't find the client by URL, then we need to lookup in portal client (across tenant)
            if ((clientDetails == null || clientDetails.Count < 1) && enableMultitenantLookup)
            {
                // Second widening step: the tenant is swapped for the product admin tenant, still
                // limited to MultiTenantAccess clients.
                searchCondition.TenantId = ProductAdminConstants.ProductAdminTenantId.ToGuid();
                searchCondition.ApplicationTypes = ApplicationTypes.MultiTenantAccess;

                clientDetails = new ClientDetailsDAL().GetClients(searchCondition);
            }

            //Still not able to find the client
            if (clientDetails == null || clientDetails.Count < 1)
            {
                throw new ClientDetailException(Resources.Exception_NoMultiAccessClientsFound);
            }

            // Each client is prepared the same way as in Get. FillTokenLifetimeDefaults changes
            // the dictionary's entries in place, so its return value is not needed.
            foreach (var client in clientDetails.Values)
            {
                ManageClientRedirectUris(client);
                client.Secret = _encryptionService.DecryptPassword(client.TenantId.ToString(), client.Secret);
                FillTokenLifetimeDefaults(client);
            }

            return clientDetails;
        }

        public ClientDetail GetClientByUri(string clientUri)
        {
            if (string.IsNullOrEmpty(clientUri))
            {
                return null;
            }

            ClientDetail client = new ClientDetailsDAL().GetByUri(clientUri);

            if (client == null)
            {
                throw new ClientDetailException(Resources.Exception_ClientNotFound);
            }

            ManageClientRedirectUris(client);
            client.Secret = _encryptionService.DecryptPassword(client.TenantId.ToString(), client.Secret);

            // Unlike Get, no token lifetime defaults are applied here, so zero lifetimes stay
            // zero.
            return client;
        }

        /// <summary>
        /// Checks for redirect uri duplicates
        /// </summary>
        /// <param name="clientSearchCondition"></param>
        /// <returns></returns>
        public bool IsClientUriDuplicate(ClientSearchCondition clientSearchCondition)
        {
            // The arguments are checked through Guard before the duplicate check is handed to the
            // data layer.
            Guard.Null("searchCondition", clientSearchCondition, false);
            Guard.NullGuid("searchCondition.TenantId", clientSearchCondition.TenantId, true);
            Guard.NullOrEmpty("searchCondition.Uri", clientSearchCondition.Uri, true);
            
            return new ClientDetailsDAL().IsClientUriDuplicate(clientSearchCondition);
        }

        /// <summary>
        /// Checks duplicate client name for a tenant
        /// </summary>
        /// <param name="clientSearchCondition"></param>
        /// <returns></returns>
        public bool IsClientNameDuplicate(ClientSearchCondition clientSearchCondition)
        {
            Guard.Null("clientSearchCondition", clientSearchCondition, false);
            Guard.NullOrEmpty("clientSearchCondition.Name", clientSearchCondition.Name, true);
            Guard.NullGuid("clientSearchCondition.TenantId", clientSearchCondition.TenantId, true);

            return new ClientDetailsDAL().IsClientNameDuplicate(clientSearchCondition);
        }

        /// <summary>
        /// GetTenantClient
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <returns></returns>
        public ClientDetail GetTenantClient(ClientSearchCondition searchCondition)
        {
            // Requires a tenant and an application type; if either is missing, null is returned.
            if (searchCondition == null || searchCondition.TenantId == Guid.Empty || !searchCondition.ApplicationTypes.HasValue)
            {
                return null;
            }

            ClientDetail client = new ClientDetailsDAL().GetTenantClient(searchCondition);

            // A missing record returns null here, unlike Get and GetClientByUri, which throw.
            if (client == null)
            {
                return null;
            }

            ManageClientRedirectUris(client);

            // An empty secret is left as is rather than passed to the decryptor, so a client
            // without a secret still comes back.
            if (!string.IsNullOrEmpty(client.Secret))
            {
                client.Secret = _encryptionService.DecryptPassword(client.TenantId.ToString(), client.Secret);
            }

            return FillTokenLifetimeDefaults(client);
        }

        /// <summary>
        /// Replaces each lifetime that is exactly zero with its app setting, or with 3600 when the
        /// setting is absent; non-zero values, negatives included, are kept. For example, a client
        /// with AccessTokenLifetime 0 and no DefaultAccessTokenLifeTime setting ends up with 3600.
        /// A missing DefaultAccessTokenType setting sets AccessTokenType to null.
        /// </summary>
        private static ClientDetail FillTokenLifetimeDefaults(ClientDetail clientDetail)
        {
            if (clientDetail.AccessTokenLifetime == 0)
            {
                clientDetail.AccessTokenLifetime = Convert.ToInt64(ConfigurationManager.AppSettings["DefaultAccessTokenLifeTime"] ?? "3600");
            }

            if (clientDetail.IdentityTokenLifetime == 0)
            {
                clientDetail.IdentityTokenLifetime = Convert.ToInt64(ConfigurationManager.AppSettings["DefaultIdTokenLifeTime"] ?? "3600");
            }

            if (clientDetail.RefreshTokenLifetime == 0)
            {
                clientDetail.RefreshTokenLifetime = Convert.ToInt64(ConfigurationManager.AppSettings["DefaultRefreshTokenLifeTime"] ?? "3600");
            }

            if (clientDetail.AuthorizationCodeLifetime == 0)
            {
                clientDetail.AuthorizationCodeLifetime = Convert.ToInt64(ConfigurationManager.AppSettings["DefaultAuthorizeCodeLifeTime"] ?? "3600");
            }

            if (string.IsNullOrEmpty(clientDetail.AccessTokenType))
            {
                clientDetail.AccessTokenType = ConfigurationManager.AppSettings["DefaultAccessTokenType"];
            }

            return clientDetail;
        }

        /// <summary>
        /// An empty RedirectUris throws unless RedirectUriFallbackEnabled is true. In that case the
        /// field is filled from app settings. A non-empty value is left untouched.
        /// </summary>
        private static void ManageClientRedirectUris(ClientDetail clientDetail)
        {
            if(string.IsNullOrEmpty(clientDetail.RedirectUris) && Convert.ToBoolean(ConfigurationManager.AppSettings["RedirectUriFallbackEnabled"] ?? "false") == false)
            {
                throw new ClientDetailException(Resources.Exception_ClientRedirectUriEmptyOrInvalid);
            }

            if (string.IsNullOrEmpty(clientDetail.RedirectUris) && Convert.ToBoolean(ConfigurationManager.AppSettings["RedirectUriFallbackEnabled"] ?? "false"))
            {
                var clientApplicationUri = ConfigurationManager.AppSettings["ClientApplicationUri"];

                if (string.IsNullOrEmpty(clientApplicationUri))
                {
                    throw new ClientDetailException(Resources.Exception_ClientRedirectUriEmptyOrInvalid);
                }

                // Trailing slashes are trimmed before joining, so exactly one slash separates the
                // parts; for example, a base of "app/" and a segment of "cb" give "app/cb". A
                // missing segment setting joins as empty, leaving "app/".
                clientApplicationUri = clientApplicationUri.TrimEnd('/') + "/" + ConfigurationManager.AppSettings["AuthorizationCallbackUriSegment"];

                // Stored as a JSON array string that holds that single URI.
                clientDetail.RedirectUris = JsonConvert.SerializeObject(new List<string>()
                {
                    clientApplicationUri
                });
            }
        }
    }
}

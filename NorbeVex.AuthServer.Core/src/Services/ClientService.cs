using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.AuthServer.Core.Helpers;
using NorbeVex.AuthServer.Core.Helpers.ExceptionHelpers;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Enumerations;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.Services.Clients;
using NorbeVex.Library;
using ApplicationTypes = NorbeVex.AuthServer.Core.Models.ApplicationTypes;
using NorbeVex.Library.Encryption;
using NorbeVex.ServiceContracts.AccessControlManagement;
using Microsoft.Practices.Unity;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    ///     The client service class handles the client registration and client management functionalities
    /// </summary>
    public class ClientService : IClientService
    {
        private IClientDetailsDAL _clientDetailsDAL;
        private IPasswordEncrptionService _encryptionService;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientService" /> class.
        /// </summary>
        /// <param name="clientDetailsDAL">The client details dal.</param>
        /// <param name="encryptionService">The encryption service.</param>
        [InjectionConstructor]
        public ClientService(IClientDetailsDAL clientDetailsDAL,
            IPasswordEncrptionService encryptionService)
        {
            _clientDetailsDAL = clientDetailsDAL;
            _encryptionService = encryptionService;
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Gets the manage client details for the provided client Id.
        /// </summary>
        /// <param name="clientId"> The client Id. </param>
        /// <returns> The client details for the client Id. </returns>
        public async Task<ClientDetail> GetAsync(string clientId)
        {
            // Validating the end user details is null or empty and returning null if matches
            if (string.IsNullOrEmpty(clientId) || !clientId.IsValidGuid())
                return null;

            // check if item in cache already then return it
            ClientDetail item = ClientCacheService.Get(clientId);

            // return the cached item when found
            if (item != null)
                return item;

            ClientDetail clientDetails;

            StoreApiInvoker<string, ClientDetail> invoker = new StoreApiInvoker<string, ClientDetail>
            {
                DalInput = clientId,
                ExceptionHandler = DataStoreExceptionsHandler
            };

            // Fetching client information based on client Id.
            clientDetails = await invoker.InvokeAsync(_clientDetailsDAL.GetAsync);

            // checking the client detail object explicitly for the null
            if (clientDetails == null)
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientNotFound"));

            // This runs before decryption, so a client with no redirect URIs and no fallback
            // throws before its secret is touched.
            ManageClientRedirectUris(clientDetails);

            // Decrypt client secret
            clientDetails.Secret = _encryptionService.DecryptPassword(clientDetails.TenantId.ToString(), clientDetails.Secret);

            // return client after filling it with default token lifetime from web.config as per the requirements
            // as part of basic configurations
            return FillTokenLifetimeDefaults(clientDetails);
        }
        
        /// <summary>
        /// Gets the clients async.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns></returns>
        public async Task<Dictionary<string, ClientDetail>> GetClientsAsync(ClientSearchCondition searchCondition)
        {
            // Validating the end user details is null or empty and returning null if matches
            if (searchCondition == null || (string.IsNullOrEmpty(searchCondition.Uri) && searchCondition.TenantId.IsEmpty()))
                return null;

            StoreApiInvoker<ClientSearchCondition, Dictionary<string, ClientDetail>> invoker = new StoreApiInvoker<ClientSearchCondition, Dictionary<string, ClientDetail>>
            {
                DalInput = searchCondition
            };

            // Invoke the api method
            var clientDetails = await invoker.InvokeAsync(_clientDetailsDAL.GetClientsAsync, DataStoreExceptionsHandler, EntityAction.Search);

            // When this setting is off, an empty first result throws at once, with no multi-tenant
            // fallback.
            var useMultiTenantLookup = AppSettingHelpers.GetValue<bool>("EnableMultiTenantClientLookup");

            // checking the client detail object explicitly for the null
            if (clientDetails.IsNullOrEmpty() && !useMultiTenantLookup)
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientNotFound"));

            // This fallback runs only when the setting is on. It reuses the same invoker and
            // search condition, so setting ApplicationTypes here changes what the next store call
            // searches for.
            if (clientDetails.IsNullOrEmpty() && useMultiTenantLookup)
            {
                // Mulit-tenant access types
                searchCondition.ApplicationTypes = ApplicationTypes.MultiTenantAccess;

                // If provided client has not found with the given Uri, search for the clients with mulit-tenant access
                clientDetails = await invoker.InvokeAsync(_clientDetailsDAL.GetClientsAsync, DataStoreExceptionsHandler, EntityAction.Search);
            }

            // This is the last fallback: it keeps the Uri and MultiTenantAccess filter but moves
            // the search to the ProductAdmin tenant. The caller's searchCondition object is
            // changed by these steps and stays changed after the call.
            if (clientDetails.IsNullOrEmpty() && useMultiTenantLookup)
            {
                // Productadmin tenant id
                searchCondition.TenantId = ProductAdminConstants.ProductAdminTenantId.ToGuid();

                // Mulit-tenant access types
                searchCondition.ApplicationTypes = ApplicationTypes.MultiTenantAccess;

                // If provided client has not found with the given Uri, search for the clients with multi-tenant access set by product admin
                clientDetails = await invoker.InvokeAsync(_clientDetailsDAL.GetClientsAsync, DataStoreExceptionsHandler, EntityAction.Search);
            }

            // With the setting on, a miss at all three levels ends here. With it off, the earlier
            // check has already thrown ClientDetailException.
            if (clientDetails.IsNullOrEmpty())
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_NoMultiAccessClientsFound"));

            // return client after filling it with default token lifetime from web.config as per the requirements
            // as part of basic configurations
            foreach (var clientDetail in clientDetails.Values)
            {
                // The same steps run for each result: redirect URIs, then secret decryption, then
                // token defaults. The finished item is then cached, so later GetAsync calls get
                // decrypted secrets from the cache.
                ManageClientRedirectUris(clientDetail);

                // Decrypt client secret
                clientDetail.Secret = _encryptionService.DecryptPassword(clientDetail.TenantId.ToString(), clientDetail.Secret);

                // return client after filling it with default token lifetime from web.config as per the requirements
                FillTokenLifetimeDefaults(clientDetail);

                ClientCacheService.Add(clientDetail);
            }

            return clientDetails;
        }

        /// <summary>
        /// Gets the manage client details for the provided client URI.
        /// </summary>
        /// <param name="clientUri">The client URI.</param>
        /// <returns></returns>
        public async Task<ClientDetail> GetByUri(string clientUri)
        {
            // Validating the end user details is null or empty and returning null if matches
            if (string.IsNullOrEmpty(clientUri))
                return null;

            StoreApiInvoker<string, ClientDetail> invoker = new StoreApiInvoker<string, ClientDetail>
            {
                DalInput = clientUri,
                ExceptionHandler = DataStoreExceptionsHandler
            };

            // Fetching client information based on the client Uri.
            var clientDetails = await invoker.InvokeAsync(_clientDetailsDAL.GetByUriAsync);

            // checking the client detail object explicitly for the null
            if (clientDetails == null)
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientNotFound"));

            ManageClientRedirectUris(clientDetails);

            // Decrypt client secret
            clientDetails.Secret = _encryptionService.DecryptPassword(clientDetails.TenantId.ToString(), clientDetails.Secret);

            // cache it
            ClientCacheService.Add(clientDetails);

            return clientDetails;
        }

        /// <summary>
        ///     Adds the new client
        /// </summary>
        /// <param name="client"> The client details. </param>
        /// <returns> Returns the identifier of the added client </returns>
        public async Task<string> AddAsync(ClientDetail client)
        {
            // Guid must be empty to generate new client id
            client.Id = Guid.Empty;
            
            // Validate the client details object
            ValidateClient(client);

            // Generate a new guid for the client id
            client.Id = Guid.NewGuid();

            // Encrypt client secret before save
            client.Secret = _encryptionService.EncryptPassword(client.TenantId.ToString(), client.Secret);

            // fills the client token expiry configurations with the configuration value or default
            FillTokenLifetimeDefaults(client);

            StoreApiInvoker<ClientDetail, string> invoker = new StoreApiInvoker<ClientDetail, string>
            {
                DalInput = client
            };

            // insert the client information
            string clientId = await invoker.InvokeAsync(_clientDetailsDAL.AddAsync, DataStoreExceptionsHandler, EntityAction.Create);

            // An empty id from the store counts as a failure, even if no exception was raised.
            if (string.IsNullOrEmpty(clientId))
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientAddFailed"));

            // The cache holds the client as GetAsync returns it, with the plain secret.
            client.Secret = _encryptionService.DecryptPassword(client.TenantId.ToString(), client.Secret);
            ClientCacheService.Add(client);

            return clientId;
        }

        /// <summary>
        ///     Updates and existing client
        /// </summary>
        /// <param name="client"> The client details. </param>
        /// <returns> Returns the number of updated records </returns>
        public async Task<int> UpdateAsync(ClientDetail client)
        {
            // Validate the client
            ValidateClient(client);

            // ValidateClient runs before this Id check, so the duplicate queries can run with an
            // empty Id. In that case the record is not excluded from its own duplicate check.
            Guard.NullGuid("client.Id", client.Id, true);

            // Encrypt client secret before update
            client.Secret = _encryptionService.EncryptPassword(client.TenantId.ToString(), client.Secret);

            // fills the client token expiry configurations with the configuration value or default
            FillTokenLifetimeDefaults(client);

            StoreApiInvoker<ClientDetail, int> invoker = new StoreApiInvoker<ClientDetail, int>
                                                             {
                                                                 DalInput = client
                                                             };

            // update the client information
            int response = await invoker.InvokeAsync(_clientDetailsDAL.UpdateAsync, DataStoreExceptionsHandler, EntityAction.Update);

            // Zero affected rows is treated as a failed update.
            if (response < 1)
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientUpdateFailed"));

            // As in AddAsync, the cached client carries the plain secret.
            client.Secret = _encryptionService.DecryptPassword(client.TenantId.ToString(), client.Secret);
            ClientCacheService.Update(client);

            return response;
        }

        /// <summary>
        ///     Deletes an existing client
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <returns>Returns the number of deleted records</returns>
        public async Task<int> DeleteAsync(string clientId)
        {
            Guard.NullOrEmpty("clientId", clientId, false);

            StoreApiInvoker<string, int> invoker = new StoreApiInvoker<string, int>
            {
                DalInput = clientId
            };

            // delete the client
            int response = await invoker.InvokeAsync(_clientDetailsDAL.DeleteAsync, DataStoreExceptionsHandler, EntityAction.Delete);

            // Zero affected rows, for example an unknown id, throws here and leaves the cache
            // untouched.
            if (response < 1)
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientDeleteFailed"));

            // The cache entry is removed only after the store reports at least one deleted row.
            ClientCacheService.Remove(clientId);

            return response;
        }

        /// <summary>
        ///     Soft deletes an existing client
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <returns>
        ///     Returns the number of deleted records
        /// </returns>
        public async Task<int> SoftDeleteAsync(string clientId)
        {
            Guard.NullOrEmpty("clientId", clientId, false);

            StoreApiInvoker<string, int> invoker = new StoreApiInvoker<string, int>
            {
                DalInput = clientId
            };

            // soft delete the client
            int response = await invoker.InvokeAsync(_clientDetailsDAL.SoftDeleteAsync, DataStoreExceptionsHandler, EntityAction.Delete);

            if (response < 1)
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientDeleteFailed"));

            // A soft-deleted client is dropped from the cache, just like a hard delete, so reads
            // then go to the store.
            ClientCacheService.Remove(clientId);

            return response;
        }

        /// <summary>
        /// The search condition must have a TenantId and a Uri. It is passed to the store as given.
        /// </summary>
        public async Task<bool> IsClientUriDuplicate(ClientSearchCondition clientSearchCondition)
        {
            Guard.Null("searchCondition", clientSearchCondition, false);
            Guard.NullGuid("searchCondition.TenantId", clientSearchCondition.TenantId, true);
            Guard.NullOrEmpty("searchCondition.Uri", clientSearchCondition.Uri, true);

            var invoker = new StoreApiInvoker<ClientSearchCondition, bool>()
                              {
                                  DalInput = clientSearchCondition,
                                  ExceptionHandler = DataStoreExceptionsHandler
                              };

            return await invoker.InvokeAsync(_clientDetailsDAL.IsClientUriDuplicate);
        }

        /// <summary>
        /// The search condition must have a Name and a TenantId.
        /// </summary>
        public async Task<bool> IsClientNameDuplicate(ClientSearchCondition clientSearchCondition)
        {
            Guard.Null("clientSearchCondition", clientSearchCondition, false);
            Guard.NullOrEmpty("clientSearchCondition.Name", clientSearchCondition.Name, true);
            Guard.NullGuid("clientSearchCondition.TenantId", clientSearchCondition.TenantId, true);

            var invoker = new StoreApiInvoker<ClientSearchCondition, bool>()
                              {
                                  DalInput = clientSearchCondition,
                                  ExceptionHandler = DataStoreExceptionsHandler,
                              };

            return await invoker.InvokeAsync(_clientDetailsDAL.IsClientNameDuplicate);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Store Exception Handler
        /// </summary>
        /// <param name="operationType"></param>
        /// <param name="innerException"></param>
        private static void DataStoreExceptionsHandler(EntityAction operationType, Exception innerException)
        {
            // Each action maps to its own message, and Read or any unlisted action falls back to
            // the fetch message. This handler always throws a ClientDetailException that wraps the
            // original exception.
            var exceptionMsg = string.Empty;
            switch (operationType)
            {
                case EntityAction.Read:
                default:
                    exceptionMsg = AuthServerResourceManager.GetResourceString("Exception_ClientFetchFailed");
                    break;
                case EntityAction.Create:
                    exceptionMsg = AuthServerResourceManager.GetResourceString("Exception_ClientAddFailed");
                    break;
                case EntityAction.Update:
                    exceptionMsg = AuthServerResourceManager.GetResourceString("Exception_ClientUpdateFailed");
                    break;
                case EntityAction.Delete:
                    exceptionMsg = AuthServerResourceManager.GetResourceString("Exception_ClientDeleteFailed");
                    break;
                case EntityAction.Search:
                    exceptionMsg = AuthServerResourceManager.GetResourceString("Exception_ClientSearchFailed");
                    break;
                case EntityAction.DuplicatesCheck:
                    // DuplicatesCheck cannot tell which check failed, so the name and URI messages
                    // are joined with " or ".
                    exceptionMsg = AuthServerResourceManager.GetResourceString("Exception_ClientDuplicateNameCheckFailed") +
                                   " or " +
                                   AuthServerResourceManager.GetResourceString("Exception_ClientDuplicateUriCheckFailed");
                    break;
            }

            throw new ClientDetailException(exceptionMsg, innerException);
        }

        /// <summary>
        /// Validates the client details
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private void ValidateClient(ClientDetail client)
        {
            Guard.Null("client", client, false);
            Guard.NullGuid("client.TenantId", client.TenantId, true);
            Guard.NullOrEmpty("client.Name", client.Name, true);
            Guard.NullOrEmpty("client.Secret", client.Secret, true);
            Guard.NullOrEmpty("client.ClientType", client.ClientType, true);
            Guard.NullOrEmpty("client.ApplicationTypes", client.ApplicationTypes, true);
            Guard.NullOrEmpty("client.Flows", client.Flows, true);
            Guard.NullOrEmpty("client.RedirectUris", client.RedirectUris, true);
            Guard.NullOrEmpty("client.SigningKeyType", client.SigningKeyType, true);
            Guard.NullOrEmpty("client.AccessTokenType", client.AccessTokenType, true);

            // A value not starting with "[" is taken as a plain list and rewritten as a JSON
            // array, split on commas: "a,b" becomes ["a","b"] and "a" becomes ["a"]. A value
            // already starting with "[" is kept as it is, so callers may pass either form.
            if (!client.RedirectUris.StartsWith("["))
                client.RedirectUris = !client.RedirectUris.Contains(",") ?
                    JsonSerializerFactory.SerializeToString(new List<string> { client.RedirectUris }) :
                    JsonSerializerFactory.SerializeToString(client.RedirectUris.Split(','));

            // The duplicate checks pass the client's own Id, so an update can exclude the record
            // itself. AddAsync sets Id to Guid.Empty first so a new client is compared against
            // every existing one in the tenant.
            if (client.Uri != null &&
                _clientDetailsDAL.IsClientUriDuplicate(new ClientSearchCondition
                {
                    Uri = client.Uri,
                    TenantId = client.TenantId,
                    Id = client.Id
                }).Result)
            {
                throw new DuplicateClientDetailsException(AuthServerResourceManager.GetResourceString("Exception_DuplicateClientUri"));
            }

            if (client.Name != null &&
                _clientDetailsDAL.IsClientNameDuplicate(new ClientSearchCondition
                {
                    Name = client.Name,
                    TenantId = client.TenantId,
                    Id = client.Id
                }).Result)
            {
                throw new DuplicateClientDetailsException(AuthServerResourceManager.GetResourceString("Exception_DuplicateClientName"));
            }

            // Enum.Parse throws if the strings are not names of ApplicationTypes or ClientTypes.
            // It runs only after the URI and name checks have passed.
            ApplicationTypes appType = (ApplicationTypes)Enum.Parse(typeof(ApplicationTypes), client.ApplicationTypes);
            ClientTypes clientType = (ClientTypes)Enum.Parse(typeof(ClientTypes), client.ClientType);

            // This check runs for every client, even one with no Uri or Name. It compares
            // application type and client type within the tenant.
            if (_clientDetailsDAL.IsClientDuplicate(new ClientSearchCondition
            {
                ApplicationTypes = appType,
                ClientType = clientType,
                TenantId = client.TenantId,
                Id = client.Id
            }).Result)
            {
                throw new DuplicateClientDetailsException(AuthServerResourceManager.GetResourceString("Exception_DuplicateClientDetails"));
            }
        }

        /// <summary>
        /// Fills the client token lifetime configurations
        /// </summary>
        /// <param name="clientDetail">The client detail.</param>
        /// <returns></returns>
        private static ClientDetail FillTokenLifetimeDefaults(ClientDetail clientDetail)
        {
            // Fallback to defaults
            if (clientDetail.AccessTokenLifetime == 0)
                clientDetail.AccessTokenLifetime = AppSettingHelpers.GetValue<int>("DefaultAccessTokenLifeTime");

            if (clientDetail.IdentityTokenLifetime == 0)
                clientDetail.IdentityTokenLifetime = AppSettingHelpers.GetValue<int>("DefaultIdTokenLifeTime");

            if (clientDetail.RefreshTokenLifetime == 0)
                clientDetail.RefreshTokenLifetime = AppSettingHelpers.GetValue<int>("DefaultRefreshTokenLifeTime");

            if (clientDetail.AuthorizationCodeLifetime == 0)
                clientDetail.AuthorizationCodeLifetime = AppSettingHelpers.GetValue<int>("DefaultAuthorizeCodeLifeTime");

            // Zero lifetimes above count as unset and take the configured default. Negative values
            // are kept as they are.
            if (string.IsNullOrEmpty(clientDetail.AccessTokenType))
                clientDetail.AccessTokenType = AppSettingHelpers.GetValue<string>("DefaultAccessTokenType");

            return clientDetail;
        }

        /// <summary>
        /// Manages the client redirect URIS.
        /// </summary>
        /// <param name="clientDetail">The client detail.</param>
        private static void ManageClientRedirectUris(ClientDetail clientDetail)
        {
            // An empty redirect list throws unless RedirectUriFallbackEnabled is on.
            if (string.IsNullOrEmpty(clientDetail.RedirectUris) &&
                !AppSettingHelpers.GetValue<bool>("RedirectUriFallbackEnabled"))
                throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientRedirectUriEmptyOrInvalid"));

            if (string.IsNullOrEmpty(clientDetail.RedirectUris) &&
                    AppSettingHelpers.GetValue<bool>("RedirectUriFallbackEnabled"))
            {
                var clientAppUri = AppSettingHelpers.GetValue<string>("ClientApplicationUri");

                if (string.IsNullOrEmpty(clientAppUri))
                    throw new ClientDetailException(AuthServerResourceManager.GetResourceString("Exception_ClientRedirectUriEmptyOrInvalid"));

                clientAppUri = clientAppUri.TrimEnd('/') + "/" + AppSettingHelpers.GetValue<string>("AuthorizationCallbackUriSegment");

                // This is stored as a one-item JSON array, the same form ValidateClient writes.
                clientDetail.RedirectUris = JsonSerializerFactory.SerializeToString(new List<string> { clientAppUri });
            }
        }

        #endregion
    }
}

/*
 * Loads, stores and refreshes per-tenant federation metadata, which is an issuer plus its X509
 * signing tokens. Initialize fetches signing keys from a metadata URL through the retriever,
 * resolves the tenant id from the company code, and persists the result through Save. Save checks
 * each certificate's validity window and stamps the refresh time before handing the record to the
 * DAL. Get looks a record up by tenant id or company code and falls back to the tenant's
 * "FederationMetadataUri" client setting. When the earliest certificate has expired and refresh is
 * allowed, Get re-fetches the keys and replaces the record by Delete then Save in one transaction.
 * Every data-store failure is rethrown as FedMetadataException.
 */
using System;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Contracts.Metadata;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Helpers.ExceptionHelpers;
using NorbeVex.AuthServer.Core.Models.Enumerations;
using NorbeVex.AuthServer.Core.Models.Metadata;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Models;
using System.IdentityModel.Tokens;

namespace NorbeVex.AuthServer.Core.Services.Metadata
{
    public partial class FederationMetadataService : IFederationMetadataService
    {
        /// <summary>
        /// Persistence for FedMetaData records; Save, Get and Delete each reach it only through a
        /// StoreApiInvoker.
        /// </summary>
        readonly IFederationMetadataDAL dal;
        /// <summary>
        /// Fetches issuer and signing tokens from a metadata URL; used by Initialize, by the
        /// refresh path in Get and by the tenant-setting fallback.
        /// </summary>
        readonly IFedMetadataRetreiver retreiver;

        public FederationMetadataService(IFederationMetadataDAL _dal, IFedMetadataRetreiver _retriever)
        {
            dal = _dal;
            retreiver = _retriever;
        }

        /// <summary>
        /// Initialize Metadata
        /// </summary>
        /// <param name="federationMetadataUrl"></param>
        /// <param name="companyCode"></param>
        /// <returns></returns>
        public bool Initialize(string federationMetadataUrl, string companyCode, string clientId)
        {
            // All three values are required; a missing one is reported and gives false instead of
            // an exception.
            if (string.IsNullOrEmpty(federationMetadataUrl) || string.IsNullOrEmpty(companyCode) || string.IsNullOrEmpty(clientId))
            {
                ReportingService.Report("Federation metadata initialization parameters are null or empty");

                return false;
            }

            var ctx = retreiver.GetSigningKeys(federationMetadataUrl);

            // No retrievable signing tokens also gives false, but nothing is reported on this
            // path.
            if (ctx == null || ctx.Tokens == null || ctx.Tokens.Count < 1)
            {
                return false;
            }

            // Resolve tenant id
            var tenantService = ServiceLocator.Resolve<ITenantService>();
            // The company code is turned into a tenant id here because Save requires a non-empty
            // TenantId and throws through Guard otherwise.
            string tenantId = tenantService.GetTenantIdFromTenantCode(companyCode);

            // store metadata
            var keys = new FedMetaData
            {
                ClientId = clientId,
                CompanyCode = companyCode,
                Issuer = ctx.Issuer,
                LastRefreshedOn = DateTime.UtcNow,
                MetadataUrl = federationMetadataUrl,
                MinExpiryDate = ctx.Tokens.Min(exp => exp.Certificate.NotAfter),
                RequiresRefresh = true,
                Status = true,
                TenantId = tenantId,
                Tokens = ctx.Tokens
            };

            // Success means Save returned null or an empty string; any other returned text yields
            // false.
            return string.IsNullOrEmpty(Save(keys));
        }

        /// <summary>
        /// Save metada instance into data store
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public string Save(FedMetaData keys)
        {
            // Only the record itself, TenantId, Tokens and Issuer are guarded here.
            Guard.Null("keys", keys, false);
            Guard.NullOrEmpty("keys.TenantId", keys.TenantId, true);
            Guard.Null("keys.Tokens", keys.Tokens, true);
            Guard.NullOrEmpty("keys.Issuer", keys.Issuer, true);

            // Runs before the store is touched, so a record holding an expired or not-yet-valid
            // certificate throws FedMetadataException and is never saved.
            ValidateCertificateStatus(keys.Tokens);

            // Every save overwrites LastRefreshedOn, so any value the caller set is replaced.
            keys.LastRefreshedOn = DateTime.UtcNow;

            var helper = new StoreApiInvoker<FedMetaData, string>
            {
                DalInput = keys
            };

            // EntityAction.Create is the value DataStoreExceptionsHandler maps to the save-failed
            // message.
            return helper.Invoke(dal.Save, DataStoreExceptionsHandler, EntityAction.Create);
        }

        /// <summary>
        /// Search Federation Metadata
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <returns></returns>
        public FedMetaData Get(FedMetadataSearchCondition searchCondition)
        {
            Guard.Null("searchCondition", searchCondition, false);

            // Either identifier is enough, but at least one is needed to find a record.
            if (string.IsNullOrEmpty(searchCondition.TenantId) && string.IsNullOrEmpty(searchCondition.CompanyCode))
            {
                throw new ArgumentException("Tenant or company identification failed");
            }

            var helper = new StoreApiInvoker<FedMetadataSearchCondition, FedMetaData>
            {
                DalInput = searchCondition,
                ExceptionHandler = DataStoreExceptionsHandler
            };

            FedMetaData fedMetaData = helper.Invoke(dal.Get, DataStoreExceptionsHandler, EntityAction.Search);

            // A missing record, or one without tokens, falls back to the tenant's settings; that
            // fallback needs TenantId and returns null when the lookup used only CompanyCode.
            if (fedMetaData == null || fedMetaData.Tokens == null)
            {
                // Try retrieving federation metadata from tenant specific settings
                fedMetaData = TryGetFederationMetadataFromTenantSetting(searchCondition.TenantId);
            }

            if (fedMetaData == null || fedMetaData.Tokens == null)
            {
                throw new FedMetadataException(AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_FedMetaGet_Failed));
            }

            // The stored MinExpiryDate is recomputed from the current tokens and not trusted. For
            // example, with certificates ending on day 10 and day 40 it becomes day 10.
            fedMetaData.MinExpiryDate = fedMetaData.Tokens.Min(x => x.Certificate.NotAfter);

            // A refresh happens only when RequiresRefresh is set and the earliest expiry has
            // passed. An expired record with RequiresRefresh false is not refreshed; it reaches
            // ValidateCertificateStatus below and throws there.
            if (fedMetaData.RequiresRefresh && fedMetaData.MinExpiryDate < DateTime.UtcNow)
            {
                using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                {
                    string metadataUrl = fedMetaData.MetadataUrl;
                    var ctx = retreiver.GetSigningKeys(metadataUrl);
                    fedMetaData.Issuer = ctx.Issuer;
                    fedMetaData.Tokens = ctx.Tokens;
                    fedMetaData.LastRefreshedOn = DateTime.UtcNow;

                    // The old record is deleted before the refreshed one is saved under the same
                    // scope, so the pair is meant to commit together.
                    Delete(fedMetaData.Id);

                    Save(fedMetaData);

                    // An exception from Delete or Save, including certificate validation in Save,
                    // leaves the scope without Complete, and disposing it rolls the transaction
                    // back.
                    scope.Complete();

                    return fedMetaData;
                }
            }

            // Keys not refreshed above must all be valid now; refreshed keys are checked by Save.
            ValidateCertificateStatus(fedMetaData.Tokens);

            return fedMetaData;
        }

        /// <summary>
        /// Gives null at each missing piece: no tenant id, no tenant or tenant code, or no
        /// non-empty "FederationMetadataUri" setting. Get then throws its own FedMetadataException.
        /// </summary>
        private FedMetaData TryGetFederationMetadataFromTenantSetting(string tenantId)
        {
            if (string.IsNullOrEmpty(tenantId))
            {
                return null;
            }

            var tenantService = ServiceLocator.Resolve<ITenantService>();

            var tenant = tenantService.GetTenantDetailsByTenantId(tenantId);

            if (tenant == null || tenant.TenantDetails == null || string.IsNullOrEmpty(tenant.TenantDetails.TenantCodeString))
            {
                return null;
            }

            var settings = ServiceLocator.Resolve<IClientSettingsService>().Get(tenantId);

            if (settings == null || settings.Count < 1 || !settings.ContainsKey("FederationMetadataUri"))
            {
                return null;
            }

            string federationMetadataUri = settings["FederationMetadataUri"];

            if (string.IsNullOrEmpty(federationMetadataUri))
            {
                return null;
            }

            var issuerSigningKeys = retreiver.GetSigningKeys(federationMetadataUri);

            var fedMetadata = new FedMetaData
            {
                CompanyCode = tenant.TenantDetails.TenantCodeString,
                Issuer = issuerSigningKeys.Issuer,
                LastRefreshedOn = DateTime.UtcNow,
                MetadataUrl = federationMetadataUri,
                MinExpiryDate = issuerSigningKeys.Tokens.Min(fmd => fmd.Certificate.NotAfter),
                RequiresRefresh = true,
                Status = true,
                TenantId = tenantId,
                Tokens = issuerSigningKeys.Tokens
            };

            // The result of the fallback is saved straight away, so the next Get finds it in the
            // store; Save's return value is ignored here.
            Save(fedMetadata);

            return fedMetadata;
        }

        /// <summary>
        /// Delete a record
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int Delete(string Id)
        {
            Guard.NullOrEmpty("Id", Id, false);

            var helper = new StoreApiInvoker<string, int>
            {
                DalInput = Id
            };

            return helper.Invoke(dal.Delete, DataStoreExceptionsHandler, EntityAction.Delete);
        }

        /// <summary>
        /// Validate certificates status
        /// </summary>
        private static void ValidateCertificateStatus(List<X509SecurityToken> tokens)
        {
            // Null or empty token lists pass without any check.
            if (tokens == null || tokens.Count() < 1)
            {
                return;
            }

            // If any one certificate has expired, the whole set is rejected.
            if (tokens.Any(td => td.Certificate.NotAfter < DateTime.UtcNow))
            {
                throw new FedMetadataException(AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_FedMetadata_TokenExpired));
            }

            // A NotBefore equal to the current time also counts as not yet valid, because the
            // comparison is >=.
            if (tokens.Any(td => td.Certificate.NotBefore >= DateTime.UtcNow))
            {
                throw new FedMetadataException(AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_FedMetadata_TokenNotReady));
            }
        }

        /// <summary>
        /// Data store exception handler
        /// </summary>
        /// <param name="operationType"></param>
        /// <param name="innerException"></param>
        private void DataStoreExceptionsHandler(EntityAction operationType, Exception innerException)
        {
            string message = null;

            // The operation type only chooses the message; Update and Delete share the
            // delete-failed text, and any other value falls back to the get-failed text.
            switch (operationType)
            {
                case EntityAction.Create:
                    message = AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_FedMetaSave_Failed);
                    break;

                case EntityAction.Update:
                case EntityAction.Delete:
                    message = AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_FedMetaDelete_Failed);
                    break;

                case EntityAction.Search:
                    message = AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_FedMeta_Exception);
                    break;

                default:
                    message = AuthServerResourceManager.GetResourceString(ResourceConstants.Exception_FedMetaGet_Failed);
                    break;
            }

            // This always throws, wrapping the original exception, so callers of Save, Get and
            // Delete see FedMetadataException rather than the store's own exception type.
            throw new FedMetadataException(message, innerException);
        }
    }
}

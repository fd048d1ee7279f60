#region using
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Models.Consents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Ancilliary;
using Microsoft.Practices.Unity;
using NorbeVex.AuthServer.Core.Helpers.ExceptionHelpers;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Enumerations;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Services.CacheServices;
using NorbeVex.Library;
#endregion
namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// This is the consent service class, it provides the methods that store user consent and process the user consent forms.
    /// </summary>
    public class ConsentService : IConsentService
    {
        private IScopeService _scopeService;
        private IClientService _clientService;
        private IConsentsDAL _dal;

        /// <summary>
        /// This is the default constructor dependency injection with consent DAL.
        /// </summary>
        /// <param name="consentDAL">Consents DAL provider instance</param>
        [InjectionConstructor]
        public ConsentService(IConsentsDAL consentDAL, IScopeService scopeService, IClientService clientService)
        {
            _dal = consentDAL;
            // Missing scope or client services are resolved from the service locator. The consent
            // DAL has no such fallback.
            _scopeService = scopeService ?? ServiceLocator.Resolve<IScopeService>();
            _clientService = clientService ?? ServiceLocator.Resolve<IClientService>();
        }

        /// <summary>
        /// This method is used to add a consent record.
        /// </summary>
        /// <param name="userConsent">The consent record.</param>
        /// <returns></returns>
        public async Task<string> AddAsync(UserConsent userConsent)
        {
            // The client and tenant ids must be present. SubjectDetail is not checked here, but
            // the duplicate check dereferences it.
            if (userConsent == null || userConsent.ClientId.IsEmpty() || userConsent.TenantId.IsEmpty())
            {
                throw new ArgumentNullException(AuthServerResourceManager.GetResourceString("Exception_ConsentInvalidOrNull"));
            }

            // The duplicate check runs before the insert and throws if this client and tenant
            // already have a consent for the same user and provider. SubjectDetail is read here,
            // so it must be set.
            await CheckDuplicateMap(userConsent).ConfigureAwait(continueOnCapturedContext: false);

            var consentInvoker = new StoreApiInvoker<UserConsent, string>
            {
                DalInput = userConsent
            };

            var result = await consentInvoker.InvokeAsync(this._dal.AddAsync, SubjectsExceptionsHandler, EntityAction.Create).ConfigureAwait(continueOnCapturedContext: false);

            return result;
        }

        /// <summary>
        /// This method is used to update a consent record.
        /// </summary>
        /// <param name="client">The client to which the consent is associated.</param>
        /// <param name="subject">The user principal.</param>
        /// <param name="scopes">The scopes.</param>
        /// <returns></returns>
        public async Task<int> UpdateAsync(ClientDetail client, ClaimsPrincipal subject, IEnumerable<string> scopes)
        {
            // Clients that do not allow remembered consent are rejected before any lookup, so
            // nothing is read or written for them.
            if (!client.AllowRememberConsent)
            {
                throw new ScopesException(AuthServerResourceManager.GetResourceString("Exception_ClientDoesntAllowScopeStorage"));
            }

            UserConsent consent = await this.GetConsentAsync(client, subject).ConfigureAwait(continueOnCapturedContext: false);

            // -1 means nothing was stored: there is no consent, or the record does not allow
            // storing or remembering it. It is kept apart from the count the store returns.
            if (consent == null || !consent.IsConsentStorageAllowed || !consent.RememberConsent)
            {
                return -1;
            }

            // With nothing stored yet, the whole new scope list becomes the remembered consent.
            if (string.IsNullOrEmpty(consent.ConsentedScopes))
            {
                consent.ConsentedScopes = JsonSerializerFactory.SerializeToString<IEnumerable<string>>(scopes);
            }
            else
            {
                // The stored scopes are a JSON array as saved here, or a comma list as the consent
                // screen saves them.
                var tempScopes = consent.ConsentedScopes.TrimStart().StartsWith("[") ? JsonSerializerFactory.DeserializeFromString<List<string>>(consent.ConsentedScopes) : consent.ConsentedScopes.Split(',').ToList();

                // Stored scopes are kept and new scopes are added. For example, stored [a, b, c]
                // and new [b, d] leave [a, b, c, d]. The comparison is ordinal and case-sensitive.
                tempScopes = ((IEnumerable<string>)tempScopes).Union(scopes).ToList();

                consent.ConsentedScopes = JsonSerializerFactory.SerializeToString<List<string>>(tempScopes);
            }

            var consentInvoker = new StoreApiInvoker<UserConsent, int>
            {
                DalInput = consent
            };

            var result = await consentInvoker.InvokeAsync(this._dal.UpdateAsync, SubjectsExceptionsHandler, EntityAction.Update).ConfigureAwait(continueOnCapturedContext: false);

            return result;
        }

        /// <summary>
        /// This method is used to delete the consent record.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <param name="subjectId">The subject id.</param>
        /// <returns></returns>
        public async Task<int> DeleteAsync(string clientId, string subjectId)
        {
            // Both ids are required. Both are converted with ToGuid before they reach the store.
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(subjectId))
            {
                throw new ArgumentNullException(AuthServerResourceManager.GetResourceString("Exception_ClientSubjectParametersNullOrEmpty"));
            }

            var consentInvoker = new StoreApiInvoker<ConsentSearchCondition, int>
            {
                DalInput = new ConsentSearchCondition
                {
                    ClientId = clientId.ToGuid(),
                    UserId = subjectId.ToGuid(),
                }
            };

            // Removes the consents for this client and user pair and returns the count reported by
            // the store.
            var result = await consentInvoker.InvokeAsync(this._dal.DeleteConsentsAsync, SubjectsExceptionsHandler, EntityAction.Delete).ConfigureAwait(continueOnCapturedContext: false);

            return result;
        }

        /// <summary>
        /// This consent result is used to check whether a consent is required. 
        /// </summary>
        /// <param name="client">The client to which the consent is associated</param>
        /// <param name="subject">The user principal.</param>
        /// <param name="requestedScopes">The scopes.</param>
        /// <returns></returns>
        public async Task<bool> RequiresConsentAsync(ClientDetail client, string tenantId, ClaimsPrincipal subject, IEnumerable<string> requestedScopes)
        {
            if (!client.RequireConsent)
            {
                return false;
            }

            UserConsent consent = await this.GetConsentAsync(client, subject).ConfigureAwait(continueOnCapturedContext: false);

            // With no record, or no consented scopes, the user must always be asked.
            if (consent == null || string.IsNullOrEmpty(consent.ConsentedScopes))
            {
                return true;
            }

            List<string> consentedScopesList;

            // A JSON array is read as a list of scopes. Otherwise a value with no comma is treated
            // as one consented scope, and other stored text is split on commas, with no trimming.
            if (consent.ConsentedScopes.TrimStart().StartsWith("["))
            {
                consentedScopesList = JsonSerializerFactory.DeserializeFromString<List<string>>(consent.ConsentedScopes);
            }
            else if (!consent.ConsentedScopes.Contains(','))
            {
                consentedScopesList = new List<string>();

                consentedScopesList.Add(consent.ConsentedScopes);
            }
            else
            {
                consentedScopesList = consent.ConsentedScopes.Split(',').ToList();
            }

            if (consentedScopesList == null || consentedScopesList.Count < 1)
            {
                return true;
            }

            // The "profile" scope is left out of the comparison, so asking for it never forces a
            // consent prompt by itself.
            requestedScopes = requestedScopes.Where(rs => rs != "profile");

            // "all" is replaced by the scopes set up for this client in the given tenant. A client
            // with no tenant always has to ask again.
            if (requestedScopes.Contains("all"))
            {
                if (client.TenantId.IsEmpty())
                {
                    return true;
                }

                IEnumerable<Scope> tenantScopes = await this._scopeService.GetClientScopesAsync(client.Id.ToString(), tenantId).ConfigureAwait(continueOnCapturedContext: false);

                requestedScopes = requestedScopes.Where(rs => rs != "all").Union(tenantScopes.Select(tss => tss.Name));
            }

            // Consented scopes are matched to requested ones without regard to case.
            var scopeIntersectionList = consentedScopesList.Intersect(requestedScopes, StringComparer.OrdinalIgnoreCase).ToList();

            // Consent is enough only when every requested scope matched. Intersect yields distinct
            // values, so a scope requested twice makes the counts differ and the user is asked
            // again. For example, consented "read,write" and requested ["READ", "profile"] leave
            // one requested scope and one match, so no prompt is needed.
            if (scopeIntersectionList.Count == requestedScopes.Count())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method is used to get subject by provider id.
        /// </summary>
        /// <param name="providerId">The provider id.</param>
        /// <param name="clientId">The client id to which this subject is associated.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public async Task<SubjectDetail> GetSubjectByProviderAsync(string providerId, string clientId, string tenantId)
        {
            // The tenant and client ids are required, but providerId is passed through unchecked.
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("clientId", clientId);

            var subjectInvoker = new StoreApiInvoker<ConsentSearchCondition, SubjectDetail>()
            {
                DalInput = new ConsentSearchCondition
                {
                    ProviderId = providerId,
                    ClientId = clientId.ToGuid(),
                    TenantId = tenantId.ToGuid(),
                },
                ExceptionHandler = SubjectsExceptionsHandler
            };

            var result = await subjectInvoker.InvokeAsync(this._dal.GetSubjectByProviderAsync, operationType: EntityAction.Read).ConfigureAwait(continueOnCapturedContext: false);

            return result;
        }

        /// <summary>
        /// This method is used to get subject by user.
        /// </summary>
        /// <param name="clientId">The client id to which this subject is associated.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userId">THe user id.</param>
        /// <returns></returns>
        public async Task<SubjectDetail> GetSubjectByUserAsync(string providerId, string clientId, string tenantId, string userId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Guard.NullOrEmpty("clientId", clientId);

            // Without a user id, the subject is looked up by provider alone.
            if (string.IsNullOrEmpty(userId))
            {
                 return await this.GetSubjectByProviderAsync(providerId, clientId, tenantId).ConfigureAwait(continueOnCapturedContext: false);
            }

            var subjectInvoker = new StoreApiInvoker<ConsentSearchCondition, SubjectDetail>()
            {
                DalInput = new ConsentSearchCondition
                {
                    ClientId = clientId.ToGuid(),
                    ProviderId = providerId,
                    TenantId = tenantId.ToGuid(),
                    UserId = userId.ToGuid(),
                }
            };

            var result = await subjectInvoker.InvokeAsync(this._dal.GetSubjectByUserAsync, SubjectsExceptionsHandler, EntityAction.Search).ConfigureAwait(continueOnCapturedContext: false);

            return result;
        }

        /// <summary>
        /// This method is used search subjects done over a client with support for paging etc.
        /// </summary>
        /// <param name="searchCondition">THe search condition.</param>
        /// <returns></returns>
        public async Task<SubjectDetail> SearchAsync(SubjectDetailSearchCondition searchCondition)
        {
            Guard.Null("searchCondition", searchCondition);
            // The tenant id may be blank here, but it may not be null.
            Guard.NullOrEmpty("searchCondition.TenantId", searchCondition.TenantId, true);

            var subjectInvoker = new StoreApiInvoker<SubjectDetailSearchCondition, SubjectDetail>()
            {
                DalInput = searchCondition,
                ExceptionHandler = SubjectsExceptionsHandler
            };

            var result = await subjectInvoker.InvokeAsync(this._dal.SearchAsync, operationType: EntityAction.Read).ConfigureAwait(continueOnCapturedContext: false);

            return result;
        }

        /// <summary>
        /// This method is used to add subjects collection.
        /// </summary>
        /// <param name="subjects">The subjects collection.</param>
        /// <returns></returns>
        public async Task AddSubjects(List<SubjectDetail> subjects)
        {
            // An empty or null list is rejected before anything is written.
            Guard.NullOrEmptyEnumerable("subjects", subjects);
           
            // Every subject is marked active before it is stored, which overwrites whatever status
            // the caller set.
            subjects.ForEach(subject => subject.Status = true);

            var subjectInvoker = new StoreApiInvoker<List<SubjectDetail>, int>
            {
                DalInput = subjects
            };

            await subjectInvoker.InvokeAsync(this._dal.AddSubjects, SubjectsExceptionsHandler, EntityAction.Create).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// This method is used to get authentication providers supported.
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<string, AuthenticationProvider>> GetAuthenticationProviders()
        {
            var result = NorbeVex.AuthServer.Core.Services.CacheServices.AuthenticationProvidersCacheService.Get();

            // An empty cache falls through to the store. An empty store result throws and is never
            // cached, so the next call tries the store again.
            if (result.IsNullOrEmpty())
            {
                var typeInvoker = new StoreApiInvoker<string, Dictionary<string, AuthenticationProvider>>()
                {
                    DalInput = null,
                    ExceptionHandler = SubjectsExceptionsHandler
                };

                result = await typeInvoker.InvokeAsync(this._dal.GetAuthenticationProviders, operationType: EntityAction.Read).ConfigureAwait(continueOnCapturedContext: false);

                if (result.IsNullOrEmpty())
                {
                    throw new SubjectDetailException(AuthServerResourceManager.GetResourceString("Exception_AuthProviderFetchFailed"));
                }

                NorbeVex.AuthServer.Core.Services.CacheServices.AuthenticationProvidersCacheService.Add(result);
            }

            return result;
        }

        /// <summary>
        /// This method is used to get authentication types.
        /// </summary>
        /// <param name="providers"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, AuthenticationType>> GetAuthenticationTypesAsync(params string[] providers)
        {
            // When providers are given, the cache entry is keyed by that set. A null or empty
            // array uses the entry for all types.
            var result = (providers != null && providers.Length > 0 ? NorbeVex.AuthServer.Core.Services.CacheServices.AuthenticationTypesCacheService.Get(providers) : NorbeVex.AuthServer.Core.Services.CacheServices.AuthenticationTypesCacheService.Get());
            
            if (result.IsNullOrEmpty())
            {
                var typeInvoker = new StoreApiInvoker<string[], Dictionary<string, AuthenticationType>>()
                {
                    DalInput = providers,
                    ExceptionHandler = SubjectsExceptionsHandler
                };

                result = await typeInvoker.InvokeAsync(this._dal.GetAuthenticationTypesAsync, operationType: EntityAction.Read).ConfigureAwait(continueOnCapturedContext: false);

                // An empty result throws before anything is cached.
                if (result.IsNullOrEmpty())
                {
                    throw new SubjectDetailException(AuthServerResourceManager.GetResourceString("Exception_AuthTypesFetchFailed"));
                }

                // The result is cached under the same key it was read with, so later calls with
                // the same providers find it.
                if (!providers.IsNullOrEmpty())
                {
                    NorbeVex.AuthServer.Core.Services.CacheServices.AuthenticationTypesCacheService.Add(result, providers);
                }
                else
                {
                    NorbeVex.AuthServer.Core.Services.CacheServices.AuthenticationTypesCacheService.Add(result);
                }
            }

            return result;
        }    

        /// <summary>
        /// This method is used to determine whether the consent based on a particular consent search condition exists or not.
        /// </summary>
        /// <param name="consentSearchCondition"></param>
        /// <returns></returns>
        public async Task<bool> DoesConsentExistAsync(ConsentSearchCondition consentSearchCondition)
        {
            // Only the condition object itself must be non-null. Each field may be blank, so the
            // search can be made with any subset of them.
            Guard.Null("consentSearchCondition", consentSearchCondition);
            Guard.NullGuid("consentSearchCondition.ClientId", consentSearchCondition.ClientId, true);
            Guard.NullGuid("consentSearchCondition.TenantId", consentSearchCondition.TenantId, true);
            Guard.NullGuid("consentSearchCondition.UserId", consentSearchCondition.UserId, true);
            Guard.Null("consentSearchCondition.ProviderId", consentSearchCondition.ProviderId, true);

            var consentInvoker = new StoreApiInvoker<ConsentSearchCondition, bool>()
            {
                DalInput = consentSearchCondition
            };

            var result = await consentInvoker.InvokeAsync(this._dal.DoesConsentExistAsync, SubjectsExceptionsHandler, EntityAction.Search).ConfigureAwait(continueOnCapturedContext: false);

            return result;
        }

        #region Private method
        /// <summary>
        /// Turns a failed store call into a SubjectDetailException with a message for each action,
        /// keeping the inner exception.
        /// </summary>
        private static void SubjectsExceptionsHandler(EntityAction operationType, Exception innerException)
        {
            string message = null;
            switch (operationType)
            {
                case EntityAction.Read:
                    message = AuthServerResourceManager.GetResourceString("Exception_SubjectFetchFailed");
                    break;
                case EntityAction.Create:
                    message = AuthServerResourceManager.GetResourceString("Exception_SubjectAddFailed");
                    break;
                case EntityAction.Update:
                    message = AuthServerResourceManager.GetResourceString("Exception_SubjectUpdateFailed");
                    break;
                case EntityAction.Delete:
                    message = AuthServerResourceManager.GetResourceString("Exception_SubjectDeleteFailed");
                    break;
                case EntityAction.Search:
                    message = AuthServerResourceManager.GetResourceString("Exception_SubjectSearchFailed");
                    break;
                // Only the duplicate check returns without raising. Every other action throws, and
                // an action not listed throws with a null message.
                case EntityAction.DuplicatesCheck:
                    return;
            }

            throw new SubjectDetailException(message, innerException);
        }

        /// <summary>
        /// This method is used to check a duplicate consent entry.
        /// </summary>
        /// <param name="userConsent">The consent whose duplicate must be checked.</param>
        /// <returns></returns>
        private async Task CheckDuplicateMap(UserConsent userConsent)
        {
            var consentInvoker = new StoreApiInvoker<ConsentSearchCondition, bool>()
            {
                DalInput = new ConsentSearchCondition
                {
                    ClientId = userConsent.ClientId,
                    TenantId = userConsent.TenantId,
                    UserId = userConsent.SubjectDetail.UserId,
                    ProviderId = userConsent.SubjectDetail.ProviderId,
                }
            };

            var result = await consentInvoker.InvokeAsync(this._dal.DoesConsentExistAsync, SubjectsExceptionsHandler, EntityAction.Search).ConfigureAwait(continueOnCapturedContext: false);

            if (result)
            {
                throw new SubjectDetailException(AuthServerResourceManager.GetResourceString("Exception_SubjectConsentMappingDuplicate"));
            }
        }

        private async Task<UserConsent> GetConsentAsync(ClientDetail client, ClaimsPrincipal subject)
        {
            // The "sub" claim is required and must convert to a Guid, since it is used as the user
            // id.
            var subjectClaim = subject.FindFirst("sub");

            if (subjectClaim == null || string.IsNullOrEmpty(subjectClaim.Value))
            {
                throw new SubjectDetailException(AuthServerResourceManager.GetResourceString("Exception_UserInfoMissing"));
            }

            var consentInvoker = new StoreApiInvoker<ConsentSearchCondition, UserConsent>()
            {
                DalInput = new ConsentSearchCondition
                {
                    ClientId = client.Id,
                    UserId = subjectClaim.Value.ToGuid()
                },
                ExceptionHandler = SubjectsExceptionsHandler
            };

            // The store may return null when no consent exists. Callers treat null as "no consent"
            // rather than as an error.
            return await consentInvoker.InvokeAsync(this._dal.GetAsync, operationType: EntityAction.Read).ConfigureAwait(continueOnCapturedContext: false);
        }
        #endregion
    }
}

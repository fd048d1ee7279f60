/*
 * Declares the asynchronous consent and subject operations. It adds, updates and deletes a user's
 * consent for a client, checks whether consent is required for a set of requested scopes in a
 * tenant, and finds subject details by provider, by user or by a search condition. It also
 * bulk-adds subjects and reads the authentication providers and types. AddAsync returns a string,
 * while UpdateAsync and DeleteAsync return an int whose meaning the implementation defines.
 */
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Consents;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks; 

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    public interface IConsentService
    {
        Task<string> AddAsync(UserConsent userConsent);
        Task<int> UpdateAsync(ClientDetail client, ClaimsPrincipal subject, IEnumerable<string> scopes);
        Task<int> DeleteAsync(string clientId, string subjectId);
        Task<bool> RequiresConsentAsync(ClientDetail client,string tenantId,ClaimsPrincipal subject, IEnumerable<string> requestedScopes);
        Task<SubjectDetail> GetSubjectByProviderAsync(string providerId, string clientId, string tenantId);
        Task<SubjectDetail> GetSubjectByUserAsync(string providerId, string clientId, string tenantId, string userId);
        /// <summary>
        /// Because providers is a params array, callers may pass one name, several names or none,
        /// and get back a dictionary keyed by string.
        /// </summary>
        Task<Dictionary<string, AuthenticationType>> GetAuthenticationTypesAsync(params string[] providers);
        Task<SubjectDetail> SearchAsync(SubjectDetailSearchCondition searchCondition);
        Task AddSubjects(List<SubjectDetail> subjects);
        Task<Dictionary<string, AuthenticationProvider>> GetAuthenticationProviders();
        Task<bool> DoesConsentExistAsync(ConsentSearchCondition consentSearchCondition);
    }

}

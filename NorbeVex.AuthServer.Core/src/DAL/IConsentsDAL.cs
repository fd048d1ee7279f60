/*
 * Declares persistence of user consents and of the subject records linked to them, plus lookups of
 * authentication types and providers by provider.
 */
using NorbeVex.AuthServer.Core.Models.Consents;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.DAL
{
    public interface IConsentsDAL
    {
        /// <summary>
        /// Takes a batch of subjects in one call and returns an int.
        /// </summary>
        Task<int> AddSubjects(List<SubjectDetail> subjects);
        Task<string> AddAsync(UserConsent consent);
        Task<int> UpdateAsync(UserConsent consent);
        /// <summary>
        /// DeleteAsync identifies a single consent by three IDs, while DeleteConsentsAsync removes
        /// every consent that matches a search condition.
        /// </summary>
        Task<int> DeleteAsync(string consentId, string clientId, string subjectId);
        Task<int>DeleteConsentsAsync(ConsentSearchCondition searchCondition);
        Task<UserConsent>GetAsync(ConsentSearchCondition consentSearchCondition);
        /// <summary>
        /// Subjects can be looked up by provider or by user with a ConsentSearchCondition, or
        /// through SearchAsync with a SubjectDetailSearchCondition.
        /// </summary>
        Task<SubjectDetail>GetSubjectByProviderAsync(ConsentSearchCondition consentSearchCondition);
        Task<SubjectDetail> GetSubjectByUserAsync(ConsentSearchCondition consentSearchCondition);
        /// <summary>
        /// Takes an array of provider strings and returns results keyed by string.
        /// </summary>
        Task<Dictionary<string,AuthenticationType>>GetAuthenticationTypesAsync(string[] providers);
        Task<SubjectDetail> SearchAsync(SubjectDetailSearchCondition searchCondition);
        Task<Dictionary<string, AuthenticationProvider>> GetAuthenticationProviders(string providerId);
        Task<bool> DoesConsentExistAsync(ConsentSearchCondition consentSearchCondition);
    }
}

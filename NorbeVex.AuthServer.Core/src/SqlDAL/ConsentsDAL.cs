/*
 * Stores and queries user consents, the subject records they point to, and authentication
 * providers and types through an Entity Framework context. Every public method gets its context
 * from ConsentContext inside a using block, so no tracking state carries over between calls and
 * returned entities are detached. Writes attach caller-supplied objects, set their entity state by
 * hand and then save once with SaveChangesAsync. Most reads build a query from optional filters,
 * skipping a criterion that is null, empty or an empty Guid, and return the first match or a
 * dictionary keyed by id text.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.SqlDAL
{
    /// <summary>
    /// Holds no instance state, so every method works only on the context it opens itself.
    /// </summary>
    public class ConsentsDAL : IConsentsDAL
    {
        #region Private methods
        /// <summary>
        /// Name of the connection entry that DbMetaData.GetConnectionString looks up each time a
        /// context is built.
        /// </summary>
        private const string _clientEntities = "ConsentManagementEntities";

        /// <summary>
        /// Builds a new context on every call; the caller owns it and disposes it through its using
        /// block.
        /// </summary>
        private ConsentManagementEntities ConsentContext()
        {
            var u = DbMetaData.GetConnectionString(_clientEntities);
            ConsentManagementEntities ctx = new ConsentManagementEntities(u.ConnectionString);

            // Disable Lazy Loading for this Context
            ctx.Configuration.LazyLoadingEnabled = false;
            // With lazy loading and proxies off, entities come back as plain instances and
            // navigation properties stay unfilled unless a query uses Include or a join, as
            // DeleteConsentsAsync and DoesConsentExistAsync do.
            ctx.Configuration.ProxyCreationEnabled = false;

            return ctx;
        }
        #endregion

        #region IConsentsDAL Members
        /// <summary>
        /// Inserts the consent with a fresh Id and decides how its SubjectDetail is tracked, so a
        /// single save writes the consent and, when needed, a new or updated subject row; returns
        /// the new consent Id as text.
        /// </summary>
        public async Task<string> AddAsync(UserConsent consent)
        {
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                consent.Id = Guid.NewGuid();

                var newSubject = false;

                // A missing or empty SubjectId means a new subject: it gets one new Guid, used
                // both as the subject's Id and as the consent's foreign key.
                if (consent.SubjectId == null || GuidExtensions.IsEmpty(consent.SubjectId.Value))
                {
                    newSubject = true;
                    var subjectId = Guid.NewGuid();
                    consent.SubjectDetail.Id = subjectId;
                    consent.SubjectId = subjectId;
                    ctx.SubjectDetails.Add(consent.SubjectDetail);
                }

                // Picks the subject's entity state before UserConsents.Add. Add marks untracked
                // entities it reaches from the consent as Added but keeps the state of ones
                // already tracked. A non-empty Id with UpdatedBy set means Modified; otherwise a
                // new subject is Added. An existing one is Unchanged: for example, a subject with
                // an Id but UpdatedBy null is attached as Unchanged and only the consent row is
                // inserted.
                if (consent.SubjectDetail != null && !GuidExtensions.IsEmpty(consent.SubjectDetail.Id) && consent.SubjectDetail.UpdatedBy != null)
                {
                    ctx.Entry(consent.SubjectDetail).State = EntityState.Modified;
                }
                else
                {
                    if (newSubject)
                    {
                        ctx.Entry(consent.SubjectDetail).State = EntityState.Added;
                        newSubject = false;
                    }
                    else
                    {
                        if (consent.SubjectDetail != null)
                            ctx.Entry(consent.SubjectDetail).State = EntityState.Unchanged;
                    }
                }
                ctx.UserConsents.Add(consent);

                await ctx.SaveChangesAsync();

                return consent.Id.ToString();
            }
        }

        /// <summary>
        /// Inserts every subject in one save and returns the list's Count rather than the number
        /// SaveChangesAsync reports; an empty list saves nothing and returns 0.
        /// </summary>
        public async Task<int> AddSubjects(List<SubjectDetail> subjects)
        {
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                subjects.ForEach(subject =>
                {
                    ctx.SubjectDetails.Add(subject);
                });

                await ctx.SaveChangesAsync();

                return subjects.Count;
            }
        }

        /// <summary>
        /// Attaches the caller's objects and marks them Modified, so every mapped column is written
        /// back from the given values. The result is the number of rows saved, for example 2 when a
        /// SubjectDetail is passed along with the consent.
        /// </summary>
        public async Task<int> UpdateAsync(UserConsent consent)
        {
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                if (consent.SubjectDetail != null)
                {
                    ctx.SubjectDetails.Attach(consent.SubjectDetail);
                    ctx.Entry(consent.SubjectDetail).State = EntityState.Modified;
                }

                ctx.UserConsents.Attach(consent);
                ctx.Entry(consent).State = EntityState.Modified;

                var consentCount = await ctx.SaveChangesAsync();

                return consentCount;
            }
        }

        /// <summary>
        /// Each non-empty id narrows the active consents, and at most one matching consent is
        /// deleted. If all three ids are empty, only the Status filter applies and the first active
        /// consent the query returns is deleted.
        /// </summary>
        public async Task<int> DeleteAsync(string consentId, string clientId, string subjectId)
        {
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                var consents = ctx.UserConsents.Where(uc => uc.Status);

                if (!string.IsNullOrEmpty(clientId))
                {
                    var gclientid = clientId.ToGuid();
                    consents = consents.Where(uc => uc.ClientId == gclientid);
                }

                if (!string.IsNullOrEmpty(subjectId))
                {
                    var gsubjectId = subjectId.ToGuid();
                    consents = consents.Where(uc => uc.SubjectId == gsubjectId);
                }

                if (!string.IsNullOrEmpty(consentId))
                {
                    var gConsentId = consentId.ToGuid();
                    consents = consents.Where(uc => uc.Id == gConsentId);
                }

                // FirstOrDefault gives null when nothing matches, and then nothing is deleted.
                UserConsent userconsent = consents.FirstOrDefault();

                if (userconsent == null)
                    return 0;

                ctx.UserConsents.Attach(userconsent);
                ctx.Entry(userconsent).State = EntityState.Deleted;

                var count = await ctx.SaveChangesAsync();

                return count;
            }
        }

        /// <summary>
        /// Deletes every active consent matching the client and the subject's user, and returns the
        /// count from SaveChangesAsync. An empty ClientId or UserId drops that filter.
        /// </summary>
        public async Task<int> DeleteConsentsAsync(ConsentSearchCondition searchCondition)
        {
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                // The Include loads SubjectDetail, because with lazy loading off the UserId filter
                // below needs the subject in the same query.
                var consents = ctx.UserConsents.Include("SubjectDetail")
                                                .Where(uc => uc.Status);

                if (!GuidExtensions.IsEmpty(searchCondition.ClientId))
                    consents = consents.Where(uc => uc.ClientId == searchCondition.ClientId);

                if (!GuidExtensions.IsEmpty(searchCondition.UserId))
                    consents = consents.Where(uc => uc.SubjectDetail.UserId == searchCondition.UserId);

                // Enumerating the query loads and tracks each consent in this context, and marking
                // it Deleted queues it for the single save that follows.
                foreach (var consent in consents)
                {
                    ctx.UserConsents.Attach(consent);
                    ctx.Entry(consent).State = EntityState.Deleted;
                }

                var count = await ctx.SaveChangesAsync();

                return count;
            }
        }

        /// <summary>
        /// Joins consents to subjects on SubjectId, keeps pairs where both are active and the
        /// subject matches the client and user, and returns only the consent half of the first
        /// pair, or null when nothing matches.
        /// </summary>
        public async Task<UserConsent> GetAsync(ConsentSearchCondition consentSearchCondition)
        {
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                var userConsent = ctx.UserConsents.Join(ctx.SubjectDetails,
                                      consent => consent.SubjectId,
                                      sub => sub.Id,
                                      (consent, sub) => new { Subject = sub, Consent = consent })
                                   .Where(uc =>
                                       uc.Subject.Status && uc.Consent.Status &&
                                       uc.Subject.ClientId == consentSearchCondition.ClientId &&
                                       uc.Subject.UserId == consentSearchCondition.UserId)
                                   .FirstOrDefault();

                return userConsent == null ? null : userConsent.Consent;
            }
        }

        /// <summary>
        /// ClientId and TenantId must match exactly; ProviderId only narrows the search when it is
        /// non-empty. The subject's UserId plays no part here.
        /// </summary>
        public async Task<SubjectDetail> GetSubjectByProviderAsync(ConsentSearchCondition consentSearchCondition)
        {
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                var subject = ctx.SubjectDetails.Where(sub =>
                                                    sub.ClientId != null
                                                    && sub.ClientId == consentSearchCondition.ClientId
                                                    && sub.TenantId == consentSearchCondition.TenantId);
                if (!string.IsNullOrEmpty(consentSearchCondition.ProviderId))
                    subject = subject.Where(sub => sub.ProviderId == consentSearchCondition.ProviderId);

                return subject.FirstOrDefault();
            }
        }

        /// <summary>
        /// An empty UserId hands the search to GetSubjectByProviderAsync, so the user filter below
        /// applies only when a UserId is given.
        /// </summary>
        public async Task<SubjectDetail> GetSubjectByUserAsync(ConsentSearchCondition consentSearchCondition)
        {
            if (GuidExtensions.IsEmpty(consentSearchCondition.UserId))
            {
               return await GetSubjectByProviderAsync(consentSearchCondition);
            }

            using (ConsentManagementEntities ctx = ConsentContext())
            {
                var subject = ctx.SubjectDetails.Where(sub =>
                                                    sub.ClientId != null
                                                    && sub.ClientId == consentSearchCondition.ClientId
                                                    && sub.TenantId == consentSearchCondition.TenantId);

                if (!string.IsNullOrEmpty(consentSearchCondition.ProviderId))
                    subject = subject.Where(sub => sub.ProviderId == consentSearchCondition.ProviderId);

                if (!GuidExtensions.IsEmpty(consentSearchCondition.UserId))
                    subject = subject.Where(sub => sub.UserId == consentSearchCondition.UserId);

                return subject.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns active providers keyed by id text; case-insensitive keys let an upper-case form
        /// of an id find the same entry. When providerId is given, the query is rebuilt from the
        /// whole provider set, so that lookup does not filter on Status.
        /// </summary>
        public async Task<Dictionary<string, AuthenticationProvider>> GetAuthenticationProviders(string providerId = null)
        {
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                var authenticationProviders = ctx.AuthenticationProviders.Where(ap => ap.Status);

                if (!string.IsNullOrEmpty(providerId))
                {
                    var gProviderId = providerId.ToGuid();
                    authenticationProviders = ctx.AuthenticationProviders.Where(at => at.Id == gProviderId).OrderBy(o => o.Name);
                }

                return authenticationProviders.ToDictionary(t => t.Id.ToString(), t => t, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// The join to providers keeps only types whose ProviderId matches an existing provider;
        /// without provider ids every such type is returned.
        /// </summary>
        public async Task<Dictionary<string, AuthenticationType>> GetAuthenticationTypesAsync(params string[] providers)
        {
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                if (providers == null || providers.Count() < 1)
                    return ctx.AuthenticationTypes.Join(ctx.AuthenticationProviders, at => at.ProviderId, ap => ap.Id,
                                                (at, ap) => at).OrderBy(o => o.Name)
                                                .ToDictionary(u => u.Id.ToString(), u => u, StringComparer.OrdinalIgnoreCase);

                // Guid.Parse throws FormatException for any entry that is not a Guid string, and
                // this happens when the query below runs.
                var gproviderIds = providers.Select(x => Guid.Parse(x));

                return ctx.AuthenticationTypes.Join(ctx.AuthenticationProviders, at => at.ProviderId, ap => ap.Id,
                                                    (at, ap) => new { at = at, ap = ap })
                                                    .Where(h => gproviderIds.Contains(h.at.ProviderId)).Select(h => h.at).OrderBy(o => o.Name)
                                                    .ToDictionary(u => u.Id.ToString(), u => u, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// An empty UserId falls back to the provider lookup, which also skips the UserName,
        /// AuthenticationType and Status filters. Otherwise each non-empty criterion narrows the
        /// subjects of the given client and tenant.
        /// </summary>
        public async Task<SubjectDetail> SearchAsync(SubjectDetailSearchCondition searchCondition)
        {
            if (string.IsNullOrEmpty(searchCondition.UserId))
            {
                var consentSearchCondition = new ConsentSearchCondition
                {
                    ProviderId = searchCondition.ProviderId,
                    ClientId = searchCondition.ClientId.ToGuid(),
                    TenantId = searchCondition.TenantId.ToGuid(),
                };
                return await GetSubjectByProviderAsync(consentSearchCondition);
            }

            using (ConsentManagementEntities ctx = ConsentContext())
            {
                var gclientId = searchCondition.ClientId.ToGuid();
                var gtenantid = searchCondition.TenantId.ToGuid();

                var subject = ctx.SubjectDetails.Where(sub =>
                                                    sub.ClientId != null
                                                    && sub.ClientId == gclientId
                                                    && sub.TenantId == gtenantid);

                if (!string.IsNullOrEmpty(searchCondition.UserName))
                    subject = subject.Where(sub => sub.Name == searchCondition.UserName);

                if (!string.IsNullOrEmpty(searchCondition.UserId))
                {
                    var guserId = searchCondition.UserId.ToGuid();
                    subject = subject.Where(sub => sub.UserId == guserId);
                }

                if (!string.IsNullOrEmpty(searchCondition.ProviderId))
                    subject = subject.Where(sub => sub.ProviderId == searchCondition.ProviderId);

                if (!string.IsNullOrEmpty(searchCondition.AuthenticationType))
                {
                    var gAuthTypeId = searchCondition.AuthenticationType.ToGuid();
                    subject = subject.Where(sub => sub.AuthenticationType == gAuthTypeId);
                }

                // A null Status means only active subjects; a value matches exactly, so Status
                // false finds only inactive subjects.
                if (searchCondition.Status == null)
                    subject = subject.Where(s => s.Status == true);
                else
                    subject = subject.Where(s => s.Status == searchCondition.Status.Value);

                return subject.FirstOrDefault();
            }
        }

        /// <summary>
        /// Find if any consent exists for the subject.
        /// </summary>
        /// <returns>True if consenet exists otherwise false</returns>
        public async Task<bool> DoesConsentExistAsync(ConsentSearchCondition consentSearchCondition)
        {
            // Starts from active consents whose subject is also active. Each empty criterion is
            // skipped, so with every criterion empty the result is true whenever any such consent
            // exists.
            using (ConsentManagementEntities ctx = ConsentContext())
            {
                // The Include is needed because the UserId and ProviderId filters read fields of
                // SubjectDetail.
                var userConsents = ctx.UserConsents.Include("SubjectDetail").Where(
                                                c => c.Status && c.SubjectDetail.Status);

                if (!GuidExtensions.IsEmpty(consentSearchCondition.UserId))
                    userConsents = userConsents.Where(c => c.SubjectDetail.UserId == consentSearchCondition.UserId);
                if (!GuidExtensions.IsEmpty(consentSearchCondition.TenantId))
                    userConsents = userConsents.Where(c => c.TenantId == consentSearchCondition.TenantId);
                if (!GuidExtensions.IsEmpty(consentSearchCondition.ClientId))
                    userConsents = userConsents.Where(c => c.ClientId == consentSearchCondition.ClientId);

                if (!string.IsNullOrEmpty(consentSearchCondition.ProviderId))
                    userConsents = userConsents.Where(c => c.SubjectDetail.ProviderId == consentSearchCondition.ProviderId);

                return userConsents.Count() > 0;
            }
        }
        #endregion
    }
}

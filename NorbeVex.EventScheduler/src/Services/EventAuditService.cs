/*
 * Reads, creates and updates event audit records for a tenant through an IEventAuditDAL resolved
 * on each call, rethrowing any DbException from that layer as EventActivityException. The read
 * helpers build an EventAuditSearchCondition and pass it to GetEventAuditDetails, or its async
 * counterpart, which runs the DAL search and then fills in the returned Event objects in place
 * through GetProcessedEventAudits. That step looks up metadata for the distinct event ids, copies
 * the event name and template id, and picks a description text. It then sets
 * TransformedDescription by running that text through the template service with each audit's
 * subject, target, context and parameter values. Both create paths first run PreValidateInsertEA,
 * which checks the incoming Event and also changes it before the insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activation;
using System.Threading;
using System.Threading.Tasks;
using NorbeVex.EventScheduler.DAL;
using NorbeVex.EventScheduler.EventPublishingEngine;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Template.Model;
using NorbeVex.Template.ServiceContracts;

namespace NorbeVex.EventScheduler.Services
{
    /// <summary>
    /// Event audit service.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class EventAuditService : IEventAuditService
    {
        #region Constructors
        /// <summary>
        /// Constructor to create <see cref="EventAuditService"/> instance.
        /// </summary>
        public EventAuditService()
        { }
        #endregion Constructors

        #region Get Activity Event Log

        /// <summary>
        /// Gets the event audit details.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>EventAudit object.</returns>
        public Event GetEventAuditById(string id)
        {
            // The tenant comes from the current caller's UserIdentity, so this overload only ever
            // looks inside the caller's own tenant; that value goes through the same guards as an
            // explicit tenantId.
            return this.GetEventAuditById(id, UserIdentity.TenantID);
        }

        /// <summary>
        /// Gets the event audit details.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="tenantId">The TenantID</param>
        /// <returns>EventAudit object.</returns>
        public Event GetEventAuditById(string id, string tenantId)
        {
            Guard.NullOrEmpty("id", id);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                // Filtering on ActivityEventLogId narrows the search to one log record, and
                // SetTotalCount is false because only the Result dictionary is read here.
                EventAuditSearchCondition condition = new EventAuditSearchCondition()
                {
                    ActivityEventLogId = id,
                    TenantId = tenantId,
                    SetTotalCount = false
                };

                EventAuditSearchResult result = this.GetEventAuditDetails(condition);

                // Result is a dictionary, so First() takes whichever entry it enumerates first; if
                // several rows matched, the rest are dropped, and no match gives null instead of
                // an exception.
                return (result != null && result.Result != null && result.Result.Count > 0) ? result.Result.First().Value : null;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting activityEventLog details by ActivityEventLogId.", dbException);
            }
        }

        /// <summary>
        /// Gets the event audits.
        /// </summary>
        /// <param name="eventId">The event Id</param>
        /// <param name="tenantId">The tenant Id</param>
        /// <returns>Event audits</returns>
        public Dictionary<string, Event> GetEventAudits(string eventId, string tenantId)
        {
            // Only tenantId is guarded; eventId goes into the search condition exactly as given,
            // including null or empty.
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                EventAuditSearchCondition condition = new EventAuditSearchCondition()
                {
                    EventId = eventId,
                    TenantId = tenantId,
                    SetTotalCount = false
                };

                EventAuditSearchResult result = this.GetEventAuditDetails(condition);

                // An empty search yields null rather than an empty dictionary, so callers must
                // check for null before enumerating.
                return (result != null && result.Result != null && result.Result.Count > 0) ? result.Result : null;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting activityEventLog details by ActivityEventLogId.", dbException);
            }
        }

        #endregion Get Activity Event Log

        #region Update Activity Event Log

        /// <summary>
        /// Updates the activity event log.
        /// </summary>
        /// <param name="eventLog">The event log.</param>
        public void UpdateActivityEventLog(Event eventLog)
        {
            Guard.Null("eventLog", eventLog);
            Guard.NullOrEmpty("EventId", eventLog.EventId, true);
            Guard.NullOrEmpty("TenantId", eventLog.TenantId, true);
            Guard.NullOrEmpty("UserId", eventLog.UserId, true);

            try
            {
                // The DAL is resolved afresh on every call, so no DAL instance or connection state
                // is held by this service between calls.
                IEventAuditDAL eaAuditDal = DALImplementationFactory.GetDALImplementation(typeof(IEventAuditDAL)) as IEventAuditDAL;

                eaAuditDal.UpdateActivityLog(eventLog);
            }
            catch (System.Data.Common.DbException dbException)
            {
                // Only database exceptions are wrapped; guard failures and any other exception
                // pass to the caller unchanged.
                throw new EventActivityException("Exception while updating ActivityEventLog", dbException);
            }
        }

        #endregion Update Activity Event Log

        #region Create Activity Event Log
        /// <summary>
        /// Creates the activity event log.
        /// </summary>
        /// <param name="eventLog">The activity event log.</param>
        /// <returns>EventAudit id</returns>
        public string CreateEventAudit(Event eventLog)
        {
            // Besides validating, this sets EventStatus to New and CreatedBy to UserId on the
            // caller's object, and the insert below stores those values.
            PreValidateInsertEA(eventLog);

            try
            {
                IEventAuditDAL eAuditDal = DALImplementationFactory.Resolve<IEventAuditDAL>();

                // The id returned by the insert is written back onto the passed-in Event, so the
                // caller's object carries its new identifier after this returns.
                eventLog.Identifier = eAuditDal.CreateActivityEventLog(eventLog);
            }
            catch (System.Data.Common.DbException dbExp)
            {
                throw new EventActivityException("Exception while inserting ActivityEventLog", dbExp);
            }

            return eventLog.Identifier;
        }

        /// <summary>
        /// Creates EventAudit async
        /// </summary>
        /// <param name="eventLog">The event log.</param>
        /// <returns>return event audit id</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Justification = "Cant be static."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Argument Validated by PreValidateInsertEA method")]
        public async Task<string> CreateEventAuditAsync(Event eventLog)
        {
            PreValidateInsertEA(eventLog);

            try
            {
                IEventAuditDAL eAuditDal = DALImplementationFactory.Resolve<IEventAuditDAL>();

                // Because this method is async, a guard failure in PreValidateInsertEA does not
                // throw at the call site; it is captured in the returned task and surfaces when
                // the task is awaited.
                eventLog.Identifier = await eAuditDal.CreateActivityEventLogAsync(eventLog);
            }
            catch (System.Data.Common.DbException dbExp)
            {
                throw new EventActivityException("Exception while inserting ActivityEventLog", dbExp);
            }

            return eventLog.Identifier;
        }

        /// <summary>
        /// Requires EventId and UserId, and needs at least one of TenantId or TenantCode: for
        /// example, TenantId "" with TenantCode "ABC" passes, while both empty fails. Any
        /// EventStatus or CreatedBy the caller set is overwritten.
        /// </summary>
        private static void PreValidateInsertEA(Event eventLog)
        {
            Guard.Null("activityEventLog", eventLog);
            Guard.NullOrEmpty("EventId", eventLog.EventId, true);
            Guard.NullOrEmpty("UserId", eventLog.UserId, true);

            // TenantCode is only checked when TenantId is missing, so a record with a TenantId may
            // carry an empty TenantCode.
            if (string.IsNullOrEmpty(eventLog.TenantId))
            {
                Guard.NullOrEmpty("TenantCode", eventLog.TenantCode, true);
            }

            eventLog.EventStatus = EventStatus.New;
            eventLog.CreatedBy = eventLog.UserId;
        }

        #endregion Create Activity Event Log

        #region Get Event Audit By User Id
        /// <summary>
        /// Gets the event audits by user id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns>Collection of EventAudit objects.</returns>
        public Dictionary<string, Event> GetEventAuditsByUserId(string userId)
        {
            // The tenant is taken from the current UserIdentity, so the results are limited to the
            // caller's tenant even though only a user id is passed in.
            Guard.NullOrEmpty("userId", userId);
            try
            {
                EventAuditSearchCondition condition = new EventAuditSearchCondition()
                {
                    UserId = userId,
                    TenantId = UserIdentity.TenantID,
                    SetTotalCount = false
                };
                EventAuditSearchResult result = this.GetEventAuditDetails(condition);

                return (result != null && result.Result != null && result.Result.Count > 0) ? result.Result : null;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting ActivityEventLog details.", dbException);
            }
        }
        #endregion Get Event Audit By User Id

        #region Get ActivityEventLog By EventId
        /// <summary>
        /// Gets the Activity Event Logs.
        /// </summary>
        /// <param name="eventId">The Event Id.</param>
        /// <returns>Collection of EventAudit objects</returns>
        public Dictionary<string, Event> GetActivityEventLogByEventId(string eventId)
        {
            // As with the user-id lookup, the caller's own tenant is applied automatically, and an
            // empty result comes back as null.
            Guard.NullOrEmpty("eventId", eventId);
            try
            {
                EventAuditSearchCondition condition = new EventAuditSearchCondition()
                {
                    EventId = eventId,
                    TenantId = UserIdentity.TenantID,
                    SetTotalCount = false
                };
                EventAuditSearchResult result = this.GetEventAuditDetails(condition);

                return (result != null && result.Result != null && result.Result.Count > 0) ? result.Result : null;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting ActivityEventLog details.", dbException);
            }
        }
        #endregion Get ActivityEventLog By EventId

        #region Event Audit Status
        /// <summary>
        /// Updates the event audit status.
        /// </summary>
        /// <param name="eventAuditId">The event audit id.</param>
        /// <param name="eventAuditStatus">The event audit status.</param>
        public void UpdateEventAuditStatus(string eventAuditId, string eventAuditStatus)
        {
            // Both values are only checked for presence; the status string is handed to the DAL
            // without being compared against EventStatus values.
            Guard.NullOrEmpty("EventAuditId", eventAuditId);
            Guard.NullOrEmpty("EventAuditStatus", eventAuditStatus);

            try
            {
                IEventAuditDAL eAuditDal = DALImplementationFactory.GetDALImplementation(typeof(IEventAuditDAL)) as IEventAuditDAL;

                eAuditDal.UpdateEventAuditStatus(eventAuditId, eventAuditStatus);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while updating Event audit status", dbException);
            }
        }
        #endregion Event Audit Status

        #region Event Audit Search

        /// <summary>
        /// Gets the event audit details.
        /// </summary>
        /// <param name="eventAuditSearchCondition">The event audit search condition.</param>
        /// <returns>List of EventAudit object</returns>
        [Obsolete("Use GetEventAuditDetails method")]
        public Dictionary<string, Event> SearchEventAuditDetails(EventAuditSearchCondition eventAuditSearchCondition)
        {
            // Kept for older callers: it runs the same guarded search as GetEventAuditDetails and
            // returns only its Result dictionary, or null when nothing was found.
            Guard.Null("eventAuditSearchCondition", eventAuditSearchCondition);
            Guard.NullOrEmpty("tenantId", eventAuditSearchCondition.TenantId, true);

            try
            {
                EventAuditSearchResult result = this.GetEventAuditDetails(eventAuditSearchCondition);

                return (result != null && result.Result != null && result.Result.Count > 0) ? result.Result : null;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting activityEventLog details by ActivityEventLogId.", dbException);
            }
        }

        /// <summary>
        /// Search event audit details async
        /// </summary>
        /// <param name="eventAuditSearchCondition">The event audit search condition.</param>
        /// <returns>return search results</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Argument Validated by Guard.NullOrEmpty method")]
        public async Task<Dictionary<string, Event>> SearchEventAuditDetailsAsync(EventAuditSearchCondition eventAuditSearchCondition)
        {
            // This method contains no await; the search below runs synchronously on the calling
            // thread, and the method returns an already-completed task holding the dictionary or
            // null.
            Guard.Null("eventAuditSearchCondition", eventAuditSearchCondition);
            Guard.NullOrEmpty("tenantId", eventAuditSearchCondition.TenantId, true);

            try
            {
                EventAuditSearchResult result = this.GetEventAuditDetails(eventAuditSearchCondition);

                return (result != null && result.Result != null && result.Result.Count > 0) ? result.Result : null;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting activityEventLog details by ActivityEventLogId.", dbException);
            }
        }

        /// <summary>
        /// Gets the event audit details.
        /// </summary>
        /// <param name="eventAuditSearchCondition">The event audit search condition.</param>
        /// <returns>Event Audit search results.</returns>
        public EventAuditSearchResult GetEventAuditDetails(EventAuditSearchCondition eventAuditSearchCondition)
        {
            Guard.Null("eventAuditSearchCondition", eventAuditSearchCondition);
            // The tenant is required here because the enrichment step below uses it to fetch event
            // metadata.
            Guard.NullOrEmpty("tenantId", eventAuditSearchCondition.TenantId, true);

            try
            {
                IEventAuditDAL eAuditDal = DALImplementationFactory.GetDALImplementation(typeof(IEventAuditDAL)) as IEventAuditDAL;
                EventAuditSearchResult searchResult = eAuditDal.SearchActivityEventDetails(eventAuditSearchCondition);

                // Enrichment runs only when at least one row came back; otherwise the DAL result
                // is returned untouched, and it may be null.
                if (searchResult != null && searchResult.Result != null && searchResult.Result.Count > 0)
                {
                    // This changes the Event objects inside searchResult.Result directly, so the
                    // returned result already holds names and descriptions and no new dictionary
                    // is built.
                    GetProcessedEventAudits(eventAuditSearchCondition.TenantId, searchResult.Result);
                }

                return searchResult;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting activityEventLog details by ActivityEventLogId.", dbException);
            }
        }

        /// <summary>
        /// Get EventAudit search result async
        /// </summary>
        /// <param name="eventAuditSearchCondition">The event audit search condition.</param>
        /// <returns>return search result</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:MarkMembersAsStatic", Justification = "Cant be static."), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Argument Validated by Guard.Null method")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Argument Validated by Guard.NullOrEmpty method")]
        public async Task<EventAuditSearchResult> GetEventAuditDetailsAsync(EventAuditSearchCondition eventAuditSearchCondition)
        {
            Guard.Null("eventAuditSearchCondition", eventAuditSearchCondition);
            Guard.NullOrEmpty("tenantId", eventAuditSearchCondition.TenantId, true);

            try
            {
                IEventAuditDAL eAuditDal = DALImplementationFactory.GetDALImplementation(typeof(IEventAuditDAL)) as IEventAuditDAL;
                EventAuditSearchResult searchResult = await eAuditDal.SearchActivityEventDetailsAsync(eventAuditSearchCondition);

                if (searchResult != null && searchResult.Result != null && searchResult.Result.Count > 0)
                {
                    GetProcessedEventAudits(eventAuditSearchCondition.TenantId, searchResult.Result);
                }

                return searchResult;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Exception while getting activityEventLog details by ActivityEventLogId.", dbException);
            }
        }

        /// <summary>
        /// Despite its name this returns nothing: it enriches the given audits in place, and it
        /// does nothing more when no metadata is found for their event ids.
        /// </summary>
        private static void GetProcessedEventAudits(string tenantId, Dictionary<string, Event> eventAuditDetails)
        {
            // Duplicate ids are removed so each event's metadata is requested once; for example,
            // five audits across two events produce a two-element array.
            var eventIds = (from eventAudit in eventAuditDetails select eventAudit.Value.EventId).Distinct().ToArray();
            // The returned dictionary is keyed by event id and is used below to match each audit
            // to its metadata.
            Dictionary<string, EventMetadata> eventMetaDatas = ServiceLocator.Resolve<IEventMetadataService>().GetEventMetadataByIds(eventIds, tenantId);

            // Without any metadata the audits keep their stored fields, with no name, template id
            // or description added.
            if (eventMetaDatas == null || eventMetaDatas.Count == 0)
            {
                return;
            }

            // The template service and both locales are resolved once for the whole batch instead
            // of once per audit.
            ITemplateService temmplateService = ServiceLocator.GetServiceImplementation(typeof(ITemplateService)) as ITemplateService;
            // This is the two-letter language name, so an en-US thread gives "en"; it is compared
            // for exact equality with each LocaleName, so a locale template named "en-US" would
            // not match it.
            string currentLocale = GetCurrentLocale();
            string defaultLocale = ConfigHelper.DefaultCulture;

            foreach (Event eventAudit in eventAuditDetails.Values)
            {
                // Audits whose event id has no metadata entry are skipped and left as they were
                // loaded.
                if (eventMetaDatas.ContainsKey(eventAudit.EventId))
                {
                    EventMetadata eventMetaData = eventMetaDatas[eventAudit.EventId];
                    eventAudit.EventName = eventMetaData.EventName;
                    // A description is produced only when the metadata has a template id and a
                    // loaded Template object; with either one missing, only EventName is set.
                    if (!string.IsNullOrEmpty(eventMetaData.TemplateId) && eventMetaData.Template != null)
                    {
                        eventAudit.TemplateId = eventMetaData.TemplateId;
                        // The template's plain content text is the fallback used when no
                        // locale-specific text matches the current or the default locale.
                        string desc = eventMetaData.Template.TemplateContentText != null ? eventMetaData.Template.TemplateContentText.ToString() : string.Empty;
                        // Precedence is current thread locale, then configured default culture,
                        // then the plain content; for example, "fr" on the thread with only "en"
                        // and "de" entries and "en" as default picks the "en" text.
                        if (eventMetaData.Template.LocaleTemplates != null && eventMetaData.Template.LocaleTemplates.Count > 0)
                        {
                            if (eventMetaData.Template.LocaleTemplates.Any(x => x.Value.LocaleName == currentLocale))
                            {
                                // If several locale entries share the same name, whichever one the
                                // dictionary enumerates first is used.
                                desc = eventMetaData.Template.LocaleTemplates.Where(x => x.Value.LocaleName == currentLocale).First().Value.ContentText;
                            }
                            else if (eventMetaData.Template.LocaleTemplates.Any(x => x.Value.LocaleName == defaultLocale))
                            {
                                desc = eventMetaData.Template.LocaleTemplates.Where(x => x.Value.LocaleName == defaultLocale).First().Value.ContentText;
                            }
                        }

                        // An empty description, including an empty locale text chosen above,
                        // leaves EventDescription and TransformedDescription as they were.
                        if (!string.IsNullOrEmpty(desc))
                        {
                            eventAudit.EventDescription = desc;
                            // If any one of the four XML values is present, the XML branch is used
                            // for all four, and the others are passed through StripNamespaces as
                            // they are, including null ones.
                            if (eventAudit.SubjectXmlValue != null || eventAudit.ContextXmlValue != null || eventAudit.TargetXmlValue != null || eventAudit.EventParameterXml != null)
                            {
                                // Tokens are ordered subject, target, context, parameters, the
                                // same order the object branch below uses; the null check above
                                // lists them in another order, which does not affect the test.
                                string[] tokens = new string[] { XmlHelper.StripNamespaces(eventAudit.SubjectXmlValue), XmlHelper.StripNamespaces(eventAudit.TargetXmlValue), XmlHelper.StripNamespaces(eventAudit.ContextXmlValue), XmlHelper.StripNamespaces(eventAudit.EventParameterXml) };
                                // The audit record's own TenantId is used for template processing,
                                // not the tenant of the search condition.
                                eventAudit.TransformedDescription = temmplateService.GetProcessedTemplateContent(eventAudit.TenantId, desc, (Dictionary<string, string>)null, tokens);
                            }
                            else
                            {
                                // Without XML values, the plain subject, target, context and
                                // notification parameter objects are passed in the same order,
                                // along with empty or null extra arguments.
                                object[] tokens = new object[] { eventAudit.SubjectValue, eventAudit.TargetValue, eventAudit.ContextValue, eventAudit.NotificationEventParameter };
                                eventAudit.TransformedDescription = temmplateService.GetProcessedContent(desc, eventAudit.TenantId, string.Empty, (Dictionary<string, string>)null, (Dictionary<string, object>)null, tokens);
                            }
                        }
                    }
                }
            }
        }
        #endregion Event Audit Search

        /// <summary>
        /// Get the current locale
        /// </summary>
        /// <returns>returns locale details</returns>
        private static string GetCurrentLocale()
        {
            // The culture of the thread handling the request decides which localized template text
            // the audits receive.
            return Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
        }
    }
}

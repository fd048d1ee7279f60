/*
 * Serves event metadata, filling in the tenant from the current user identity when none is given,
 * reading through data-access objects from DALImplementationFactory, and attaching template
 * details from ITemplateService. Single-event reads check EventSchedulerCacheService first and
 * fill it on a miss. Lookup by name resolves an id through a separate name-to-id cache, then
 * reuses the id lookup. Writes check for duplicate names before touching storage. After a delete
 * or update they remove the name-to-id entry and call DeleteEventMetadatas. Database exceptions
 * become domain exceptions with a fixed message and the original as inner exception.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activation;
using NorbeVex.EventScheduler.DAL;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Template.Model;
using NorbeVex.Template.ServiceContracts;

#endregion


namespace NorbeVex.EventScheduler.Services
{
    /// <summary>
    /// Defines a class to handle Event Meta data settings.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class EventMetadataService : IEventMetadataService
    {
        /// <summary>
        /// Gets the all meta data of the registered eventss.
        /// </summary>
        public Dictionary<string, EventMetadata> GetAllEventMetadata(string tenantId)
        {
            // Only DbException is translated here; any other exception type propagates unchanged.
            try
            {
                // A null or empty tenant falls back to the current user's tenant, so callers may
                // omit it and still get their own tenant's data.
                if (string.IsNullOrEmpty(tenantId))
                {
                    tenantId = UserIdentity.TenantID;
                }

                IEventMetadataDAL dal = DALImplementationFactory.Resolve<IEventMetadataDAL>();
                Dictionary<string, EventMetadata> eventMetadataList = dal.GetAllEventMetadata(tenantId);

                // Templates are attached with one batched call, changing the dictionary's entries
                // in place before it is returned.
                AssignEventTemplates(tenantId, eventMetadataList);
                return eventMetadataList;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Error While Getting Events meta data", dbException);
            }
        }

        /// <summary>
        /// Gets the Event meta data by event id.
        /// </summary>
        public EventMetadata GetEventMetadataByEventId(string eventId, string tenantId)
        {
            // The guard sits outside the try, so its exception is never wrapped as
            // EventActivityException.
            Guard.NullOrEmpty("eventId", eventId);

            try
            {
                if (string.IsNullOrEmpty(tenantId))
                {
                    tenantId = UserIdentity.TenantID;
                }

                // The cache is keyed by event id and tenant, and a hit skips both the DAL and the
                // template lookup. A cached entry therefore already carries its Template.
                EventMetadata eventMetadata = EventSchedulerCacheService.GetEventMetadataFromCache(eventId, tenantId);

                if (eventMetadata == null)
                {
                    IEventMetadataDAL dal = DALImplementationFactory.Resolve<IEventMetadataDAL>();
                    eventMetadata = dal.GetEventMetadataByEventId(eventId, tenantId);

                    // The template is loaded only when both the tenant and the metadata's
                    // TemplateId are non-empty; otherwise Template stays as the DAL returned it.
                    if (eventMetadata != null && !string.IsNullOrEmpty(tenantId) && !string.IsNullOrEmpty(eventMetadata.TemplateId))
                    {
                        ITemplateService templateService = ServiceLocator.Resolve<ITemplateService>();
                        eventMetadata.Template = templateService.GetTemplate(tenantId, eventMetadata.TemplateId);
                    }

                    // The result, with any template attached, is stored so later calls for the
                    // same id and tenant are served from cache.
                    EventSchedulerCacheService.AddEventMetadataFromCache(eventMetadata, tenantId);
                }

                return eventMetadata;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Error While Getting Events meta data", dbException);
            }
        }

        /// <summary>
        /// Gets the Event meta data by event name.
        /// </summary>
        public EventMetadata GetEventMetadataByName(string eventName, string tenantId)
        {
            Guard.NullOrEmpty("eventName", eventName);
            try
            {
                if (string.IsNullOrEmpty(tenantId))
                {
                    tenantId = UserIdentity.TenantID;
                }

                // The name-to-id mapping is cached apart from metadata, so a name hit still passes
                // through the id cache in GetEventMetadataByEventId.
                string eventId = EventSchedulerCacheService.GetEventIdFromCache(eventName, tenantId);

                if (string.IsNullOrEmpty(eventId))
                {
                    ISchedulerDAL dal = DALImplementationFactory.Resolve<ISchedulerDAL>();
                    // This DAL lookup takes only the event name, not the tenant; the resolved id
                    // is then cached under the name and tenant pair.
                    eventId = dal.GetEventByName(eventName);
                    EventSchedulerCacheService.AddEventIdToCache(eventName, tenantId, eventId);
                }

                // An unknown name yields null rather than an exception.
                if (string.IsNullOrEmpty(eventId))
                {
                    return null;
                }

                // The tenant is already resolved here, so the callee's own fallback does not run
                // again.
                return GetEventMetadataByEventId(eventId, tenantId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                // This wrapper uses EventDetailsException, unlike the other reads. A DbException
                // raised inside GetEventMetadataByEventId arrives already wrapped as
                // EventActivityException and is not caught here.
                throw new EventDetailsException("Error While Fetching Event Details", dbException);
            }
        }

        /// <summary>
        /// Gets the Event meta datas by event Ids.
        /// </summary>
        public Dictionary<string, EventMetadata> GetEventMetadataByIds(string[] eventIds, string tenantId)
        {
            Guard.NullOrEmptyEnumerable("eventId", eventIds);
            try
            {
                if (string.IsNullOrEmpty(tenantId))
                {
                    tenantId = UserIdentity.TenantID;
                }

                IEventMetadataDAL dal = DALImplementationFactory.Resolve<IEventMetadataDAL>();
                // All ids are fetched in one DAL call that bypasses the metadata cache, both for
                // reading and for filling it.
                Dictionary<string, EventMetadata> eventMetadataList = dal.GetEventMetadataByEventIds(eventIds, tenantId);

                AssignEventTemplates(tenantId, eventMetadataList);
                return eventMetadataList;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Error While Getting Events Meta data", dbException);
            }
        }

        /// <summary>
        /// Add the event meta data.
        /// </summary>
        public string AddEventMetadata(EventMetadata eventMetadata)
        {
            Guard.Null("eventMetadata", eventMetadata);
            Guard.NullOrEmpty("eventMetadata.EventName", eventMetadata.EventName);

            // Callers outside the GR$ProductAdmin role must supply a TenantId. Members of that
            // role may leave it null, which DeleteEventMetadata treats as an event only that role
            // may remove.
            if (!UserIdentity.IsInRole("GR$ProductAdmin"))
            {
                Guard.Null("eventMetadata.TenantId", eventMetadata.TenantId, true);
            }

            try
            {
                IEventMetadataDAL dal = DALImplementationFactory.Resolve<IEventMetadataDAL>();

                // Null goes where UpdateEventMetadata passes the event's own id, since a new event
                // has no id yet.
                if (dal.CheckDuplicateEvents(null, eventMetadata.EventName, eventMetadata.TenantId))
                {
                    throw new DuplicateEventNameException("Event name already exists");
                }

                string eventId = dal.AddEventMetadata(eventMetadata);

                // The new id is cached under its name and tenant at once, so an immediate
                // GetEventMetadataByName finds it without a DAL lookup.
                EventSchedulerCacheService.AddEventIdToCache(eventMetadata.EventName, eventMetadata.TenantId, eventId);

                return eventId;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Error While adding Events Meta data", dbException);
            }
        }

        /// <summary>
        /// Deletes the event meta data.
        /// </summary>
        public void DeleteEventMetadata(string eventId)
        {
            Guard.NullOrEmpty("eventId", eventId);
            try
            {
                // Loads through the cached read using the caller's tenant, which also supplies the
                // EventName and TenantId needed for the cache cleanup below.
                EventMetadata eventMetadata = GetEventMetadataByEventId(eventId, UserIdentity.TenantID);

                if (eventMetadata == null)
                {
                    // ArgumentException is not a DbException, so it passes through unwrapped.
                    throw new ArgumentException("Event metadata not found!");
                }

                // An event with no tenant can be deleted only by the GR$ProductAdmin role; an
                // event that has a tenant passes this check.
                if (string.IsNullOrEmpty(eventMetadata.TenantId) && !UserIdentity.IsInRole("GR$ProductAdmin"))
                {
                    throw new System.UnauthorizedAccessException("You do not have permission to delete this event!");
                }

                IEventMetadataDAL dal = DALImplementationFactory.Resolve<IEventMetadataDAL>();
                // Deletion uses the tenant stored on the event rather than the caller's, which
                // matters when the event has none.
                dal.DeleteEventMetadata(eventId, eventMetadata.TenantId);

                EventSchedulerCacheService.DeleteEventIdFromCache(eventMetadata.EventName, eventMetadata.TenantId);
                // The name-to-id entry is removed for the event's own name and tenant, then
                // DeleteEventMetadatas is called with no key.
                EventSchedulerCacheService.DeleteEventMetadatas();
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Error While deleting Events Meta data", dbException);
            }
        }

        /// <summary>
        /// Updates the event meta data.
        /// </summary>
        public void UpdateEventMetadata(EventMetadata eventMetadata)
        {
            Guard.Null("eventMetadata", eventMetadata);
            Guard.Null("eventMetadata.EventId", eventMetadata.EventId, true);
            Guard.Null("eventMetadata.EventName", eventMetadata.EventName, true);

            if (!UserIdentity.IsInRole("GR$ProductAdmin"))
            {
                Guard.Null("eventMetadata.TenantId", eventMetadata.TenantId, true);
            }

            try
            {
                IEventMetadataDAL dal = DALImplementationFactory.Resolve<IEventMetadataDAL>();

                // Passes the event's own id alongside its possibly new name, unlike the add path,
                // which passes null.
                if (dal.CheckDuplicateEvents(eventMetadata.EventId, eventMetadata.EventName, eventMetadata.TenantId))
                {
                    throw new DuplicateEventNameException("Event name already exists");
                }

                // The stored record is read before the update so its old name is known. For
                // example, renaming "A" to "B" removes the cached "A" entry, which would otherwise
                // keep mapping "A" to this id.
                EventMetadata existingMetadata = dal.GetEventMetadataByEventId(eventMetadata.EventId, eventMetadata.TenantId);
                dal.UpdateEventMetadata(eventMetadata);
                if (existingMetadata != null)
                {
                    EventSchedulerCacheService.DeleteEventIdFromCache(existingMetadata.EventName, eventMetadata.TenantId);
                }
                EventSchedulerCacheService.DeleteEventMetadatas();
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventActivityException("Error While Update Events Meta data", dbException);
            }
        }

        /// <summary>
        /// Assigns the event templates.
        /// </summary>
        private static void AssignEventTemplates(string tenantId, Dictionary<string, EventMetadata> eventMetadataList)
        {
            // A null or empty dictionary returns before the template service is contacted.
            if (eventMetadataList == null || eventMetadataList.Count <= 0)
            {
                return;
            }

            // Also returns early when no entry has a TemplateId, so the template service is never
            // called with an empty id list.
            if (!eventMetadataList.Any(x => !string.IsNullOrEmpty(x.Value.TemplateId)))
            {
                return;
            }

            // This is a deferred LINQ query; the loop below enumerates it again over the same
            // dictionary values.
            IEnumerable<EventMetadata> eventMetadataTemplates = eventMetadataList.Values.Where(x => !string.IsNullOrEmpty(x.TemplateId));
            // Distinct keeps the request small: three events sharing T1 and one using T2 send the
            // array [T1, T2].
            string[] templateIds = eventMetadataTemplates.Select(x => x.TemplateId).Distinct().ToArray();

            ITemplateService templateService = ServiceLocator.Resolve<ITemplateService>();

            Dictionary<string, TemplateDetail> templates = templateService.GetTemplates(tenantId, templateIds);

            // An id missing from the returned templates leaves that event's Template as it was
            // instead of failing.
            if (templates != null && templates.Count > 0)
            {
                foreach (EventMetadata eventMetadata in eventMetadataTemplates)
                {
                    if (templates.ContainsKey(eventMetadata.TemplateId))
                    {
                        eventMetadata.Template = templates[eventMetadata.TemplateId];
                    }
                }
            }
        }
    }
}

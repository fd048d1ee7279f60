/*
 * Manages event-to-template records through an IEventTemplateDAL from
 * DALImplementationFactory.GetDALImplementation, and resolves localized template text through
 * ITemplateService. Each of the four writes (add, update, delete and map) calls
 * EventSchedulerCacheService.DeleteEventMetadatas after its DAL call returns, because
 * EventMetadataService caches metadata with its Template attached. Reads go straight to storage
 * without caching. Only DbException is caught, and it is rethrown as EventTemplateException with
 * the original as inner exception.
 */
#region NameSpaces

using System.Collections.Generic;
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
    /// Defines a class to handle Event Template settings.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class EventTemplateService : IEventTemplateService
    {
        /// <summary>
        /// Get a event tempalte based on eventTemplateId
        /// </summary>
        public EventTemplate GetEventTemplateByEventTemplateId(string eventTemplateId)
        {
            Guard.NullOrEmpty("EventTemplateId", eventTemplateId);
            try
            {
                // The DAL is resolved for each call, and its result is returned as is, including
                // null when nothing matches.
                return ((IEventTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(IEventTemplateDAL))).GetEventTemplateDetailsByEventTemplateId(eventTemplateId);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventTemplateException("Exception while getting eventTemplate details by EventTemplateId.", dbException);
            }
        }

        /// <summary>
        /// Get the details of the event template
        /// </summary>
        public Dictionary<string, EventTemplate> GetEventTemplateDetails(string tenantId, string eventId, string templateId)
        {
            // Only the tenant is required; eventId and templateId may be null or empty and go into
            // the search condition as filters for the DAL.
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                IEventTemplateDAL eventTemplateDAL = (IEventTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(IEventTemplateDAL));

                EventTemplateSearchcondition eventTemplateSearchcondition = new EventTemplateSearchcondition();
                eventTemplateSearchcondition.EventId = eventId;
                eventTemplateSearchcondition.TenantId = tenantId;
                eventTemplateSearchcondition.TemplateId = templateId;

                return eventTemplateDAL.GetEventTemplateDetails(eventTemplateSearchcondition);
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventTemplateException("Exception while getting EventTemplate details forEventTemplateIds.", dbException);
            }
        }

        /// <summary>
        /// Deletes the eventTemplate
        /// </summary>
        public void DeleteEventTemplate(string eventTemplateId)
        {
            Guard.NullOrEmpty("EventTemplateId", eventTemplateId);

            try
            {

                ((IEventTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(IEventTemplateDAL))).DeleteEventTemplate(eventTemplateId);
                // Runs only when the DAL delete returns without throwing, so a DbException skips
                // the cache clear.
                EventSchedulerCacheService.DeleteEventMetadatas();
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventTemplateException("Exception while getting  delete the eventTemplate details by EventTemplateId.", dbException);
            }
        }

        /// <summary>
        /// Updates the event template
        /// </summary>
        public void UpdateEventTemplate(EventTemplate eventTemplate)
        {
            Guard.Null("eventTemplate", eventTemplate);

            // EventId, TenantId and TemplateId are all checked before the DAL is resolved, so an
            // incomplete record never reaches storage.
            Guard.NullOrEmpty("EventId", eventTemplate.EventId, true);
            Guard.NullOrEmpty("TenantId", eventTemplate.TenantId, true);
            Guard.NullOrEmpty("TemplateId", eventTemplate.TemplateId, true);
            try
            {

                ((IEventTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(IEventTemplateDAL))).UpdateEventTemplate(eventTemplate);
                EventSchedulerCacheService.DeleteEventMetadatas();
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventTemplateException("Exception while updating EventTemplate", dbException);
            }
        }

        /// <summary>
        /// Adds the event template.
        /// </summary>
        public string AddEventTemplate(EventTemplate eventTemplate)
        {
            Guard.Null("eventTemplate", eventTemplate);

            Guard.NullOrEmpty("EventId", eventTemplate.EventId, true);
            Guard.NullOrEmpty("TenantId", eventTemplate.TenantId, true);
            Guard.NullOrEmpty("TemplateId", eventTemplate.TemplateId, true);

            try
            {
                IEventTemplateDAL eventTemplateDAL = (IEventTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(IEventTemplateDAL));
                // The id the DAL returns is written back onto the passed object, so the caller's
                // instance carries it as well as the return value.
                eventTemplate.EventTemplateId = eventTemplateDAL.AddEventTemplate(eventTemplate);

                EventSchedulerCacheService.DeleteEventMetadatas();
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventTemplateException("Exception while inserting EventTemplate", dbException);
            }

            // Sits outside the try and is reached only when the insert and the cache clear have
            // both completed.
            return eventTemplate.EventTemplateId;
        }

        /// <summary>
        /// Insert the event template mapping.
        /// </summary>
        public void MapEventTemplate(string eventId, string templateId, string tenantId)
        {
            // templateId is not guarded, so a null or empty value goes to the DAL as given.
            Guard.NullOrEmpty("eventId", eventId);
            Guard.NullOrEmpty("tenantId", tenantId);

            try
            {
                ((IEventTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(IEventTemplateDAL))).MapEventTemplate(eventId, templateId, tenantId);
                EventSchedulerCacheService.DeleteEventMetadatas();
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventTemplateException("Exception while mapping EventTemplate", dbException);
            }
        }

        /// <summary>
        /// Gets the event template.
        /// </summary>
        public string GetEventTemplate(string eventId, string tenantId)
        {
            Guard.NullOrEmpty("eventId", eventId);
            Guard.NullOrEmpty("tenantId", tenantId);
            try
            {
                EventTemplate eventTemplate = ((IEventTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(IEventTemplateDAL))).GetEventTemplate(eventId, tenantId);

                // A missing mapping returns an empty string rather than null, so callers can test
                // the result with string.IsNullOrEmpty.
                return (eventTemplate != null) ? eventTemplate.TemplateId : string.Empty;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventTemplateException("Exception while mapping EventTemplate", dbException);
            }
        }

        /// <summary>
        /// Gets the event template content.
        /// </summary>
        public string GetEventTemplateContent(string eventId, string tenantId, string localeId)
        {
            Guard.NullOrEmpty("eventId", eventId);

            Guard.NullOrEmpty("tenantId", tenantId);

            Guard.NullOrEmpty("localeId", localeId);

            try
            {
                EventTemplate eventTemplate = ((IEventTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(IEventTemplateDAL))).GetEventTemplate(eventId, tenantId);

                // Starts as a new LocaleTemplate, so when no mapping or TemplateId exists the
                // method returns that object's ContentText without calling the template service.
                LocaleTemplate template = new LocaleTemplate();
                if (eventTemplate != null && !string.IsNullOrEmpty(eventTemplate.TemplateId))
                {
                    template = ((ITemplateService)ServiceLocator.GetServiceImplementation(typeof(ITemplateService))).GetLocaleTemplateByLocaleId(eventTemplate.TemplateId, localeId);
                }

                // Null is returned only when the template service itself returns no locale
                // template.
                return (template != null) ? template.ContentText : null;
            }
            catch (System.Data.Common.DbException dbException)
            {
                throw new EventTemplateException("Exception while mapping EventTemplate", dbException);
            }
        }
    }
}

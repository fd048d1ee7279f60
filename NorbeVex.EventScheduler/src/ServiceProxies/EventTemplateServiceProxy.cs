/*
 * Static pass-through to IEventTemplateService: every method looks up the implementation through
 * ServiceLocator on each call, casts it to the interface and forwards its arguments unchanged,
 * returning the service's result. No state is kept between calls, so whatever implementation is
 * registered at call time is the one used.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;

namespace NorbeVex.EventScheduler.ServiceProxies
{
    public static class EventTemplateServiceProxy
    {
        public static string AddEventTemplate(EventTemplate eventTemplate)
        {
            // The explicit cast throws InvalidCastException if the registered object does not
            // implement IEventTemplateService.
            IEventTemplateService eventTemplateService = (IEventTemplateService)ServiceLocator.GetServiceImplementation(typeof(IEventTemplateService));
            // Returns the string the service produces for the new record, which this proxy does
            // not inspect.
            return eventTemplateService.AddEventTemplate(eventTemplate);
        }

        public static void UpdateEventTemplate(EventTemplate eventTemplate)
        {
            IEventTemplateService eventTemplateService = (IEventTemplateService)ServiceLocator.GetServiceImplementation(typeof(IEventTemplateService));
            eventTemplateService.UpdateEventTemplate(eventTemplate);
        }

        public static void DeleteEventTemplate(string eventTemplateId)
        {
            IEventTemplateService eventTemplateService = (IEventTemplateService)ServiceLocator.GetServiceImplementation(typeof(IEventTemplateService));
            eventTemplateService.DeleteEventTemplate(eventTemplateId);
        }

        public static EventTemplate GetEventTemplateByEventTemplateId(string eventTemplateId)
        {
            IEventTemplateService eventTemplateService = (IEventTemplateService)ServiceLocator.GetServiceImplementation(typeof(IEventTemplateService));
            return eventTemplateService.GetEventTemplateByEventTemplateId(eventTemplateId);
        }

        /// <summary>
        /// Parameter order here is tenant, event, template, unlike MapEventTemplate and
        /// GetEventTemplate which take the event id first; callers must match each signature.
        /// </summary>
        public static Dictionary<string, EventTemplate> GetEventTemplateDetails(string tenantId, string eventId, string templateId)
        {
            IEventTemplateService eventTemplateService = (IEventTemplateService)ServiceLocator.GetServiceImplementation(typeof(IEventTemplateService));
            return eventTemplateService.GetEventTemplateDetails(tenantId, eventId, templateId);
        }

        public static void MapEventTemplate(string eventId, string templateId, string tenantId)
        {
            IEventTemplateService eventTemplateService = (IEventTemplateService)ServiceLocator.GetServiceImplementation(typeof(IEventTemplateService));
            // Forwards in the order event, template, tenant, exactly as received.
            eventTemplateService.MapEventTemplate(eventId, templateId,tenantId);
        }

        public static string GetEventTemplate(string eventId, string tenantId)
        {
            IEventTemplateService eventTemplateService = (IEventTemplateService)ServiceLocator.GetServiceImplementation(typeof(IEventTemplateService));
            return eventTemplateService.GetEventTemplate(eventId, tenantId);
        }

        /// <summary>
        /// Same lookup shape as GetEventTemplate with a third key, the locale id, passed straight
        /// through.
        /// </summary>
        public static string GetEventTemplateContent(string eventId, string tenantId, string localeId)
        {
            IEventTemplateService eventTemplateService = (IEventTemplateService)ServiceLocator.GetServiceImplementation(typeof(IEventTemplateService));
            return eventTemplateService.GetEventTemplateContent(eventId, tenantId, localeId);
        }
    }
}

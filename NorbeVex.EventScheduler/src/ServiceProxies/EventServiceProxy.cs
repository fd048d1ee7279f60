using NorbeVex.EventScheduler.Model;
using NorbeVex.EventScheduler.ServiceContracts;
using NorbeVex.Library;
using System.Collections.Generic;

namespace NorbeVex.EventScheduler.ServiceProxies
{
    /// <summary>
    /// Class to talk to the event service
    /// </summary>
    public static class EventServiceProxy
    {
        /// <summary>
        /// Gets all the event details for a given tenant
        /// </summary>
        public static Dictionary<string, EventMetadata> GetAllEvents(string tenantId)
        {
            // Resolve<T> is used here instead of an explicit cast. Every read in this class is
            // scoped by tenant id.
            return ServiceLocator.Resolve<IEventMetadataService>().GetAllEventMetadata(tenantId);
        }

        /// <summary>
        /// Gets the event metadata by event id
        /// </summary>
        public static EventMetadata GetEventDetailsByEventId(string eventId, string tenantId)
        {
            // The single-id overload returns one EventMetadata. The array overload below returns a
            // dictionary for many ids.
            return ServiceLocator.Resolve<IEventMetadataService>().GetEventMetadataByEventId(eventId, tenantId);
        }

        /// <summary>
        /// Gets the event metadata by event name
        /// </summary>
        public static EventMetadata GetEventMetadataByName(string eventName, string tenantId)
        {
            return ServiceLocator.Resolve<IEventMetadataService>().GetEventMetadataByName(eventName, tenantId);
        }

        /// <summary>
        /// Gets the event details for multiple event ids
        /// </summary>
        public static Dictionary<string, EventMetadata> GetEventDetailsByEventId(string[] eventIds, string tenantId)
        {
            // This shares its name with the single-id overload, so passing a string[] selects this
            // method.
            return ServiceLocator.Resolve<IEventMetadataService>().GetEventMetadataByIds(eventIds, tenantId);
        }
        
        /// <summary>
        /// Adds the event metadata and returns the new event id
        /// </summary>
        public static string AddEventMetadata(EventMetadata eventMetadata)
        {
            // The returned string is the new event id.
            return ServiceLocator.Resolve<IEventMetadataService>().AddEventMetadata(eventMetadata);
        }

        /// <summary>
        /// Updates event metadata
        /// </summary>
        public static void UpdateEventMetadata(EventMetadata eventMetadata)
        {
            ServiceLocator.Resolve<IEventMetadataService>().UpdateEventMetadata(eventMetadata);
        }

        /// <summary>
        /// Deletes the event matdata
        /// </summary>
        public static void DeleteEventMetadata(string eventId)
        {
            // Unlike the reads, delete takes only the event id and no tenant id.
            ServiceLocator.Resolve<IEventMetadataService>().DeleteEventMetadata(eventId);
        }
    }
}

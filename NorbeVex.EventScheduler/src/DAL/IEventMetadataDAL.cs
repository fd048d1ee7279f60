using NorbeVex.EventScheduler.Model;
using System.Collections.Generic;

namespace NorbeVex.EventScheduler.DAL
{
    /// <summary>
    /// Event metadata DAL
    /// </summary>
    public interface IEventMetadataDAL
    {
        /// <summary>
        /// Gets all event metadata.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event metadata dictionary</returns>
        Dictionary<string, EventMetadata> GetAllEventMetadata(string tenantId);

        /// <summary>
        /// Gets the event metadata details.
        /// </summary>
        /// <param name="eventId">Event id</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event metadata</returns>
        EventMetadata GetEventMetadataByEventId(string eventId, string tenantId);

        /// <summary>
        /// Gets the event metadata by identifier.
        /// </summary>
        /// <param name="eventIds">The event ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event metadata dictionary</returns>
        Dictionary<string, EventMetadata> GetEventMetadataByEventIds(string[] eventIds, string tenantId);

        /// <summary>
        /// Adds the event metadata.
        /// </summary>
        /// <param name="eventMetadata">The event metadata.</param>
        /// <returns>Event id</returns>
        string AddEventMetadata(EventMetadata eventMetadata);

        /// <summary>
        /// Deletes the event metadata.
        /// </summary>
        /// <param name="eventId">Event id</param>
        /// <param name="tenantId">The tenant id.</param>
        void DeleteEventMetadata(string eventId, string tenantId);

        /// <summary>
        /// Updates the event metadata.
        /// </summary>
        /// <param name="eventMetadata">The event metadata.</param>
        void UpdateEventMetadata(EventMetadata eventMetadata);

        /// <summary>
        /// Checks the duplicate events.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="eventName">The event name.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns><c>true</c> if duplicate, <c>false</c> otherwise</returns>
        bool CheckDuplicateEvents(string eventId, string eventName, string tenantId);
    }
}

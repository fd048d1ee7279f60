using NorbeVex.EventScheduler.Model;
using System.Collections.Generic;
using System.ServiceModel;

namespace NorbeVex.EventScheduler.ServiceContracts
{
    /// <summary>
    /// Event metadat service interface
    /// </summary>
    [ServiceContract]
    public interface IEventMetadataService
    {
        /// <summary>
        /// Gets all event metadata.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event metadata dictionary</returns>
        [OperationContract]
        Dictionary<string, EventMetadata> GetAllEventMetadata(string tenantId);

        /// <summary>
        /// Gets the event metadata details.
        /// </summary>
        /// <param name="eventId">Event id</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event metadata</returns>
        [OperationContract]
        EventMetadata GetEventMetadataByEventId(string eventId, string tenantId);

        /// <summary>
        /// Gets the event metadata by name.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event metadata object</returns>
        [OperationContract]
        EventMetadata GetEventMetadataByName(string eventName, string tenantId);

        /// <summary>
        /// Gets the event metadata by Ids.
        /// </summary>
        /// <param name="eventIds">The event ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>Event metadata dictionary</returns>
        [OperationContract]
        Dictionary<string, EventMetadata> GetEventMetadataByIds(string[] eventIds, string tenantId);

        /// <summary>
        /// Adds the event metadata.
        /// </summary>
        /// <param name="eventMetadata">The event metadata.</param>
        /// <returns>Event id</returns>
        [OperationContract]
        string AddEventMetadata(EventMetadata eventMetadata);

        /// <summary>
        /// Deletes the event metadata.
        /// </summary>
        /// <param name="eventId">Event id</param>
        [OperationContract]
        void DeleteEventMetadata(string eventId);

        /// <summary>
        /// Updates the event metadata.
        /// </summary>
        /// <param name="eventMetadata">The event metadata.</param>
        [OperationContract]
        void UpdateEventMetadata(EventMetadata eventMetadata);
    }
}

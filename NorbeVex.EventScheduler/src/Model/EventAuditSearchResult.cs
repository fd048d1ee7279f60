using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NorbeVex.EventScheduler.EventPublishingEngine;

namespace NorbeVex.EventScheduler.Model
{
    /// <summary>
    /// Returns one page of events. TotalCount is a separate member, so it can exceed the number of
    /// entries in Result.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class EventAuditSearchResult
    {
        /// <summary>
        /// Gets or sets the total count.
        /// </summary>
        /// <value>The total count.</value>
        [DataMember]
        public int TotalCount { get; set; }
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        [DataMember]
        public Dictionary<string, EventPublishingEngine.Event> Result { get; set; }
    }
}

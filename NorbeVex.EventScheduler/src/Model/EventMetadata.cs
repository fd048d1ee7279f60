using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NorbeVex.Library;
using NorbeVex.Template.Model;

namespace NorbeVex.EventScheduler.Model
{
    /// <summary>
    /// Event Metadata
    /// </summary>
    [Serializable]
    [DataContract]
    public class EventMetadata
    {
        /// <summary>
        /// Gets or sets the event id.
        /// </summary>
        /// <value>
        /// The event id.
        /// </value>
        [DataMember]
        public string EventId { get; set; }

        /// <summary>
        /// Gets or sets the name of the event.
        /// </summary>
        /// <value>
        /// The name of the event.
        /// </value>
        [DataMember]
        public string EventName { get; set; }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        [DataMember]
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the template.
        /// </summary>
        /// <value>The template.</value>
        [DataMember]
        public TemplateDetail Template { get; set; }

        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        /// <value>The template id.</value>
        [DataMember]
        public string TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        /// <value>
        /// The tenant id.
        /// </value>
        [DataMember]
        public string TenantId { get; set; }
    }
}

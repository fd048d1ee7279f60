/*
 * Links one event to one template for one tenant, under its own EventTemplateId;
 * EventTemplateServiceProxy passes these records to and from the event template service.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using NorbeVex.EventScheduler.EventPublishingEngine;

namespace NorbeVex.EventScheduler.Model
{
    [Serializable]
    [DataContract]
    public class EventTemplate
    {
        [DataMember]
        public string EventTemplateId { get; set; }
        [DataMember]
        public string EventId { get; set; }
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string TemplateId { get; set; }
    }
}

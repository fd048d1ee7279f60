using System;
using System.Runtime.Serialization;
using NorbeVex.Model;

namespace NorbeVex.EventScheduler.Model
{
    /// <summary>
    /// Filters of an event template search: the tenant, the event and the template.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EventTemplateSearchcondition : SearchCondition
    {
        [DataMember]
        public string EventId { get; set; }
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string TemplateId { get; set; }
    }
}

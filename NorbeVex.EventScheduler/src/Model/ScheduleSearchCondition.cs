using System;
using System.Runtime.Serialization;
using NorbeVex.Model;

namespace NorbeVex.EventScheduler.Model
{
    /// <summary>
    /// Filters of a schedule search: by schedule ids, events, tenants or the schedule name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ScheduleSearchCondition : SearchCondition
    {
        [DataMember]
        public string ScheduleId { get; set; }
        [DataMember]
        public string[] ScheduleIds { get; set; }
        [DataMember]
        public string EventId { get; set; }
        [DataMember]
        public string[] EventIds { get; set; }
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string[] TenantIds { get; set; }
        [DataMember]
        public string Name { get; set; }
    }
}

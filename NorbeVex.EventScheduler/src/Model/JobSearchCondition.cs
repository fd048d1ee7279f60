using System;
using System.Runtime.Serialization;
using NorbeVex.Model;

namespace NorbeVex.EventScheduler.Model
{
    /// <summary>
    /// Filters of a job search: by schedules, events, tenants, job ids or a part of the job name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class JobSearchCondition : SearchCondition
    {
        [DataMember]
        public string JobId { get; set; }
        [DataMember]
        public string[] JobIds { get; set; }
        [DataMember]
        public string JobName { get; set; }
        [DataMember]
        public string[] ScheduleIds { get; set; }
        [DataMember]
        public string[] EventIds { get; set; }
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string[] TenantIds { get; set; }
    }
}

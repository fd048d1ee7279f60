/*
 * Serializable record of a named schedule for one tenant, carrying the jobs that belong to it plus
 * audit stamps and a status flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace NorbeVex.EventScheduler.Model
{
    [Serializable]
    [DataContract]    
    public class Schedule
    {
        [DataMember]
        public string ScheduleId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string TenantId { get; set; }
        /// <summary>
        /// Left null unless set; SchedulerProxy.MapScheduleJobs is the call that links jobs to a
        /// schedule by id.
        /// </summary>
        [DataMember]
        public IList<Job> Jobs { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public string UpdatedBy { get; set; }
        [DataMember]
        public DateTime UpdatedOn { get; set; }
        [DataMember]
        public Boolean Status { get; set; }
    }
}

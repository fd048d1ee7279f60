/*
 * Serializable record describing one job, with name, type, description, audit stamps and an on/off
 * status flag; Schedule holds a list of these and SchedulerProxy returns them keyed by string.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace NorbeVex.EventScheduler.Model
{
    [Serializable]
    [DataContract]    
    public class Job
    {
        [DataMember]
        public string JobId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string JobType { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset CreatedOn is DateTime.MinValue rather than null.
        /// </summary>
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

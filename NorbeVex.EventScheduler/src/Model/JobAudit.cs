/*
 * Serializable record of one run of a job: when it started and ended, whether it succeeded, its
 * parameters and any exception details, plus audit stamps and tenant.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace NorbeVex.EventScheduler.Model
{
    [Serializable]
    [DataContract]
    public class JobAudit
    {
        [DataMember]
        public string JobAuditId { get; set; }
        [DataMember]
        public string JobId { get; set; }
        [DataMember]
        public string JobName { get; set; }
        [DataMember]
        public DateTime StartTime { get; set; }
        [DataMember]
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Outcome of the run itself, kept apart from the record-level Status flag further down.
        /// </summary>
        [DataMember]
        public bool ExecutionStatus { get; set; }
        [DataMember]
        public string Parameters { get; set; }
        /// <summary>
        /// Declared as object, so with DataContractSerializer the runtime type stored here must be
        /// known to the serializer or serialization fails.
        /// </summary>
        [DataMember]
        public object ExceptionDetails { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public string UpdatedBy { get; set; }
        [DataMember]
        public DateTime UpdatedOn { get; set; }
        [DataMember]
        public bool Status { get; set; }
        [DataMember]
        public string TenantId { get; set; }
    }
}

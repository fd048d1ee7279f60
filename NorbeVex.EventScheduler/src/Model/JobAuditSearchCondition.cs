/*
 * Extends SearchCondition with job audit filters, a sort direction and a page, all as data
 * members.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Model;

namespace NorbeVex.EventScheduler.Model
{
    /// <summary>
    /// Filters of a job audit search within a tenant, with its sorting and page.
    /// </summary>
    [Serializable]
    [DataContract]
    public class JobAuditSearchCondition : SearchCondition
    {
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string JobName { get; set; }
        [DataMember]
        public string EventId { get; set; }
        [DataMember]
        public string[] JobIds { get; set; }
        [DataMember]
        public DateTime? StartTime { get; set; }
        [DataMember]
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// Null leaves the filter unset; EventRegister records true for a run whose job threw and
        /// false for one that finished.
        /// </summary>
        [DataMember]
        public bool? ExecutionStatus { get; set; }
        [DataMember]
        public string SortDirection { get; set; }
        /// <summary>
        /// Unset, PageNo and PageSize stay 0, the default of int.
        /// </summary>
        [DataMember]
        public int PageNo { get; set; }
        [DataMember]
        public int PageSize { get; set; }
    }
}

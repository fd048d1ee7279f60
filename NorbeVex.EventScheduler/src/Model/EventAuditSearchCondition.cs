/*
 * Extends SearchCondition with the filters of an event audit search, each a data member so the
 * condition crosses the service boundary as a data contract.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Model;

namespace NorbeVex.EventScheduler.Model
{
    /// <summary>
    /// Filters of an event audit search: each set value narrows the audited events.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EventAuditSearchCondition : SearchCondition
    {
        [DataMember]
        public string ActivityEventLogId { get; set; }
        [DataMember]
        public string EventId { get; set; }
        [DataMember]
        public string[] EventIds { get; set; }
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string UserId { get; set; }
        /// <summary>
        /// Takes a status as text; EventRegister writes audit statuses as EventStatus names, such
        /// as InProgress, Success or Failure.
        /// </summary>
        [DataMember]
        public string EventStatus { get; set; }
        [DataMember]
        public string SubjectId { get; set; }
        [DataMember]
        public string SubjectType { get; set; }
        [DataMember]
        public string TargetId { get; set; }
        [DataMember]
        public string TargetType { get; set; }
        [DataMember]
        public string ContextId { get; set; }
        [DataMember]
        public string ContextType { get; set; }
        /// <summary>
        /// Nullable, so an unset bound stays null instead of DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? FromLogTime { get; set; }
        [DataMember]
        public DateTime? ToLogTime { get; set; }
    }
}

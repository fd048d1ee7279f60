/*
 * Defines the event record and the search filter used by EventsClient. RegisterEvent sends
 * EventDTO as JSON, and GetEvent and GetAllEvents read it back. EventAduitSearchConditionDTO is
 * posted as the body of GetAllEvents. Both are plain settable properties except condition, which
 * always reads as empty.
 */
using System;

namespace NorbeVex.RestApiSDK
{
    public class EventDTO
    {
        public Guid id { get; set; }
        public Guid event_id { get; set; }
        public string event_name { get; set; }
        public string event_description { get; set; }
        public Guid user_id { get; set; }
        public string template_id { get; set; }
        public string transformed_description { get; set; }
        public string parameter_xml { get; set; }
        /// <summary>
        /// tenant_id may be null, while the non-nullable Guid members always carry a value, the
        /// type's default when unset.
        /// </summary>
        public Nullable<Guid> tenant_id { get; set; }
        public string subject_id { get; set; }
        public string subject_type { get; set; }
        public string subject_xml_value { get; set; }
        public string target_id { get; set; }
        public string target_type { get; set; }
        public string target_xml_value { get; set; }
        public string context_id { get; set; }
        public string context_type { get; set; }
        public string context_xml_value { get; set; }
        public DateTime created_on { get; set; }
        public Guid created_by { get; set; }
        public bool status { get; set; }
        public EventPriorityDTO priority { get; set; }
        public EventStatusDTO event_job_execution_status { get; set; }
    }

    public class EventAduitSearchConditionDTO
    {
        public string[] eventIds { get; set; }
        public string userId { get; set; }
        public string activityLogId { get; set; }
        public Nullable<DateTime> logTime { get; set; }
        public Nullable<DateTime> toLogTime { get; set; }
        /// <summary>
        /// fromLogTime and toLogTime are nullable, so an unset bound is serialized as null rather
        /// than as a default date.
        /// </summary>
        public Nullable<DateTime> fromLogTime { get; set; }
        public string tenantId { get; set; }
        public string eventId { get; set; }
        public string activityEventLogId { get; set; }
        public string eventStatus { get; set; }
        public string subjectId { get; set; }
        public string subjectType { get; set; }
        public string targetType { get; set; }
        public string targetId { get; set; }
        public string contextId { get; set; }
        public string contextType { get; set; }
        public string localeId { get; set; }
        /// <summary>
        /// The getter returns string.Empty and the setter discards its value, so whatever a caller
        /// assigns, the serialized filter carries an empty condition.
        /// </summary>
        public string condition
        {
            get
            {
                return string.Empty;
            }
            set { }
        }

        public string sortString { get; set; }
        public string sortExpression { get; set; }
        public bool setTotalCount { get; set; }
        public int recordStart { get; set; }
        public int recordEnd { get; set; }
        public int pageNo { get; set; }
        public int pageSize { get; set; }
    }
}

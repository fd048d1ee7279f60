/*
 * Search filter that NotificationsClient posts as JSON to search_email_audits. Nullable members
 * stay null when not set, and the result echoes this object back as search_condition.
 */
using System;

namespace NorbeVex.RestApiSDK
{
    public class EmailAuditSearchConditionDTO
    {
        public Nullable<Guid> tenant_id { get; set; }
        public Nullable<System.DateTime> start_date { get; set; }
        public Nullable<System.DateTime> end_date { get; set; }
        public string notification_id { get; set; }
        public string notification_name { get; set; }
        public Nullable<Guid> user_id { get; set; }
        public string track_id { get; set; }
        public int page_size { get; set; }
        public int page_no { get; set; }
    }
}
